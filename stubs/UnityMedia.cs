// Stand-in for Unity's textures, sprites, the phone's cameras and sound (not rebuilt): the renderer is not rebuilt, so the
// screen is blank and reads as transparent black; PNG and JPEG go through StbImageSharp and StbImageWriteSharp.
using System;
using System.IO;
using StbImageSharp;
using StbImageWriteSharp;

namespace UnityEngine
{
    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
    }

    // Pixels are RGBA bytes, rows bottom-up as in Unity.
    public class Texture2D : Texture
    {
        byte[] pixels;

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
            pixels = new byte[width * height * 4];
        }

        int Index(int x, int y) => (Math.Clamp(y, 0, height - 1) * width + Math.Clamp(x, 0, width - 1)) * 4;

        public Color GetPixel(int x, int y)
        {
            int i = Index(x, y);
            return new Color(pixels[i] / 255f, pixels[i + 1] / 255f, pixels[i + 2] / 255f, pixels[i + 3] / 255f);
        }

        public void SetPixel(int x, int y, Color c)
        {
            int i = Index(x, y);
            pixels[i] = (byte)(c.r * 255);
            pixels[i + 1] = (byte)(c.g * 255);
            pixels[i + 2] = (byte)(c.b * 255);
            pixels[i + 3] = (byte)(c.a * 255);
        }

        public void ReadPixels(Rect source, int destX, int destY)
        {
            int w = Math.Min((int)source.width, width - destX);
            for (int y = destY; y < Math.Min(height, destY + (int)source.height); y++)
                Array.Clear(pixels, (y * width + destX) * 4, w * 4);
        }

        /// <summary>
        /// Unity uploads the pixel changes to the GPU here; this stub does nothing, because
        /// GetPixel and EncodeToPNG read the byte array directly.
        /// </summary>
        public void Apply() { }

        /// <summary>
        /// The stub always returns true, unlike Unity, which returns false when the bytes cannot be
        /// decoded as an image.
        /// </summary>
        public bool LoadImage(byte[] data)
        {
            var image = ImageResult.FromMemory(data, StbImageSharp.ColorComponents.RedGreenBlueAlpha);
            width = image.Width;
            height = image.Height;
            pixels = Flip(image.Data);
            return true;
        }

        public byte[] EncodeToPNG()
        {
            var stream = new MemoryStream();
            new ImageWriter().WritePng(Flip(pixels), width, height, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, stream);
            return stream.ToArray();
        }

        byte[] Flip(byte[] rows)
        {
            var flipped = new byte[rows.Length];
            for (int y = 0; y < height; y++) Array.Copy(rows, y * width * 4, flipped, (height - 1 - y) * width * 4, width * 4);
            return flipped;
        }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Rect textureRect => rect;
        public Vector4 border;
        /// <summary>
        /// The pivot argument is ignored in this stub, while Unity stores it as the sprite's pivot.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite { texture = texture, rect = rect, name = texture.name };
    }

    public class Font : Object { }

    // The phone has two cameras.
    public struct WebCamDevice
    {
        public string name;
        public bool isFrontFacing;
    }

    public class WebCamTexture : Texture
    {
        public static WebCamDevice[] devices => new[] { new WebCamDevice { name = "back" }, new WebCamDevice { name = "front", isFrontFacing = true } };
        public string deviceName;
        public bool isPlaying { get; private set; }
        public WebCamTexture(string deviceName) { this.deviceName = name = deviceName; width = 1280; height = 720; }
        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;
    }

    public class AudioClip : Object { }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool isPlaying { get; private set; }
        public void Play() { isPlaying = true; Console.WriteLine("Sound: " + clip?.name); }
        public void Stop() => isPlaying = false;
    }
}
