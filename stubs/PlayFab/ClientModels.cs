// Stand-in for PlayFab's PlayFab.ClientModels: the request and result models of the client calls the game makes.
using System.Collections.Generic;

namespace PlayFab.ClientModels {
	/// <summary>
	/// Only two providers here; PlayFab's LoginIdentityProvider lists many more and numbers them
	/// differently, so Facebook is 1 only in this stub.
	/// </summary>
	public enum LoginIdentityProvider { Unknown, Facebook }

	public enum UserDataPermission { Private, Public }

	public class GetPlayerCombinedInfoRequestParams {
		public bool GetUserAccountInfo;
	}

	public class LoginWithFacebookRequest {
		public string AccessToken;
		public bool? CreateAccount;
		public GetPlayerCombinedInfoRequestParams InfoRequestParameters;
	}

	public class UserFacebookInfo {
		public string FacebookId;
	}

	public class UserAccountInfo {
		public string PlayFabId;
		public UserFacebookInfo FacebookInfo;
	}

	public class GetPlayerCombinedInfoResultPayload {
		public UserAccountInfo AccountInfo;
	}

	public class LoginResult {
		public string PlayFabId;
		public bool NewlyCreated;
		public GetPlayerCombinedInfoResultPayload InfoResultPayload;
	}

	public class PlayerProfileViewConstraints {
		public bool ShowLinkedAccounts;
	}

	public class LinkedPlatformAccountModel {
		public LoginIdentityProvider? Platform;
		public string PlatformUserId;
	}

	public class PlayerProfileModel {
		public List<LinkedPlatformAccountModel> LinkedAccounts;
	}

	public class PlayerLeaderboardEntry {
		public string PlayFabId;
		public int Position;
		public int StatValue;
		public PlayerProfileModel Profile;
	}

	public class GetFriendLeaderboardRequest {
		public bool? IncludeFacebookFriends;
		public int? MaxResultsCount;
		public PlayerProfileViewConstraints ProfileConstraints;
		public string StatisticName;
	}

	public class GetFriendLeaderboardResult {
		public List<PlayerLeaderboardEntry> Leaderboard;
	}

	public class GetLeaderboardRequest {
		public int? MaxResultsCount;
		public PlayerProfileViewConstraints ProfileConstraints;
		public string StatisticName;
	}

	public class GetLeaderboardResult {
		public List<PlayerLeaderboardEntry> Leaderboard;
	}

	public class GetLeaderboardAroundPlayerRequest {
		public int? MaxResultsCount;
		public PlayerProfileViewConstraints ProfileConstraints;
		public string StatisticName;
	}

	public class GetLeaderboardAroundPlayerResult {
		public List<PlayerLeaderboardEntry> Leaderboard;
	}

	public class StatisticValue {
		public string StatisticName;
		public int Value;
	}

	public class GetPlayerStatisticsRequest {
		public List<string> StatisticNames;
	}

	public class GetPlayerStatisticsResult {
		public List<StatisticValue> Statistics;
	}

	public class StatisticUpdate {
		public string StatisticName;
		public int Value;
	}

	public class UpdatePlayerStatisticsRequest {
		public List<StatisticUpdate> Statistics;
	}

	public class UpdatePlayerStatisticsResult {
	}

	public class UpdateUserDataRequest {
		public Dictionary<string, string> Data;
		public UserDataPermission? Permission;
	}

	public class UpdateUserDataResult {
		public uint DataVersion;
	}

	public class UserDataRecord {
		public string Value;
	}

	public class GetUserDataRequest {
		public string PlayFabId;
		public List<string> Keys;
	}

	public class GetUserDataResult {
		public Dictionary<string, UserDataRecord> Data;
	}
}
