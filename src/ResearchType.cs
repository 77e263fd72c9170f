/*
 * Describes a research technology loaded from the research config: its name, cost inventory,
 * sprite, optional prerequisite, effects and a coming-soon flag. Whether it is researched,
 * affordable or available is answered live from the global game state. Its unlocks are gathered by
 * scanning blueprints, crafting types and object commands that name this exact instance as their
 * requirement. These lookups are built once, cached in private fields, and combined into a single
 * container for display.
 */
using System;
using System.Collections.Generic;
using System.Linq;

public class ResearchType : TypeBase, IIdentifiable, IInfoPanelItem
{
    /// <summary>
    /// These caches are filled on first read and never rebuilt, so they reflect game state at that
    /// first access.
    /// </summary>
    private List<BlueprintType> _unlockedBuildings;
    private List<ItemType> _unlockedCrafting;
    private List<IContextCommand> _unlockedCommands;
    private IContainer<ITextAndSprite> _unlocks;

    public ResearchType() : base()
	{
	}

	public static string[] AllTypes {
		get {return TypeBase.GetItemTypes<ResearchType> ();}
	}
	
	public string Name { get; private set; }
	public Inventory Costs { get; private set; }
	/// <summary>
	/// The check runs against the global inventory each time it is read, so it changes as items are
	/// spent or gained.
	/// </summary>
	public bool CostsAvailable { get { return GameState.Instance.inventory.CheckHasItems(Costs); } }

	public ResearchType ResearchRequired { get; private set; }
	/// <summary>
	/// The research is available when there is no prerequisite or when the prerequisite's id is in
	/// the researched set.
	/// </summary>
	public bool ResearchAvailable { get {
			return ResearchRequired == null
				|| GameState.Instance.researchedTechnologies.ContainsKey (ResearchRequired.Id);
		}}

	public string Sprite { get; private set; }
	public bool IsComingSoon { get; private set; }

    public List<EffectType> Effects { get; private set; }

	public bool IsResearched { get { return GameState.Instance.researchedTechnologies.ContainsKey(Id); } }

	protected override string TypesConfigPath {
		get{return "research.entity";}
	}

	protected override string TypesConfigFile {
		get{return ConfigConstants.ConfigFileResearch;}
	}

	public override void LoadFromConfig (string id)
	{
		base.LoadFromConfig (id);
		
		ConfigEntity entity = TypesConfig.GetChild (id);
		
		Name = entity.GetValue (ConfigConstants.PropertyName);
		Costs = ConfigUtils.ParseInventory(entity, ConfigConstants.PropertyCosts);
        Sprite = entity.GetValueOrDefault(ConfigConstants.PropertySprite, "research_" + id);
        // Anything other than "true" or "false" makes bool.Parse throw, and an absent value means
        // false.
        IsComingSoon = bool.Parse(entity.GetValueOrDefault("comingsoon", "false"));

        // The prerequisite is resolved to its type object while loading, so unlock scans can
        // compare by reference.
        if (entity.HasChild(ConfigConstants.PropertyRequiredResearch)) {
			ResearchRequired = EntityTypeGetter<ResearchType>.GetEntityType(entity.GetValue(ConfigConstants.PropertyRequiredResearch));
        }

        Effects = new List<EffectType>();
        if (entity.HasChild(ConfigConstants.PropertyEffect)) 
        {
            // Effect ids are comma-separated and resolved in order, with no trimming of spaces.
            foreach(string id2 in entity.GetValue(ConfigConstants.PropertyEffect).Split(','))
            {
                Effects.Add(EntityTypeGetter<EffectType>.GetEntityType(id2));
            }
        }
	}

    public IEnumerable<BlueprintType> UnlockedBuildings 
	{
        get 
		{
            if (_unlockedBuildings == null)
            {
                _unlockedBuildings = new List<BlueprintType>();
                // Only blueprints held in the game state's blueprint container are scanned. A
                // blueprint type that is not held there is not listed.
                foreach (Blueprint blueprint in GameState.Instance.Blueprints.Contents)
                {
                    if (blueprint.Type.ResearchRequired == this) 
					{
						_unlockedBuildings.Add(blueprint.Type);
					}
				}
			}
			return _unlockedBuildings;
		}
	}

    public IEnumerable<ItemType> UnlockedCrafting
    {
        get 
        {
            if (_unlockedCrafting == null)
            {
                _unlockedCrafting = new List<ItemType>();
                // The crafted item is collected, not the crafting type, so the list holds ItemType
                // entries.
                foreach (CraftingType craftingType in EntityTypeGetter<CraftingType>.GetAllEntities())
                {
                    if (craftingType.ResearchRequired == this) 
                    {
                        _unlockedCrafting.Add(craftingType.CraftedObject);
                    }
                }
            }
            return _unlockedCrafting;
        }        
    }

    public IEnumerable<IContextCommand> UnlockedCommands
    {
        get
        {
            if (_unlockedCommands == null)
            {
                _unlockedCommands = new List<IContextCommand>();

                // Commands are gathered per object type, so a command offered by two object types
                // is added once for each of them.
                foreach (string typeId in RegionObjectType.AllTypes)
                {
                    RegionObjectType objType = EntityTypeGetter<RegionObjectType>.GetEntityType(typeId);
                    foreach (IContextCommand command in objType.Commands)
                    {
                        if (command.ResearchRequired == this)
                        {
                            _unlockedCommands.Add(command);
                        }
                    }
                }
            }
            return _unlockedCommands;
        }
    }

    public IContainer<ITextAndSprite> Unlocks
    {
        get
        {
            if (_unlocks == null)
            {
                // A coming-soon research shows only one placeholder entry, and its real unlocks
                // are never scanned.
                if (IsComingSoon)
                {
                    List<ITextAndSprite> items = new List<ITextAndSprite>();
                    items.Add(new ComingSoonUnlock());
                    _unlocks = new MyContainer<ITextAndSprite>(items);
                    new ComingSoonUnlock();
                }
                else 
                {
                    // The order is buildings, then crafted items, then effects, then commands.
                    // Each source is read through its own cache.
                    _unlocks = new MyContainer<ITextAndSprite>(UnlockedBuildings.Cast<ITextAndSprite>().Concat(UnlockedCrafting.Cast<ITextAndSprite>()).Concat(Effects.Cast<ITextAndSprite>()).Concat(UnlockedCommands.Cast<ITextAndSprite>()));
                }
            }
            return _unlocks;
        }
    }

    string IInfoPanelItem.Description { 
		get {return Description;}
	}
}
