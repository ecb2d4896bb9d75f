// Stand-ins for Unity's renderers, Material, Shader, Texture, Mesh, LODGroup, Light and TextMesh: plain holders
// of the state the game sets and reads back. Nothing is drawn.
using System;

namespace UnityEngine
{
    public class Shader : Object
    {
        /// <summary>
        /// Any name gives a new shader carrying that name in this stub, whereas Unity's Shader.Find
        /// returns null for a shader it cannot find.
        /// </summary>
        public static Shader Find(string name) => new Shader { name = name };
    }

    public class Texture : Object
    {
    }

    public class Mesh : Object
    {
        /// <summary>
        /// These are plain fields in this stub, so editing the array changes the mesh in place,
        /// whereas Unity's vertices and triangles give copies that must be assigned back.
        /// </summary>
        public Vector3[] vertices = new Vector3[0];
        public int[] triangles = new int[0];
    }

    public class Material : Object
    {
        public Shader shader;
        public Color color = Color.white;
        public Texture mainTexture;
        public Vector2 mainTextureOffset;
        public Vector2 mainTextureScale = new Vector2(1f, 1f);
        string[] floatNames = new string[0];
        float[] floatValues = new float[0];
        string[] keywords = new string[0];

        public Material(Shader shader) { this.shader = shader; }

        public Material(Material source)
        {
            name = source.name;
            shader = source.shader;
            color = source.color;
            mainTexture = source.mainTexture;
            mainTextureOffset = source.mainTextureOffset;
            mainTextureScale = source.mainTextureScale;
            floatNames = (string[])source.floatNames.Clone();
            floatValues = (float[])source.floatValues.Clone();
            keywords = (string[])source.keywords.Clone();
        }

        public void SetFloat(string name, float value)
        {
            int i = Array.IndexOf(floatNames, name);
            if (i < 0)
            {
                floatNames = [.. floatNames, name];
                floatValues = [.. floatValues, value];
            }
            else floatValues[i] = value;
        }

        public float GetFloat(string name)
        {
            int i = Array.IndexOf(floatNames, name);
            return i < 0 ? 0f : floatValues[i];
        }

        public void EnableKeyword(string keyword)
        {
            if (Array.IndexOf(keywords, keyword) < 0) keywords = [.. keywords, keyword];
        }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public int lightmapIndex = -1;
        public Vector4 lightmapScaleOffset = new Vector4(1f, 1f, 0f, 0f);
        Material[] materials = new Material[0];
        [NonSerialized] bool ownMaterial;

        public Material sharedMaterial
        {
            get => materials.Length > 0 ? materials[0] : null;
            set
            {
                if (materials.Length == 0) materials = new Material[1];
                materials[0] = value;
                ownMaterial = false;
            }
        }

        public Material[] sharedMaterials
        {
            get => (Material[])materials.Clone();
            set { materials = (Material[])value.Clone(); ownMaterial = false; }
        }

        // As in Unity, the first read makes a copy of the shared material for this renderer alone.
        public Material material
        {
            get
            {
                if (!ownMaterial && sharedMaterial != null)
                {
                    // The copy keeps the source's name here, whereas Unity names the per-renderer
                    // instance with " (Instance)" added.
                    materials[0] = new Material(materials[0]);
                    ownMaterial = true;
                }
                return sharedMaterial;
            }
            set
            {
                sharedMaterial = value;
                ownMaterial = true;
            }
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class ParticleSystemRenderer : Renderer
    {
    }

    public class TrailRenderer : Renderer
    {
        public Color startColor = Color.white;
        public Color endColor = Color.white;
    }

    public class SpriteRenderer : Renderer
    {
        public Color color = Color.white;
        public Vector2 size = new Vector2(1f, 1f);
    }

    public class LineRenderer : Renderer
    {
        public float startWidth = 1f;
        public float endWidth = 1f;
        public Color startColor = Color.white;
        public Color endColor = Color.white;
        public Gradient colorGradient = new Gradient();
        Vector3[] positions = new Vector3[0];

        public int positionCount
        {
            get => positions.Length;
            set => Array.Resize(ref positions, Math.Max(0, value));
        }

        public Vector3 GetPosition(int index) => positions[index];

        public void SetPosition(int index, Vector3 position) => positions[index] = position;

        public void SetPositions(Vector3[] newPositions) =>
            Array.Copy(newPositions, positions, Math.Min(newPositions.Length, positions.Length));
    }

    public class LODGroup : Component
    {
    }

    public class Light : Behaviour
    {
        public Color color = Color.white;
        public float intensity = 1f;
    }

    public class TextMesh : Component
    {
        public string text = "";
        public Color color = Color.white;
    }
}
