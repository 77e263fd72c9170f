using UnityEngine.Events;

/// <summary>
/// One element of a help page, shown by the HelpBaseElementScript on the prefab PrefabName from
/// Prefabs/HelpSystem. Read from the element's entry in the Help config:
/// prefab (optional), minheight and preferredheight (optional, 0 keeps the prefab's layout) and link
/// (optional, a help id opened when the element is clicked).
/// </summary>
public abstract class HelpBaseElement
{
    public string PrefabName { get; protected set; }

    public float MinHeight { get; protected set; }

    public float PreferredHeight { get; protected set; }

    /// <summary>
    /// Null when clicking the element does nothing.
    /// </summary>
    public UnityAction Link { get; protected set; }

    protected HelpBaseElement(string prefabName, UnityAction link)
    {
        PrefabName = prefabName;
        Link = link;
    }

    protected HelpBaseElement(ConfigEntity config, string defaultPrefabName)
    {
        PrefabName = config.GetValueOrDefault("prefab", defaultPrefabName);
        MinHeight = float.Parse(config.GetValueOrDefault("minheight", "0"));
        PreferredHeight = float.Parse(config.GetValueOrDefault("preferredheight", "0"));
        string linkedHelpId = config.GetValueOrDefault("link", null);
        if (!string.IsNullOrEmpty(linkedHelpId))
        {
            Link = LinkToHelp(linkedHelpId);
        }
    }

    /// <summary>
    /// An action that shows the help topic with the given id.
    /// </summary>
    public static UnityAction LinkToHelp(string helpId)
    {
        return () => GameManager.Instance.PanelManager.DisplayHelp(EntityTypeGetter<HelpType>.GetEntityType(helpId));
    }
}
