using TMPro;
using UnityEngine;

using animeTMPro = DigitalRubyShared.AnimateTMProRotationScript;

using MivoNor.Audio;
using MivoNor.UI;
using MivoNor.Utils;

/// <summary>
/// Shows the score, goal and best words after a failed level.
/// </summary>
public class FailLevelModal : UIModal
{
	#region Fields

	#region Word Achievement References

	[Header("Word Achievement References")]
	// Reference the label that will define the highest scoring word.
	[SerializeField] TMP_Text highestScoringWordText;

	// Reference the label that will define the highest score.
	[SerializeField] TMP_Text highestScoreText;

	// Reference the label that will define the longest word.
	[SerializeField] TMP_Text longestWordText;

	// Reference the label that will define the total words found.
	[SerializeField] TMP_Text totalWordsText;

	#endregion

	// The Score label.
	[SerializeField] TMP_Text scoreText;

	// The goal label.
	[SerializeField] TMP_Text goalScoreText;

	#endregion

	#region Methods

	/// <summary>
	/// All values are shown as given, and there is no check on score against goal.
	/// </summary>
	public void FailLevel(int score, int goal, string highestScoringWord, int highestWordScore, string longestWord, int totalWords)
	{
		// The modal opens before the labels are filled.
		OpenSelf();

		// Word Achievements.
		highestScoringWordText.text = highestScoringWord;
		// The number values are turned into text with ToString, so the display depends on the
		// current culture.
		highestScoreText.text = highestWordScore.ToString();
		longestWordText.text = longestWord;
		totalWordsText.text = totalWords.ToString();
		scoreText.text = score.ToString();
		goalScoreText.text = goal.ToString();
	}

	#endregion
}
