// Stand-in for UnityEngine.UI.LayoutElement: the sizes an element asks its layout group for (-1: not set).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class LayoutElement : UIBehaviour
    {
        private float m_MinHeight = -1f;
        private float m_PreferredHeight = -1f;

        public virtual float minHeight
        {
            get { return m_MinHeight; }
            set { m_MinHeight = value; }
        }

        public virtual float preferredHeight
        {
            get { return m_PreferredHeight; }
            set { m_PreferredHeight = value; }
        }
    }
}
