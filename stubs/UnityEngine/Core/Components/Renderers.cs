// Stand-ins for UnityEngine.Renderer, SpriteRenderer, LineRenderer and TextMesh: state only, nothing is drawn.
namespace UnityEngine
{
    public class Renderer : Component
    {
        private bool _enabled = true;
        private Material _sharedMaterial;
        private bool materialInstanced;
        private string _sortingLayerName = "Default";
        private int _sortingOrder;

        public bool enabled { get { return _enabled; } set { _enabled = value; } }

        public Material sharedMaterial
        {
            get { return _sharedMaterial; }
            set { _sharedMaterial = value; materialInstanced = false; }
        }

        /// <summary>This renderer's own copy of its material (made on first use, as in Unity).</summary>
        public Material material
        {
            get
            {
                if (!materialInstanced)
                {
                    _sharedMaterial = _sharedMaterial != null ? new Material(_sharedMaterial) { name = _sharedMaterial.name + " (Instance)" } : new Material();
                    materialInstanced = true;
                }
                return _sharedMaterial;
            }
            set { sharedMaterial = value; }
        }

        public string sortingLayerName { get { return _sortingLayerName; } set { _sortingLayerName = value; } }

        public int sortingOrder { get { return _sortingOrder; } set { _sortingOrder = value; } }

        internal virtual void LocalBox(out Vector2 center, out Vector2 size)
        {
            center = new Vector2(0f, 0f);
            size = new Vector2(0f, 0f);
        }

        /// <summary>World-space box of what the renderer shows.</summary>
        public Bounds bounds
        {
            get
            {
                Vector2 center, size;
                LocalBox(out center, out size);
                Vector3 scale = transform.lossyScale;
                // The size here ignores rotation: it is the scaled box with zero depth. Unity's
                // bounds enclose the rotated box, so they grow when the object turns.
                return new Bounds(transform.TransformPoint(new Vector3(center.x, center.y, 0f)),
                    new Vector3(System.Math.Abs(size.x * scale.x), System.Math.Abs(size.y * scale.y), 0f));
            }
        }
    }

    public sealed class SpriteRenderer : Renderer
    {
        private Sprite _sprite;
        private Color _color = new Color(1f, 1f, 1f, 1f);

        public Sprite sprite { get { return _sprite; } set { _sprite = value; } }

        public Color color { get { return _color; } set { _color = value; } }

        internal override void LocalBox(out Vector2 center, out Vector2 size)
        {
            if (_sprite == null) { base.LocalBox(out center, out size); return; }
            _sprite.LocalBounds(out center, out size);
        }
    }

    public sealed class LineRenderer : Renderer { }

    public sealed class TextMesh : Component
    {
        private string _text = "";
        private Font _font;
        private int _fontSize;

        public string text { get { return _text; } set { _text = value; } }

        public Font font { get { return _font; } set { _font = value; } }

        public int fontSize { get { return _fontSize; } set { _fontSize = value; } }
    }
}
