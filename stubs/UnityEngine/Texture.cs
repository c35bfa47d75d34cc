// Stand-in for Unity's Texture2D, RenderTexture and ScreenCapture: sizes and pixels kept in memory, a minimal
// real PNG writer (RGBA, one IDAT) and a PNG reader that takes only the size. Leaves out GPU upload, mipmaps,
// compression formats and decoding other images' pixels.
using System;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
    public enum TextureFormat
    {
        Alpha8 = 1,
        RGB24 = 3,
        RGBA32 = 4,
        ARGB32 = 5
    }

    public class Texture2D : Object
    {
        private Color[] _pixels;

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }

        /// <summary>
        /// Format and mip chain are ignored, so every texture here holds full colours.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) : this(width, height)
        {
        }

        public int width { get; private set; }

        public int height { get; private set; }

        private Color[] Pixels => _pixels ??= new Color[width * height];

        public Color GetPixel(int x, int y) => Pixels[Math.Clamp(y, 0, height - 1) * width + Math.Clamp(x, 0, width - 1)];

        public void SetPixel(int x, int y, Color color)
        {
            if (x >= 0 && y >= 0 && x < width && y < height)
            {
                Pixels[y * width + x] = color;
            }
        }

        public Color[] GetPixels() => (Color[])Pixels.Clone();

        public void SetPixels(Color[] colors) => Array.Copy(colors, Pixels, Math.Min(colors.Length, Pixels.Length));

        /// <summary>
        /// Does nothing here, since pixels stay in memory; Unity uploads them to the GPU.
        /// </summary>
        public void Apply()
        {
        }

        /// <summary>
        /// Writes the active render texture's single colour, or black when none is active; Unity
        /// copies the actual pixels of the active render target or screen.
        /// </summary>
        public void ReadPixels(Rect source, int destX, int destY)
        {
            var fill = RenderTexture.active?.Contents ?? Color.black;
            for (var y = 0; y < (int)source.height; y++)
            {
                for (var x = 0; x < (int)source.width; x++)
                {
                    SetPixel(destX + x, destY + y, fill);
                }
            }
        }

        /// <summary>
        /// Reads only a PNG header, so the texture takes that size and its pixels reset to
        /// transparent black, and other data returns false; Unity decodes PNG and JPG pixels.
        /// </summary>
        public bool LoadImage(byte[] data)
        {
            var size = ReadPngSize(data);
            if (size == null)
            {
                return false;
            }
            (width, height) = size.Value;
            _pixels = null;
            return true;
        }

        public byte[] EncodeToPNG()
        {
            var raw = new byte[height * (width * 4 + 1)];
            var i = 0;
            for (var y = height - 1; y >= 0; y--)
            {
                raw[i++] = 0;
                for (var x = 0; x < width; x++)
                {
                    var c = Pixels[y * width + x];
                    raw[i++] = ToByte(c.r);
                    raw[i++] = ToByte(c.g);
                    raw[i++] = ToByte(c.b);
                    raw[i++] = ToByte(c.a);
                }
            }
            var compressed = new MemoryStream();
            using (var zlib = new ZLibStream(compressed, CompressionLevel.Fastest, true))
            {
                zlib.Write(raw, 0, raw.Length);
            }
            var header = new byte[13];
            WriteBigEndian(header, 0, width);
            WriteBigEndian(header, 4, height);
            header[8] = 8;
            header[9] = 6;
            var png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
            WriteChunk(png, "IHDR", header);
            WriteChunk(png, "IDAT", compressed.ToArray());
            WriteChunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        internal static (int width, int height)? ReadPngSize(byte[] data)
        {
            if (data == null || data.Length < 24 || data[0] != 137 || data[1] != 'P' || data[12] != 'I' || data[13] != 'H')
            {
                return null;
            }
            return (ReadBigEndian(data, 16), ReadBigEndian(data, 20));
        }

        private static byte ToByte(float value) => (byte)MathF.Round(Mathf.Clamp01(value) * 255f);

        private static void WriteChunk(Stream stream, string type, byte[] data)
        {
            var buffer = new byte[data.Length + 12];
            WriteBigEndian(buffer, 0, data.Length);
            for (var i = 0; i < 4; i++)
            {
                buffer[4 + i] = (byte)type[i];
            }
            data.CopyTo(buffer, 8);
            var crc = 0xFFFFFFFFu;
            for (var i = 4; i < data.Length + 8; i++)
            {
                crc ^= buffer[i];
                for (var k = 0; k < 8; k++)
                {
                    crc = (crc & 1) != 0 ? 0xEDB88320u ^ (crc >> 1) : crc >> 1;
                }
            }
            WriteBigEndian(buffer, data.Length + 8, (int)~crc);
            stream.Write(buffer);
        }

        private static void WriteBigEndian(byte[] buffer, int offset, int value)
        {
            buffer[offset] = (byte)(value >> 24);
            buffer[offset + 1] = (byte)(value >> 16);
            buffer[offset + 2] = (byte)(value >> 8);
            buffer[offset + 3] = (byte)value;
        }

        private static int ReadBigEndian(byte[] data, int offset) => (data[offset] << 24) | (data[offset + 1] << 16) | (data[offset + 2] << 8) | data[offset + 3];

        internal override Object CloneAsset()
        {
            var copy = (Texture2D)base.CloneAsset();
            copy._pixels = (Color[])_pixels?.Clone();
            return copy;
        }
    }

    public class RenderTexture : Object
    {
        // What the last Camera.Render left in it: one colour, since nothing is drawn.
        internal Color Contents = Color.black;

        public RenderTexture(int width, int height, int depth)
        {
            this.width = width;
            this.height = height;
        }

        public static RenderTexture active { get; set; }

        public int width { get; }

        public int height { get; }

        public void Release()
        {
        }
    }

    public static class ScreenCapture
    {
        /// <summary>
        /// Writes an all-black image at once; Unity saves the rendered frame, later in the frame.
        /// </summary>
        public static void CaptureScreenshot(string filename)
        {
            var texture = new Texture2D(Screen.width, Screen.height);
            texture.SetPixels(Array.ConvertAll(new Color[Screen.width * Screen.height], c => Color.black));
            File.WriteAllBytes(filename, texture.EncodeToPNG());
        }
    }
}
