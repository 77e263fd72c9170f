/*
 * Base for info panels that show one item's description, required research and costs, with a Back
 * step that can return to an earlier view. InfoPanelBaseUntyped exposes the displayed item and
 * BackAction without the generic type, so callers can work with any info panel. While enabled, the
 * typed panel listens for the Back key and for research and inventory changes, and all of these
 * lead to RefreshDisplay. Subclasses call Initialize and then PopulateResearchRequired and
 * PopulateCosts. The costs container is built once and released on the next Initialize or on
 * Close.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public abstract class InfoPanelBaseUntyped : WindowPanelBaseScript
{
    /// <summary>
    /// Run by Back instead of closing the panel; cleared on Close and after each use.
    /// </summary>
    public Action BackAction { get; set; }

    public abstract IInfoPanelItem DisplayedItem { get; }
}

public abstract class InfoPanelBase<T> : InfoPanelBaseUntyped where T : IInfoPanelItem
{
    [SerializeField]
    protected Button backButton;

    [SerializeField]
    protected Text descriptionText;

    [SerializeField]
    protected Text requiredResearchText;

    [SerializeField]
    protected TextTooltipOnHover requiredResearchHover;

    [SerializeField]
    private DoOnRightclick requiredResearchRightclickAction;

    [SerializeField]
    protected CostsAutoListScript costsList;

    protected T item;

    private CostsContainer container;

    public override IInfoPanelItem DisplayedItem
    {
        get
        {
            return item;
        }
    }

    protected void Start()
    {
        backButton.SetOnClick(Back);
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        GameManager.Instance.InputManager.RegisterKeyPressed(KeyId.Back, Back);
        GameState.Instance.researchedTechnologies.onChanged += RefreshDisplay;
        GameState.Instance.inventory.onRefreshed += RefreshDisplay;
        GameState.Instance.inventory.onChanged += RefreshDisplay;
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        GameManager.Instance.InputManager.UnregisterKeyPressed(KeyId.Back, Back);
        GameState.Instance.researchedTechnologies.onChanged -= RefreshDisplay;
        GameState.Instance.inventory.onRefreshed -= RefreshDisplay;
        GameState.Instance.inventory.onChanged -= RefreshDisplay;
    }

    public virtual void Initialize(T item)
    {
        base.Initialize(item.Name);
        this.item = item;
        // Literal backslash-n escapes become newlines, every newline then becomes a space, and
        // double spaces collapse, so the description reads as one paragraph: "a\nb" becomes "a b".
        var desc = this.item.Description.Replace("\\n", "\n").Replace("\n", " ").Replace("  ", " ");
        descriptionText.text = string.IsNullOrEmpty(desc) ? string.Empty : ("Description: \n" + desc);
        // Releasing the previous item's container lets the next PopulateCosts build one for this
        // item.
        if (container != null)
        {
            container.Closed();
            container = null;
        }
    }

    public override void Close()
    {
        if (container != null)
        {
            container.Closed();
            container = null;
        }
        BackAction = null;
        base.Close();
    }

    protected override void RefreshDisplay()
    {
        base.RefreshDisplay();
    }

    protected void Back()
    {
        if (BackAction != null)
        {
            // Copied and cleared before the call, so it runs once and can set a new BackAction
            // itself. Hide is used instead of Close here, so the costs container stays in place.
            var backAction = BackAction;
            Hide();
            BackAction = null;
            backAction();
        }
        else
        {
            Close();
        }
    }

    protected void PopulateCosts(Inventory costs)
    {
        // Only the first call after Initialize or Close has any effect; later calls are ignored
        // until the container is released.
        if (container == null)
        {
            container = new CostsContainer(costs, GameState.Instance.inventory);
            costsList.slabInitialized = CostsSlabInitialized;
            costsList.Initialize(container);
            costsList.RefreshDisplay();
        }
    }

    protected void PopulateResearchRequired(ResearchType research)
    {
        requiredResearchText.text = research == null ? TextUtils.GetText("general.none.label", true) : research.Name;
        // With no research required, the tooltip and the right-click are removed; otherwise the
        // right-click opens the research's own info panel.
        requiredResearchHover.Text = research == null ? null : TextUtils.AddAndCutMoreInfo(research.Description);
        Action doClick = () =>
        {
            GameManager.Instance.PanelManager.OpenInfoPanel(research, false);
        };
        requiredResearchRightclickAction.onRightClick = research == null ? null : doClick;
    }

    protected void CostsSlabInitialized(CostSlabScript slab, CostsItem cost, int index)
    {
        // Double newlines are protected by a {nl} marker while single newlines become spaces, so
        // paragraph breaks survive and wrapped lines are joined.
        slab.hoverText = TextUtils.AddAndCutMoreInfo(cost.InventoryItemStack.Item.GetDescription(true).Replace("\n\n", "{nl}").Replace("\n", " ").Replace("{nl}", "\n\n"));
    }
}
