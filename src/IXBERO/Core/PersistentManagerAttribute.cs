using System;

namespace IXBERO.Core
{
    /// <summary>
    /// Marks a SingletonMonobehaviour whose object survives scene loads (DontDestroyOnLoad in Awake).
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class PersistentManagerAttribute : Attribute
    {
    }
}
