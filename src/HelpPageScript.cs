/*
 * Fills a help page in element order. For each element it instantiates the prefab named by the
 * element from the help-system prefab folder, places it in the container and initializes it with
 * the element's data.
 */
using UnityEngine;

public class HelpPageScript : MonoBehaviour 
{
    [SerializeField]
    private RectTransform elementsContainer;

    protected HelpPage page;

    public void Initialize(HelpPage page)
    {
        this.page = page;

        foreach (var element in page.Elements)
        {
            AddElement(element);
        }
    }

    private void AddElement(HelpBaseElement element)
    {
        var elementResource = ResourceLoader<HelpBaseElementScript>.GetLoader("Prefabs/HelpSystem").GetResource(element.PrefabName);
        var elementScript = (HelpBaseElementScript)Instantiate(elementResource);
        elementScript.transform.SetParent(elementsContainer);
        // SetParent keeps the world transform by default, so the scale is reset here so the
        // element does not take on the parent's scaling.
        elementScript.transform.localScale = Vector3.one;

        elementScript.Initialize(element);
    }
}
