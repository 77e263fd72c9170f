/*
 * Info panel for a research type, with its icon, required research, costs, unlock list and a
 * research button. RefreshDisplay colours the requirement text green or red. It enables the button
 * only when the requirement is met, the costs are available and the research is not done yet. The
 * click handler checks these again before it removes costs and finishes the research.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class ResearchInfoPanelScript : InfoPanelBase<ResearchType>
{
    [SerializeField]
    private Image researchIcon;
    [SerializeField]
    private ResearchUnlockAutoListScript unlocks;
    [SerializeField]
    private Button researchButton;
    [SerializeField]
    private Text researchButtonText;

    public override void Initialize(ResearchType obj)
    {
        base.Initialize(obj);
        researchIcon.sprite = GameManager.Instance.SpriteManager.GetSprite(item.Sprite, false);
        PopulateResearchRequired(item.ResearchRequired);
        PopulateCosts(item.Costs);
        researchButton.SetOnClick(ResearchClicked);

        // The hook is set before unlocks.Initialize so that the slabs built there get their hover
        // text.
        unlocks.slabInitialized = UnlockInitialized;
        unlocks.Initialize(item.Unlocks);
        unlocks.RefreshDisplay();
    }

    protected override void RefreshDisplay()
    {
        base.RefreshDisplay();
        requiredResearchText.color = item.ResearchAvailable ?
            ConfigUtils.DarkGreenColor : ConfigUtils.RedColor;
        researchButton.interactable = item.ResearchAvailable && item.CostsAvailable && !item.IsResearched;
        researchButtonText.color = researchButton.interactable ? Color.black : ConfigUtils.ColorDisabledText;
    }

    protected void UnlockInitialized(ResearchUnlockSlabScript slab, ITextAndSprite unlock, int index)
    {
        // Set the hover text for command unlocks
        if (unlock is IContextCommand)
        {
            // A literal backslash-n in the description becomes a real newline before the text is
            // cut to 20.
            slab.hoverText = TextUtils.CutText((unlock as IContextCommand).Description.Replace("\\n", "\n"), 20);
        }
        else if (unlock is BlueprintType)
        {
            slab.hoverText = TextUtils.AddAndCutMoreInfo((unlock as BlueprintType).ConstructedObject.GetDescription(true));
        }

        // Unlocks that are not info-panel items keep the text set above. For the others it is
        // replaced below: item types show their description, and all the rest show the generic
        // more-info string.
        if (!(unlock is IInfoPanelItem))
            return;

        // Get the hover (description) for products
        if (unlock is ItemType)
        {
            slab.hoverText = TextUtils.AddAndCutMoreInfo((unlock as ItemType).GetDescription(true));
        }
        else
        {
            slab.hoverText = TextUtils.MoreInfoStr;
        }
    }

    protected void ResearchClicked()
    {
        // The conditions are checked again because inventory or research state may have changed
        // since the button was last refreshed.
        if (!item.ResearchAvailable || !item.CostsAvailable || item.IsResearched)
            return;

        Research research = GameState.Instance.Research.GetById(item.Id);

        // If RemoveCosts fails, the research is not finished and an error is logged.
        if (!research.RemoveCosts())
        {
            NotificationCenter.ErrorLog(string.Format(TextConstants.ResearchNoResources, item.Name));
            return;
        }

        research.FinishedResearch();
    }
}
