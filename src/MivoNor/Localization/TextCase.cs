namespace MivoNor.Localization
{
    /// <summary>
    /// How TextLocalizer cases its text; None (the default) leaves it as written.
    /// </summary>
    public enum TextCase
    {
        None,
        Lower,
        Upper
    }
}
