/*
 * Tooltip panel that shows a text hover and moves it in LateUpdate each frame, after other updates
 * have run. Showing a new text first deactivates the panel and then reactivates it. A short
 * coroutine hides the text for one frame and then resizes it. Setting DisableHover keeps the panel
 * hidden and clears any hover already showing.
 */
using UnityEngine;
using System.Collections;

public class HoverPanel : MonoBehaviour 
{
    [SerializeField]
    private TextHover textHover;
    
    private RectTransform hoverRect;
    
    private bool disableHover;
    
    public bool DisableHover
    {
        get
        {
            return disableHover;
        }

        set
        {
            disableHover = value;
            if (DisableHover)
            {
                ClearHover();
            }
        }
    }
    
    private void Awake()
    {
        hoverRect = textHover.GetComponent<RectTransform>();
        ClearHover();
    }
    
    private void LateUpdate()
    {
        Reposition();
    }
    
    public void InitializeTextHover(string text)
    {
        ClearHover();
        textHover.Initialize(text);
        ActivateHover();
    }
    
    /// <summary>
    /// The panel is hidden by deactivating its game object, which also stops LateUpdate
    /// repositioning.
    /// </summary>
    public void ClearHover()
    {
        this.gameObject.SetActive(false);
    }
    
    private void ActivateHover()
    {
        if (disableHover)
        {
            return;
        }
    
        this.gameObject.SetActive(true);
        
        StartCoroutine(ResizeCoroutine());
    }
    
    /// <summary>
    /// The text stays hidden during the activation frame; it is shown and resized with
    /// ResizeToMatch on the next frame.
    /// </summary>
    private IEnumerator ResizeCoroutine()
    {
        textHover.Hide();
        yield return null;
        textHover.Show();
        textHover.GetComponent<ResizeToMatch>().Resize();
    }
    
    private void Reposition()
    {
        Utils.SetHoverPosition(hoverRect);
    }
}
