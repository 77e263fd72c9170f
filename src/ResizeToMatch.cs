using UnityEngine;

/// <summary>
/// Resizes this element to the size of its content (target) plus padding, e.g. a hover box around
/// its text.
/// </summary>
public class ResizeToMatch : MonoBehaviour
{
    [SerializeField]
    private RectTransform target;

    [SerializeField]
    private Vector2 padding = Vector2.zero;

    public void Resize()
    {
        GetComponent<RectTransform>().sizeDelta = target.rect.size + padding;
    }
}
