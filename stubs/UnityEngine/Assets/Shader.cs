// Stand-in for Unity's Shader (UnityEngine): a shader known by name; Find gives the same one for the same name.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Shader : Object
    {
        private static readonly Dictionary<string, Shader> _shaders = new Dictionary<string, Shader>();

        internal Shader()
        {
        }

        public static Shader Find(string name)
        {
            lock (_shaders)
            {
                Shader shader;
                if (!_shaders.TryGetValue(name, out shader))
                {
                    shader = new Shader();
                    shader.name = name;
                    _shaders[name] = shader;
                }
                return shader;
            }
        }
    }
}
