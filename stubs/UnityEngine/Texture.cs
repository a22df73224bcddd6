// Stand-in for Unity's textures: Texture, Texture2D (real pixels, PNG encoding), RenderTexture, Sprite, Material, WebCamTexture.
using System;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace UnityEngine
{
    public enum TextureFormat
    {
        ARGB32 = 5,
        RGB24 = 3,
        RGBA32 = 4
    }

    public class Texture : Object
    {
        internal int w, h;
        public virtual int width { get { return w; } }
        public virtual int height { get { return h; } }
    }

    public class Texture2D : Texture
    {
        Color[] pixels;
        TextureFormat format;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true)
        {
        }

        /// <summary>
        /// The mipmap argument is ignored and no mip levels exist, unlike Unity.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat format, bool mipmap)
        {
            this.format = format;
            Resize(width, height);
        }

        public Color GetPixel(int x, int y)
        {
            return pixels[(y % h + h) % h * w + (x % w + w) % w];
        }

        public void SetPixel(int x, int y, Color color)
        {
            if (x >= 0 && y >= 0 && x < w && y < h)
            {
                if (format == TextureFormat.RGB24)
                {
                    color.a = 1;
                }
                pixels[y * w + x] = color;
            }
        }

        public Color[] GetPixels()
        {
            return (Color[])pixels.Clone();
        }

        public void SetPixels(Color[] colors)
        {
            for (int i = 0; i < Math.Min(colors.Length, pixels.Length); i++)
            {
                SetPixel(i % w, i / w, colors[i]);
            }
        }

        /// <summary>
        /// Apply does nothing because pixels live only in this array, while Unity uploads the
        /// changed pixels to the GPU.
        /// </summary>
        public void Apply()
        {
        }

        public bool Resize(int width, int height)
        {
            w = width;
            h = height;
            pixels = new Color[w * h];
            return true;
        }

        public bool Resize(int width, int height, TextureFormat format, bool hasMipMap)
        {
            this.format = format;
            return Resize(width, height);
        }

        public void ReadPixels(Rect source, int destX, int destY)
        {
            RenderTexture rt = RenderTexture.active;
            if (rt == null)
            {
                return;
            }
            for (int y = 0; y < (int)source.height; y++)
            {
                for (int x = 0; x < (int)source.width; x++)
                {
                    int sx = (int)source.x + x, sy = (int)source.y + y;
                    if (sx >= 0 && sy >= 0 && sx < rt.w && sy < rt.h)
                    {
                        SetPixel(destX + x, destY + y, rt.pixels[sy * rt.w + sx]);
                    }
                }
            }
        }

        public byte[] EncodeToPNG()
        {
            byte[] raw = new byte[h * (w * 4 + 1)];
            int k = 0;
            for (int y = h - 1; y >= 0; y--)
            {
                raw[k++] = 0;
                for (int x = 0; x < w; x++)
                {
                    Color c = pixels[y * w + x];
                    raw[k++] = Byte(c.r);
                    raw[k++] = Byte(c.g);
                    raw[k++] = Byte(c.b);
                    raw[k++] = Byte(c.a);
                }
            }
            MemoryStream z = new MemoryStream();
            using (ZLibStream s = new ZLibStream(z, CompressionLevel.Optimal, true))
            {
                s.Write(raw, 0, raw.Length);
            }
            byte[] header = new byte[13];
            Put(header, 0, w);
            Put(header, 4, h);
            header[8] = 8;
            header[9] = 6;
            MemoryStream png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
            Chunk(png, "IHDR", header);
            Chunk(png, "IDAT", z.ToArray());
            Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        static byte Byte(float v)
        {
            return (byte)Math.Round(Math.Clamp(v, 0f, 1f) * 255);
        }

        static void Put(byte[] b, int at, int v)
        {
            b[at] = (byte)(v >> 24);
            b[at + 1] = (byte)(v >> 16);
            b[at + 2] = (byte)(v >> 8);
            b[at + 3] = (byte)v;
        }

        static void Chunk(Stream s, string type, byte[] data)
        {
            byte[] c = new byte[data.Length + 12];
            Put(c, 0, data.Length);
            Encoding.ASCII.GetBytes(type, 0, 4, c, 4);
            Array.Copy(data, 0, c, 8, data.Length);
            Put(c, c.Length - 4, (int)Crc(c, 4, data.Length + 4));
            s.Write(c, 0, c.Length);
        }

        internal static uint Crc(byte[] b, int start, int count)
        {
            uint c = 0xFFFFFFFF;
            for (int i = start; i < start + count; i++)
            {
                c ^= b[i];
                for (int k = 0; k < 8; k++)
                {
                    c = (c & 1) != 0 ? 0xEDB88320 ^ (c >> 1) : c >> 1;
                }
            }
            return ~c;
        }
    }

    public class RenderTexture : Texture
    {
        internal Color[] pixels;

        public RenderTexture(int width, int height, int depth)
        {
            w = width;
            h = height;
            pixels = new Color[w * h];
        }

        public static RenderTexture active { get; set; }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }

        /// <summary>
        /// The rect and pivot are ignored, so the sprite always stands for the whole texture,
        /// unlike Unity's Sprite.Create.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            Sprite s = new Sprite();
            s.texture = texture;
            return s;
        }
    }

    public class Material : Object
    {
    }

    public struct WebCamDevice
    {
        internal string deviceName;
        internal bool front;
        public string name { get { return deviceName; } }
        public bool isFrontFacing { get { return front; } }
    }

    public class WebCamTexture : Texture
    {
        bool playing;

        public WebCamTexture(string deviceName)
        {
            this.deviceName = deviceName;
        }

        public WebCamTexture(string deviceName, int requestedWidth, int requestedHeight, int requestedFPS) : this(deviceName)
        {
        }

        public static WebCamDevice[] devices
        {
            // A single front camera is always reported, whereas Unity lists the device's real
            // cameras.
            get { return new WebCamDevice[] { new WebCamDevice { deviceName = "Front Camera", front = true } }; }
        }

        public string deviceName { get; set; }
        public bool isPlaying { get { return playing; } }
        public override int width { get { return playing ? 640 : 16; } }
        public override int height { get { return playing ? 480 : 16; } }

        public void Play()
        {
            playing = true;
        }

        public void Stop()
        {
            playing = false;
        }

        public Color[] GetPixels()
        {
            // Every pixel is one fixed colour rather than a camera frame as in Unity.
            Color[] frame = new Color[width * height];
            Array.Fill(frame, new Color(0.8f, 0.6f, 0.5f, 1f));
            return frame;
        }
    }
}
