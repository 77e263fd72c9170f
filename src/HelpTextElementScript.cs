/*
 * Displays a text element of a help page. After the base layout setup, it applies the element's
 * text, its font from the font resources, its size and its alignment.
 */
using UnityEngine;
using UnityEngine.UI;

public class HelpTextElementScript : HelpBaseElementScript
{
    [SerializeField]
    private Text text;

    private HelpTextElement textElement;

    public override void Initialize(HelpBaseElement element)
    {
        base.Initialize(element);

        textElement = element as HelpTextElement;

        if (textElement == null)
        {
            Debug.LogError("Element is not an image element");
        }

        this.text.text = textElement.Text;
        this.text.font = ResourceLoader<Font>.GetLoader("Fonts").GetResource(textElement.Font);
        // The best-fit maximum size is set to the same value as the font size.
        this.text.resizeTextMaxSize = this.text.fontSize = textElement.FontSize;
        // Align must match a TextAnchor member name such as "MiddleCenter"; otherwise Enum.Parse
        // throws.
        this.text.alignment = (TextAnchor)System.Enum.Parse(typeof(TextAnchor), textElement.Align);
    }
}
