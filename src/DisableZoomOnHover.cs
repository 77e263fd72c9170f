/*
 * While the pointer is over this UI element, it is added to the main camera's zoomDisabled
 * collection. It is removed on pointer exit or when disabled. Each call does nothing when there is
 * no GameManager instance.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class DisableZoomOnHover : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler {
    /// <summary>
    /// Hook into the OnPointerEnter callback.
    /// </summary>
    public void OnPointerEnter(PointerEventData eventData) {
        if (GameManager.Instance != null) {
            GameManager.Instance.MainCamera.zoomDisabled.Add(this);
        }
    }

    /// <summary>
    /// Hook into the OnPointerExit callback.
    /// </summary>
    public void OnPointerExit(PointerEventData eventData) {
        if (GameManager.Instance != null) {
            GameManager.Instance.MainCamera.zoomDisabled.Remove(this);
        }
    }

    /// <summary>
    /// This removal also runs when the element is disabled while the pointer is still over it.
    /// </summary>
    public void OnDisable() {
        if (GameManager.Instance != null) {
            GameManager.Instance.MainCamera.zoomDisabled.Remove(this);
        }
    }
}
