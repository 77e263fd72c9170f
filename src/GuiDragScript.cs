/*
 * Lets a chosen pointer button, middle by default, drag either a ScrollRect or this object itself.
 * With a ScrollRect set, begin, drag and end events from that button are relabelled as left-button
 * events and passed on, because a ScrollRect only reacts to left-button drags. Without one,
 * OnBeginDrag stores the pointer and object start positions and OnDrag moves the object by the
 * pointer's offset from that start. Events from any other button are ignored.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class GuiDragScript : MonoBehaviour, IDragHandler, IBeginDragHandler, IEndDragHandler {

	[SerializeField]
	private ScrollRect scrollRect = null;
    [SerializeField]
    private PointerEventData.InputButton dragButton = PointerEventData.InputButton.Middle;

	private Camera Camera { get { if (_camera == null) { _camera = Camera.main; } return _camera;} }
	private Camera _camera;
	private Vector2 dragStartPosition;
	private Vector3 dragObjStartPosition;
	
	public void OnDrag(PointerEventData eventData) {
        if (eventData.button != dragButton) {
            return;
        }
		if (scrollRect != null) {
			// The event object itself is changed, so anything reading it after this call sees
			// Left.
			eventData.button = PointerEventData.InputButton.Left;
			scrollRect.OnDrag(eventData);
		} else {
			// Pointer (100,50) at start and (130,40) now gives delta (30,-10,0), so z never
			// changes.
			Vector3 delta = eventData.position - dragStartPosition;
			transform.position = dragObjStartPosition + delta;
		}
	}
	
	public void OnBeginDrag(PointerEventData eventData) {
        if (eventData.button != dragButton) {
            return;
        }
		if (scrollRect != null) {
			eventData.button = PointerEventData.InputButton.Left;
			scrollRect.OnBeginDrag(eventData);
		} else {
			dragStartPosition = eventData.position;
			dragObjStartPosition = transform.position;
		}
	}

	public void OnEndDrag(PointerEventData eventData) {
        if (eventData.button != dragButton) {
            return;
        }
		if (scrollRect != null) {
			eventData.button = PointerEventData.InputButton.Left;
			scrollRect.OnEndDrag(eventData);
		}
	}
}
