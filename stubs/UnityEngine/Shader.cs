// Stand-in for UnityEngine.Shader (Unity engine): a named placeholder; nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Shader : Object
    {
        private static readonly Dictionary<string, Shader> Shaders = new Dictionary<string, Shader>();

        /// <summary>The shader of that name; the same placeholder each time for the same name.</summary>
        public static Shader Find(string name)
        {
            lock (Shaders)
            {
                Shader shader;
                if (!Shaders.TryGetValue(name, out shader))
                {
                    shader = new Shader();
                    shader.name = name;
                    Shaders[name] = shader;
                }
                return shader;
            }
        }
    }
}
