// Stand-ins for UnityEngine.Sprite, Texture, Texture2D, RenderTexture and MovieTexture. Nothing is drawn: textures
// keep their size only; a movie placeholder has no frames, so it has finished as soon as it plays.
namespace UnityEngine
{
    public class Texture : Object
    {
        internal int texWidth = 100;
        internal int texHeight = 100;

        public int width { get { return texWidth; } }

        public int height { get { return texHeight; } }
    }

    public sealed class Texture2D : Texture
    {
        static Texture2D white;

        public Texture2D() { }

        /// <summary>Unity's 4 x 4 white texture.</summary>
        public static Texture2D whiteTexture
        {
            get
            {
                if (white == null) white = new Texture2D(4, 4) { name = "UnityWhite" };
                return white;
            }
        }

        public Texture2D(int width, int height)
        {
            texWidth = width;
            texHeight = height;
        }

        public Texture2D(int width, int height, TextureFormat format, bool mipmap) : this(width, height) { }

        /// <summary>Reads a PNG or JPEG: the texture takes the image's size.</summary>
        public bool LoadImage(byte[] data)
        {
            if (data == null) return false;
            if (ImageCodec.TryReadPngSize(data, out int w, out int h) || ImageCodec.TryReadJpegSize(data, out w, out h))
            {
                texWidth = w;
                texHeight = h;
                return true;
            }
            return false;
        }

        /// <summary>Nothing is drawn, so the pixels read from the active render texture are blank.</summary>
        public void ReadPixels(Rect source, int destX, int destY) { }

        public void Apply() { }

        /// <summary>A blank image of the texture's size (nothing is drawn).</summary>
        public byte[] EncodeToPNG()
        {
            return ImageCodec.WritePng(texWidth, texHeight);
        }

        /// <summary>A blank image of the texture's size (nothing is drawn).</summary>
        public byte[] EncodeToJPG()
        {
            return ImageCodec.WriteJpeg(texWidth, texHeight);
        }
    }

    public class RenderTexture : Texture
    {
        public static RenderTexture active { get; set; }
    }

    public sealed class MovieTexture : Texture
    {
        private bool _loop;

        public bool loop { get { return _loop; } set { _loop = value; } }

        /// <summary>Always false: the placeholder has no frames, so playing ends at once.</summary>
        public bool isPlaying { get { return false; } }

        public void Play() { }
    }

    public sealed class Sprite : Object
    {
        private Texture2D _texture;
        private Rect _rect;
        private Vector2 _pivot;
        private float _pixelsPerUnit = 100f;

        /// <summary>A blank placeholder: a 100 x 100 pixel texture, 100 pixels a unit, pivot in the centre.</summary>
        public Sprite()
        {
            _texture = new Texture2D(100, 100);
            _rect = new Rect(0f, 0f, 100f, 100f);
            _pivot = new Vector2(50f, 50f);
        }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            Sprite s = new Sprite();
            s._texture = texture;
            s._rect = rect;
            s._pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height);
            return s;
        }

        public Texture2D texture { get { return _texture; } }

        public Rect rect { get { return _rect; } }

        public float pixelsPerUnit { get { return _pixelsPerUnit; } }

        /// <summary>Size and centre in world units relative to the pivot.</summary>
        internal void LocalBounds(out Vector2 center, out Vector2 size)
        {
            size = new Vector2(_rect.width / _pixelsPerUnit, _rect.height / _pixelsPerUnit);
            center = new Vector2((_rect.width / 2f - _pivot.x) / _pixelsPerUnit, (_rect.height / 2f - _pivot.y) / _pixelsPerUnit);
        }
    }
}
