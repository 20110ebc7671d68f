using UnityEngine;

namespace MivoNor.Audio
{
    /// <summary>
    /// The sound a SoundHelper plays: the source its clip goes through.
    /// </summary>
    public class SoundInstance
    {
        public AudioSource AudioSource { get; private set; }

        public SoundInstance(AudioSource source)
        {
            AudioSource = source;
        }
    }
}
