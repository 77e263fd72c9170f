/*
 * Research tree window: a grid of research slabs, as wide as the graph, with an arrow from each
 * research to its prerequisite. SlabInitialized records each slab by type as it is built, and
 * every refresh lays out the arrows from that index. While the window is enabled it blocks camera
 * scrolling and follows changes to research and inventory. Clicking a research pays its costs and
 * finishes it, and hovering shows its cost panel.
 */
using UnityEngine;
using UnityEngine.Events;
using System.Collections.Generic;

/// <summary>
/// Shows the available research nodes and handles unlocked research.
/// </summary>
public class ResearchPanelScript : ListWindowBaseScript<Research, ResearchSlabScript>
{
    [SerializeField]
    private ResearchArrowScript arrowPrefab;
    [SerializeField]
    private Transform arrowHolder;
    [SerializeField]
    private Transform backgroundTransform;

    private ResearchSlabScript _slabPrefab;

    /// <summary>
    /// Arrows are keyed by the dependent research type, created once and initialized again on each
    /// refresh.
    /// </summary>
    protected Dictionary<ResearchType, ResearchArrowScript> arrows = new Dictionary<ResearchType, ResearchArrowScript>();
    private Dictionary<ResearchType, ResearchSlabScript> slabs = new Dictionary<ResearchType, ResearchSlabScript>();

    protected override ResearchSlabScript SlabPrefab
    {
        get
        {
            if (_slabPrefab == null)
            {
                _slabPrefab = ResourceLoader<ResearchSlabScript>.GetLoader(StringConstants.PrefabsDir).GetResource("ResearchSlabPrefab", false);
            }
            return _slabPrefab;
        }
    }

    /// <summary>
    /// Base Open uses this to show the research help entry if it has not been seen.
    /// </summary>
    protected override string TutorialOnOpen { get { return ConfigConstants.HelpIdResearch; } }

    protected override void OnEnable()
    {
        base.OnEnable();
        // Each subscription is undone in OnDisable, so a closed panel neither blocks scrolling nor
        // reacts to changes.
        GameManager.Instance.MainCamera.scrollDisabled.Add(this);
        GameState.Instance.researchedTechnologies.onChanged += ListComponent.ContainerChanged;
        // Inventory changes alter CostsAvailable, so refreshing lets ShouldEnable update which
        // slabs are clickable.
        GameState.Instance.inventory.onRefreshed += ListComponent.ContainerRefreshed;
        GameState.Instance.inventory.onChanged += ListComponent.ContainerRefreshed;
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        GameManager.Instance.MainCamera.scrollDisabled.Remove(this);
        GameState.Instance.researchedTechnologies.onChanged -= ListComponent.ContainerChanged;
        GameState.Instance.inventory.onRefreshed -= ListComponent.ContainerRefreshed;
        GameState.Instance.inventory.onChanged -= ListComponent.ContainerRefreshed;
    }

    /// <summary>
    /// Initializes the panel with the given research graph
    /// </summary>
    public void Initialize(ResearchGraph graph)
    {
        // This is set before base.Initialize, so the grid's column count matches the graph width
        // when the slabs are laid out.
        ListComponent.ConstraintCount = graph.SizeX;
        base.Initialize(graph, "Research");
    }

    protected override UnityEngine.Events.UnityAction GetOnClick(Research item)
    {
        // Null placeholders, the empty grid cells, get a handler that does nothing.
        if (item.IsNull)
        {
            return () =>
            {
                return;
            };
        }
        return () =>
        {
            // Cost availability is not checked here; if RemoveCosts returns false, the shortage is
            // reported instead.
            if (!item.ResearchAvailable || item.IsResearched)
                return;

            if (!item.RemoveCosts())
            {
                NotificationCenter.ErrorLog(string.Format(TextConstants.ResearchNoResources, item.Type.Name));
                return;
            }

            item.FinishedResearch();
            RefreshSlabs();
        };
    }

    protected override bool ShouldShow(Research item)
    {
        return true;
    }

    protected override bool ShouldEnable(Research item)
    {
        // Null placeholders are never enabled. A real research is enabled only if it is not
        // researched, its prerequisite is done and its costs can be paid.
        if (item.IsNull)
            return false;

        return !item.IsResearched && item.ResearchAvailable && item.CostsAvailable;
    }

    protected override UnityAction GetOnHover(Research item)
    {
        if (item.IsNull)
        {
            return () =>
            {
                return;
            };
        }
        return () =>
        {
            GameManager.Instance.PanelManager.DisplayResearchCosts(item);
        };
    }

    protected override UnityAction GetOnUnhover(Research item)
    {
        if (item.IsNull)
        {
            return () =>
            {
                return;
            };
        }
        return () =>
        {
            GameManager.Instance.PanelManager.ClearResearchCosts();
        };
    }

    protected void InitializeArrows()
    {
        foreach (var researchSlab in ListComponent.AllSlabs)
        {
            // A research with no type or no prerequisite gets no arrow.
            if (researchSlab.Research.Type == null || researchSlab.Research.Type.ResearchRequired == null)
                continue;

            if (!arrows.ContainsKey(researchSlab.Research.Type))
            {
                arrows[researchSlab.Research.Type] = Instantiate(arrowPrefab);
                arrows[researchSlab.Research.Type].transform.SetParent(arrowHolder);
                arrows[researchSlab.Research.Type].transform.localScale = Vector3.one;
            }
            // This lookup needs SlabInitialized to have already recorded the prerequisite's slab
            // in slabs.
            arrows[researchSlab.Research.Type].Initialize(slabs[researchSlab.Research.Type.ResearchRequired], researchSlab, backgroundTransform);
        }
    }

    protected override void RefreshDisplay()
    {
        base.RefreshDisplay();
        // Arrows are placed after the base refresh, so they connect the slabs as they are now.
        InitializeArrows();
    }

    protected override void SlabInitialized(ResearchSlabScript slab, Research item, int index)
    {
        base.SlabInitialized(slab, item, index);
        if (slab.Research.Type != null)
        {
            // A later slab for the same type replaces the earlier entry.
            slabs[slab.Research.Type] = slab;
        }
    }
}
