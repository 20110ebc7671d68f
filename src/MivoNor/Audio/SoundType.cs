/*
 * The three mixer groups that AudioEngine mutes and hands out by type.
 */
namespace MivoNor.Audio
{
    public enum SoundType
    {
        Sfx,
        Music,
        Ambience
    }
}
