// Stand-in for Unity's Texture, Texture2D, RenderTexture, Sprite, Material and Shader (UnityEngine): nothing drawn.
using System;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
    public enum TextureFormat
    {
        RGB24 = 3,
        RGBA32 = 4
    }

    public enum FilterMode
    {
        Point = 0,
        Bilinear = 1
    }

    public class Texture : Object
    {
        public int width { get; internal set; }
        public int height { get; internal set; }
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
    }

    public sealed class Texture2D : Texture
    {
        private byte[] m_Rgba;

        public Texture2D(int width, int height)
            : this(width, height, TextureFormat.RGBA32, true)
        {
        }

        /// <summary>
        /// textureFormat and mipChain are ignored: every texture here holds four bytes a pixel,
        /// unlike Unity, which keeps the format asked for, so an RGB24 texture stays RGB24 there.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            Resize(width, height);
        }

        private void Resize(int w, int h)
        {
            base.width = w;
            base.height = h;
            m_Rgba = new byte[w * h * 4];
        }

        // Reads a PNG's size and pixels (8-bit grey, grey+alpha, RGB or RGBA, not interlaced); other data
        // is refused.
        public bool LoadImage(byte[] data)
        {
            // Unity's LoadImage also reads JPG data and palette PNGs; this stub returns false for
            // both.
            byte[] sig = { 137, 80, 78, 71, 13, 10, 26, 10 };
            if (data == null || data.Length < 33)
            {
                return false;
            }
            for (int i = 0; i < 8; i++)
            {
                if (data[i] != sig[i])
                {
                    return false;
                }
            }
            int w = 0, h = 0, colorType = 0, bitDepth = 0, interlace = 0;
            MemoryStream idat = new MemoryStream();
            int pos = 8;
            while (pos + 8 <= data.Length)
            {
                int len = (data[pos] << 24) | (data[pos + 1] << 16) | (data[pos + 2] << 8) | data[pos + 3];
                string type = System.Text.Encoding.ASCII.GetString(data, pos + 4, 4);
                int body = pos + 8;
                if (len < 0 || body + len > data.Length)
                {
                    return false;
                }
                if (type == "IHDR")
                {
                    w = (data[body] << 24) | (data[body + 1] << 16) | (data[body + 2] << 8) | data[body + 3];
                    h = (data[body + 4] << 24) | (data[body + 5] << 16) | (data[body + 6] << 8) | data[body + 7];
                    bitDepth = data[body + 8];
                    colorType = data[body + 9];
                    interlace = data[body + 12];
                }
                else if (type == "IDAT")
                {
                    idat.Write(data, body, len);
                }
                else if (type == "IEND")
                {
                    break;
                }
                pos = body + len + 4;
            }
            int channels = colorType == 0 ? 1 : colorType == 4 ? 2 : colorType == 2 ? 3 : colorType == 6 ? 4 : 0;
            if (w <= 0 || h <= 0 || bitDepth != 8 || channels == 0 || interlace != 0)
            {
                return false;
            }
            byte[] raw;
            try
            {
                idat.Position = 0;
                MemoryStream output = new MemoryStream();
                using (ZLibStream z = new ZLibStream(idat, CompressionMode.Decompress))
                {
                    z.CopyTo(output);
                }
                raw = output.ToArray();
            }
            catch (InvalidDataException)
            {
                return false;
            }
            int stride = w * channels;
            if (raw.Length < (stride + 1) * h)
            {
                return false;
            }
            byte[] prev = new byte[stride];
            byte[] line = new byte[stride];
            Resize(w, h);
            for (int y = 0; y < h; y++)
            {
                int filter = raw[y * (stride + 1)];
                Buffer.BlockCopy(raw, y * (stride + 1) + 1, line, 0, stride);
                for (int i = 0; i < stride; i++)
                {
                    int a = i >= channels ? line[i - channels] : 0;
                    int b = prev[i];
                    int c = i >= channels ? prev[i - channels] : 0;
                    int p = a + b - c;
                    int pa = Math.Abs(p - a), pb = Math.Abs(p - b), pc = Math.Abs(p - c);
                    int predictor = filter == 1 ? a : filter == 2 ? b : filter == 3 ? (a + b) / 2
                        : filter == 4 ? (pa <= pb && pa <= pc ? a : pb <= pc ? b : c) : 0;
                    line[i] = (byte)(line[i] + predictor);
                }
                // Unity's rows run bottom-up.
                int dst = (h - 1 - y) * w * 4;
                for (int x = 0; x < w; x++)
                {
                    int src = x * channels;
                    bool grey = channels < 3;
                    m_Rgba[dst + x * 4] = line[src];
                    m_Rgba[dst + x * 4 + 1] = grey ? line[src] : line[src + 1];
                    m_Rgba[dst + x * 4 + 2] = grey ? line[src] : line[src + 2];
                    m_Rgba[dst + x * 4 + 3] = channels == 2 || channels == 4 ? line[src + channels - 1] : (byte)255;
                }
                byte[] t = prev;
                prev = line;
                line = t;
            }
            return true;
        }

        // An RGBA PNG of the texture's pixels.
        public byte[] EncodeToPNG()
        {
            int w = width, h = height;
            MemoryStream raw = new MemoryStream();
            using (ZLibStream z = new ZLibStream(raw, CompressionLevel.Optimal, true))
            {
                for (int y = h - 1; y >= 0; y--)
                {
                    z.WriteByte(0);
                    z.Write(m_Rgba, y * w * 4, w * 4);
                }
            }
            MemoryStream png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
            byte[] ihdr = new byte[13];
            PutInt(ihdr, 0, w);
            PutInt(ihdr, 4, h);
            ihdr[8] = 8;
            ihdr[9] = 6;
            WriteChunk(png, "IHDR", ihdr);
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

        private static void WriteChunk(Stream s, string type, byte[] body)
        {
            byte[] head = new byte[8];
            PutInt(head, 0, body.Length);
            System.Text.Encoding.ASCII.GetBytes(type, 0, 4, head, 4);
            s.Write(head, 0, 8);
            s.Write(body, 0, body.Length);
            uint crc = 0xFFFFFFFF;
            for (int i = 4; i < 8 + body.Length; i++)
            {
                crc ^= i < 8 ? head[i] : body[i - 8];
                for (int k = 0; k < 8; k++)
                {
                    crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
                }
            }
            byte[] tail = new byte[4];
            PutInt(tail, 0, (int)~crc);
            s.Write(tail, 0, 4);
        }
    }

    public sealed class RenderTexture : Texture
    {
        /// <summary>
        /// depth is ignored and Create makes nothing and always returns true, where Unity's Create
        /// allocates the render target itself.
        /// </summary>
        public RenderTexture(int width, int height, int depth)
        {
            base.width = width;
            base.height = height;
        }

        public bool Create()
        {
            return true;
        }
    }

    public sealed class Sprite : Object
    {
        private Sprite(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
        {
            this.texture = texture;
            this.rect = rect;
            this.pixelsPerUnit = pixelsPerUnit;
            this.pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height);
        }

        // A blank placeholder sprite: 100 x 100 pixels at 100 pixels a unit, pivot in the middle.
        internal Sprite(string name)
            : this(new Texture2D(100, 100), new Rect(0f, 0f, 100f, 100f), new Vector2(0.5f, 0.5f), 100f)
        {
            this.name = name;
            texture.name = name;
        }

        /// <summary>
        /// Unity exposes texture, rect, pivot, pixelsPerUnit and bounds as public read-only
        /// properties; here the first four are private and bounds is internal.
        /// </summary>
        private Texture2D texture;
        private Rect rect;
        // In pixels from the rect's corner.
        private Vector2 pivot;
        private float pixelsPerUnit;

        // Local box in world units around the pivot.
        internal Bounds bounds
        {
            get
            {
                Vector3 size = new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0f);
                Vector3 center = new Vector3((rect.width / 2f - pivot.x) / pixelsPerUnit, (rect.height / 2f - pivot.y) / pixelsPerUnit, 0f);
                return new Bounds(center, size);
            }
        }

        // pivot is relative to the rect (0.5, 0.5 is its middle).
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
        {
            return new Sprite(texture, rect, pivot, pixelsPerUnit);
        }
    }

    public sealed class Shader : Object
    {
        private Shader(string name)
        {
            this.name = name;
        }

        // A placeholder shader named as asked.
        public static Shader Find(string name)
        {
            // Always gives a new shader, even for a name no shader has, where Unity's Shader.Find
            // returns null when none is found.
            return new Shader(name);
        }
    }

    public class Material : Object
    {
        public Material(Shader shader)
        {
            name = shader != null ? shader.name : "";
        }
    }
}
