using System;

namespace MivoNor.Utils
{
    /// <summary>
    /// Marks a serialized field as shown but not editable in the inspector; it changes nothing at run time.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = false)]
    public class ReadOnlyAttribute : Attribute { }
}
