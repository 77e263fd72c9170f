using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Scales the element up by hoverScale while the pointer is over it. Disabling the component puts
/// the original scale back and stops the effect.
/// </summary>
public class ScaleOnHover : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    [SerializeField]
    private float hoverScale = 1.1f;

    private Vector3 originalScale;
    private bool scaled;

    public void OnPointerEnter(PointerEventData eventData)
    {
        if (!scaled)
        {
            originalScale = transform.localScale;
            transform.localScale = originalScale * hoverScale;
            scaled = true;
        }
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        Unscale();
    }

    private void OnDisable()
    {
        Unscale();
    }

    private void Unscale()
    {
        if (scaled)
        {
            transform.localScale = originalScale;
            scaled = false;
        }
    }
}
