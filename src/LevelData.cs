/*
 * Stores a level's editable settings as an asset: grid size, mode, spawn settings, goals, star
 * thresholds and two text layouts. ShowIf attributes tie several fields to the mode, so the
 * inspector only shows the goals that mode uses. The special layout text is parsed on first read
 * into rows of characters, which are cached for later reads.
 */
using System.Collections.Generic;
using NaughtyAttributes;
using UnityEngine;

[CreateAssetMenu(fileName = "L000 (LevelType)", menuName = "Owls and Vowels/LevelData", order = 2)]
public class LevelData : ScriptableObject
{
	[Header("Level Settings")]
	[SerializeField] GridSize			gridSize;
	[SerializeField] [TextArea(2, 5)]	string						specialGridLayout;
	[SerializeField]					LevelMode					mode;

	[Header("Tile Configuration")]
	[SerializeField] SpecialTileSpawningData specialTileSpawningData;
	[SerializeField] int initialDWSpawnCount;
	[SerializeField] int initialTWSpawnCount;

	[Header("Goals / Objectives")]
	[ShowIf("IsNotTimed")]
	[SerializeField] int						moves;
	[Header("Goals / Objectives")]
	[ShowIf("IsTimed")]
	[SerializeField] int						time;
	[ShowIf("IsWordLength")]
	[SerializeField] int						targetWordLength;
	[SerializeField]					int						target;

	private List<List<char>>	gridLayout;

	/// <summary>
	/// Each line is one grid row, with 'o' marking an active tile; Level.GetTileConfiguration reads
	/// this text.
	/// </summary>
	[SerializeField] [TextArea(2, 8)]
	string										tileConfiguration = 
		"oooooooo\r\n" +
		"oooooooo\r\n" +
		"oooooooo\r\n" +
		"oooooooo\r\n" +
		"oooooooo\r\n" +
		"oooooooo\r\n" +
		"oooooooo\r\n" +
		"oooooooo";

	/// <summary>
	/// Star thresholds in ascending order. The Star1 to Star3 properties and star counting read
	/// entries 0 to 2.
	/// </summary>
	[SerializeField]					int[]					starScoreTargets = new int[]{50,100,200};

	[ShowIf("IsHangman")]
	[SerializeField]					List<string>			targetWords = new List<string>();

	[ShowIf("IsBuddy")]
	[SerializeField]					int						buddyProximity = 2;

	public GridSize GridSize
	{
		get { return gridSize; }
	}

	public string TileConfiguration
	{
		get { return tileConfiguration; }
	}

	public LevelMode Mode
	{
		get { return mode; }
	}

	public int Moves
	{
		get { return moves; }
	}

	public int[] StarScoreTargets
	{
		get { return starScoreTargets; }
	}

	public int Star1ScoreTarget
	{
		get { return starScoreTargets[0]; }
	}

	public int Star2ScoreTarget
	{
		get { return starScoreTargets[1]; }
	}

	public int Star3ScoreTarget
	{
		get { return starScoreTargets[2]; }
	}

	public int DWSpawnCount
	{
		get { return initialDWSpawnCount; }
	}

	public int TWSpawnCount
	{
		get { return initialTWSpawnCount; }
	}

	public int Time
	{
		get { return time; }
	}

	public int Target
	{
		get 
		{ 
			// In Hangman mode the goal is the number of target words, so the target field is
			// ignored.
			if ( mode == LevelMode.Hangman )
			{
				return targetWords.Count;
			}

			return target; 
		}
	}

	public List<string>	TargetWords
	{
		get { return targetWords; }
	}

	public int TargetWordLength
	{
		get { return targetWordLength; }
	}

	public int BuddyTileProximity
	{
		get { return buddyProximity; }
	}

	public SpecialTileSpawningData SpecialTileSpawningData
	{
		get { return specialTileSpawningData; }
	}

	public List<List<char>> SpecialGridLayout
	{
		get
		{
			// Lazy init
			if ( gridLayout == null )
			{
				// The cached list is never rebuilt, so changes to the layout text after the first
				// read are not seen.
				gridLayout = new List< List<char> >();

				string[] lines = specialGridLayout.Split('\n');

				foreach ( var line in lines )
				{
					// Blank lines, including ones holding only '\r', are skipped. Kept lines are
					// uppercased and stripped of line-break characters.
					if ( string.IsNullOrEmpty(line.TrimEnd('\r')) )	continue;

					string cleanLine = line.ToUpper();
					cleanLine  = cleanLine.Replace("\r", string.Empty).Replace("\n", string.Empty);

					var row = new List<char>();

					foreach (var letter in cleanLine)
					{
						row.Add(letter);
					}

					row.Reverse(); // row's layout starts from the bottom left of file.

					gridLayout.Add(row);
				}

				// Fewer than four non-blank rows counts as no layout, and an empty list is
				// returned and cached.
				if ( gridLayout.Count < 4 )
				{
					// invalid
					gridLayout.Clear();
				}
			}

			return gridLayout;
		}
	}

	bool IsTimed()
	{
		return mode == LevelMode.TimeTrial;
	}

	bool IsNotTimed()
	{
		return mode != LevelMode.TimeTrial;
	}

	bool IsWordLength()
	{
		return mode == LevelMode.WordLength;
	}

	bool IsHangman()
	{
		return mode == LevelMode.Hangman;
	}

	bool IsBuddy()
	{
		return mode == LevelMode.BuddyTiles;
	}
	
}
