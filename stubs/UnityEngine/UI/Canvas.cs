// Stand-in for UnityEngine.Canvas: the root of a UI. The canvases here are Screen Space - Overlay ones, covering the
// screen. Nothing is drawn.
namespace UnityEngine
{
    public sealed class Canvas : Behaviour
    {
        private string m_SortingLayerName = "Default";

        /// <summary>The screen area the canvas covers: the whole screen.</summary>
        public Rect pixelRect
        {
            get { return new Rect(0f, 0f, Screen.width, Screen.height); }
        }

        public string sortingLayerName
        {
            get { return m_SortingLayerName; }
            set { m_SortingLayerName = value; }
        }

        public int sortingOrder { get; set; }
    }
}
