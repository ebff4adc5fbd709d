/*
 * A thread-safe, process-wide service locator keyed by the exact generic type used at
 * registration. Register stores an object, and Get and Has look it up under a single lock.
 */
using System;
using System.Collections.Generic;

namespace BraroVan.Document.Editor
{
    public static class HostServices
    {
        private static readonly Dictionary<Type, object> _map = new Dictionary<Type, object>();
        private static readonly object _gate = new object();

        /// <summary>
        /// A null service is ignored, and registering the same T again replaces the earlier
        /// instance. The key is typeof(T), so something registered as a concrete class cannot be
        /// found through an interface it implements.
        /// </summary>
        public static void Register<T>(T service) where T : class
        {
            if (service == null) return;
            lock (_gate) _map[typeof(T)] = service;
        }

        public static T Get<T>() where T : class
        {
            lock (_gate)
            {
                // Returns null when nothing has been registered under exactly this T.
                return _map.TryGetValue(typeof(T), out var s) ? (T)s : null;
            }
        }

        public static bool Has<T>() where T : class
        {
            lock (_gate) return _map.ContainsKey(typeof(T));
        }
    }
}
