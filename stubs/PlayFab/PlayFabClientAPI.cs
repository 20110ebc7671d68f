// Stand-in for PlayFab's client API (the game's server): an in-process store of players, statistics and user data.
// The store is kept in {persistentDataPath}/playfab.json and read at each call, so runs with different Facebook users share it.
// Calls answer at once, on the caller's frame.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using PlayFab.ClientModels;

namespace PlayFab {
	public static class PlayFabSettings {
		public static string TitleId;
	}

	/// <summary>
	/// Carries only a message: PlayFab's PlayFabError also has an error code, an HTTP status and
	/// error details, which this one lacks.
	/// </summary>
	public class PlayFabError {
		public string ErrorMessage;

		/// <summary>
		/// PlayFab's report also names the API endpoint and appends any error details; this one
		/// gives only the message after a fixed prefix.
		/// </summary>
		public string GenerateErrorReport() {
			return "PlayFab error: " + ErrorMessage;
		}
	}

	public static class PlayFabClientAPI {
		class StoredRecord {
			public string Value;
			public UserDataPermission Permission;
		}

		class StoredPlayer {
			public string PlayFabId;
			public string FacebookId;
			public Dictionary<string, int> Statistics = new Dictionary<string, int>();
			public Dictionary<string, StoredRecord> Data = new Dictionary<string, StoredRecord>();
			public uint DataVersion;
		}

		class Store {
			public List<StoredPlayer> Players = new List<StoredPlayer>();
		}

		class Failure : Exception {
			public Failure(string message) : base(message) { }
		}

		// The session: the player logged in, and the store file he logged in to.
		static string sessionId, sessionFile;

		static string StoreFile {
			get { return Path.Combine(UnityEngine.Application.persistentDataPath, "playfab.json"); }
		}

		public static bool IsClientLoggedIn() {
			return sessionId != null && sessionFile == StoreFile;
		}

		static Store Load() {
			string file = StoreFile;
			return File.Exists(file) ? JsonConvert.DeserializeObject<Store>(File.ReadAllText(file)) ?? new Store() : new Store();
		}

		static void Write(Store store) {
			string file = StoreFile, temp = file + ".tmp";
			Directory.CreateDirectory(Path.GetDirectoryName(file));
			File.WriteAllText(temp, JsonConvert.SerializeObject(store, Formatting.Indented));
			File.Move(temp, file, true);
		}

		// Runs one call against the store: work gets the store and the logged-in player (null for a call that needs none)
		// and gives the result, or throws Failure for the error callback. A call that writes saves the store.
		static void Call<TResult>(bool needsLogin, bool writes, Action<TResult> onSuccess, Action<PlayFabError> onError,
				Func<Store, StoredPlayer, TResult> work) {
			TResult result;
			try {
				Store store = Load();
				StoredPlayer me = null;
				if (needsLogin) {
					me = IsClientLoggedIn() ? store.Players.Find(p => p.PlayFabId == sessionId) : null;
					if (me == null) throw new Failure("Must be logged in to call this method");
				}
				result = work(store, me);
				if (writes) Write(store);
			}
			catch (Failure f) {
				onError?.Invoke(new PlayFabError { ErrorMessage = f.Message });
				return;
			}
			onSuccess?.Invoke(result);
		}

		public static void LoginWithFacebook(LoginWithFacebookRequest request, Action<LoginResult> resultCallback, Action<PlayFabError> errorCallback) {
			Call(false, true, resultCallback, errorCallback, (store, _) => {
				// The Facebook stand-in's token ("fb-local-token:<user id>") names its user: the part after the first ':' is the
				// Facebook id (a token without ':' is the id itself).
				string token = request.AccessToken ?? string.Empty, facebookId = token.Substring(token.IndexOf(':') + 1);
				if (string.IsNullOrEmpty(facebookId)) throw new Failure("Invalid Facebook access token");
				StoredPlayer player = store.Players.Find(p => p.FacebookId == facebookId);
				bool created = player == null;
				if (created) {
					if (request.CreateAccount != true) throw new Failure("User not found");
					player = new StoredPlayer { PlayFabId = NewId(store), FacebookId = facebookId };
					store.Players.Add(player);
				}
				sessionId = player.PlayFabId;
				sessionFile = StoreFile;
				var result = new LoginResult { PlayFabId = player.PlayFabId, NewlyCreated = created };
				if (request.InfoRequestParameters != null) {
					result.InfoResultPayload = new GetPlayerCombinedInfoResultPayload();
					if (request.InfoRequestParameters.GetUserAccountInfo)
						result.InfoResultPayload.AccountInfo = new UserAccountInfo {
							PlayFabId = player.PlayFabId, FacebookInfo = new UserFacebookInfo { FacebookId = player.FacebookId }
						};
				}
				return result;
			});
		}

		static string NewId(Store store) {
			var random = new Random();
			string id;
			do id = random.NextInt64(0x1000000000000000L, long.MaxValue).ToString("X16");
			while (store.Players.Exists(p => p.PlayFabId == id));
			return id;
		}

		public static void GetPlayerStatistics(GetPlayerStatisticsRequest request, Action<GetPlayerStatisticsResult> resultCallback, Action<PlayFabError> errorCallback) {
			Call(true, false, resultCallback, errorCallback, (store, me) => new GetPlayerStatisticsResult {
				Statistics = me.Statistics
					.Where(s => request.StatisticNames == null || request.StatisticNames.Count == 0 || request.StatisticNames.Contains(s.Key))
					.Select(s => new StatisticValue { StatisticName = s.Key, Value = s.Value }).ToList()
			});
		}

