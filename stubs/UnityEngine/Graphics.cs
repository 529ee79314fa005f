// Stand-in for the engine's textures, sprites, cameras and renderers: Texture2D keeps a real pixel array
// (PNG through BigGustave); a camera draws nothing, so rendering into a RenderTexture gives a blank image.
using System;
using System.IO;
using BigGustave;

namespace UnityEngine
{
    public enum FilterMode { Point = 0, Bilinear = 1 }
    public enum TextureWrapMode { Repeat = 0, Clamp = 1 }
    public enum TextureFormat { RGBA32 = 4, ARGB32 = 5 }
    public enum SpriteMeshType { FullRect = 0, Tight = 1 }

    public class Texture : Object
    {
        public virtual int width { get; protected set; }
        public virtual int height { get; protected set; }
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
        public TextureWrapMode wrapMode { get; set; } = TextureWrapMode.Repeat;
    }

    public class Texture2D : Texture
    {
        Color[] pixels;
        static Texture2D black;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
        /// <summary>
        /// The format and mipChain arguments are ignored, so every texture keeps a single level of
        /// float Color pixels; Unity stores the given format and builds a mip chain when asked.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat format, bool mipChain)
        {
            this.width = width;
            this.height = height;
            pixels = new Color[width * height];
        }

        public static Texture2D blackTexture { get { return black ?? (black = new Texture2D(4, 4)); } }

        int Index(int x, int y)
        {
            if (wrapMode == TextureWrapMode.Clamp) { x = Mathf.Clamp(x, 0, width - 1); y = Mathf.Clamp(y, 0, height - 1); }
            else { x = ((x % width) + width) % width; y = ((y % height) + height) % height; }
            return y * width + x;
        }
        void CheckBlock(int x, int y, int w, int h)
        {
            if (x < 0 || y < 0 || w < 0 || h < 0 || x + w > width || y + h > height)
                throw new ArgumentException("Texture rectangle is out of bounds (" + x + " + " + w + " > " + width + ")");
        }

        public Color GetPixel(int x, int y) { return width == 0 || height == 0 ? Color.clear : pixels[Index(x, y)]; }
        public void SetPixel(int x, int y, Color color)
        {
            if (x >= 0 && y >= 0 && x < width && y < height) pixels[y * width + x] = color;
        }
        public Color[] GetPixels() { return (Color[])pixels.Clone(); }
        public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
        {
            CheckBlock(x, y, blockWidth, blockHeight);
            var block = new Color[blockWidth * blockHeight];
            for (int j = 0; j < blockHeight; j++)
                Array.Copy(pixels, (y + j) * width + x, block, j * blockWidth, blockWidth);
            return block;
        }
        public void SetPixels(Color[] colors) { SetPixels(0, 0, width, height, colors); }
        public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors)
        {
            CheckBlock(x, y, blockWidth, blockHeight);
            for (int j = 0; j < blockHeight; j++)
                Array.Copy(colors, j * blockWidth, pixels, (y + j) * width + x, blockWidth);
        }
        public Color32[] GetPixels32() { return Array.ConvertAll(pixels, c => (Color32)c); }
        public void SetPixels32(Color32[] colors) { SetPixels(Array.ConvertAll(colors, c => (Color)c)); }
        /// <summary>
        /// Apply does nothing in this stub, since reads and writes both go to the same pixel array;
        /// Unity needs it to upload SetPixel changes to the GPU.
        /// </summary>
        public void Apply() { }
        public bool Resize(int newWidth, int newHeight)
        {
            width = newWidth;
            height = newHeight;
            pixels = new Color[newWidth * newHeight];
            return true;
        }

        /// <summary>Copies from the active render target; a camera renders nothing here, so the block comes out blank.</summary>
        public void ReadPixels(Rect source, int destX, int destY)
        {
            for (int j = 0; j < (int)source.height; j++)
                for (int i = 0; i < (int)source.width; i++) SetPixel(destX + i, destY + j, Color.clear);
        }

        public byte[] EncodeToPNG()
        {
            var builder = PngBuilder.Create(width, height, true);
            for (int y = 0; y < height; y++)
                for (int x = 0; x < width; x++)
                {
                    Color32 c = pixels[y * width + x];
                    builder.SetPixel(new Pixel(c.r, c.g, c.b, c.a, false), x, height - 1 - y);
                }
            using (var stream = new MemoryStream())
            {
                builder.Save(stream);
                return stream.ToArray();
            }
        }

