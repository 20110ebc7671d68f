using UnityEngine;

namespace MivoNor.Audio
{
    /// <summary>
    /// Marks a child of an AudioClipCollection as a sound; the child's name is the sound id.
    /// </summary>
    public class AudioClipModule : MonoBehaviour
    {
    }
}