		public static void UpdatePlayerStatistics(UpdatePlayerStatisticsRequest request, Action<UpdatePlayerStatisticsResult> resultCallback, Action<PlayFabError> errorCallback) {
			Call(true, true, resultCallback, errorCallback, (store, me) => {
				if (request.Statistics == null || request.Statistics.Count == 0) throw new Failure("No statistics to update");
				foreach (StatisticUpdate update in request.Statistics) {
					if (string.IsNullOrEmpty(update.StatisticName)) throw new Failure("Statistic name missing");
					// Each value replaces the stored one, as PlayFab does for a statistic whose
					// aggregation is Last; a statistic set in PlayFab to aggregate by Min, Max or
					// Sum would combine the new value with the stored one instead.
					me.Statistics[update.StatisticName] = update.Value;
				}
				return new UpdatePlayerStatisticsResult();
			});
		}

		public static void UpdateUserData(UpdateUserDataRequest request, Action<UpdateUserDataResult> resultCallback, Action<PlayFabError> errorCallback) {
			Call(true, true, resultCallback, errorCallback, (store, me) => {
				if (request.Data == null || request.Data.Count == 0) throw new Failure("No data to update");
				foreach (var pair in request.Data) {
					me.Data[pair.Key] = new StoredRecord { Value = pair.Value, Permission = request.Permission ?? UserDataPermission.Private };
				}
				me.DataVersion++;
				return new UpdateUserDataResult { DataVersion = me.DataVersion };
			});
		}

		public static void GetUserData(GetUserDataRequest request, Action<GetUserDataResult> resultCallback, Action<PlayFabError> errorCallback) {
			Call(true, false, resultCallback, errorCallback, (store, me) => {
				StoredPlayer player = request.PlayFabId == null ? me : store.Players.Find(p => p.PlayFabId == request.PlayFabId);
				if (player == null) throw new Failure("Player not found: " + request.PlayFabId);
				// Another player's data shows only its public keys.
				return new GetUserDataResult {
					Data = player.Data
						.Where(d => (player == me || d.Value.Permission == UserDataPermission.Public) && (request.Keys == null || request.Keys.Contains(d.Key)))
						.ToDictionary(d => d.Key, d => new UserDataRecord { Value = d.Value.Value })
				};
			});
		}

		// The players holding the statistic, highest value first (ties keep the order the players joined in).
		static List<PlayerLeaderboardEntry> Ranked(IEnumerable<StoredPlayer> players, string statisticName, PlayerProfileViewConstraints constraints) {
			return players.Where(p => statisticName != null && p.Statistics.ContainsKey(statisticName))
				.OrderByDescending(p => p.Statistics[statisticName])
				.Select((p, i) => new PlayerLeaderboardEntry {
					PlayFabId = p.PlayFabId, Position = i, StatValue = p.Statistics[statisticName],
					Profile = new PlayerProfileModel {
						LinkedAccounts = constraints == null || !constraints.ShowLinkedAccounts ? null : new List<LinkedPlatformAccountModel> {
							new LinkedPlatformAccountModel { Platform = LoginIdentityProvider.Facebook, PlatformUserId = p.FacebookId }
						}
					}
				}).ToList();
		}

		static int MaxResults(int? requested) {
			return Math.Clamp(requested ?? 10, 1, 100);
		}

		// Friends are every stored player (the caller included, as PlayFab's friend leaderboard has him).
		// The game passes a customData here (PlayfabManager); nothing reads it back, so it is not kept.
		public static void GetFriendLeaderboard(GetFriendLeaderboardRequest request, Action<GetFriendLeaderboardResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null) {
			Call(true, false, resultCallback, errorCallback, (store, me) => new GetFriendLeaderboardResult {
				Leaderboard = Ranked(store.Players, request.StatisticName, request.ProfileConstraints).Take(MaxResults(request.MaxResultsCount)).ToList()
			});
		}

		public static void GetLeaderboard(GetLeaderboardRequest request, Action<GetLeaderboardResult> resultCallback, Action<PlayFabError> errorCallback) {
			Call(true, false, resultCallback, errorCallback, (store, me) => new GetLeaderboardResult {
				Leaderboard = Ranked(store.Players, request.StatisticName, request.ProfileConstraints).Take(MaxResults(request.MaxResultsCount)).ToList()
			});
		}

		public static void GetLeaderboardAroundPlayer(GetLeaderboardAroundPlayerRequest request, Action<GetLeaderboardAroundPlayerResult> resultCallback, Action<PlayFabError> errorCallback) {
			Call(true, false, resultCallback, errorCallback, (store, me) => {
				var ranked = Ranked(store.Players, request.StatisticName, request.ProfileConstraints);
				int max = MaxResults(request.MaxResultsCount), index = Math.Max(0, ranked.FindIndex(e => e.PlayFabId == me.PlayFabId));
				int start = Math.Max(0, Math.Min(index - max / 2, ranked.Count - max));
				return new GetLeaderboardAroundPlayerResult { Leaderboard = ranked.Skip(start).Take(max).ToList() };
			});
		}
	}
}
