// Stand-in for UnityEngine.Shader, Material and MaterialPropertyBlock: named shaders, property IDs and
// the property values and keywords the code sets and reads (no rendering).
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Shader : Object
    {
        static readonly Dictionary<string, Shader> s_Shaders = new Dictionary<string, Shader>();
        static readonly Dictionary<string, int> s_Ids = new Dictionary<string, int>();

        Shader() { }
        /// <summary>The shader of that name (one instance a name; every name is taken as part of the build).</summary>
        public static Shader Find(string name)
        {
            // Any name gives a shader here, made on first request and reused after. Unity's
            // Shader.Find returns null for a shader it cannot find.
            if (!s_Shaders.TryGetValue(name, out var shader)) s_Shaders[name] = shader = new Shader { name = name };
            return shader;
        }
        /// <summary>A stable ID for a property name for the whole run.</summary>
        public static int PropertyToID(string name)
        {
            if (!s_Ids.TryGetValue(name, out var id)) s_Ids[name] = id = s_Ids.Count + 1;
            return id;
        }
    }

    /// <summary>Property values by ID, in lists so that Instantiate's field copy clones them.</summary>
    internal sealed class ShaderValues
    {
        List<int> m_Ids = new List<int>();
        List<object> m_Values = new List<object>();

        public bool isEmpty => m_Ids.Count == 0;
        public void Set(int id, object value)
        {
            var i = m_Ids.IndexOf(id);
            if (i >= 0) m_Values[i] = value;
            else { m_Ids.Add(id); m_Values.Add(value); }
        }
        public object Get(int id) { var i = m_Ids.IndexOf(id); return i < 0 ? null : m_Values[i]; }
        public float Float(int id) => Get(id) is float f ? f : 0f;
        public Color Color(int id) => Get(id) is Color c ? c : default;
        public void Clear() { m_Ids.Clear(); m_Values.Clear(); }
        public void CopyFrom(ShaderValues other)
        {
            Clear();
            if (other == null) return;
            m_Ids.AddRange(other.m_Ids);
            m_Values.AddRange(other.m_Values);
        }
    }

    public class Material : Object
    {
        internal ShaderValues m_Values = new ShaderValues();
        List<string> m_Keywords = new List<string>();

        Material() { }
        public Material(Shader shader) { this.shader = shader; }
        /// <summary>A copy of the source's shader, values and keywords.</summary>
        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            m_Values.CopyFrom(source.m_Values);
            m_Keywords.AddRange(source.m_Keywords);
        }

        public Shader shader { get; set; }
        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }

        /// <summary>Ints are kept as floats, as Unity does.</summary>
        public void SetInt(string name, int value) => SetFloat(name, value);
        public void SetInt(int nameID, int value) => SetFloat(nameID, value);
        public int GetInt(string name) => (int)GetFloat(name);
        public int GetInt(int nameID) => (int)GetFloat(nameID);
        public void SetFloat(string name, float value) => SetFloat(Shader.PropertyToID(name), value);
        public void SetFloat(int nameID, float value) => m_Values.Set(nameID, value);
        public float GetFloat(string name) => GetFloat(Shader.PropertyToID(name));
        public float GetFloat(int nameID) => m_Values.Float(nameID);
        public void SetColor(string name, Color value) => SetColor(Shader.PropertyToID(name), value);
        public void SetColor(int nameID, Color value) => m_Values.Set(nameID, value);
        public Color GetColor(string name) => GetColor(Shader.PropertyToID(name));
        public Color GetColor(int nameID) => m_Values.Color(nameID);

        public void EnableKeyword(string keyword) { if (!m_Keywords.Contains(keyword)) m_Keywords.Add(keyword); }
        public void DisableKeyword(string keyword) => m_Keywords.Remove(keyword);
    }

    public sealed class MaterialPropertyBlock
    {
        internal readonly ShaderValues m_Values = new ShaderValues();

        public bool isEmpty => m_Values.isEmpty;
        public void Clear() => m_Values.Clear();
        public void SetFloat(string name, float value) => m_Values.Set(Shader.PropertyToID(name), value);
        public void SetFloat(int nameID, float value) => m_Values.Set(nameID, value);
        public float GetFloat(string name) => m_Values.Float(Shader.PropertyToID(name));
        public float GetFloat(int nameID) => m_Values.Float(nameID);
        public void SetColor(string name, Color value) => m_Values.Set(Shader.PropertyToID(name), value);
        public void SetColor(int nameID, Color value) => m_Values.Set(nameID, value);
        public Color GetColor(string name) => m_Values.Color(Shader.PropertyToID(name));
        public Color GetColor(int nameID) => m_Values.Color(nameID);
    }
}
