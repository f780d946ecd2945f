// Stand-in for UnityEngine.Renderer, MeshRenderer and SkinnedMeshRenderer: the materials (with Unity's
// per-renderer instance on first `material` access) and property blocks; nothing is drawn.
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public class Renderer : Component
    {
        // Which renderer made a material instance; kept outside the fields so that copies do not share it.
        static readonly ConditionalWeakTable<Material, Renderer> s_InstanceOwner = new ConditionalWeakTable<Material, Renderer>();

        Material[] m_Materials = new Material[0];
        // Property blocks: [0] the whole renderer, [i + 1] material slot i.
        List<ShaderValues> m_Blocks = new List<ShaderValues>();

        public bool enabled { get; set; } = true;

        public Material sharedMaterial
        {
            get => m_Materials.Length > 0 ? m_Materials[0] : null;
            set { if (m_Materials.Length == 0) m_Materials = new Material[1]; m_Materials[0] = value; }
        }
        public Material[] sharedMaterials { get => (Material[])m_Materials.Clone(); set => m_Materials = (Material[])(value ?? new Material[0]).Clone(); }

        /// <summary>This renderer's own copy of its first material, made on first access, as Unity does.</summary>
        public Material material { get => Instance(0); set => sharedMaterial = value; }
        public Material[] materials
        {
            get { for (int i = 0; i < m_Materials.Length; i++) Instance(i); return sharedMaterials; }
            set => sharedMaterials = value;
        }
        public void GetMaterials(List<Material> m) { m.Clear(); m.AddRange(materials); }

        Material Instance(int i)
        {
            if (i >= m_Materials.Length || m_Materials[i] == null) return null;
            var shared = m_Materials[i];
            if (s_InstanceOwner.TryGetValue(shared, out var owner) && ReferenceEquals(owner, this)) return shared;
            var copy = new Material(shared) { name = shared.name + " (Instance)" };
            s_InstanceOwner.AddOrUpdate(copy, this);
            return m_Materials[i] = copy;
        }

        ShaderValues Block(int slot)
        {
            while (m_Blocks.Count <= slot) m_Blocks.Add(new ShaderValues());
            return m_Blocks[slot];
        }
        /// <summary>Copies the block's values into the renderer (null clears them).</summary>
        public void SetPropertyBlock(MaterialPropertyBlock properties) => Block(0).CopyFrom(properties?.m_Values);
        public void SetPropertyBlock(MaterialPropertyBlock properties, int materialIndex) => Block(materialIndex + 1).CopyFrom(properties?.m_Values);
        /// <summary>Replaces the block's values with the renderer's.</summary>
        public void GetPropertyBlock(MaterialPropertyBlock dest) => dest.m_Values.CopyFrom(Block(0));
        public void GetPropertyBlock(MaterialPropertyBlock dest, int materialIndex) => dest.m_Values.CopyFrom(Block(materialIndex + 1));
    }

    public class MeshRenderer : Renderer { }

    public class SkinnedMeshRenderer : Renderer { }
}
