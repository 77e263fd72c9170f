/*
 * Plays a serialized clip when the pointer is pressed on this object.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class SoundOnClick : MonoBehaviour, IPointerDownHandler {
    [SerializeField] private AudioClip clip;
    [SerializeField] private Transform playLocationTransform;

    public void OnPointerDown(PointerEventData eventData) {
        // The sound plays at playLocationTransform when that is set, otherwise at the main camera,
        // so where the press lands does not matter.
        Vector3 position;
        if (playLocationTransform != null) {
            position = playLocationTransform.position;
        } else {
            position = Camera.main.transform.position;
        }

        // Use gameManager if it exists because regular audio sources silenced in the editor.
        if (GameManager.Instance != null)
        {
            GameManager.Instance.SoundManager.PlayClipAtPoint(clip, position);
        } else
        {
            AudioSource.PlayClipAtPoint(clip, position);
        }

    }
}