        public bool LoadImage(byte[] data)
        {
            Png png;
            try { png = Png.Open(data); }
            catch (Exception) { return false; }
            Resize(png.Width, png.Height);
            for (int y = 0; y < height; y++)
                for (int x = 0; x < width; x++)
                {
                    var p = png.GetPixel(x, height - 1 - y);
                    pixels[y * width + x] = new Color32(p.R, p.G, p.B, p.A);
                }
            return true;
        }
    }

    public class RenderTexture : Texture
    {
        public static RenderTexture active { get; set; }
        public RenderTexture(int width, int height, int depth)
        {
            this.width = width;
            this.height = height;
        }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Vector2 pivot { get; private set; }
        public float pixelsPerUnit { get; private set; }
        public Bounds bounds
        {
            get
            {
                var size = new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0f);
                var center = new Vector3((rect.width / 2f - pivot.x) / pixelsPerUnit, (rect.height / 2f - pivot.y) / pixelsPerUnit, 0f);
                return new Bounds(center, size);
            }
        }

        /// <summary>
        /// The extrude, meshType and border arguments are ignored here; Unity's Sprite.Create uses
        /// them to build the sprite mesh and keep its border.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f, uint extrude = 0, SpriteMeshType meshType = SpriteMeshType.Tight, Vector4 border = default(Vector4))
        {
            return new Sprite { texture = texture, rect = rect, pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height), pixelsPerUnit = pixelsPerUnit };
        }
    }

    public class Renderer : Behaviour
    {
    }

    public class SpriteRenderer : Renderer
    {
        [SerializeField] Sprite m_Sprite;
        [SerializeField] Color m_Color = Color.white;
        public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; } }
    }

    public class ParticleSystem : Component
    {
        public struct EmissionModule
        {
            readonly ParticleSystem system;
            internal EmissionModule(ParticleSystem system) { this.system = system; }
            public bool enabled { get { return system.emitting; } set { system.emitting = value; } }
        }
        [SerializeField] bool emitting;
        public EmissionModule emission { get { return new EmissionModule(this); } }
    }

    /// <summary>A camera that draws nothing; its view maps the world plainly: x and y across a view of
    /// 2 × orthographicSize high at the screen's aspect, z as the distance in front of it.</summary>
    public class Camera : Behaviour
    {
        public float orthographicSize = 10f;
        public float nearClipPlane = 0.3f;
        public int cullingMask = -1;
        public RenderTexture targetTexture { get; set; }
        Rect? pixelRectOverride;

        public static Camera main
        {
            get
            {
                foreach (var cam in FindObjectsOfType<Camera>()) if (cam.CompareTag("MainCamera") && cam.enabled) return cam;
                return null;
            }
        }

        public Rect pixelRect
        {
            get { return pixelRectOverride ?? new Rect(0, 0, Screen.width, Screen.height); }
            set { pixelRectOverride = value; }
        }
        public int pixelWidth { get { return (int)pixelRect.width; } }
        public int pixelHeight { get { return (int)pixelRect.height; } }
        float ViewHeight { get { return orthographicSize * 2f; } }
        float ViewWidth { get { return ViewHeight * Screen.width / Screen.height; } }

        /// <summary>
        /// Render draws nothing here, unlike Unity, which renders the camera's view into its
        /// target.
        /// </summary>
        public void Render() { }

        public Vector3 WorldToViewportPoint(Vector3 p)
        {
            var c = transform.position;
            // The camera's rotation and its choice of orthographic or perspective projection are
            // ignored here; Unity's conversions use the camera's full view and projection.
            return new Vector3(0.5f + (p.x - c.x) / ViewWidth, 0.5f + (p.y - c.y) / ViewHeight, p.z - c.z);
        }
        public Vector3 ViewportToWorldPoint(Vector3 v)
        {
            var c = transform.position;
            return new Vector3(c.x + (v.x - 0.5f) * ViewWidth, c.y + (v.y - 0.5f) * ViewHeight, c.z + v.z);
        }
        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            var v = WorldToViewportPoint(p);
            return new Vector3(v.x * pixelWidth, v.y * pixelHeight, v.z);
        }
        public Vector3 ScreenToWorldPoint(Vector3 s)
        {
            return ViewportToWorldPoint(new Vector3(s.x / pixelWidth, s.y / pixelHeight, s.z));
        }
        public Ray ScreenPointToRay(Vector3 s) { return new Ray(ScreenToWorldPoint(new Vector3(s.x, s.y, nearClipPlane)), transform.forward); }
    }
}
