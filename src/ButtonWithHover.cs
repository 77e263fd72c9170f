using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// A button that shows hoverText in the shared hover panel while the pointer is over it.
/// </summary>
public class ButtonWithHover : Button, IPointerEnterHandler, IPointerExitHandler
{
    public string hoverText;

    private bool hoverActive;

    public void OnPointerEnter(PointerEventData eventData)
    {
        // An empty text shows no tooltip.
        if (!string.IsNullOrEmpty(hoverText))
        {
            GameManager.Instance.HoverPanel.InitializeTextHover(hoverText);
            hoverActive = true;
        }
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        GameManager.Instance.HoverPanel.ClearHover();
        hoverActive = false;
    }

    /// <summary>
    /// No exit event arrives once the button is disabled, so the tooltip is cleared here.
    /// </summary>
    protected override void OnDisable()
    {
        base.OnDisable();
        if (hoverActive)
        {
            GameManager.Instance.HoverPanel.ClearHover();
            hoverActive = false;
        }
    }
}
