/*
 * Base component for one element of a help page. It applies optional height limits to the
 * element's LayoutElement and, when the element has a link, adds a button so the element can be
 * clicked. Subclasses override Initialize and call this one first.
 */
using UnityEngine;
using UnityEngine.UI;

public class HelpBaseElementScript : MonoBehaviour 
{
    protected HelpBaseElement element;
    
    public virtual void Initialize(HelpBaseElement element)
    {
        this.element = element;

        // A zero or negative height leaves the prefab's LayoutElement value unchanged.
        if (element.MinHeight > 0)
        {
            GetComponent<LayoutElement>().minHeight = element.MinHeight;
        }
        if (element.PreferredHeight > 0)
        {
            GetComponent<LayoutElement>().preferredHeight = element.PreferredHeight;
        }

        if (element.Link != null)
        {
            var button = this.gameObject.AddComponent<Button>();
            button.interactable = true;
            button.onClick.RemoveAllListeners();
            button.onClick.AddListener(element.Link);
        }
    }
}
