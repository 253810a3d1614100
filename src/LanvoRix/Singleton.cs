namespace LanvoRix
{
    /// <summary>
    /// A plain C# object created on first use of Instance and kept for the rest of the process.
    /// </summary>
    public class Singleton<T> where T : class, new()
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
    }
}
