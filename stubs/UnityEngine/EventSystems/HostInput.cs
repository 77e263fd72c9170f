// The host's side of the EventSystem (Unity's StandaloneInputModule does this job in the player): moves the
// pointer onto a UI object or off the UI, presses and releases a button there, drags, and types into the
// selected InputField. The events reach the handlers on the object or its parents as they would in Unity.
// Each call is queued and carried out by the current EventSystem in its Update of the next frame, so the
// handlers see that frame's Input (set through EngineHost alongside); without an EventSystem nothing happens.
// Pointer positions are Input.mousePosition.
using System;
using System.Collections.Generic;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
    public static class HostInput
    {
        private static readonly Queue<Action> pending = new Queue<Action>();

        /// <summary>Drops queued input and forgets the event systems (with EngineHost.Reset).</summary>
        public static void Reset()
        {
            pending.Clear();
            EventSystem.ClearAll();
        }

        // Called by the current EventSystem's Update.
        internal static void Process()
        {
            while (pending.Count > 0)
            {
                Action action = pending.Dequeue();
                try
                {
                    action();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }

        /// <summary>
        /// Whether a pointer can reach the object: it is active, and no CanvasGroup on it or its parents stops
        /// raycasts.
        /// </summary>
        public static bool ReceivesPointer(GameObject go)
        {
            if (go == null || !go.activeInHierarchy)
            {
                return false;
            }
            for (Transform t = go.transform; t != null; t = t.parent)
            {
                foreach (CanvasGroup group in t.gameObject.GetComponents<CanvasGroup>())
                {
                    if (group.isActiveAndEnabled && !group.blocksRaycasts)
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>Moves the pointer onto target (null: off the UI); exit and enter events go out as in Unity.</summary>
        public static void PointerMove(GameObject target)
        {
            pending.Enqueue(() => DoPointerMove(target));
        }

        private static void DoPointerMove(GameObject target)
        {
            EventSystem system = EventSystem.current;
            if (system == null)
            {
                return;
            }
            PointerEventData data = system.pressData ?? CreatePointerData(PointerEventData.InputButton.Left);
            data.position = Input.mousePosition;
            data.delta = data.position - system.lastPosition;
            system.lastPosition = data.position;
            HandlePointerExitAndEnter(system, data, target);
        }

        /// <summary>
        /// Presses a button with the pointer over target (null: over the world). The selection is cleared unless
        /// the press lands on the selected object; the press goes to the pointer-down handler of target or its
        /// parents (a Selectable selects itself there).
        /// </summary>
        public static void PointerDown(GameObject target, PointerEventData.InputButton button)
        {
            pending.Enqueue(() => DoPointerDown(target, button));
        }

        private static void DoPointerDown(GameObject target, PointerEventData.InputButton button)
        {
            EventSystem system = EventSystem.current;
            if (system == null)
            {
                return;
            }
            DoPointerMove(target);

            PointerEventData data = CreatePointerData(button);
            data.eligibleForClick = true;
            data.pressPosition = data.position;

            GameObject selectHandler = ExecuteEvents.GetEventHandler<ISelectHandler>(target);
            if (selectHandler != system.currentSelectedGameObject)
            {
                system.SetSelectedGameObject(null, data);
            }

            GameObject pressed = ExecuteEvents.ExecuteHierarchy(target, data, ExecuteEvents.pointerDownHandler);
            if (pressed == null)
            {
                pressed = ExecuteEvents.GetEventHandler<IPointerClickHandler>(target);
            }
            data.pointerPress = pressed;
            data.pointerDrag = ExecuteEvents.GetEventHandler<IDragHandler>(target);
            system.pressData = data;
        }

        /// <summary>
        /// Drags the pressed button to the pointer's current position: the first call begins the drag. If the drag
        /// goes to another object than the press, the pressed one gets its pointer up at once and no click follows.
        /// </summary>
        public static void PointerDrag()
        {
            pending.Enqueue(() => DoPointerDrag());
        }

        private static void DoPointerDrag()
        {
            EventSystem system = EventSystem.current;
            if (system == null || system.pressData == null)
            {
                return;
            }
            PointerEventData data = system.pressData;
            data.position = Input.mousePosition;
            data.delta = data.position - system.lastPosition;
            system.lastPosition = data.position;
            if (data.pointerDrag == null)
            {
                return;
            }
            if (!data.dragging)
            {
                ExecuteEvents.Execute(data.pointerDrag, data, ExecuteEvents.beginDragHandler);
                data.dragging = true;
            }
            if (data.pointerPress != data.pointerDrag)
            {
                ExecuteEvents.Execute(data.pointerPress, data, ExecuteEvents.pointerUpHandler);
                data.eligibleForClick = false;
                data.pointerPress = null;
            }
            ExecuteEvents.Execute(data.pointerDrag, data, ExecuteEvents.dragHandler);
        }

        /// <summary>
        /// Releases the pressed button over target (null: over the world): pointer up to the pressed object, then a
        /// click if the release is on the object that took the press, or else a drop where a drag ends.
        /// </summary>
        public static void PointerUp(GameObject target)
        {
            pending.Enqueue(() => DoPointerUp(target));
        }

        private static void DoPointerUp(GameObject target)
        {
            EventSystem system = EventSystem.current;
            if (system == null || system.pressData == null)
            {
                return;
            }
            PointerEventData data = system.pressData;
            system.pressData = null;
            data.position = Input.mousePosition;

            ExecuteEvents.Execute(data.pointerPress, data, ExecuteEvents.pointerUpHandler);
            GameObject clickHandler = ExecuteEvents.GetEventHandler<IPointerClickHandler>(target);
            if (data.pointerPress == clickHandler && data.eligibleForClick)
            {
                ExecuteEvents.Execute(data.pointerPress, data, ExecuteEvents.pointerClickHandler);
            }
            else if (data.pointerDrag != null && data.dragging)
            {
                ExecuteEvents.ExecuteHierarchy(target, data, ExecuteEvents.dropHandler);
            }
            data.eligibleForClick = false;
            data.pointerPress = null;
            if (data.pointerDrag != null && data.dragging)
            {
                ExecuteEvents.Execute(data.pointerDrag, data, ExecuteEvents.endDragHandler);
            }
            data.pointerDrag = null;
            data.dragging = false;

            if (target != system.pointerEnter)
            {
                DoPointerMove(target);
            }
        }

        /// <summary>Types text into the selected InputField if it has the focus; no text deletes what the field holds.</summary>
        public static void TypeText(string text)
        {
            pending.Enqueue(() =>
            {
                InputField field = FocusedInputField();
                if (field == null)
                {
                    return;
                }
                if (text.Length == 0)
                {
                    field.text = "";
                }
                foreach (char c in text)
                {
                    field.TypeChar(c);
                }
            });
        }

        /// <summary>
        /// Return in the selected InputField if it has the focus: editing ends (onEndEdit). The host presses the
        /// Return key for the same frame.
        /// </summary>
        public static void SubmitText()
        {
            pending.Enqueue(() =>
            {
                InputField field = FocusedInputField();
                if (field != null)
                {
                    field.DeactivateInputField();
                }
            });
        }

        /// <summary>The selected InputField if it has the focus, else null.</summary>
        public static InputField FocusedInputField()
        {
            EventSystem system = EventSystem.current;
            if (system == null || system.currentSelectedGameObject == null)
            {
                return null;
            }
            foreach (InputField field in system.currentSelectedGameObject.GetComponents<InputField>())
            {
                if (field.isFocused)
                {
                    return field;
                }
            }
            return null;
        }

        internal static PointerEventData CreatePointerData(PointerEventData.InputButton button)
        {
            PointerEventData data = new PointerEventData();
            data.button = button;
            data.position = Input.mousePosition;
            return data;
        }

        // Exit goes to the objects that are no longer under the pointer, from the old object up to the root it
        // shares with the new one; enter goes to each object from the new one up to that root.
        internal static void HandlePointerExitAndEnter(EventSystem system, PointerEventData data, GameObject newEnterTarget)
        {
            if (newEnterTarget == null || system.pointerEnter == null)
            {
                foreach (GameObject go in system.hovered.ToArray())
                {
                    ExecuteEvents.Execute(go, data, ExecuteEvents.pointerExitHandler);
                }
                system.hovered.Clear();
                if (newEnterTarget == null)
                {
                    system.pointerEnter = null;
                    return;
                }
            }

            if (system.pointerEnter == newEnterTarget)
            {
                return;
            }

            GameObject commonRoot = FindCommonRoot(system.pointerEnter, newEnterTarget);
            if (system.pointerEnter != null)
            {
                for (Transform t = system.pointerEnter.transform; t != null; t = t.parent)
                {
                    if (commonRoot != null && commonRoot.transform == t)
                    {
                        break;
                    }
                    ExecuteEvents.Execute(t.gameObject, data, ExecuteEvents.pointerExitHandler);
                    system.hovered.Remove(t.gameObject);
                }
            }

            system.pointerEnter = newEnterTarget;
            for (Transform t = newEnterTarget.transform; t != null && t.gameObject != commonRoot; t = t.parent)
            {
                ExecuteEvents.Execute(t.gameObject, data, ExecuteEvents.pointerEnterHandler);
                system.hovered.Add(t.gameObject);
            }
        }

        private static GameObject FindCommonRoot(GameObject g1, GameObject g2)
        {
            if (g1 == null || g2 == null)
            {
                return null;
            }
            for (Transform t1 = g1.transform; t1 != null; t1 = t1.parent)
            {
                for (Transform t2 = g2.transform; t2 != null; t2 = t2.parent)
                {
                    if (t1 == t2)
                    {
                        return t1.gameObject;
                    }
                }
            }
            return null;
        }
    }
}
