// Stand-in for UnityEngine.EventSystems.AbstractEventData, BaseEventData and PointerEventData:
// the data the EventSystem hands to the handlers.
namespace UnityEngine.EventSystems
{
    public abstract class AbstractEventData
    {
    }

    public class BaseEventData : AbstractEventData
    {
    }

    public class PointerEventData : BaseEventData
    {
        public enum InputButton
        {
            Left = 0,
            Right = 1,
            Middle = 2
        }

        public InputButton button { get; set; }

        /// <summary>Screen position of the pointer.</summary>
        public Vector2 position { get; set; }

        /// <summary>Pointer movement since the last event.</summary>
        public Vector2 delta { get; set; }

        /// <summary>Screen position where the button went down.</summary>
        public Vector2 pressPosition { get; set; }

        /// <summary>The object that received the press (and gets the up and click).</summary>
        public GameObject pointerPress { get; set; }

        /// <summary>The object that receives the drag events.</summary>
        public GameObject pointerDrag { get; set; }

        public bool dragging { get; set; }

        public bool eligibleForClick { get; set; }

        /// <summary>
        /// The camera of the canvas that was pressed. The canvases here are Screen Space - Overlay
        /// ones, whose screen points are canvas points, and for those Unity gives null.
        /// </summary>
        public Camera pressEventCamera { get { return null; } }
    }
}
