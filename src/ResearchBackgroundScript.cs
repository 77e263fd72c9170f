/*
 * Each frame, in edit mode as well, sizes this RectTransform to keep the sprite's aspect ratio
 * while covering the slabs rect completely.
 */
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
public class ResearchBackgroundScript : MonoBehaviour {
    [SerializeField] private RectTransform slabs;
    [SerializeField] private Image image;
    private RectTransform rectTransform;

    private void Awake() {
        rectTransform = GetComponent<RectTransform> ();
    }

    private void Update () {
        float imageAspect = image.sprite.rect.size.x / image.sprite.rect.size.y;
        Vector2 desiredSizeW = new Vector2 (slabs.rect.size.x, slabs.rect.size.x / imageAspect);
        // If fitting to width leaves it too short, fit to height instead. For example, slabs
        // 100x200 with aspect 2 gives 100x50, so the result becomes 400x200.
        if (desiredSizeW.y < slabs.rect.size.y) {
            desiredSizeW = new Vector2 (slabs.rect.size.y * imageAspect, slabs.rect.size.y);
        }

        rectTransform.sizeDelta = desiredSizeW;
    }
}
