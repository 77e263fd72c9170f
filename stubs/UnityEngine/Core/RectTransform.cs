// Stand-in for UnityEngine.RectTransform: a Transform with anchors, pivot and size for UI layout.
// Every GameObject's transform is one of these internally; it counts as a RectTransform (GetComponent<RectTransform>)
// once the object holds a UI component or is asked for one as scene/prefab data.
namespace UnityEngine
{
    public sealed class RectTransform : Transform
    {
        internal bool isRect;
        private Vector2 _anchorMin = new Vector2(0.5f, 0.5f);
        private Vector2 _anchorMax = new Vector2(0.5f, 0.5f);
        private Vector2 _pivot = new Vector2(0.5f, 0.5f);
        private Vector2 _sizeDelta = new Vector2(100f, 100f);
        private Vector2 _anchoredPosition = new Vector2(0f, 0f);

        internal RectTransform() { }

        internal void CopyLayoutFrom(RectTransform other)
        {
            isRect = other.isRect;
            _anchorMin = other._anchorMin;
            _anchorMax = other._anchorMax;
            _pivot = other._pivot;
            _sizeDelta = other._sizeDelta;
            _anchoredPosition = other._anchoredPosition;
        }

        public Vector2 anchorMin { get { return _anchorMin; } set { _anchorMin = value; } }

        public Vector2 anchorMax { get { return _anchorMax; } set { _anchorMax = value; } }

        public Vector2 pivot { get { return _pivot; } set { _pivot = value; } }

        public Vector2 sizeDelta { get { return _sizeDelta; } set { _sizeDelta = value; } }

        public Vector2 anchoredPosition { get { return _anchoredPosition; } set { _anchoredPosition = value; } }

        public Vector2 offsetMin
        {
            get { return new Vector2(_anchoredPosition.x - _sizeDelta.x * _pivot.x, _anchoredPosition.y - _sizeDelta.y * _pivot.y); }
            set
            {
                Vector2 offset = value - offsetMin;
                _sizeDelta -= offset;
                _anchoredPosition += new Vector2(offset.x * (1f - _pivot.x), offset.y * (1f - _pivot.y));
            }
        }

        public Vector2 offsetMax
        {
            get { return new Vector2(_anchoredPosition.x + _sizeDelta.x * (1f - _pivot.x), _anchoredPosition.y + _sizeDelta.y * (1f - _pivot.y)); }
            set
            {
                Vector2 offset = value - offsetMax;
                _sizeDelta += offset;
                _anchoredPosition += new Vector2(offset.x * _pivot.x, offset.y * _pivot.y);
            }
        }

        /// <summary>The size the parent gives (its rect), zero at the root.</summary>
        Vector2 ParentSize()
        {
            RectTransform p = parentTransform as RectTransform;
            if (p != null && p.isRect) return p.rect.size;
            return new Vector2(0f, 0f);
        }

        bool IsRootCanvas()
        {
            if (go == null) return false;
            foreach (Component c in go.components)
                if (c.GetType().Name == "Canvas") return true;
            return false;
        }

        public Rect rect
        {
            get
            {
                float w, h;
                // Any root object with a Canvas gets the screen size here; in Unity that holds for
                // screen-space canvases only, while a world-space canvas keeps its own size.
                if (parentTransform == null && IsRootCanvas())
                {
                    // A root canvas covers the screen.
                    w = Screen.width;
                    h = Screen.height;
                }
                else
                {
                    Vector2 parentSize = ParentSize();
                    w = parentSize.x * (_anchorMax.x - _anchorMin.x) + _sizeDelta.x;
                    h = parentSize.y * (_anchorMax.y - _anchorMin.y) + _sizeDelta.y;
                }
                return new Rect(-_pivot.x * w, -_pivot.y * h, w, h);
            }
        }
    }
}
