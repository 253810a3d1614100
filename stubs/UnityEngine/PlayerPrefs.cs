// Stand-in for UnityEngine.PlayerPrefs (Unity engine): small saved values, in PlayerPrefs.txt of Engine.DataPath.
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    /// <summary>Written to the file at each change; kept in memory only while no DataPath is set.</summary>
    public static class PlayerPrefs
    {
        /// <summary>
        /// Holds string values in a dictionary read lazily from a tab-separated file under
        /// Engine.DataPath; ints are kept as invariant-culture text.
        /// </summary>
        private static Dictionary<string, string> s_values;

        public static int GetInt(string key, int defaultValue)
        {
            return Values.TryGetValue(key, out string text) && int.TryParse(text, out int value) ? value : defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            SetString(key, value.ToString(System.Globalization.CultureInfo.InvariantCulture));
        }

        public static string GetString(string key, string defaultValue)
        {
            return Values.TryGetValue(key, out string value) ? value : defaultValue;
        }

        public static void SetString(string key, string value)
        {
            Values[key] = value;
            string file = FilePath;
            if (file != null)
            {
                List<string> lines = new List<string>();
                foreach (KeyValuePair<string, string> pair in s_values)
                {
                    lines.Add(pair.Key + "\t" + pair.Value);
                }
                Directory.CreateDirectory(Engine.DataPath);
                // Unlike Unity, which writes to disk on Save or at quit, this stub rewrites the
                // whole file on each set.
                File.WriteAllLines(file, lines);
            }
        }

        /// <summary>Forgets the cache; the values are read from the file again when next needed.</summary>
        internal static void Unload()
        {
            s_values = null;
        }

        private static string FilePath
        {
            get { return string.IsNullOrEmpty(Engine.DataPath) ? null : Path.Combine(Engine.DataPath, "PlayerPrefs.txt"); }
        }

        private static Dictionary<string, string> Values
        {
            get
            {
                if (s_values == null)
                {
                    s_values = new Dictionary<string, string>();
                    string file = FilePath;
                    if (file != null && File.Exists(file))
                    {
                        foreach (string line in File.ReadAllLines(file))
                        {
                            int tab = line.LastIndexOf('\t');
                            if (tab > 0)
                            {
                                s_values[line.Substring(0, tab)] = line.Substring(tab + 1);
                            }
                        }
                    }
                }
                return s_values;
            }
        }
    }
}
