// Stand-in for AOT.MonoPInvokeCallbackAttribute (Unity/Mono AOT): marks a static method that native code calls back.
using System;

namespace AOT
{
    /// <summary>Marks a method as a native callback of the given delegate type. Nothing reads it here.</summary>
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class MonoPInvokeCallbackAttribute : Attribute
    {
        public MonoPInvokeCallbackAttribute(Type type)
        {
            DelegateType = type;
        }

        public Type DelegateType { get; }
    }
}
