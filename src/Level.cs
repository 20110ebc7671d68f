/*
 * Wraps one LevelData asset with its topic and position, and keeps the player's progress in a
 * LevelSaveData object that Load and Save turn to and from JSON. Most properties read straight
 * through to the asset. Score, stars, moves remaining and the complete, skipped and locked flags
 * instead read and write the save object. Helpers turn the asset's tile text into a boolean grid,
 * map a score to stars and look up special-tile spawn chances from its curves.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

public class Level
{
	private LevelData	data;
	private Topic		topic;
	private int			levelNumber;

	[System.Serializable]
	public class LevelSaveData 
	{
		/// <summary>
		/// The short JSON keys are the saved format. Renaming one makes older saves lose that
		/// value, which then falls back to its field default. The bools go through the BoolToInt
		/// converter.
		/// </summary>
		[JsonProperty("IS")]
		[JsonConverter(typeof(BoolToInt))]
		public bool	isSkipped;

		[JsonProperty("IC")]
		[JsonConverter(typeof(BoolToInt))]
		public bool	isComplete;

		[JsonProperty("HS")]
		public int	highScore;

		[JsonProperty("SA")]
		public int	starsAchieved;

		/// <summary>
		/// A level with no saved data starts locked, and highestMovesRemaining starts at -1.
		/// </summary>
		[JsonProperty("IL")]
		[JsonConverter(typeof(BoolToInt))]
		public bool	isLocked			= true;

		[JsonProperty("HMR")]
		public int highestMovesRemaining	= -1;
	};

	private LevelSaveData levelSaveData = new LevelSaveData();

	public Level( Topic _topic, LevelData _levelData, int _levelNumber )
	{
		topic		= _topic;
		data		= _levelData;
		levelNumber	= _levelNumber;
	}

	#region -------------------- Properties


	public Topic Topic
	{
		get { return topic; }
		set { topic = value; }
	}

	public int LevelNumber
	{
		get { return levelNumber; }
	}

	public LevelData Data
	{
		get { return data; }
	}

	public GridSize GridSize
	{
		get { return data.GridSize; }
	}

	public string TileConfiguration
	{
		get { return data.TileConfiguration; }
	}

	public LevelMode Mode
	{
		get { return data.Mode; }
	}

	public int Target
	{
		get { return data.Target; }
	}

	public List<string>	TargetWords
	{
		get { return data.TargetWords; }
	}

	public int TargetWordLength
	{
		get { return data.TargetWordLength; }
	}

	public int[] StarTargets
	{
		get { return data.StarScoreTargets; }
	}

	public int Moves
	{
		get { return data.Moves; }
	}

	public int Time
	{
		get { return data.Time; }
	}

	public List<List<char>> SpecialGridLayout
	{
		get { return data.SpecialGridLayout; }
	}

	public int BuddyTileProximity
	{
		get { return data.BuddyTileProximity; }
	}

	public int DWSpawnCount
	{
		get { return data.DWSpawnCount; }
	}

	public int TWSpawnCount
	{
		get { return data.TWSpawnCount; }
	}

	public int HighScore
	{
		get { return levelSaveData.highScore; }
		set { levelSaveData.highScore = value; }
	}

	public int StarsAchieved
	{
		get { return levelSaveData.starsAchieved; }
		set { levelSaveData.starsAchieved = value; }
	}

	public int HighestMovesRemaining
	{
		get { return levelSaveData.highestMovesRemaining; }
		set { levelSaveData.highestMovesRemaining = value; }
	}

	public bool IsComplete
	{
		get { return levelSaveData.isComplete; }
		set { levelSaveData.isComplete = value; }
	}

	public bool IsSkipped
	{
		get { return levelSaveData.isSkipped; }
		set { levelSaveData.isSkipped = value; }
	}

	public bool IsLocked
	{
		get { return levelSaveData.isLocked; }
		set { levelSaveData.isLocked = value; }
	}

	#endregion

	public void Load( string saveData )
	{
		// Replaces the whole save object rather than merging, so any progress set before this call
		// is lost.
		levelSaveData = JsonConvert.DeserializeObject<LevelSaveData>(saveData);
	}

	public string Save()
	{
		return JsonConvert.SerializeObject(levelSaveData);
	}

	public void Unlock()
	{
		levelSaveData.isLocked = false;
	}

	public int GetStarCount( int score )
	{
		// Tiers are checked from highest down and need at least three ascending targets. With the
		// default 50, 100 and 200, a score of 120 fails 200, passes 100 and returns 2, while 40
		// returns 0.
		if ( score >= StarTargets[2] )
		{
			return 3;
		}
		else if ( score >= StarTargets[1] )
		{
			return 2;
		}
		else if ( score >= StarTargets[0] )
		{
			return 1;
		}

		return 0;
	}

	public float GetSpawnChance( TileType tileType, int wordLength )
	{
		switch (tileType)
		{
		case TileType.DoubleWord:
			// Bonus tiles use the word length as the curve's x value, so a five-letter word
			// evaluates the curve at 5.
			return data.SpecialTileSpawningData.DoubleWordBonusCurve.Evaluate(wordLength);
		case TileType.TripleWord:
			return data.SpecialTileSpawningData.TripleWordBonusCurve.Evaluate(wordLength);
		default:
			return 0.0f;
		}
	}

	/// <summary>
	/// Threat tiles evaluate their curve at the level's completion, and any other tile type gets
	/// zero chance.
	/// </summary>
	public float GetSpawnChance( TileType tileType, float completion )
	{
		switch (tileType)
		{
		case TileType.Bomb:
			return data.SpecialTileSpawningData.BombSpawnCurve.Evaluate(completion);
		case TileType.Fire:
			return data.SpecialTileSpawningData.FireSpawnCurve.Evaluate(completion);
		case TileType.Ice:
			return data.SpecialTileSpawningData.IceSpawnCurve.Evaluate(completion);
		default:
			return 0.0f;
		}
	}

	/*
	 * Get a matrix of booleans representing an active (true) vs inactive (false) tile.
	 */
	public bool[,] GetTileConfiguration()
	{
		int			GRID_SIZE		= GetGridSizeValue();
		bool[,]		config			= new bool[GRID_SIZE,GRID_SIZE];
		string[]	lineByLineConfig= TileConfiguration.Split('\n');

		for (int i = 0; i < GRID_SIZE; ++i)
		{
			for (int j = 0; j < GRID_SIZE; ++j)
			{
				// The character 'o' marks an active tile. Only the first GRID_SIZE characters of
				// the first GRID_SIZE lines are read, so the trailing '\r' left by splitting on
				// '\n' is ignored. A 4 by 4 level on the default 8 by 8 text uses only the
				// top-left block, and text with fewer or shorter lines throws.
				config[i,j] = lineByLineConfig[i][j] == 'o';
			}
		}

		return config;
	}

	public int GetGridSizeValue()
	{
		switch (this.GridSize)
		{
			case GridSize.FourByFour:
				return 4;
			case GridSize.FiveByFive:
				return 5;
			case GridSize.SixBySix:
				return 6;
			case GridSize.SevenBySeven:
				return 7;
			case GridSize.EightByEight:
				return 8;
			default:
				// Unknown sizes fall back to 4.
				return 4;
		}
	}
}
