namespace MivoNor.LexicalSage
{
    /// <summary>
    /// Six files import this namespace and use none of its types; this holds it open.
    /// </summary>
    internal static class LexicalSage
    {
    }
}
