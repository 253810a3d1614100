// Stand-in for UnityEngine.Resources (Unity engine): text files from the copied src/Resources folder, other assets from a host registry.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    /// <summary>
    /// Loads assets by path. An asset the host registered under the path wins; otherwise a file
    /// "Resources/&lt;path&gt;" next to the program, with extension .txt, .json, .csv or .bytes, is
    /// returned as a <see cref="TextAsset"/>; otherwise null.
    /// </summary>
    public static class Resources
    {
        private static readonly string[] TextExtensions = { ".txt", ".json", ".csv", ".bytes" };
        private static readonly Dictionary<string, Object> Registered = new Dictionary<string, Object>(StringComparer.Ordinal);

        public static Object Load(string path)
        {
            Object asset;
            if (Registered.TryGetValue(path, out asset))
            {
                return asset;
            }
            string basePath = Path.Combine(AppContext.BaseDirectory, "Resources", path);
            foreach (string extension in TextExtensions)
            {
                if (File.Exists(basePath + extension))
                {
                    TextAsset text = new TextAsset(File.ReadAllBytes(basePath + extension));
                    text.name = Path.GetFileName(path);
                    return text;
                }
            }
            return null;
        }

        /// <summary>
        /// Not Unity's: the host registers an asset (a prefab, a sprite) that Load returns for this
        /// path. Registering null removes the entry.
        /// </summary>
        public static void Register(string path, Object asset)
        {
            if (asset == null)
            {
                Registered.Remove(path);
            }
            else
            {
                Registered[path] = asset;
            }
        }
    }
}
