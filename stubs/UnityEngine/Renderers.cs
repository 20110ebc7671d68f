// Stand-in for Unity's renderers (Renderer, SpriteRenderer, MeshRenderer): hold what they would draw; nothing is drawn.
using System.Runtime.CompilerServices;

namespace UnityEngine {
	public class Renderer : Component {
		public bool enabled = true;
		public string sortingLayerName = "Default";
		public Material sharedMaterial;

		// Like Unity, the first read gives this renderer its own copy of the shared material (a copy made by
		// Instantiate makes its own again).
		static readonly ConditionalWeakTable<Renderer, Material> owned = new ConditionalWeakTable<Renderer, Material>();
		public Material material {
			get {
				if (!owned.TryGetValue(this, out var m) || m != sharedMaterial) {
					sharedMaterial = sharedMaterial != null ? new Material(sharedMaterial) : new Material();
					owned.AddOrUpdate(this, sharedMaterial);
				}
				return sharedMaterial;
			}
			set { sharedMaterial = value; owned.AddOrUpdate(this, value); }
		}
	}

	public class SpriteRenderer : Renderer {
		public Sprite sprite;
		public Color color = Color.white;
	}

	public class MeshRenderer : Renderer { }
}
