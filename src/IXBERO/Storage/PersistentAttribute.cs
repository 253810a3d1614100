using System;

namespace IXBERO.Storage
{
    /// <summary>
    /// Marks a field that StatefulSingleton saves and loads under its storage key.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class PersistentAttribute : Attribute
    {
    }
}
