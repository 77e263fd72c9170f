/*
 * Shows a random event's notification with one button for each choice. Initialize fills in the
 * base notification, sizes the panel from the message length plus 30 for each option, and then
 * builds the option buttons. Clicking a button closes the panel and then passes that button's
 * choice to the caller's callback.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Screen that displays a random event and the options to choose from.
/// </summary>
public class RandomEventPanelScript : NotificationDisplayPanelScript
{
    [SerializeField]
    protected Transform optionsParent;
    [SerializeField]
    protected RandomEventOptionScript optionPrefab;

    protected List<GameObject> optionInstances = new List<GameObject>();

    public void Initialize(Notification notification, RandomEvent randomEvent,
        List<EventBranchChoice> options, Action<EventBranchChoice> callback)
    {
        Initialize(notification);

        // A null option list is treated as empty, so the panel still opens with no buttons and no
        // extra width.
        if (options == null)
        {
            options = new List<EventBranchChoice>();
        }
        var width = ConfigUtils.GetStepValue(ConfigUtils.ParseDictionary<string>(ConfigUtils.DisplayMetadata.GetConfig("eventspanel"), "width"), notification.Message.Length, 1f);
        var rt = transform as RectTransform;
        // The config step table is looked up by message length and returns a string. For example,
        // a step value of "400" with 3 options gives a width of 400 + 90 = 490.
        rt.sizeDelta = new Vector2(float.Parse(width) + (30 * options.Count), rt.sizeDelta.y);
        CreateOptions(options, callback, randomEvent);
    }

    protected void CreateOptions(List<EventBranchChoice> options, Action<EventBranchChoice> callback, RandomEvent randomEvent)
    {
        // Buttons from an earlier call are destroyed before the new set is built.
        foreach (var instance in optionInstances)
        {
            Destroy(instance);
        }

        for (int i = 0; i < options.Count; i++)
        {
            int id = i;
            var option = options[id];
            var newOption = Instantiate(optionPrefab);
            newOption.transform.SetParent(optionsParent);
            newOption.transform.localScale = Vector3.one;
            // Each lambda captures its own option from that iteration, so each button reports its
            // own choice.
            newOption.Initialize(option, randomEvent, () =>
            {
                // Close runs before the callback, so the panel's onClose handler fires before the
                // choice is handled.
                Close();
                callback(option);
            });
            optionInstances.Add(newOption.gameObject);
        }
    }

    protected override void RefreshDisplay()
    {
        base.RefreshDisplay();
    }
}
