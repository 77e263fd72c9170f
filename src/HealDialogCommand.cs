/*
 * Context command that opens the heal panel over the base region's survivors, offering only those
 * that IsSurvivorInjured accepts.
 */
using UnityEngine;

public class HealDialogCommand : ContextCommandBase
{
    public HealDialogCommand() : base()
    {
        Id = "healdialog";
    }

    #region implemented abstract members of ContextCommandBase

    public override string Id { get; protected set; }

    public override string DisplayName { get { return "Heal"; } protected set { } }

    public override string Sprite { get { return "action_healdialog"; } protected set { } }

    public override void ContextCommandSelected(ISelectable selectedEntity)
    {
        GameManager.Instance.PanelManager.OpenHealPanel(
            GameState.Instance.regions.BaseRegion.survivors,
            IsSurvivorInjured,
            "Heal"
        );
    }

    private bool IsSurvivorInjured(Survivor survivor)
    {
        // A survivor qualifies only when below max health and without a HealTask already queued in
        // the needs group, so the same survivor is not offered twice.
        return survivor.Health < survivor.MaxHealth && !GameState.Instance.tasks.HasTaskOfType<HealTask>(ConfigConstants.TaskGroupNeeds, survivor);
    }

    #endregion
}
