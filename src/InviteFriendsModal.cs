/*
 * Holds only serialized references for a friend invite list: a container, a count label and an
 * item prefab.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

using MivoNor.Audio;
using MivoNor.UI;

public class InviteFriendsModal : UIModal
{
	#region Fields

	[Header("Elements")]
	[SerializeField] RectTransform inviteFriendListContainer;

	[SerializeField] TextMeshProUGUI friendCountLabel;

	[Header("References")]
	[SerializeField] GameObject friendListItemPrefab;

	#endregion
}
