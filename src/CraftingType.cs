/*
 * Defines a crafting recipe from the crafting config: the item and amount produced, work,
 * inventory costs, optional station types and a research gate. LoadFromConfig fills every
 * property. Callers take Costs with RemoveCosts and can return them with CancelCraft. Craft adds
 * the output to the shared inventory and announces it; Craft itself neither checks nor deducts
 * costs.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CraftingType : TypeBase, IIdentifiable, IDisplayName, ITextAndSprite {

	public static string[] AllTypes {
		get { return GetItemTypes<CraftingType>(); }
	}

	public ItemType CraftedObject { get; private set; }
	
	public long CraftedAmount { get; private set; }

	public string DisplayName {
		get { return CraftedObject.Name; }
	}

	public float WorkCost { get; private set; }

	public string Verb { get; private set; }

	public Inventory Costs { get; private set; }

	public bool CostsAvailable {
		get { return GameState.Instance.inventory.CheckHasItems (Costs); }
	}

	public List<RegionObjectType> CraftingStations { get; private set; }
	
	public bool StationAvailable {
		get { 
			// No station child leaves the list null, meaning no station is needed.
			if (CraftingStations == null) {
				return true;
			}
			
			foreach (var station in CraftingStations) {
				// Only the base region is searched, and one object of any listed station type
				// suffices.
				if (GameState.Instance.regions.BaseRegion.objects.GetObjectsOfType(station.Id).Count > 0) {
					return true;
				}
			}
			return false; 
		}
	}

	public ResearchType ResearchRequired { get; private set; }
	
	public bool ResearchAvailable {
		get { return ResearchRequired == null || GameState.Instance.researchedTechnologies.ContainsKey(ResearchRequired.Id); }
	}

	public int Priority { get; private set; }

	public string DefaultAutocraft { get; private set; }

	protected override string TypesConfigPath { get { return "crafting.entity"; } }
	
	protected override string TypesConfigFile { get { return ConfigConstants.ConfigFileCrafting; } }

	public string Sprite {
		get { return CraftedObject.Sprite; }
	}

	public override void LoadFromConfig(string id) {
		base.LoadFromConfig(id);
		
		var entity = TypesConfig.GetChild(id);
		
		// The item defaults to the recipe id and the amount to 1.
		CraftedObject = EntityTypeGetter<ItemType>.GetEntityType(entity.GetValueOrDefault ("item", id));
		CraftedAmount = Int64.Parse (entity.GetValueOrDefault ("amount", "1"));
		
		WorkCost = float.Parse (entity.GetValue ("work"));
		Verb = entity.GetValueOrDefault (ConfigConstants.PropertyVerb, "Craft") + " " + CraftedObject.Name;
		// Priority defaults to 100.
		Priority = Int32.Parse (entity.GetValueOrDefault (ConfigConstants.PropertyPriority, "100"));
		DefaultAutocraft = entity.GetValueOrDefault (ConfigConstants.PropertyDefaultAutocraft, null);

		Costs = ConfigUtils.ParseInventory (entity, "costs");

		if (entity.HasChild ("station")) {
			CraftingStations = RegionObjectType.GetObjectsForCrafting(entity.GetChild("station").ChildNames);
		}
		
		if (entity.HasChild ("research")) {
			ResearchRequired = EntityTypeGetter<ResearchType> .GetEntityType(entity.GetValue ("research"));
		}
	}
	
	public void Craft(Survivor doer) {
		// Adds the output, raises the crafted event and logs it, then shows a "+amount" icon such
		// as "+3" one unit above the crafter.
		GameState.Instance.inventory.AddItems(CraftedObject.Id, CraftedAmount);
		EventDispatch.TriggerItemCrafted(doer, this);
		NotificationCenter.InfoLog(String.Format("Crafted {0} x {1}",CraftedAmount, CraftedObject.Name), null);
		var hover = string.Format("+{0}", CraftedAmount);
		GameManager.Instance.FeedbackSpawner.CreateIconFeedback(hover, ConfigUtils.GreenColor, doer.Region, doer.WorldPosition + Vector2.up, CraftedObject.Sprite);
		AnalyticsManager.Instance.LogCraftedItem (this);
	}

	public void CancelCraft() {
		// Returns the costs to the shared inventory, the counterpart of RemoveCosts.
		GameState.Instance.inventory.AddItems (Costs);
	}

	public bool RemoveCosts() {
		// Reports the inventory's result for removing all of Costs.
		return GameState.Instance.inventory.RemoveItems(Costs, false);
	}
}
