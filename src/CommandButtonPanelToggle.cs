/// <summary>
/// A toolbar button that opens its panel, or closes it when it is already open. Its key is the
/// KeyId named "Command" + the button name, e.g. "Inventory" uses KeyId.CommandInventory.
/// </summary>
public class CommandButtonPanelToggle : CommandButton
{
    public CommandButtonPanelToggle(string name, string hoverText, PanelBaseScript panel)
        : base(name, hoverText, () => GameManager.Instance.PanelManager.TogglePanel(panel))
    {
    }
}
