using System;

namespace MivoNor.Audio
{
    /// <summary>
    /// An entry of an AudioClipDatabase.
    /// </summary>
    [Serializable]
    public class AudioClipDatabaseItem
    {
    }
}
