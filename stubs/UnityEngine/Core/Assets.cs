// Stand-in for UnityEngine's asset types: Texture, Texture2D, RenderTexture, Sprite, Material, Shader, Mesh, TextAsset, Font.
// Nothing is drawn: textures hold plain pixel arrays, materials hold their property values.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace UnityEngine
{
    public enum TextureFormat { RGB24 = 3, RGBA32 = 4 }
    public enum RenderTextureFormat { ARGB32 = 0, Default = 7 }

    public class Texture : Object
    {
        internal int m_Width, m_Height;
        internal Texture() { }
        public int width { get { return m_Width; } }
        public int height { get { return m_Height; } }
    }

    public class Texture2D : Texture
    {
        Color[] m_Pixels;   // row by row from the bottom, allocated on first write

        internal Texture2D() : this(128, 128) { }
        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
        /// <summary>
        /// The format and mipChain arguments are ignored. No pixel array exists until ReadPixels
        /// writes one, so GetPixel returns transparent black until then.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) { m_Width = width; m_Height = height; }
        internal Texture2D(int width, int height, Color[] pixels) : this(width, height) { m_Pixels = pixels; }

        public Color GetPixel(int x, int y)
        {
            // Out-of-range coordinates are always clamped here, whereas Unity repeats them under
            // the default Repeat wrap mode.
            if (m_Pixels == null || m_Width == 0 || m_Height == 0) return new Color(0, 0, 0, 0);
            x = Math.Max(0, Math.Min(m_Width - 1, x));
            y = Math.Max(0, Math.Min(m_Height - 1, y));
            return m_Pixels[y * m_Width + x];
        }
        // Copies the screen into the texture. Nothing is rendered here, so the region reads as opaque black.
        public void ReadPixels(Rect source, int destX, int destY)
        {
            if (m_Pixels == null) m_Pixels = new Color[m_Width * m_Height];
            for (int y = 0; y < (int)source.height; y++)
                for (int x = 0; x < (int)source.width; x++)
                {
                    int px = destX + x, py = destY + y;
                    if (px >= 0 && py >= 0 && px < m_Width && py < m_Height) m_Pixels[py * m_Width + px] = new Color(0, 0, 0, 1);
                }
        }
        public void Apply() { }
        internal override Object CloneAsset()
        {
            var t = (Texture2D)base.CloneAsset();
            if (m_Pixels != null) t.m_Pixels = (Color[])m_Pixels.Clone();
            return t;
        }

        // A real PNG file (8-bit RGBA) of the pixels.
        public byte[] EncodeToPNG()
        {
            var raw = new MemoryStream();
            for (int y = m_Height - 1; y >= 0; y--)
            {
                raw.WriteByte(0);
                for (int x = 0; x < m_Width; x++)
                {
                    var c = GetPixel(x, y);
                    // Always writes four channels, even for a texture made as RGB24. Rows go out
                    // top first because the array stores them from the bottom.
                    foreach (var v in new[] { c.r, c.g, c.b, c.a }) raw.WriteByte((byte)Math.Round(Math.Max(0f, Math.Min(1f, v)) * 255));
                }
            }
            var data = raw.ToArray();
            var z = new MemoryStream();
            z.WriteByte(0x78); z.WriteByte(0x9C);
            using (var d = new DeflateStream(z, CompressionLevel.Optimal, true)) d.Write(data, 0, data.Length);
            uint a = 1, b = 0;
            foreach (var x in data) { a = (a + x) % 65521; b = (b + a) % 65521; }
            WriteBE(z, (b << 16) | a);
            var png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
            var ihdr = new MemoryStream();
            WriteBE(ihdr, (uint)m_Width); WriteBE(ihdr, (uint)m_Height);
            ihdr.Write(new byte[] { 8, 6, 0, 0, 0 }, 0, 5);
            Chunk(png, "IHDR", ihdr.ToArray());
            Chunk(png, "IDAT", z.ToArray());
            Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }
        static void WriteBE(Stream s, uint v) { s.WriteByte((byte)(v >> 24)); s.WriteByte((byte)(v >> 16)); s.WriteByte((byte)(v >> 8)); s.WriteByte((byte)v); }
        static void Chunk(Stream s, string type, byte[] body)
        {
            WriteBE(s, (uint)body.Length);
            var head = Encoding.ASCII.GetBytes(type);
            s.Write(head, 0, 4);
            s.Write(body, 0, body.Length);
            uint crc = 0xFFFFFFFF;
            foreach (var bytes in new[] { head, body })
                foreach (var x in bytes)
                {
                    crc ^= x;
                    for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
                }
            WriteBE(s, ~crc);
        }
    }

    public class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth) : this(width, height, depth, RenderTextureFormat.Default) { }
        public RenderTexture(int width, int height, int depth, RenderTextureFormat format) { m_Width = width; m_Height = height; this.format = format; }
        public RenderTextureFormat format { get; set; }
        public static RenderTexture GetTemporary(int width, int height, int depthBuffer = 0, RenderTextureFormat format = RenderTextureFormat.Default)
        {
            return new RenderTexture(width, height, depthBuffer, format);
        }
        /// <summary>
        /// GetTemporary always creates a new texture and this destroys it, whereas Unity pools and
        /// reuses temporary render textures.
        /// </summary>
        public static void ReleaseTemporary(RenderTexture temp) { if (temp != null) DestroyImmediate(temp); }
    }

    public sealed class Sprite : Object
    {
        internal Sprite() { texture = new Texture2D(); }
        public Texture2D texture { get; internal set; }
    }

    public class Shader : Object
    {
        internal Shader() { }
    }

    public class Material : Object
    {
        Dictionary<string, Color> m_Colors = new Dictionary<string, Color>();
        Dictionary<string, float> m_Floats = new Dictionary<string, float>();
        Dictionary<string, Texture> m_Textures = new Dictionary<string, Texture>();
        Dictionary<string, Vector2> m_Offsets = new Dictionary<string, Vector2>();

        internal Material() { shader = new Shader(); }
        public Shader shader { get; set; }
        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
        /// <summary>
        /// True only for names already set on this material (offsets excluded). Unity answers from
        /// the shader's declared properties.
        /// </summary>
        public bool HasProperty(string name) { return m_Colors.ContainsKey(name) || m_Floats.ContainsKey(name) || m_Textures.ContainsKey(name); }
        public void SetColor(string name, Color value) { m_Colors[name] = value; }
        public Color GetColor(string name) { Color c; return m_Colors.TryGetValue(name, out c) ? c : new Color(0, 0, 0, 0); }
        public void SetFloat(string name, float value) { m_Floats[name] = value; }
        public float GetFloat(string name) { float f; return m_Floats.TryGetValue(name, out f) ? f : 0f; }
        public void SetTexture(string name, Texture value) { m_Textures[name] = value; }
        public void SetTextureOffset(string name, Vector2 value) { m_Offsets[name] = value; }
        internal override Object CloneAsset()
        {
            var m = (Material)base.CloneAsset();
            m.m_Colors = new Dictionary<string, Color>(m_Colors);
            m.m_Floats = new Dictionary<string, float>(m_Floats);
            m.m_Textures = new Dictionary<string, Texture>(m_Textures);
            m.m_Offsets = new Dictionary<string, Vector2>(m_Offsets);
            return m;
        }
    }

    public class Mesh : Object
    {
        public Vector3[] vertices { get; set; } = new Vector3[0];
        public int[] triangles { get; set; } = new int[0];
        public Color[] colors { get; set; } = new Color[0];
        /// <summary>
        /// Assigning vertices or triangles never updates these bounds, unlike Unity, which
        /// recalculates bounds when triangles are set.
        /// </summary>
        public Bounds bounds { get; set; }
    }

    public class TextAsset : Object
    {
        readonly byte[] m_Bytes;
        public TextAsset() : this("") { }
        public TextAsset(string text) { m_Bytes = Encoding.UTF8.GetBytes(text ?? ""); }
        internal TextAsset(byte[] bytes, bool raw) { m_Bytes = bytes; }
        public string text { get { return Encoding.UTF8.GetString(m_Bytes); } }
        public byte[] bytes { get { return (byte[])m_Bytes.Clone(); } }
    }

    public class Font : Object { }
}
