/*
 * Swaps an image between two sprites to follow a Toggle's on state.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class TwoImageToggle : MonoBehaviour {
    [SerializeField] private Image image;

    [SerializeField] private Sprite onSprite;

    [SerializeField] private Sprite offSprite;

    public Toggle toggle;

    private void Awake() {
        toggle.onValueChanged.AddListener(SetImage);
        // Applied once here so the image matches the toggle's starting state before any change.
        SetImage(toggle.isOn);
    }

    private void SetImage(bool value) {
        image.sprite = value ? onSprite : offSprite;
    }
}
