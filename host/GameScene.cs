// The scene of the game as the engine would load it: its root objects (the managers and the UI root), then the loading screen.
// The host and the tests both start the game through Start().
using System;
using System.IO;
using Microsoft.Data.Sqlite;
using MivoNor.Audio;
using MivoNor.Localization;
using MivoNor.UI;
using MivoNor.Utils;
using UnityEngine;

public static class GameScene {
	// The root objects and their components, in the scene's order.
	static readonly Type[][] roots = {
		new[] { typeof(Camera), typeof(OrthographicResize) },
		new[] { typeof(Core) },
		new[] { typeof(SaveManager) },
		new[] { typeof(AudioEngine) },
		new[] { typeof(AudioManager) },
		new[] { typeof(GameManager), typeof(GameMode), typeof(PowerUpManager) },
		new[] { typeof(GridManager) },
		new[] { typeof(LevelManager) },
		new[] { typeof(WordManager) },
		new[] { typeof(DictionaryManager) },
		new[] { typeof(TopicManager) },
		new[] { typeof(RewardsManager) },
		new[] { typeof(AchievementManager) },
		new[] { typeof(CharacterManager) },
		new[] { typeof(TutorialManager) },
		new[] { typeof(PoolingManager) },
		new[] { typeof(LocalizationManager) },
		new[] { typeof(PlayfabManager) },
		new[] { typeof(FacebookManager) },
		new[] { typeof(IAPManager) },
		new[] { typeof(AppAdvisory.Ads.AdsManager) },
		new[] { typeof(AnalyticsManager) },
		new[] { typeof(HapticManager) },
		new[] { typeof(SharingManager) },
		new[] { typeof(TouchKitManager) },
		new[] { typeof(ScreenManager), typeof(UIManager) },
	};

	// Builds the scene, opens the loading screen and runs frames until it has left.
	public static void Start() {
		Engine.Reset();
		PrepareDictionary();
		Engine.LoadScene(() => {
			foreach (Type[] components in roots) {
				GameObject go = new GameObject(components[components.Length - 1].Name);
				foreach (Type type in components) { go.AddComponent(type); }
			}
		});
		UIManager.Instance.LoadingScreen.OpenSelf();
		// The loading screen waits for the dictionary, Facebook and the ads, then leaves.
		Engine.RunUntil(() => !(UIManager.Instance.ScreenManager.CurrentScreen is LoadingScreen), 30);
	}

	// Unity's build ships StreamingAssets/dwdictionary.db; here it is made from its SQL source on the first start.
	static void PrepareDictionary() {
		string db = Path.Combine(Application.dataPath, "StreamingAssets", "dwdictionary.db");
		if (File.Exists(db)) { return; }
		string tmp = db + ".tmp";
		using (var connection = new SqliteConnection("Data Source=" + tmp + ";Pooling=False")) {
			connection.Open();
			using (var command = connection.CreateCommand()) {
				command.CommandText = File.ReadAllText(Path.ChangeExtension(db, ".sql"));
				command.ExecuteNonQuery();
			}
		}
		File.Move(tmp, db, true);
	}
}
