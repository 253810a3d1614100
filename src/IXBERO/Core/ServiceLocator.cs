using System;
using System.Collections.Generic;

namespace IXBERO.Core
{
    /// <summary>
    /// A registry of services keyed by the type they are registered as; a later registration of
    /// the same type replaces the earlier one.
    /// </summary>
    public static class ServiceLocator
    {
        private static readonly Dictionary<Type, object> _services = new Dictionary<Type, object>();

        public static void RegistorServiceObject<T>(T service)
        {
            _services[typeof(T)] = service;
        }

        /// <summary>
        /// Null when nothing is registered as T.
        /// </summary>
        public static T Find<T>() where T : class
        {
            object service;
            _services.TryGetValue(typeof(T), out service);
            return service as T;
        }
    }
}
