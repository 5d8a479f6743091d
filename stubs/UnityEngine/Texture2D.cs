// Stand-in for Unity's UnityEngine.Texture, Texture2D, TextureFormat, FilterMode and Sprite (written from the
// game's calls): a plain Color[] pixel store, rows from the bottom as in Unity.
namespace UnityEngine
{
    public enum TextureFormat { RGBA32 = 4 }

    public enum FilterMode { Point, Bilinear, Trilinear }

    public class Texture : Object
    {
        public int width, height;
        public FilterMode filterMode = FilterMode.Bilinear;
    }

    public class Texture2D : Texture
    {
        Color[] pixels;

        public Texture2D(int width, int height) { Resize(width, height); }
        /// <summary>
        /// The format, mipmap and linear arguments are ignored, and pixels are always kept as
        /// Color.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat format, bool mipmap, bool linear) : this(width, height) { }

        public bool Resize(int width, int height)
        {
            this.width = width;
            this.height = height;
            pixels = new Color[width * height];
            return true;
        }

        public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
        {
            Color[] r = new Color[blockWidth * blockHeight];
            for (int j = 0; j < blockHeight; j++)
                for (int i = 0; i < blockWidth; i++)
                    if (x + i < width && y + j < height && x + i >= 0 && y + j >= 0)
                        r[j * blockWidth + i] = pixels[(y + j) * width + x + i];
            return r;
        }

        public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors)
        {
            for (int j = 0; j < blockHeight; j++)
                for (int i = 0; i < blockWidth; i++)
                    if (x + i < width && y + j < height && x + i >= 0 && y + j >= 0)
                        pixels[(y + j) * width + x + i] = colors[j * blockWidth + i];
        }

        public void SetPixels(Color[] colors) { SetPixels(0, 0, width, height, colors); }

        public void LoadRawTextureData(byte[] data)
        {
            // Only as many whole 4-byte pixels as the data holds are read. Unity reports an error
            // when the data is too short.
            for (int i = 0; i < pixels.Length && i * 4 + 3 < data.Length; i++)
                pixels[i] = new Color(data[i * 4] / 255f, data[i * 4 + 1] / 255f, data[i * 4 + 2] / 255f, data[i * 4 + 3] / 255f);
        }

        /// <summary>
        /// Nothing is uploaded. Unity sends the pixels to the GPU here.
        /// </summary>
        public void Apply(bool updateMipmaps = true, bool makeNoLongerReadable = false) { }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
        {
            return new Sprite { texture = texture, rect = rect };
        }
    }
}
