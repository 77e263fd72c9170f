// Stand-in for UnityEngine.UI.Selectable: the base of the controls. It can be switched off (interactable, also by a
// CanvasGroup above it), selects itself when pressed with the left button, and is told when it is selected or
// deselected.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Selectable : UIBehaviour, IPointerDownHandler, ISelectHandler, IDeselectHandler
    {
        private ColorBlock m_Colors = ColorBlock.defaultColorBlock;
        private bool m_Interactable = true;

        public ColorBlock colors
        {
            get { return m_Colors; }
        }

        /// <summary>Switching it off drops the selection if this control holds it.</summary>
        public bool interactable
        {
            get { return m_Interactable; }
            set
            {
                if (m_Interactable == value)
                {
                    return;
                }
                m_Interactable = value;
                if (!m_Interactable && EventSystem.current != null && EventSystem.current.currentSelectedGameObject == gameObject)
                {
                    EventSystem.current.SetSelectedGameObject(null);
                }
            }
        }

        /// <summary>Interactable itself and not under a CanvasGroup that is switched off.</summary>
        public virtual bool IsInteractable()
        {
            if (!m_Interactable)
            {
                return false;
            }
            for (Transform t = transform; t != null; t = t.parent)
            {
                foreach (CanvasGroup group in t.gameObject.GetComponents<CanvasGroup>())
                {
                    if (group.enabled && !group.interactable)
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        public virtual void Select()
        {
            if (EventSystem.current == null || EventSystem.current.alreadySelecting)
            {
                return;
            }
            EventSystem.current.SetSelectedGameObject(gameObject);
        }

        public virtual void OnPointerDown(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left)
            {
                return;
            }
            if (IsInteractable() && EventSystem.current != null)
            {
                EventSystem.current.SetSelectedGameObject(gameObject, eventData);
            }
        }

        /// <summary>Called when the control becomes the selected object.</summary>
        public virtual void OnSelect(BaseEventData eventData)
        {
        }

        /// <summary>Called when the control stops being the selected object.</summary>
        public virtual void OnDeselect(BaseEventData eventData)
        {
        }
    }
}
