/*
 * Asks whether to leave a running game. Show marks the game as not in progress, opens the modal
 * and flies the character in, then sets it dejected. ResumeGame and ExitGame both clear that
 * dejected flag; resuming also marks the game in progress again and closes the modal.
 */
using System.Collections;

using UnityEngine;

using MivoNor.Audio;
using MivoNor.UI;
using MivoNor.Utils;

public class ExitGameModal : UIModal
{
	[Header("References")]
	[SerializeField] CharacterOccurance characterOccurance;

	public void Show()
	{
		SaveableSingleton<GameManager>.Instance.IsInGame = false;

		OpenSelf(true);

		StartCoroutine(CR_OwlbertEnter());
	}

	public void ResumeGame()
	{
		SaveableSingleton<GameManager>.Instance.IsInGame = true;

		characterOccurance.CurrentCharacter.Animator.SetBool("BoolIsDejected", false);

		UIManager.Instance.ExitGameModal.CloseSelf();

		UIManager.Instance.InGameScreen.MoveOwl(false);
	}

	public void ExitGame()
	{
		characterOccurance.CurrentCharacter.Animator.SetBool("BoolIsDejected", false);

		UIManager.Instance.InGameScreen.ConfirmExitGame();
	}

	private IEnumerator CR_OwlbertEnter()
	{
		yield return new WaitUntil(() => { return characterOccurance.CurrentCharacter != null; }); // Wait until model assigns character...

		characterOccurance.CurrentCharacter.Animator.SetTrigger("TrigFlyInFromSide");

		// Waiting first for the fly-in state to begin, then for it to end, keeps the dejected pose
		// from being set before the entry animation has played.
		yield return new WaitUntil(() => { return characterOccurance.CurrentCharacter.Animator.GetCurrentAnimatorStateInfo(0).IsName("OwlbertFlyInFromSide"); });

		yield return new WaitWhile(() => { return characterOccurance.CurrentCharacter.Animator.GetCurrentAnimatorStateInfo(0).IsName("OwlbertFlyInFromSide"); });

		characterOccurance.CurrentCharacter.Animator.SetBool("BoolIsDejected", true);
	}
}
