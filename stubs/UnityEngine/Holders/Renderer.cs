// Stand-in for the Unity engine (UnityEngine): renderers, materials and shaders as plain holders of their values
// (nothing is drawn).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Renderer : Component
    {
        private Material[] shared = new Material[0];
        private bool instanced;

        public bool enabled { get; set; } = true;
        public bool castShadows { get; set; } = true;
        public bool receiveShadows { get; set; } = true;

        public Material sharedMaterial
        {
            // There is no setter here, while Unity's sharedMaterial can be set. The first slot is
            // set through sharedMaterials or material instead.
            get { return this.shared.Length > 0 ? this.shared[0] : null; }
        }

        public Material[] sharedMaterials
        {
            get { return (Material[])this.shared.Clone(); }
            set { this.shared = value == null ? new Material[0] : (Material[])value.Clone(); this.instanced = false; }
        }

        /// <summary>The renderer's own copy of its first material, made on first use (a blank one when none is set).</summary>
        public Material material
        {
            get
            {
                if (this.shared.Length == 0)
                {
                    this.shared = new Material[] { new Material(Shader.Find("Diffuse")) };
                    this.instanced = true;
                }
                this.Instance();
                return this.shared[0];
            }

            set { this.SetFirst(value); }
        }

        /// <summary>The renderer's own copies of all its materials, made on first use.</summary>
        public Material[] materials
        {
            get
            {
                this.Instance();
                return (Material[])this.shared.Clone();
            }

            set { this.sharedMaterials = value; }
        }

        private void SetFirst(Material value)
        {
            if (this.shared.Length == 0)
            {
                this.shared = new Material[1];
            }
            this.shared[0] = value;
            this.instanced = false;
        }

        private void Instance()
        {
            if (this.instanced)
            {
                return;
            }
            for (int i = 0; i < this.shared.Length; i++)
            {
                if (this.shared[i] != null)
                {
                    Material copy = new Material(this.shared[i]);
                    copy.name = this.shared[i].name + " (Instance)";
                    this.shared[i] = copy;
                }
            }
            this.instanced = true;
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class SkinnedMeshRenderer : Renderer
    {
        public Mesh sharedMesh { get; set; }
        /// <summary>
        /// Here bones is read-only and always empty, while Unity's bones can be assigned.
        /// </summary>
        public Transform[] bones { get; } = new Transform[0];
    }

    public class TrailRenderer : Renderer
    {
    }

    public class ParticleRenderer : Renderer
    {
    }

    public class ParticleSystemRenderer : Renderer
    {
    }

    public class Shader : Object
    {
        private static readonly Dictionary<string, Shader> byName = new Dictionary<string, Shader>();

        private Shader()
        {
        }

        /// <summary>Every shader "runs" here.</summary>
        public bool isSupported
        {
            get { return true; }
        }

        /// <summary>The shader with that name (the same object for the same name).</summary>
        public static Shader Find(string name)
        {
            Shader shader;
            // Any name, even one that no shader has, gets a new shader, while Unity's Shader.Find
            // returns null for an unknown name. A null name is stored under the empty name.
            if (!byName.TryGetValue(name ?? "", out shader))
            {
                shader = new Shader();
                shader.name = name ?? "";
                byName[shader.name] = shader;
            }
            return shader;
        }
    }

    /// <summary>A shader and its named property values.</summary>
    public class Material : Object
    {
        private readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
        private readonly Dictionary<string, Texture> textures = new Dictionary<string, Texture>();
        private readonly Dictionary<string, float> floats = new Dictionary<string, float>();

        public Material(Shader shader)
        {
            this.shader = shader;
            this.name = "";
        }

        public Material(Material source)
        {
            this.name = source.name;
            this.CopyPropertiesFromMaterial(source);
            this.shader = source.shader;
            this.renderQueue = source.renderQueue;
        }

        public Shader shader { get; set; }

        public int renderQueue { get; set; } = 2000;

        public Color color
        {
            get { return this.GetColor("_Color"); }
            set { this.SetColor("_Color", value); }
        }

        public Texture mainTexture
        {
            get { return this.GetTexture("_MainTex"); }
            set { this.SetTexture("_MainTex", value); }
        }

        /// <summary>True for a property set on this material and for the common _Color and _MainTex.</summary>
        public bool HasProperty(string propertyName)
        {
            return propertyName == "_Color" || propertyName == "_MainTex" || this.colors.ContainsKey(propertyName)
                || this.textures.ContainsKey(propertyName) || this.floats.ContainsKey(propertyName);
        }

        public void SetColor(string propertyName, Color color)
        {
            this.colors[propertyName] = color;
        }

        /// <summary>The color set for the property, else white.</summary>
        public Color GetColor(string propertyName)
        {
            Color c;
            return this.colors.TryGetValue(propertyName, out c) ? c : Color.white;
        }

        public void SetTexture(string propertyName, Texture texture)
        {
            this.textures[propertyName] = texture;
        }

        public Texture GetTexture(string propertyName)
        {
            Texture t;
            return this.textures.TryGetValue(propertyName, out t) ? t : null;
        }

        public void SetFloat(string propertyName, float value)
        {
            this.floats[propertyName] = value;
        }

        public void CopyPropertiesFromMaterial(Material mat)
        {
            foreach (KeyValuePair<string, Color> p in mat.colors)
            {
                this.colors[p.Key] = p.Value;
            }
            foreach (KeyValuePair<string, Texture> p in mat.textures)
            {
                this.textures[p.Key] = p.Value;
            }
            foreach (KeyValuePair<string, float> p in mat.floats)
            {
                this.floats[p.Key] = p.Value;
            }
        }
    }
}
