// Stand-in for the Unity engine (UnityEngine): textures as plain holders of their size and pixels (nothing is drawn).
using System;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace UnityEngine
{
    public enum TextureFormat
    {
        RGB24 = 3,
        ARGB32 = 5,
    }

    public enum RenderTextureFormat
    {
        ARGB32 = 0,
        ARGB4444 = 5,
    }

    public enum RenderTextureReadWrite
    {
        Default = 0,
    }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
    }

    /// <summary>A texture whose pixels live in memory.</summary>
    public class Texture2D : Texture
    {
        private Color32[] pixels;

        public Texture2D(int width, int height)
            : this(width, height, TextureFormat.ARGB32, true)
        {
        }

        /// <summary>
        /// The mipmap argument is ignored and no mip levels are kept; Unity allocates a mip chain
        /// when it is true.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat format, bool mipmap)
        {
            this.Resize(width, height);
            this.format = format;
        }

        public TextureFormat format { get; private set; }

        private void Resize(int w, int h)
        {
            this.width = Math.Max(0, w);
            this.height = Math.Max(0, h);
            this.pixels = new Color32[this.width * this.height];
        }

        public Color32[] GetPixels32()
        {
            return (Color32[])this.pixels.Clone();
        }

        /// <summary>Uploads to the GPU in Unity; nothing to do here.</summary>
        public void Apply()
        {
        }

        /// <summary>Reads from RenderTexture.active; nothing is ever drawn there, so the pixels read are opaque black.</summary>
        public void ReadPixels(Rect source, int destX, int destY)
        {
            int w = (int)source.width;
            int h = (int)source.height;
            for (int y = 0; y < h; y++)
            {
                for (int x = 0; x < w; x++)
                {
                    int px = destX + x;
                    int py = destY + y;
                    // source.x and source.y are never used here, since every pixel read is the
                    // same, and destination pixels outside this texture are skipped. In Unity, the
                    // source rectangle picks which part of the active target is read.
                    if (px >= 0 && py >= 0 && px < this.width && py < this.height)
                    {
                        this.pixels[py * this.width + px] = new Color32(0, 0, 0, 255);
                    }
                }
            }
        }

        /// <summary>Takes the size from PNG or JPEG data (pixels are not decoded); false for other data.</summary>
        public bool LoadImage(byte[] data)
        {
            int w;
            int h;
            if (!ImageSize(data, out w, out h))
            {
                return false;
            }
            // Resize clears every pixel to zero (transparent black), and format stays as it was.
            // Unity fills the texture with the decoded image.
            this.Resize(w, h);
            return true;
        }

        private static bool ImageSize(byte[] d, out int w, out int h)
        {
            w = h = 0;
            if (d == null || d.Length < 24)
            {
                return false;
            }
            if (d[0] == 0x89 && d[1] == (byte)'P' && d[2] == (byte)'N' && d[3] == (byte)'G')
            {
                w = (d[16] << 24) | (d[17] << 16) | (d[18] << 8) | d[19];
                h = (d[20] << 24) | (d[21] << 16) | (d[22] << 8) | d[23];
                return true;
            }
            if (d[0] == 0xFF && d[1] == 0xD8)
            {
                int i = 2;
                while (i + 9 < d.Length && d[i] == 0xFF)
                {
                    byte marker = d[i + 1];
                    int length = (d[i + 2] << 8) | d[i + 3];
                    if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
                    {
                        h = (d[i + 5] << 8) | d[i + 6];
                        w = (d[i + 7] << 8) | d[i + 8];
                        return true;
                    }
                    i += 2 + length;
                }
            }
            return false;
        }

        /// <summary>The pixels as a PNG file (8-bit RGBA, rows bottom-up as in Unity).</summary>
        public byte[] EncodeToPNG()
        {
            MemoryStream raw = new MemoryStream();
            using (ZLibStream z = new ZLibStream(raw, CompressionLevel.Optimal, true))
            {
                for (int y = this.height - 1; y >= 0; y--)
                {
                    z.WriteByte(0);
                    for (int x = 0; x < this.width; x++)
                    {
                        Color32 c = this.pixels[y * this.width + x];
                        z.WriteByte(c.r);
                        z.WriteByte(c.g);
                        z.WriteByte(c.b);
                        z.WriteByte(c.a);
                    }
                }
            }
            MemoryStream png = new MemoryStream();
            png.Write(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A }, 0, 8);
            byte[] header = new byte[13];
            PutInt(header, 0, this.width);
            PutInt(header, 4, this.height);
            header[8] = 8;
            header[9] = 6;
            WriteChunk(png, "IHDR", header);
            WriteChunk(png, "IDAT", raw.ToArray());
            WriteChunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        private static void PutInt(byte[] b, int at, int v)
        {
            b[at] = (byte)(v >> 24);
            b[at + 1] = (byte)(v >> 16);
            b[at + 2] = (byte)(v >> 8);
            b[at + 3] = (byte)v;
        }

        private static void WriteChunk(Stream s, string type, byte[] data)
        {
            byte[] chunk = new byte[data.Length + 12];
            PutInt(chunk, 0, data.Length);
            Encoding.ASCII.GetBytes(type, 0, 4, chunk, 4);
            Array.Copy(data, 0, chunk, 8, data.Length);
            uint crc = 0xFFFFFFFF;
            for (int i = 4; i < data.Length + 8; i++)
            {
                crc ^= chunk[i];
                for (int k = 0; k < 8; k++)
                {
                    crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
                }
            }
            PutInt(chunk, data.Length + 8, (int)~crc);
            s.Write(chunk, 0, chunk.Length);
        }
    }

    /// <summary>A render target; nothing is rendered into it.</summary>
    public class RenderTexture : Texture
    {
        /// <summary>The render target that ReadPixels reads from (null: the screen).</summary>
        public static RenderTexture active { get; set; }

        public RenderTexture(int width, int height, int depth)
            : this(width, height, depth, RenderTextureFormat.ARGB32, RenderTextureReadWrite.Default)
        {
        }

        public RenderTexture(int width, int height, int depth, RenderTextureFormat format, RenderTextureReadWrite readWrite)
        {
            this.width = width;
            this.height = height;
            this.depth = depth;
            this.format = format;
        }

        public int depth { get; set; }
        public RenderTextureFormat format { get; set; }

        public bool Create()
        {
            // Always true and allocates nothing; in Unity this call creates the render texture's
            // GPU resource.
            return true;
        }
    }
}
