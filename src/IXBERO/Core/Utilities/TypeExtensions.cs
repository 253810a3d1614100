using System;

namespace IXBERO.Core.Utilities
{
    public static class TypeExtensions
    {
        /// <summary>
        /// The type to ask reflection questions of (IsAssignableFrom); on desktop .NET that is the
        /// type itself.
        /// </summary>
        public static Type GetCompatibleTypeInfo(this Type type)
        {
            return type;
        }
    }
}
