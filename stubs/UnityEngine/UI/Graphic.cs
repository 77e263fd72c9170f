// Stand-in for UnityEngine.UI.Graphic and MaskableGraphic: a UI element that shows something in a colour.
// Nothing is drawn; the host reads what it shows.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        private Color m_Color = Color.white;

        public virtual Color color
        {
            get { return m_Color; }
            set { m_Color = value; }
        }

        /// <summary>The texture shown; a graphic without one shows Unity's white texture.</summary>
        public virtual Texture mainTexture
        {
            get { return Texture2D.whiteTexture; }
        }
    }

    public abstract class MaskableGraphic : Graphic
    {
    }
}
