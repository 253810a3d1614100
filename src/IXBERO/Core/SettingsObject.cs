using System.Collections.Generic;

namespace IXBERO.Core
{
    /// <summary>
    /// Settings that the game's server can set: each value is read from the web-service settings,
    /// or is the default while the server has none.
    /// </summary>
    public abstract class SettingsObject<T> where T : SettingsObject<T>, new()
    {
        private static T _instance;

        public static T Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new T();
                }
                return _instance;
            }
        }

        /// <summary>
        /// The keys this object reads.
        /// </summary>
        public abstract List<string> GetKeys();

        protected string GetSetting(string key, string defaultValue)
        {
            IGameInterface gameInterface = ServiceLocator.Find<IGameInterface>();
            Dictionary<string, string> settings = gameInterface != null ? gameInterface.GetServerSettings() : null;

            string value;
            if (settings != null && settings.TryGetValue(key, out value) && value != null)
            {
                return value;
            }
            return defaultValue;
        }
    }
}
