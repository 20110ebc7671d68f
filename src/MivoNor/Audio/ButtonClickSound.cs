/*
 * Wires the sibling Button's click event to the sibling SoundHelper's Play in Awake, so every
 * click plays that sound.
 */
using UnityEngine;
using UnityEngine.UI;

namespace MivoNor.Audio
{
    [RequireComponent(typeof(SoundHelper))]
    [RequireComponent(typeof(Button))]
    public class ButtonClickSound : MonoBehaviour
    {
        private void Awake()
        {
            SoundHelper soundHelper = GetComponent<SoundHelper>();
            Button button = GetComponent<Button>();

            button.onClick.AddListener(soundHelper.Play);
        }
    }

}
