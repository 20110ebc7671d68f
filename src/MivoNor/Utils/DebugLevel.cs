namespace MivoNor.Utils
{
    /// <summary>
    /// Core's debugging level; None (the default) turns it off.
    /// </summary>
    public enum DebugLevel
    {
        None
    }
}
