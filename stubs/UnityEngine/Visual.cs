// Stand-in for the engine's visual types (UnityEngine): they hold their values and draw nothing.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum SpriteMeshType { FullRect, Tight }

    public enum TextureFormat { RGBA32 = 4 }

    public class Texture : Object
    {
        public Texture() { name = ""; }
    }

    public class Texture2D : Texture
    {
        internal byte[] data;

        public Texture2D(int width, int height, TextureFormat format, bool mipChain) { }

        /// <summary>
        /// Any non-empty byte array counts as loaded without being decoded, where Unity returns
        /// false for data it cannot read as an image.
        /// </summary>
        public bool LoadImage(byte[] data)
        {
            this.data = data;
            return data != null && data.Length > 0;
        }
    }

    public class RenderTexture : Texture { }

    public class Sprite : Object
    {
        public Rect rect { get; internal set; }
        public Rect textureRect { get; internal set; }
        public Texture2D texture { get; internal set; }
        public Vector2 pivot { get; internal set; }
        public Vector4 border { get; internal set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit, uint extrude, SpriteMeshType meshType, Vector4 border)
        {
            // The normalized pivot is kept as given, while Unity's Sprite.pivot is in pixels;
            // pixelsPerUnit, extrude and meshType are ignored.
            return new Sprite { texture = texture, rect = rect, textureRect = rect, pivot = pivot, border = border, name = "" };
        }
    }

    public class Shader : Object
    {
        /// <summary>
        /// This always gives a new shader, where Unity returns null for a name it cannot find.
        /// </summary>
        public static Shader Find(string name) { return new Shader { name = name }; }
    }

    public class Material : Object
    {
        private readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
        private readonly Dictionary<string, float> floats = new Dictionary<string, float>();

        public Material(Material source)
        {
            if (source == null) return;
            name = source.name;
            shader = source.shader;
            mainTexture = source.mainTexture;
            colors = new Dictionary<string, Color>(source.colors);
            floats = new Dictionary<string, float>(source.floats);
        }

        public Shader shader { get; set; }
        public Texture mainTexture { get; set; }

        public Color GetColor(string name) { return colors.TryGetValue(name, out Color c) ? c : Color.white; }
        public void SetColor(string name, Color value) { colors[name] = value; }
        public void SetFloat(string name, float value) { floats[name] = value; }
    }

    public class Font : Object
    {
        public int fontSize { get; internal set; } = 14;
    }

    public class TextGenerator
    {
        public int fontSizeUsedForBestFit { get; internal set; } = 14;
    }

    public struct UIVertex
    {
        public Vector3 position;
        public Vector2 uv0;

        public static UIVertex simpleVert { get { return new UIVertex(); } }
    }

    public class Mesh : Object
    {
        public Vector3[] vertices { get; set; } = new Vector3[0];
        public int[] triangles { get; set; } = new int[0];
        public Color[] colors { get; set; } = new Color[0];
    }

    public class MeshFilter : Component
    {
        private Mesh ownMesh;

        public Mesh mesh { get { return ownMesh ?? (ownMesh = new Mesh()); } }
    }

    public class Renderer : Component { }

    public class MeshRenderer : Renderer { }

    public class ParticleSystem : Component
    {
        public class ShapeModule
        {
            public Vector3 box { get; set; } = Vector3.one;
        }

        public bool isStopped { get; private set; } = true;
        public float startLifetime { get; set; } = 5f;
        public ShapeModule shape { get; } = new ShapeModule();

        public void Play() { isStopped = false; }
        public void Stop() { isStopped = true; }
    }

    public class Animator : Behaviour
    {
        /// <summary>
        /// Does nothing here; Unity sets the trigger on the animator's controller.
        /// </summary>
        public void SetTrigger(string name) { }
    }

    public class Canvas : Behaviour
    {
        private static Material defaultMaterial;

        public bool overrideSorting { get; set; }
        public int sortingOrder { get; set; }

        public static Material GetDefaultCanvasMaterial() { return defaultMaterial ?? (defaultMaterial = new Material(null) { name = "Default UI Material" }); }
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
    }

    public class CanvasRenderer : Component
    {
        internal float alpha = 1f;
        internal Material material;
        internal UIVertex[] vertices = new UIVertex[0];

        public void Clear() { vertices = new UIVertex[0]; material = null; }
        public void SetAlpha(float alpha) { this.alpha = alpha; }
        public void SetMaterial(Material material, Texture texture) { this.material = material; }
        public void SetVertices(UIVertex[] vertices, int size) { this.vertices = vertices.Take(size).ToArray(); }
    }

    public class Camera : Behaviour
    {
        /// <summary>The first enabled camera on an active object.</summary>
        public static Camera main { get { return FindObjectOfType<Camera>(); } }

        public float aspect { get { return (float)Screen.width / Screen.height; } }
        public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);

        // The world here is the screen: a screen point is its own world point.
        public Vector3 ScreenToWorldPoint(Vector3 position) { return position; }
    }

    public class AudioSource : Behaviour
    {
        public bool isPlaying { get; private set; }
        public bool loop { get; set; }
        public float pitch { get; set; } = 1f;

        /// <summary>
        /// isPlaying stays true until Stop even without loop, where Unity clears it when the clip
        /// ends.
        /// </summary>
        public void Play() { isPlaying = true; }
        public void Stop() { isPlaying = false; }
    }

    public class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1f;
    }

    public class Collider2D : Behaviour { }

    public class Collision2D
    {
        public Collider2D collider { get; internal set; }
    }
}
