/*
 * Pays out the end-of-level bonus: Init works out a coin amount from the moves left and the
 * previous best, keeps it in coins and opens the modal, and CollectCoins later grants that same
 * amount, reports it to analytics and leaves the game screen.
 */
using TMPro;
using UnityEngine;

using MivoNor.Audio;
using MivoNor.UI;
using MivoNor.Utils;

public class BonusTimeModal : UIModal
{
	#region Fields

	[Header("Elements")]
	[SerializeField] TextMeshProUGUI subtitleText;
	[SerializeField] TextMeshProUGUI previousBestText;
	[SerializeField] TextMeshProUGUI coinsText;

	private int coins;

	#endregion

	#region Methods

	public void Init( int movesLeft, int prevBest, int score )
	{
		Init( );

		subtitleText.text = "You finished the level with " + movesLeft + " moves remaining!";

		// A prevBest of -1 means no earlier best. For example, 7 moves left over a best of 4 gives
		// 3 coins, and with no best it gives 7.
		if(prevBest > -1) {
			previousBestText.text = "Previous Best: " + prevBest + " moves";

			coins = movesLeft - prevBest;
		}
		else {
			previousBestText.text = string.Empty;

			coins = movesLeft;
		}

		SaveableSingleton<GameManager>.Instance.CurrentLevel.HighestMovesRemaining = movesLeft;

		coinsText.text = string.Format( "Collect {0} {1}", coins, "<sprite name=\"Icon - Coin\">" );

		OpenSelf( );
	}

	public void CollectCoins( )
	{
		SaveableSingleton<GameManager>.Instance.AddCoins( coins );
		
		AnalyticsManager.Instance.VirtualCurrencyReceive( "Coins", coins, "Reward", "BonusTime" );

		UIManager.Instance.InGameScreen.CloseSelf( );

		// Hide in game objects after closing modal.
		SaveableSingleton<GameManager>.Instance.Game.InGameObjects.SetActive( false );
	}

	#endregion
}
