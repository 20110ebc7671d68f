// Stand-in for Unity's scene and asset loading: fills a new component's serialized fields as a scene file would, by one plain rule.
// 1. Values: Settings/<Type>.json (for the type and each base), then any inline values, populate the fields by name (Newtonsoft.Json).
//    Curves are [[time, value], ...]; colours "#RRGGBB[AA]"; vectors [x, y(, z)]; a ScriptableObject is an inline
//    object or the name of Settings/Assets/<name>.json (loaded once); a GameObject (or a component on one) given as an object
//    {"name", "components": ["Type" or {"type": "Type", field values}], "children": [...], "active"} is a child of the component's
//    object, or a prefab if it sits in an asset; a string names the prefab file Settings/Assets/<name>.json, "." the component's
//    own object and "./A/B" an object under it that earlier values made; for a component field without "components" the other keys
//    are that component's values.
//    Art is a blank placeholder named by the string.
// 2. Then each field still null (unless the values gave it as null): a component of a game type gets its own object's or the nearest ancestor's one, else the scene's one if the type is a
//    singleton or a SaveableBehaviour, else (for any component type) a new child object named after the field (inactive for UIScreen
//    types); art gets a blank placeholder; strings become ""; arrays, lists and [Serializable] classes become empty or new;
//    ScriptableObject fields stay null; a GameObject field gets an empty active child named after the field. Only game types
//    (global or MivoNor namespaces) get component and GameObject fields filled.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace UnityEngine {
	internal static class SceneFill {
		const int MaxDepth = 6, MaxNesting = 8;
		static readonly string[] Reserved = { "$type", "name", "active", "components", "children" };
		static readonly Dictionary<string, JObject> typeJson = new Dictionary<string, JObject>();
		static readonly Dictionary<string, ScriptableObject> assetCache = new Dictionary<string, ScriptableObject>();
		static readonly Dictionary<string, GameObject> prefabCache = new Dictionary<string, GameObject>();
		static readonly Dictionary<GameObject, int> depthOf = new Dictionary<GameObject, int>(ReferenceEqualityComparer.Instance);
		// The component whose values are being read, for children given inline; and the file they come from, for messages.
		static Component owner;
		static string source;

		static string SettingsPath(params string[] parts) => Path.Combine(new[] { AppContext.BaseDirectory, "Settings" }.Concat(parts).ToArray());

		internal static void Reset() {
			foreach (var so in assetCache.Values.ToArray()) { Engine.DestroyNow(so); }
			assetCache.Clear(); prefabCache.Clear(); typeJson.Clear(); depthOf.Clear();
			owner = null;
		}

		internal static void Fill(Component c, JObject inline) {
			if (c is Transform) { return; }
			Component prev = owner;
			owner = c;
			// A field given as null stays None, as a scene leaves it.
			var none = new HashSet<string>();
			try {
				var chain = new List<Type>();
				for (Type t = c.GetType(); t != null && !IsEngineBase(t); t = t.BaseType) { chain.Insert(0, t); }
				foreach (var j in chain.Select(TypeJson).Append(inline).Where(j => j != null)) {
					none.UnionWith(j.Properties().Where(p => p.Value.Type == JTokenType.Null).Select(p => p.Name));
				}
				foreach (var t in chain) {
					JObject j = TypeJson(t);
					if (j != null) { Populate(c, j, "Settings/" + t.Name + ".json"); }
				}
				if (inline != null) { Populate(c, inline, "values given for " + c.GetType().Name + " on " + c.m_GameObject.name); }
			} finally { owner = prev; }
			FillFields(c, c, IsGameType(c.GetType()), DepthOf(c.m_GameObject), 0, none);
		}

		// ---- Rule 2: fields still null ----

		static void FillFields(object target, Component at, bool makeComponents, int depth, int nesting, ISet<string> none = null) {
			foreach (var f in SerializedFields(target.GetType())) {
				if (none != null && none.Contains(f.Name)) { continue; }
				Type ft = f.FieldType;
				object v = f.GetValue(target);
				if (v == null || (v is Object uo && uo == null)) {
					v = Make(ft, f.Name, at, makeComponents, depth, nesting);
					if (v != null) { f.SetValue(target, v); }
				}
				if (v == null || nesting >= MaxNesting) { continue; }
				if (ft.IsValueType) {
					if (IsSerializableStruct(ft)) { FillFields(v, at, makeComponents, depth, nesting + 1); f.SetValue(target, v); }
				} else if (v is IList list && !(v is Object)) {
					for (int i = 0; i < list.Count; i++) {
						object e = list[i];
						if (e == null || e is Object) { continue; }
						Type et = e.GetType();
						if (IsPlainSerializable(et)) { FillFields(e, at, makeComponents, depth, nesting + 1); }
						else if (IsSerializableStruct(et)) { FillFields(e, at, makeComponents, depth, nesting + 1); list[i] = e; }
					}
				} else if (IsPlainSerializable(v.GetType())) {
					FillFields(v, at, makeComponents, depth, nesting + 1);
				}
			}
		}

		static object Make(Type ft, string name, Component at, bool makeComponents, int depth, int nesting) {
			if (ft == typeof(string)) { return ""; }
			if (ft.IsArray) { return ft.GetArrayRank() == 1 ? Array.CreateInstance(ft.GetElementType(), 0) : null; }
			if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) { return Activator.CreateInstance(ft); }
			if (ft == typeof(AnimationCurve)) { return new AnimationCurve(); }
			if (typeof(Component).IsAssignableFrom(ft)) { return makeComponents && at != null ? ComponentFor(ft, name, at, depth) : null; }
			if (ft == typeof(GameObject)) {
				return makeComponents && at != null ? NewChild(name, at.m_GameObject, depth, true, at.m_GameObject.T is RectTransform) : null;
			}
			if (typeof(ScriptableObject).IsAssignableFrom(ft)) { return null; }
			if (typeof(Object).IsAssignableFrom(ft)) { return CreateArt(ft, name); }
			if (nesting < MaxNesting && IsPlainSerializable(ft)) { return CreatePlain(ft); }
			return null;
		}

		static Component ComponentFor(Type ft, string name, Component at, int depth) {
			if (ft == typeof(Component) || ft == typeof(Behaviour) || ft == typeof(MonoBehaviour)) { return null; }
			GameObject og = at.m_GameObject;
			if (typeof(Transform).IsAssignableFrom(ft)) {
				GameObject g = NewChild(name, og, depth, true, ft == typeof(RectTransform) || og.T is RectTransform);
				return g?.T;
			}
			if (IsGameType(ft)) {
				for (Transform p = og.T; p != null; p = p.m_Parent) {
					Component found = p.m_GameObject.GetComponent(ft);
					if (found != null && found != at) { return found; }
				}
				if (IsSingleton(ft)) {
					var inst = (Component)Engine.FindObjects(ft, true, true).FirstOrDefault();
					if (inst != null) { return inst; }
				}
				// Never a child of the owner's own type, so filling cannot go on forever.
				if (og.GetComponent(ft) != null) { return null; }
			}
			if (ft.IsAbstract || ft.IsInterface) { return null; }
			GameObject child = NewChild(name, og, depth, !IsScreen(ft), og.T is RectTransform || IsUiType(ft));
			return child == null ? null : Engine.AddComponent(child, ft, null);
		}

		static GameObject NewChild(string name, GameObject parent, int depth, bool active, bool rect) {
			if (depth + 1 > MaxDepth) { return null; }
			var go = new GameObject(name);
			if (rect) { Engine.MakeRect(go); }
			go.m_Active = active;
			Engine.Reparent(go.T, parent.T, false);
			depthOf[go] = depth + 1;
			return go;
		}
		static int DepthOf(GameObject g) => depthOf.TryGetValue(g, out int d) ? d : 0;

		static Object CreateArt(Type t, string name) {
			if (t.IsAbstract) { return null; }
			try {
				var art = (Object)Activator.CreateInstance(t, true);
				art.name = name ?? "";
				return art;
			} catch (Exception) { return null; }
		}
		internal static object CreatePlain(Type t) {
			try { return Activator.CreateInstance(t, true); } catch (MissingMethodException) { return RuntimeHelpers.GetUninitializedObject(t); }
		}

		// ---- Type tests ----

		static bool IsEngineBase(Type t) => t == typeof(MonoBehaviour) || t == typeof(Behaviour) || t == typeof(Component)
			|| t == typeof(ScriptableObject) || t == typeof(Object) || t == typeof(object);
		// The game's own code is global or under MivoNor; the stand-ins live in the libraries' namespaces.
		internal static bool IsGameType(Type t) => t.Namespace == null || t.Namespace == "MivoNor" || t.Namespace.StartsWith("MivoNor.");
		// Singletons, and saveable behaviours (one per save key), are one per scene.
		static bool IsSingleton(Type t) {
			for (Type b = t; b != null; b = b.BaseType) {
				if (b.Name == "SaveableBehaviour") { return true; }
				if (b.IsGenericType && (b.GetGenericTypeDefinition().Name == "MonoSingleton`1" || b.GetGenericTypeDefinition().Name == "SaveableSingleton`1")) { return true; }
			}
			return false;
		}
		static bool IsScreen(Type t) {
			for (Type b = t; b != null; b = b.BaseType) { if (b.Name == "UIScreen") { return true; } }
			return false;
		}
		static bool IsUiType(Type t) {
			string ns = t.Namespace ?? "";
			return ns.StartsWith("UnityEngine.UI") || ns.StartsWith("UnityEngine.EventSystems") || (ns == "TMPro" && t.Name != "TextMeshPro")
				|| typeof(Canvas).IsAssignableFrom(t) || typeof(CanvasGroup).IsAssignableFrom(t) || IsScreen(t);
		}
		/// <summary>
		/// Unity serializes [Serializable] classes from any assembly; here only those in the same
		/// assembly as this code are made when null and read by their serialized fields.
		/// </summary>
		internal static bool IsPlainSerializable(Type t) => t.IsClass && !t.IsAbstract && !t.ContainsGenericParameters
			&& t.IsDefined(typeof(SerializableAttribute), false) && t.Assembly == typeof(SceneFill).Assembly
			&& !typeof(Object).IsAssignableFrom(t) && !typeof(Delegate).IsAssignableFrom(t) && t != typeof(AnimationCurve);
		static bool IsSerializableStruct(Type t) => t.IsValueType && !t.IsPrimitive && !t.IsEnum
			&& t.IsDefined(typeof(SerializableAttribute), false) && t.Assembly == typeof(SceneFill).Assembly;

		// Unity's serialized fields: public or [SerializeField], not static, readonly, [NonSerialized] or a delegate; most derived first.
		static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();
		internal static FieldInfo[] SerializedFields(Type t) {
			lock (fieldCache) {
				if (fieldCache.TryGetValue(t, out var cached)) { return cached; }
				var list = new List<FieldInfo>();
				for (Type c = t; c != null && !IsEngineBase(c); c = c.BaseType) {
					foreach (var f in c.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
						// Unity keeps only fields of types it can serialize; here every public or
						// [SerializeField] field is listed whatever its type, so a Dictionary
						// field, for one, still takes JSON values.
						if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false) || typeof(Delegate).IsAssignableFrom(f.FieldType)) { continue; }
						if (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) { list.Add(f); }
					}
				}
				return fieldCache[t] = list.ToArray();
			}
		}

		static Dictionary<string, Type> typesByName;
		internal static Type FindType(string name) {
			if (typesByName == null) {
				var map = new Dictionary<string, Type>();
				var ours = typeof(SceneFill).Assembly;
				foreach (var asm in AppDomain.CurrentDomain.GetAssemblies().OrderBy(a => a == ours ? 0 : 1)) {
					Type[] types;
					try { types = asm.GetTypes(); } catch (ReflectionTypeLoadException e) { types = e.Types.Where(x => x != null).ToArray(); }
					foreach (var t in types) {
						if (!typeof(Object).IsAssignableFrom(t) || t.IsGenericTypeDefinition) { continue; }
						map.TryAdd(t.Name, t);
						map.TryAdd(t.FullName, t);
					}
				}
				typesByName = map;
			}
			return typesByName.TryGetValue(name, out var found) ? found : null;
		}

		// ---- Files ----

		static JObject ReadJson(string path) {
			if (!File.Exists(path)) { return null; }
			try { return JObject.Parse(File.ReadAllText(path), new JsonLoadSettings { CommentHandling = CommentHandling.Ignore }); }
			catch (Exception e) { Debug.LogError("Settings: cannot read " + path + ": " + e.Message); return null; }
		}
		static JObject TypeJson(Type t) {
			if (t.IsGenericType) { return null; }
			if (!typeJson.TryGetValue(t.Name, out var j)) { typeJson[t.Name] = j = ReadJson(SettingsPath(t.Name + ".json")); }
			return j;
		}

		internal static ScriptableObject LoadAsset(string name, Type type) {
			if (assetCache.TryGetValue(name, out var so)) {
				if (type.IsInstanceOfType(so)) { return so; }
				Debug.LogError("Settings: asset '" + name + "' is a " + so.GetType().Name + ", not a " + type.Name);
				return null;
			}
			JObject o = ReadJson(SettingsPath("Assets", name + ".json"));
			if (o == null) { Debug.LogError("Settings: no asset file Settings/Assets/" + name + ".json"); return null; }
			return CreateAsset(o, type, name);
		}
		static ScriptableObject CreateAsset(JObject o, Type declared, string assetName) {
			Type t = declared;
			string typeName = o.Value<string>("$type");
			if (typeName != null) {
				Type named = FindType(typeName);
				if (named != null && declared.IsAssignableFrom(named)) { t = named; } else { Debug.LogError("Settings: '" + typeName + "' is not a " + declared.Name); }
			}
			ScriptableObject so = ScriptableObject.CreateRaw(t);
			if (so == null) { return null; }
			so.name = assetName ?? "";
			if (assetName != null) { assetCache[assetName] = so; }
			var data = (JObject)o.DeepClone();
			data.Remove("$type");
			Component prev = owner;
			owner = null;
			try { Populate(so, data, assetName != null ? "Settings/Assets/" + assetName + ".json" : "an inline " + t.Name); } finally { owner = prev; }
			FillFields(so, null, false, 0, 0);
			Engine.EnableScriptable(so);
			return so;
		}

		internal static GameObject LoadPrefab(string name) {
			if (prefabCache.TryGetValue(name, out var cached) && cached != null) { return cached; }
			JObject o = ReadJson(SettingsPath("Assets", name + ".json"));
			if (o == null) { Debug.LogError("Settings: no prefab file Settings/Assets/" + name + ".json"); return null; }
			return BuildObject(o, null, name, null, name);
		}

		// A prefab asset (no parent) or a scene child; with no "components" list, the expected component type holds the other values.
		static GameObject BuildObject(JObject o, Transform parent, string defaultName, Type expected, string cacheAs = null) {
			Engine.BeginBatch();
			try {
				var parts = new List<(Type type, JObject values)>();
				if (o["components"] is JArray comps) {
					foreach (var item in comps) {
						string key = item is JObject && item["$type"] != null ? "$type" : "type";
						string tn = item.Type == JTokenType.String ? (string)item : item.Value<string>(key);
						Type t = tn == null ? null : FindType(tn);
						if (t == null || !typeof(Component).IsAssignableFrom(t)) { Debug.LogError("Settings: unknown component type '" + tn + "'"); continue; }
						JObject values = null;
						if (item is JObject io) { values = (JObject)io.DeepClone(); values.Remove(key); }
						parts.Add((t, values));
					}
				} else if (expected != null && typeof(Component).IsAssignableFrom(expected)) {
					var values = (JObject)o.DeepClone();
					foreach (var k in Reserved) { values.Remove(k); }
					parts.Add((expected, values.Count > 0 ? values : null));
				}
				var go = new GameObject(o.Value<string>("name") ?? defaultName ?? "GameObject", parent == null);
				if (cacheAs != null) { prefabCache[cacheAs] = go; }
				if (parent is RectTransform || parts.Any(p => IsUiType(p.type))) { Engine.MakeRect(go); }
				go.m_Active = o.Value<bool?>("active") ?? !(parent != null && expected != null && IsScreen(expected));
				if (parent != null) {
					Engine.Reparent(go.T, parent, false);
					depthOf[go] = DepthOf(parent.m_GameObject) + 1;
				}
				foreach (var (type, values) in parts) { Engine.AddComponent(go, type, values); }
				if (o["children"] is JArray children) {
					foreach (var ch in children.OfType<JObject>()) { BuildObject(ch, go.T, "Child", null); }
				}
				return go;
			} finally { Engine.EndBatch(); }
		}

		// ---- JSON ----

		static JsonSerializer serializer;
		static JsonSerializer Serializer {
			get {
				if (serializer == null) {
					serializer = JsonSerializer.Create(new JsonSerializerSettings {
						ContractResolver = new FieldResolver(),
						ObjectCreationHandling = ObjectCreationHandling.Replace,
						ConstructorHandling = ConstructorHandling.AllowNonPublicDefaultConstructor,
						MissingMemberHandling = MissingMemberHandling.Ignore,
						Converters = { new CurveConverter(), new ColorConverter(), new VectorConverter(), new ObjectConverter() }
					});
					serializer.Error += (sender, e) => {
						if (ReferenceEquals(e.CurrentObject, e.ErrorContext.OriginalObject)) { Debug.LogError("Settings: " + source + ": " + e.ErrorContext.Error.Message); }
						e.ErrorContext.Handled = true;
					};
				}
				return serializer;
			}
		}

		static void Populate(object target, JObject values, string from) {
			string prev = source;
			source = from;
			try {
				if (Serializer.ContractResolver.ResolveContract(target.GetType()) is JsonObjectContract contract) {
					foreach (var p in values.Properties()) {
						if (contract.Properties.GetClosestMatchProperty(p.Name) == null) { Debug.LogError("Settings: " + from + ": " + target.GetType().Name + " has no serialized field '" + p.Name + "'"); }
					}
				}
				using (var reader = values.CreateReader()) { Serializer.Populate(reader, target); }
			} catch (Exception e) {
				Debug.LogError("Settings: " + from + ": " + e.Message);
			} finally { source = prev; }
		}

		static bool UsesFields(Type t) => typeof(Object).IsAssignableFrom(t) || IsPlainSerializable(t) || IsSerializableStruct(t);

		// Unity objects and [Serializable] types are read by their serialized fields, named as in the code.
		sealed class FieldResolver : DefaultContractResolver {
			protected override JsonContract CreateContract(Type t) => UsesFields(t) ? CreateObjectContract(t) : base.CreateContract(t);
			protected override IList<JsonProperty> CreateProperties(Type type, MemberSerialization ms) {
				if (!UsesFields(type)) { return base.CreateProperties(type, ms); }
				var props = new List<JsonProperty>();
				var seen = new HashSet<string>();
				foreach (var f in SerializedFields(type)) {
					if (!seen.Add(f.Name)) { continue; }
					JsonProperty p = CreateProperty(f, ms);
					p.PropertyName = f.Name;
					p.Readable = p.Writable = true;
					props.Add(p);
				}
				if (typeof(Object).IsAssignableFrom(type) && !typeof(Component).IsAssignableFrom(type) && seen.Add("name")) {
					props.Add(new JsonProperty {
						PropertyName = "name", UnderlyingName = "name", PropertyType = typeof(string), DeclaringType = type,
						ValueProvider = new NameProvider(), Readable = true, Writable = true
					});
				}
				return props;
			}
		}
		sealed class NameProvider : IValueProvider {
			public object GetValue(object target) => ((Object)target).name;
			public void SetValue(object target, object value) => ((Object)target).name = (string)value;
		}

		abstract class ReadOnlyConverter : JsonConverter {
			public override bool CanWrite => false;
			public override void WriteJson(JsonWriter writer, object value, JsonSerializer s) => throw new NotSupportedException();
		}

		sealed class CurveConverter : ReadOnlyConverter {
			public override bool CanConvert(Type t) => t == typeof(AnimationCurve);
			public override object ReadJson(JsonReader reader, Type t, object existing, JsonSerializer s) {
				JToken tok = JToken.Load(reader);
				if (tok.Type == JTokenType.Null) { return null; }
				var keys = new List<Keyframe>();
				foreach (JArray a in (JArray)tok) {
					keys.Add(new Keyframe((float)a[0], (float)a[1]));
				}
				return new AnimationCurve(keys.ToArray());
			}
		}

		sealed class ColorConverter : ReadOnlyConverter {
			public override bool CanConvert(Type t) => t == typeof(Color);
			public override object ReadJson(JsonReader reader, Type t, object existing, JsonSerializer s) {
				JToken tok = JToken.Load(reader);
				if (tok.Type == JTokenType.String) {
					string hex = ((string)tok).TrimStart('#');
					float Byte(int i) => i + 2 <= hex.Length ? Convert.ToInt32(hex.Substring(i, 2), 16) / 255f : 1f;
					return new Color(Byte(0), Byte(2), Byte(4), Byte(6));
				}
				return existing ?? default(Color);
			}
		}

		sealed class VectorConverter : ReadOnlyConverter {
			public override bool CanConvert(Type t) => t == typeof(Vector2) || t == typeof(Vector3);
			public override object ReadJson(JsonReader reader, Type t, object existing, JsonSerializer s) {
				JToken tok = JToken.Load(reader);
				float x, y, z;
				if (tok is JArray a) { x = a.Count > 0 ? (float)a[0] : 0f; y = a.Count > 1 ? (float)a[1] : 0f; z = a.Count > 2 ? (float)a[2] : 0f; }
				else { return existing; }
				return t == typeof(Vector2) ? (object)new Vector2(x, y) : new Vector3(x, y, z);
			}
		}

		// Unity object references: assets and prefabs by name or inline, scene children inline, art as placeholders.
		sealed class ObjectConverter : ReadOnlyConverter {
			public override bool CanConvert(Type t) => typeof(Object).IsAssignableFrom(t);
			public override object ReadJson(JsonReader reader, Type t, object existing, JsonSerializer s) {
				string path = reader.Path;
				JToken tok = JToken.Load(reader);
				if (tok.Type == JTokenType.Null) { return null; }
				string str = tok.Type == JTokenType.String ? (string)tok : null;
				JObject o = tok as JObject;
				string leaf = path.Substring(path.LastIndexOf('.') + 1);
				if (typeof(ScriptableObject).IsAssignableFrom(t)) {
					if (str != null) { return LoadAsset(str, t); }
					if (o != null) { return CreateAsset(o, t, null); }
				} else if (t == typeof(GameObject) || typeof(Component).IsAssignableFrom(t)) {
					GameObject go = null;
					if (str == "." && owner != null) { go = owner.m_GameObject; }
					else if (str != null && str.StartsWith("./") && owner != null) { go = owner.m_GameObject.T.Find(str.Substring(2))?.m_GameObject; }
					else if (str != null) { go = LoadPrefab(str); }
					else if (o != null) {
						go = owner != null ? BuildObject(o, owner.m_GameObject.T, leaf, t) : BuildObject(o, null, leaf, t);
					}
					if (go == null || t == typeof(GameObject)) { return go; }
					return go.GetComponent(t) ?? go.GetComponentInChildren(t, true);
				} else if (!t.IsAbstract && (str != null || o != null)) {
					Object art = CreateArt(t, str ?? o.Value<string>("name") ?? leaf);
					if (art != null && o != null) { Populate(art, o, source); }
					return art;
				}
				Debug.LogError("Settings: " + source + ": cannot make a " + t.Name + " from " + tok.Type + " at " + path);
				return existing;
			}
		}
	}
}
