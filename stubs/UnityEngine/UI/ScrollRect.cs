// Stand-in for UnityEngine.UI.ScrollRect: a left-button drag moves the content by the pointer's movement since the
// drag began. Nothing is drawn.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class ScrollRect : UIBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        [System.NonSerialized]
        private Vector2 m_PointerStartPosition;
        [System.NonSerialized]
        private Vector2 m_ContentStartPosition;
        [System.NonSerialized]
        private bool m_Dragging;

        /// <summary>What scrolls; none until one is set.</summary>
        public RectTransform content { get; set; }

        public virtual void OnBeginDrag(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left || !IsActive())
            {
                return;
            }
            m_PointerStartPosition = eventData.position;
            m_ContentStartPosition = content != null ? content.anchoredPosition : Vector2.zero;
            m_Dragging = true;
        }

        public virtual void OnDrag(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left || !m_Dragging || !IsActive())
            {
                return;
            }
            if (content != null)
            {
                // Unlike Unity, which turns the pointer into the viewport's local space and
                // applies the horizontal, vertical and movement-type settings, this stub adds the
                // raw screen movement on both axes.
                content.anchoredPosition = m_ContentStartPosition + (eventData.position - m_PointerStartPosition);
            }
        }

        public virtual void OnEndDrag(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left)
            {
                return;
            }
            m_Dragging = false;
        }

        protected override void OnDisable()
        {
            m_Dragging = false;
            base.OnDisable();
        }
    }
}
