/*
 * Shows a pop-up list of commands for whatever was last selected or right-clicked, and runs the
 * chosen command. Selection and right-click events from GameManager decide which commands go in
 * the list and which ISelectable is stored as selectedEntity. Every availability check, click and
 * description is made against that stored entity. Commands appear once their research is done, but
 * are enabled only when IsAvailable passes. Inventory events refresh the list so enabled states
 * follow resource changes.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class ContextCommandsPanelScript : ListWindowBaseScript<IContextCommand, SpriteAndHoverSlabScript>
{
    private RectTransform rect;
    /// <summary>
    /// Loaded on first use through ResourceLoader, then cached for later reads of SlabPrefab.
    /// </summary>
    private SpriteAndHoverSlabScript _slabPrefab;
    /// <summary>
    /// Target that every command is checked against and run on; set only by Initialize, so a
    /// right-clicked RegionTile can also end up here.
    /// </summary>
    private ISelectable selectedEntity;


    protected override SpriteAndHoverSlabScript SlabPrefab
    {
        get
        {
            if (_slabPrefab == null)
            {
                _slabPrefab = ResourceLoader<SpriteAndHoverSlabScript>.GetLoader(StringConstants.PrefabsDir)
                    .GetResource("SpriteAndHoverSlabPrefab", false);
            }
            return _slabPrefab;
        }
    }


    protected override void Awake()
    {
        base.Awake();
        rect = GetComponent<RectTransform>();

        // These four subscriptions are undone in OnDestroy; both lists must stay in step so a
        // destroyed panel is not called by the managers.
        GameManager.Instance.SelectionManager.entitySelected += EntitySelected;
        GameManager.Instance.tileRightClicked += TileRightClicked;
        GameState.Instance.inventory.onRefreshed += ListComponent.ContainerRefreshed;
        GameState.Instance.inventory.onChanged += ListComponent.ContainerRefreshed;
    }


    protected void OnDestroy()
    {
        GameManager.Instance.SelectionManager.entitySelected -= EntitySelected;
        GameManager.Instance.tileRightClicked -= TileRightClicked;
        GameState.Instance.inventory.onRefreshed -= ListComponent.ContainerRefreshed;
        GameState.Instance.inventory.onChanged -= ListComponent.ContainerRefreshed;
    }


    protected override void OnEnable()
    {
        base.OnEnable();
    }


    public void Initialize(IContainer<IContextCommand> container, ISelectable selectedEntity)
    {
        base.Initialize(container, string.Empty);
        // Stored after the base initialization, so anything that reads selectedEntity during
        // base.Initialize still sees the previous target.
        this.selectedEntity = selectedEntity;
        Utils.SetHoverPosition(rect);
    }


    protected override UnityAction GetOnClick(IContextCommand item)
    {
        var action = new UnityAction(() =>
        {

            // Checked again at click time because resources can change after the slab was built;
            // an unavailable click does nothing and leaves the panel open.
            if (!item.IsAvailable(selectedEntity))
            {   // don't allow commands that are not yet available, ex not enough resources
                return;
            }

            item.ContextCommandSelected(selectedEntity);
            // The panel closes only after a command has actually run.
            Close();
        });
        return action;
    }


    protected override bool ShouldShow(IContextCommand item)
    {
        // Only show commands whose tech is available (even if its not enough resources, it should show up)
        return item.ResearchAvailable;
    }


    protected override bool ShouldEnable(IContextCommand item)
    {
        // Uses the same test as the click handler, so a disabled slab and a refused click always
        // agree.
        return item.IsAvailable(selectedEntity);
    }


    protected void EntitySelected(ISelectable selectedEntity)
    {
        // Selections during combat leave the panel as it is, whether it is open or closed.
        if (GameManager.Instance.IsCombatMode)
        {
            return;
        }
        // The parameter hides the field of the same name, so this.selectedEntity below is the
        // previous target, not the new one.
        IEnumerable<IContextCommand> commands = selectedEntity?.Commands;
        // A null selection, or one whose commands are all unavailable, closes the panel rather
        // than showing an empty list.
        if (commands == null || commands.Where(x => x.IsAvailable(selectedEntity)).Count() == 0)
        {
            Close();
            return;
        }
        // Re-selecting the entity already shown while the panel is open does nothing, so the list
        // is not rebuilt and does not jump.
        if (!gameObject.activeInHierarchy || selectedEntity != this.selectedEntity)
        {
            Initialize(new MyContainer<IContextCommand>(commands), selectedEntity);
            // Any other open panel is closed first, so the command list is the only panel showing.
            GameManager.Instance.PanelManager.ClosePanel();
            Open();
        }
    }


    protected void TileRightClicked(RegionTile tile)
    {
        if (GameManager.Instance.IsCombatMode)
        {
            return;
        }
        // Only selected combatants that are Survivors count; this is a lazy query, so each Count()
        // call below enumerates it again.
        IEnumerable<Survivor> survivors = GameManager.Instance.SelectionManager.SelectedCombatants.Where(x => x is Survivor).Select(x => x as Survivor);
        if (survivors.Count() == 0)
        {
            return;
        }
        // Several survivors, or a tile with no task, skip the menu and move right away; for
        // example two survivors right-clicking a tile with a task just walk there.
        if (survivors.Count() > 1 || tile.TileTask == null)
        {
            MoveCommand.MoveSurvivors(survivors, tile);
            return;
        }
        
        // From here there is exactly one survivor and the tile has a task, so the menu holds a
        // move command plus at most one assign command.
        var container = new MyContainer<IContextCommand>();
        container.Add(new MoveCommand(survivors));

        foreach(var survivor in survivors)
        {
            if (tile.TileTask.PrivateTaskSurvivor != null && tile.TileTask.PrivateTaskSurvivor != survivor)
            {
                continue;   // Can't change a private task of someone else
            }
            container.Add(new AssignTaskCommand(survivor, tile.TileTask));
        }
        
        // The tile becomes selectedEntity, so both commands check availability and run against the
        // tile.
        Initialize(container, tile);
        GameManager.Instance.PanelManager.ClosePanel();
        Open();
    }


    protected override bool ShouldShowEmptyPanel()
    {
        return false;
    }


    protected override UnityAction GetOnHover(IContextCommand item)
    {
        // Commands without costs get no hover action; their plain hover text set in
        // SlabInitialized is used instead.
        if (!item.HasCosts)
        {
            return null;
        }
        return () =>
        {
            // The description also carries any unavailable reason; the right-click hint is hidden
            // because these slabs offer no right-click info.
            GameManager.Instance.PanelManager.DisplayCosts(item.Costs, item.DisplayName, GetDescription(item), null, true, false).HideRightClickText();
        };
    }


    protected override UnityAction GetOnUnhover(IContextCommand item)
    {
        if (!item.HasCosts)
        {
            return null;
        }
        return () =>
        {
            GameManager.Instance.PanelManager.ClearCosts();
        };
    }


    protected override void SlabInitialized(SpriteAndHoverSlabScript slab, IContextCommand item, int index)
    {
        base.SlabInitialized(slab, item, index);
        if (item.HasCosts)
        {
            // so that the costs panel can show
            slab.cancelHover = true;
        }
        var description = GetDescription(item);
        if (string.IsNullOrEmpty(description))
        {
            slab.hoverText = item.DisplayName;
        }
        else
        {
            // A blank line separates the name from the description, for example a name and its
            // cost note on two blocks.
            slab.hoverText = $"{item.DisplayName}\n\n{description}";
        }
    }


    /// <summary>
    /// Merges the static description with the reason the command is unavailable for the current
    /// target, dropping either one when it is empty: both present gives "description", a blank
    /// line, then "reason".
    /// </summary>
    private string GetDescription(IContextCommand item)
    {
        var reason = item.GetUnavailableReason(selectedEntity);
        var description = item.Description;

        if (string.IsNullOrEmpty(reason))
        {
            return description;
        }
        if (string.IsNullOrEmpty(description))
        {
            return reason;
        }
        return $"{description}\n\n{reason}";
    }
}
