// Stands in for Unity's rendering: renderers, sprites, materials, textures, cameras, canvases and particle systems
// keep what is set on them and draw nothing. Texture2D.EncodeToPNG gives a real PNG of the texture's size.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
    public class Renderer : Component
    {
        bool on = true;
        Material shared;
        [NonSerialized] Material own;

        public bool enabled { get { return on; } set { on = value; } }
        public int sortingOrder { get; set; }
        public string sortingLayerName { get; set; } = "Default";
        public Material sharedMaterial { get { return shared; } set { shared = value; own = null; } }

        /// <summary>This renderer's own material, copied from the shared one on first use, as Unity does.</summary>
        public Material material
        {
            get
            {
                if (own == null) { own = shared != null ? shared.Copy() : new Material(); shared = own; }
                return own;
            }
            set { shared = value; own = value; }
        }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
    }

    public class Sprite : Object
    {
        internal Sprite() { }
        /// <summary>
        /// The rect, the pivot and the texture are not kept, while a sprite from Unity's
        /// Sprite.Create holds all of them; only the texture's name carries over.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) { return new Sprite { name = texture.name }; }
    }

    public class Material : Object
    {
        readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();

        internal Material() { }

        public void SetColor(string name, Color value) { colors[name] = value; }
        public void SetFloat(string name, float value) { floats[name] = value; }

        internal Material Copy()
        {
            var m = new Material { name = name + " (Instance)" };
            foreach (var kv in colors) m.colors[kv.Key] = kv.Value;
            foreach (var kv in floats) m.floats[kv.Key] = kv.Value;
            return m;
        }
    }

    public class Texture : Object
    {
        internal int w = 1, h = 1;
    }

    public enum TextureFormat { RGB24 = 3 }

    public class Texture2D : Texture
    {
        internal Texture2D() { }
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) { w = width; h = height; }

        /// <summary>
        /// This stub copies no pixels and Apply does nothing, so the texture stays black, while
        /// Unity reads the given area of the active render target into the texture.
        /// </summary>
        public void ReadPixels(Rect source, int destX, int destY) { }
        public void Apply() { }

        /// <summary>A valid PNG of the texture's size (nothing is rendered, so its pixels are black).</summary>
        public byte[] EncodeToPNG()
        {
            var raw = new MemoryStream();
            for (int y = 0; y < h; y++) { raw.WriteByte(0); raw.Write(new byte[w * 3], 0, w * 3); }
            var packed = new MemoryStream();
            using (var z = new ZLibStream(packed, CompressionLevel.Optimal, true)) raw.WriteTo(z);

            var png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
            var header = new byte[13];
            BigEndian(header, 0, (uint)w);
            BigEndian(header, 4, (uint)h);
            header[8] = 8; // bit depth
            header[9] = 2; // RGB
            Chunk(png, "IHDR", header);
            Chunk(png, "IDAT", packed.ToArray());
            Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        static void Chunk(Stream s, string type, byte[] data)
        {
            var b = new byte[4];
            BigEndian(b, 0, (uint)data.Length);
            s.Write(b, 0, 4);
            var body = new byte[4 + data.Length];
            for (int i = 0; i < 4; i++) body[i] = (byte)type[i];
            Array.Copy(data, 0, body, 4, data.Length);
            s.Write(body, 0, body.Length);
            BigEndian(b, 0, Crc(body));
            s.Write(b, 0, 4);
        }

        static uint Crc(byte[] data)
        {
            uint c = 0xFFFFFFFF;
            foreach (var d in data)
            {
                c ^= d;
                for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320 ^ (c >> 1) : c >> 1;
            }
            return c ^ 0xFFFFFFFF;
        }

        static void BigEndian(byte[] b, int at, uint v)
        {
            b[at] = (byte)(v >> 24); b[at + 1] = (byte)(v >> 16); b[at + 2] = (byte)(v >> 8); b[at + 3] = (byte)v;
        }
    }

    public class RenderTexture : Texture
    {
        internal RenderTexture() { }
        public RenderTexture(int width, int height, int depth) { w = width; h = height; }
        public static RenderTexture active { get; set; }
    }

    public class Camera : Behaviour
    {
        public Rect rect { get; set; } = new Rect(0, 0, 1, 1);
        public float orthographicSize { get; set; } = 5;
        public RenderTexture targetTexture { get; set; }

        /// <summary>The first enabled camera on an active object in the loaded scenes.</summary>
        public static Camera main
        {
            get
            {
                // The MainCamera tag is not checked, so any enabled camera can be returned, while
                // Unity's Camera.main only returns a camera tagged MainCamera.
                foreach (var g in Engine.SceneObjects())
                    if (g.activeInHierarchy)
                        foreach (var c in g.components)
                            if (c is Camera cam && !cam.destroyed && cam.enabled) return cam;
                return null;
            }
        }

        /// <summary>Orthographic projection through the camera's viewport rectangle; z is the distance from the camera.</summary>
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            var r = rect;
            float pw = r.width * Screen.width, ph = r.height * Screen.height;
            float vx = (position.x - r.x * Screen.width) / pw, vy = (position.y - r.y * Screen.height) / ph;
            // This stub always projects orthographically and has no orthographic flag, while Unity
            // uses a perspective projection for cameras that are not orthographic.
            float halfH = orthographicSize, halfW = orthographicSize * pw / ph;
            var local = new Vector3((vx * 2 - 1) * halfW, (vy * 2 - 1) * halfH, position.z);
            return transform.localToWorldMatrix.MultiplyPoint(local);
        }

        public void Render() { }
    }

    [RequireComponent(typeof(RectTransform))]
    public class Canvas : Behaviour
    {
        public Camera worldCamera { get; set; }
        public Rect pixelRect { get { return new Rect(0, 0, Screen.width, Screen.height); } }
        public static void ForceUpdateCanvases() { }
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1;
        public bool interactable { get; set; } = true;
    }

    public class ParticleSystem : Component
    {
        bool emitting = true, playing;

        /// <summary>A view of the system's emission: setting enabled changes the system.</summary>
        public struct EmissionModule
        {
            readonly ParticleSystem system;
            internal EmissionModule(ParticleSystem system) { this.system = system; }
            public bool enabled { get { return system.emitting; } set { system.emitting = value; } }
        }

        public EmissionModule emission { get { return new EmissionModule(this); } }
        public void Emit(int count) { }
        public void Play() { playing = true; }
    }
}
