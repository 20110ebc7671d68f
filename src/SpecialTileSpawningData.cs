/*
 * Groups the probability curves that decide when special tiles appear, read through
 * Level.GetSpawnChance. The double and triple word curves are evaluated at the length of the word
 * just spelled. The bomb, fire and ice curves are evaluated at the level's completion.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "_SpawnData", menuName = "Owls and Vowels/SpecialTileSpawningData", order = 2)]
public class SpecialTileSpawningData : ScriptableObject
{
	[Header("Bonus Tiles")]
	[Tooltip("X-axis is number of letters in the word, Y-axis is % spawn chance evaluated PER TILE (i.e. can spawn more than 1 per word spelled).")]
	[SerializeField] AnimationCurve		doubleWordBonusCurve;
	[Tooltip("X-axis is number of letters in the word, Y-axis is % spawn chance evaluated PER TILE (i.e. can spawn more than 1 per word spelled).")]
	[SerializeField] AnimationCurve		tripleWordBonusCurve;

	[Header("Threat Tiles")]
	[Tooltip("X-axis is level COMPLETION (% of moves or time of total), Y-axis is spawn chance valuated PER TILE (i.e. can spawn more than 1 per word spelled).")]
	[SerializeField] AnimationCurve		bombSpawnCurve;
	/// <summary>
	/// Fire and ice have no tooltip but are evaluated the same way as the bomb curve.
	/// </summary>
	[SerializeField] AnimationCurve		fireSpawnCurve;
	[SerializeField] AnimationCurve		iceSpawnCurve;

	public AnimationCurve DoubleWordBonusCurve
	{
		get { return doubleWordBonusCurve; }
	}

	public AnimationCurve TripleWordBonusCurve
	{
		get { return tripleWordBonusCurve; }
	}

	public AnimationCurve BombSpawnCurve
	{
		get { return bombSpawnCurve; }
	}

	public AnimationCurve FireSpawnCurve
	{
		get { return fireSpawnCurve; }
	}

	public AnimationCurve IceSpawnCurve
	{
		get { return iceSpawnCurve; }
	}
}
