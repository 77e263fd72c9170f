// Stand-in for UnityEngine.CanvasGroup: fades its part of the UI and can stop it taking the pointer or input.
// The Selectables under it are not interactable while interactable is off (Selectable.IsInteractable), and the
// pointer passes through while blocksRaycasts is off (EventSystems.HostInput.ReceivesPointer).
namespace UnityEngine
{
    public sealed class CanvasGroup : Behaviour
    {
        private float m_Alpha = 1f;
        private bool m_Interactable = true;
        private bool m_BlocksRaycasts = true;

        public float alpha
        {
            get { return m_Alpha; }
            set { m_Alpha = Mathf.Clamp01(value); }
        }

        public bool interactable
        {
            get { return m_Interactable; }
            set { m_Interactable = value; }
        }

        public bool blocksRaycasts
        {
            get { return m_BlocksRaycasts; }
            set { m_BlocksRaycasts = value; }
        }
    }
}
