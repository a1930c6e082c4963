// Stand-in for Unity's Material and Shader: a named shader and a per-material property/keyword store.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Shader : Object
    {
        private static readonly Dictionary<string, Shader> s_shaders = new Dictionary<string, Shader>();
        private static readonly Dictionary<string, int> s_ids = new Dictionary<string, int>();

        private Shader() { }

        /// <summary>Every name stands for a shader in the build: the same name gives the same Shader.</summary>
        public static Shader Find(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            lock (s_shaders)
            {
                // Never null for a non-empty name, unlike Unity's Find, which returns null for a
                // shader that is not in the build.
                if (!s_shaders.TryGetValue(name, out var s) || s == null) s_shaders[name] = s = new Shader { name = name };
                return s;
            }
        }

        public static int PropertyToID(string name)
        {
            lock (s_ids)
            {
                if (!s_ids.TryGetValue(name, out var id)) s_ids[name] = id = s_ids.Count + 1;
                return id;
            }
        }
    }

    /// <summary>Stores what is set on it. The store is copied before the first write after a
    /// memberwise clone (Instantiate), so a clone never changes the original.</summary>
    public class Material : Object
    {
        private Dictionary<int, object> _props = new Dictionary<int, object>();
        private int _owner;

        public Material(Shader shader) { this.shader = shader; _owner = GetInstanceID(); }

        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            renderQueue = source.renderQueue;
            _props = new Dictionary<int, object>(source._props);
            _owner = GetInstanceID();
        }

        public Shader shader { get; set; }
        /// <summary>
        /// Fixed at 2000 whatever the shader; Unity reports the shader's own queue until the
        /// material overrides it.
        /// </summary>
        public int renderQueue { get; set; } = 2000;

        private Dictionary<int, object> Store()
        {
            if (_owner != GetInstanceID()) { _props = new Dictionary<int, object>(_props); _owner = GetInstanceID(); }
            return _props;
        }

        private T Get<T>(int id, T fallback) => _props.TryGetValue(id, out var v) && v is T t ? t : fallback;

        public void SetColor(string name, Color value) => Store()[Shader.PropertyToID(name)] = value;
        public void SetColor(int nameID, Color value) => Store()[nameID] = value;
        public Color GetColor(string name) => Get(Shader.PropertyToID(name), default(Color));
        public Color GetColor(int nameID) => Get(nameID, default(Color));
        public void SetFloat(string name, float value) => Store()[Shader.PropertyToID(name)] = value;
        public void SetFloat(int nameID, float value) => Store()[nameID] = value;
        public float GetFloat(string name) => Get(Shader.PropertyToID(name), 0f);
        public float GetFloat(int nameID) => Get(nameID, 0f);
        public void SetInt(string name, int value) => SetFloat(name, value);
        public int GetInt(string name) => (int)GetFloat(name);
        public void SetTexture(string name, Texture value) => Store()[Shader.PropertyToID(name)] = value;
        public void SetTexture(int nameID, Texture value) => Store()[nameID] = value;
        public Texture GetTexture(string name) => Get<Texture>(Shader.PropertyToID(name), null);
        public Texture GetTexture(int nameID) => Get<Texture>(nameID, null);

        /// <summary>
        /// Always "_Color"; Unity uses the property the shader marks [MainColor] when there is one.
        /// </summary>
        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
    }
}
