/*
 * Displays a FloatWithMaxProperty as a named slider running from zero to the property's maximum.
 * Awake finds the "PropertyName" text and the slider among the children, and Initialize stores the
 * property and calls Refresh, which copies the name, range, colours and current value.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class FloatWithMaxPropertyScript : SlabBase, IPointerEnterHandler, IPointerExitHandler, IPointerClickHandler
{
    Text nameLabel;
    MySliderScript slider;

    FloatWithMaxProperty displayedObj;

    protected override void Awake()
    {
        base.Awake();

        // Get components
        foreach (var text in GetComponentsInChildren<Text>())
        {
            // If several child texts carry this name, the last one found is used.
            if (text.name == "PropertyName")
            {
                nameLabel = text;
            }
        }
        slider = GetComponentInChildren<MySliderScript>();
    }

    override public void Initialize(object slabContent, UnityActions actions, params object[] properties)
    {
        base.Initialize(slabContent, actions, properties);

        if (!(slabContent is FloatWithMaxProperty)) {
            Debug.LogError("slabContent is not FloatWithMaxProperty but " + slabContent.GetType().ToString());
            return;
        }
        displayedObj = slabContent as FloatWithMaxProperty;

        Refresh();
    }

    public override void Refresh()
    {
        // Initialize labels
        nameLabel.text = displayedObj.Name;
        // The maximum is read again on every Refresh, so a changed maximum is picked up along with
        // the value.
        slider.Initialize(0, displayedObj.GetMax(), displayedObj.Colors);
        slider.Value = displayedObj.GetValue();
    }
}
