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
    }

    public abstract class MaskableGraphic : Graphic
    {
    }
}
