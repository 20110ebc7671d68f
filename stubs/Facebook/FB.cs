// Stand-in for the Facebook SDK for Unity (Facebook.Unity.FB): signs in as the local user named by the FB_USER setting, keeps the session in the data folder, answers Graph name and picture queries from the users who signed in here (a picture is a blank placeholder); no network.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using UnityEngine;

namespace Facebook.Unity {
	public delegate void InitDelegate();
	public delegate void FacebookDelegate<T>(T result) where T : IResult;

	public enum HttpMethod { GET }

	public static class FB {
		private const string SESSION_FILE = "facebook_session.json";
		private const string USERS_FILE = "facebook_users.json";

		private class Session {
			public string UserId;
		}

		public static bool IsInitialized { get; private set; }
		public static bool IsLoggedIn { get { return AccessToken.CurrentAccessToken != null; } }

		// Starts afresh from the session saved in the data folder, so a login lasts across runs.
		public static void Init(InitDelegate onInitComplete = null) {
			AccessToken.CurrentAccessToken = null;
			Session session = ReadJson<Session>(SESSION_FILE);
			if (session != null && !string.IsNullOrEmpty(session.UserId)) {
				AccessToken.CurrentAccessToken = new AccessToken(session.UserId);
			}
			IsInitialized = true;
			if (onInitComplete != null) {
				onInitComplete();
			}
		}

		public static void LogInWithReadPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback) {
			FacebookResult result = new FacebookResult();
			string name = (Environment.GetEnvironmentVariable("FB_USER") ?? string.Empty).Trim();
			if (!IsInitialized) {
				result.Error = "Facebook is not initialized";
			} else if (name.Length == 0) {
				result.Cancelled = true;
				result.Error = "Login cancelled: no Facebook user (FB_USER is not set)";
			} else {
				string userId = UserIdFor(name);
				Dictionary<string, string> users = ReadJson<Dictionary<string, string>>(USERS_FILE) ?? new Dictionary<string, string>();
				users[userId] = name;
				WriteJson(USERS_FILE, users);
				WriteJson(SESSION_FILE, new Session { UserId = userId });
				AccessToken.CurrentAccessToken = new AccessToken(userId);
				result.AccessToken = AccessToken.CurrentAccessToken;
			}
			if (callback != null) {
				callback(result);
			}
		}

		public static void LogOut() {
			AccessToken.CurrentAccessToken = null;
			string path = DataPath(SESSION_FILE);
			if (path != null && File.Exists(path)) {
				File.Delete(path);
			}
		}

		// Graph reads of a user's fields, "<id>?fields=id,name", or picture, "<id>/picture"; the users known are those who signed in on this device.
		public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback) {
			FacebookResult result = new FacebookResult();
			string path = (query ?? string.Empty).Split('?')[0].Trim('/');
			bool picture = path.EndsWith("/picture");
			if (picture) {
				path = path.Substring(0, path.Length - "/picture".Length);
			}
			if (!IsLoggedIn) {
				result.Error = "An active access token must be used to query information about the current user.";
			} else if (path.Length == 0 || path.Contains("/")) {
				result.Error = "Unsupported request: " + method + " " + query;
			} else {
				Dictionary<string, string> users = ReadJson<Dictionary<string, string>>(USERS_FILE);
				string name;
				if (users != null && users.TryGetValue(path, out name)) {
					if (picture) {
						// A blank placeholder of Facebook's square picture, 50 by 50.
						result.Texture = new Texture2D { name = path + "/picture", width = 50, height = 50 };
					} else {
						result.ResultDictionary = new Dictionary<string, object> { { "id", path }, { "name", name } };
					}
				} else {
					result.Error = "Unsupported get request. Object with ID '" + path + "' does not exist.";
				}
			}
			if (callback != null) {
				callback(result);
			}
		}

		// A stable numeric id of 15 digits, like Facebook's, from the user name.
		private static string UserIdFor(string name) {
			ulong hash = 14695981039346656037UL;
			foreach (char c in name.ToLowerInvariant()) {
				hash = (hash ^ c) * 1099511628211UL;
			}
			return "10" + (hash % 10000000000000UL).ToString("D13");
		}

		private static string DataPath(string file) {
			string dir = Application.persistentDataPath;
			return string.IsNullOrEmpty(dir) ? null : Path.Combine(dir, file);
		}

		private static T ReadJson<T>(string file) where T : class {
			string path = DataPath(file);
			if (path == null || !File.Exists(path)) {
				return null;
			}
			try {
				return JsonConvert.DeserializeObject<T>(File.ReadAllText(path));
			} catch (JsonException) {
				return null;
			}
		}

		private static void WriteJson(string file, object value) {
			string path = DataPath(file);
			if (path == null) {
				return;
			}
			Directory.CreateDirectory(Path.GetDirectoryName(path));
			File.WriteAllText(path, JsonConvert.SerializeObject(value));
		}
	}
}
