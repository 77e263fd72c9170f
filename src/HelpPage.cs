using System.Collections.Generic;

/// <summary>
/// One page of a help topic: its elements in config order. Each child entry of the page in the
/// Help config is one element; its "type" is "text" (HelpTextElement) or "image" (HelpImageElement).
/// </summary>
public class HelpPage
{
    private const string TypeText = "text";
    private const string TypeImage = "image";

    protected readonly List<HelpBaseElement> elements = new List<HelpBaseElement>();

    public IEnumerable<HelpBaseElement> Elements { get { return elements; } }

    protected HelpPage()
    {
    }

    public HelpPage(ConfigEntity pageConfig, HelpType owner)
    {
        foreach (ConfigEntity elementConfig in pageConfig.GetChildEntities())
        {
            string type = elementConfig.GetValue("type");
            if (type == TypeText)
            {
                elements.Add(new HelpTextElement(elementConfig));
            }
            else if (type == TypeImage)
            {
                elements.Add(new HelpImageElement(elementConfig));
            }
            else
            {
                UnityEngine.Debug.LogErrorFormat("Unknown help element type '{0}' in help '{1}'", type, owner.Id);
            }
        }
    }
}
