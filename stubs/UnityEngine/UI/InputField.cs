// Stand-in for UnityEngine.UI.InputField: a single-line text box. Selecting or clicking it gives it the focus; typed
// characters replace the text at first (all of it is selected on focus, as in Unity) and are then appended; Return or
// losing the selection ends the edit (onEndEdit). Setting text fires onValueChanged. The host types through
// EventSystems.HostInput.
using UnityEngine.EventSystems;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class InputField : Selectable
    {
        public class SubmitEvent : UnityEvent<string>
        {
        }

        public class OnChangeEvent : UnityEvent<string>
        {
        }

        private SubmitEvent m_OnEndEdit = new SubmitEvent();
        private OnChangeEvent m_OnValueChanged = new OnChangeEvent();
        private string m_Text = "";
        private int m_CharacterLimit;
        [System.NonSerialized]
        private bool m_AllowInput;
        [System.NonSerialized]
        private bool m_SelectAll;

        public SubmitEvent onEndEdit
        {
            get { return m_OnEndEdit; }
        }

        public OnChangeEvent onValueChanged
        {
            get { return m_OnValueChanged; }
        }

        /// <summary>The text; line breaks are dropped and the character limit applied. A change fires onValueChanged.</summary>
        public string text
        {
            get { return m_Text; }
            set
            {
                if (m_Text == value)
                {
                    return;
                }
                if (value == null)
                {
                    value = "";
                }
                value = value.Replace("\0", string.Empty).Replace("\n", "").Replace("\t", "");
                m_Text = m_CharacterLimit > 0 && value.Length > m_CharacterLimit ? value.Substring(0, m_CharacterLimit) : value;
                m_OnValueChanged.Invoke(m_Text);
            }
        }

        /// <summary>Most characters the text may hold; 0 for no limit.</summary>
        public int characterLimit
        {
            get { return m_CharacterLimit; }
            set { m_CharacterLimit = Mathf.Max(0, value); }
        }

        /// <summary>Whether the field takes typed keys.</summary>
        public bool isFocused
        {
            get { return m_AllowInput; }
        }

        public override void OnSelect(BaseEventData eventData)
        {
            base.OnSelect(eventData);
            ActivateInputField();
        }

        /// <summary>A left click gives the field the focus, also while it is still the selected object.</summary>
        public override void OnPointerDown(PointerEventData eventData)
        {
            base.OnPointerDown(eventData);
            if (eventData.button == PointerEventData.InputButton.Left && !m_AllowInput)
            {
                ActivateInputField();
            }
        }

        public override void OnDeselect(BaseEventData eventData)
        {
            DeactivateInputField();
            base.OnDeselect(eventData);
        }

        /// <summary>Gives the field the focus, with all its text selected.</summary>
        public void ActivateInputField()
        {
            if (!IsActive() || !IsInteractable())
            {
                return;
            }
            if (EventSystem.current != null && EventSystem.current.currentSelectedGameObject != gameObject)
            {
                EventSystem.current.SetSelectedGameObject(gameObject);
            }
            m_AllowInput = true;
            m_SelectAll = true;
        }

        /// <summary>Takes the focus away and ends the edit: onEndEdit gets the text.</summary>
        public void DeactivateInputField()
        {
            if (!m_AllowInput)
            {
                return;
            }
            m_AllowInput = false;
            m_SelectAll = false;
            m_OnEndEdit.Invoke(m_Text);
        }

        /// <summary>A typed character: it replaces the selected text, else it is appended within the limit.</summary>
        internal void TypeChar(char c)
        {
            if (!m_AllowInput || c == '\n' || c == '\r' || c == '\t' || c == '\0')
            {
                return;
            }
            if (m_SelectAll)
            {
                m_SelectAll = false;
                text = c.ToString();
                return;
            }
            if (m_CharacterLimit > 0 && m_Text.Length >= m_CharacterLimit)
            {
                return;
            }
            text = m_Text + c;
        }

        protected override void OnDisable()
        {
            DeactivateInputField();
            base.OnDisable();
        }
    }
}
