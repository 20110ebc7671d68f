/*
 * Presents a newly unlocked character. Load opens the modal, hands the character to the occurrence
 * view and starts a coroutine that flies the character in and then makes it happy. ViewPowers
 * selects the same character and opens the wardrobe.
 */
using System.Collections;

using TMPro;
using UnityEngine;

using MivoNor.Audio;
using MivoNor.UI;

public class CharacterUnlockedModal : UIModal
{
	#region Fields

	[Header("References")]
	[SerializeField] TextMeshProUGUI nameLabel;
	[SerializeField] CharacterOccurance characterOccurance;

	[Header("Sounds")]
	[SerializeField] SoundHelper openSound;

	private Character newCharacter;

	#endregion

	#region Methods

	public void Load( Character character )
	{
		OpenSelf( );

		newCharacter = character;

		characterOccurance.SetNewCharacter( newCharacter );

		nameLabel.text = newCharacter.CharacterName;

		StartCoroutine( CR_OwlEnter( ) );
	}

	public void ViewPowers()
	{
		SaveableSingleton<CharacterManager>.Instance.SetSpecificCharacter( newCharacter );
		UIManager.Instance.WardrobeModal.OpenSelf( );
	}

	private IEnumerator CR_OwlEnter( )
	{
		// The occurrence view fills CurrentCharacter later, so nothing can be animated before it
		// is non-null.
		yield return new WaitUntil( ( ) => { return characterOccurance.CurrentCharacter != null; } );

		openSound.Play( );

		characterOccurance.EnableCharacter( );

		characterOccurance.CurrentCharacter.Animator.SetTrigger( "TrigFlyInFromSide" );

		// The trigger only changes state on a later animator update. Waiting to enter the state
		// first keeps the next WaitWhile from passing at once.
		yield return new WaitUntil( ( ) => { return characterOccurance.CurrentCharacter.Animator.GetCurrentAnimatorStateInfo( 0 ).IsName( "OwlbertFlyInFromSide" ); } );

		yield return new WaitWhile( ( ) => { return characterOccurance.CurrentCharacter.Animator.GetCurrentAnimatorStateInfo( 0 ).IsName( "OwlbertFlyInFromSide" ); } );

		characterOccurance.CurrentCharacter.Animator.SetBool( "BoolIsHappy", true );
	}

	#endregion
}
