// Stand-in for UnityEngine.UI.RawImage: shows a texture, or the part of it that uvRect picks. Nothing is drawn.
namespace UnityEngine.UI
{
    public class RawImage : MaskableGraphic
    {
        private Rect m_UVRect = new Rect(0f, 0f, 1f, 1f);

        public Texture texture { get; set; }

        public Rect uvRect
        {
            get { return m_UVRect; }
            set { m_UVRect = value; }
        }

        /// <summary>The texture set, else Unity's white texture.</summary>
        public Texture mainTexture
        {
            get { return texture != null ? texture : Texture2D.whiteTexture; }
        }
    }
}
