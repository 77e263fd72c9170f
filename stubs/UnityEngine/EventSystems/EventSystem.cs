// Stand-in for UnityEngine.EventSystems.EventSystem: the current event system, its selected object and the
// object the host's pointer is over. In its Update it carries out the host's pointer and typing input (HostInput).
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public class EventSystem : UIBehaviour
    {
        private static readonly List<EventSystem> systems = new List<EventSystem>();

        private GameObject m_CurrentSelected;
        private bool m_SelectionGuard;

        // The pointer's state, kept here as Unity's input module (a component beside the EventSystem) keeps it.
        internal GameObject pointerEnter;
        internal readonly List<GameObject> hovered = new List<GameObject>();
        internal PointerEventData pressData;
        internal Vector2 lastPosition;

        /// <summary>The first enabled event system.</summary>
        public static EventSystem current
        {
            get { return systems.Count > 0 ? systems[0] : null; }
        }

        public GameObject currentSelectedGameObject
        {
            get { return m_CurrentSelected; }
        }

        public bool alreadySelecting
        {
            get { return m_SelectionGuard; }
        }

        public void SetSelectedGameObject(GameObject selected)
        {
            SetSelectedGameObject(selected, new BaseEventData());
        }

        /// <summary>Deselects the selected object and selects the new one, each told through its select handlers.</summary>
        public void SetSelectedGameObject(GameObject selected, BaseEventData pointer)
        {
            if (m_SelectionGuard)
            {
                Debug.LogError("Attempting to select " + selected + "while already selecting an object.");
                return;
            }

            m_SelectionGuard = true;
            if (selected == m_CurrentSelected)
            {
                m_SelectionGuard = false;
                return;
            }

            ExecuteEvents.Execute(m_CurrentSelected, pointer, ExecuteEvents.deselectHandler);
            m_CurrentSelected = selected;
            ExecuteEvents.Execute(m_CurrentSelected, pointer, ExecuteEvents.selectHandler);
            m_SelectionGuard = false;
        }

        /// <summary>Whether the pointer is over a UI object.</summary>
        public bool IsPointerOverGameObject()
        {
            return pointerEnter != null;
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            systems.Add(this);
        }

        protected override void OnDisable()
        {
            systems.Remove(this);
            base.OnDisable();
        }

        internal static void ClearAll()
        {
            systems.Clear();
        }

        // Each frame the pointer is checked again (an object that was closed, destroyed or stopped taking raycasts
        // is no longer under it), then the host's queued pointer and typing input is carried out.
        private void Update()
        {
            if (current != this)
            {
                return;
            }
            if ((object)pointerEnter != null && !HostInput.ReceivesPointer(pointerEnter))
            {
                HostInput.HandlePointerExitAndEnter(this, HostInput.CreatePointerData(PointerEventData.InputButton.Left), null);
            }
            HostInput.Process();
        }
    }
}
