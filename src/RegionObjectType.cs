/*
 * Holds the configuration of one kind of map object, loaded from the objects config. That
 * configuration covers its size, sprites, flags, spawn chances per region, research categories,
 * effects, harvest ranges and generated attributes. It also keeps the commands offered on the
 * object, which come from tile actions and missions and sit in one map keyed by id. Static Create
 * looks a type up by id and calls the virtual Create, so subclasses can build their own object
 * class. Static finders filter every loaded type, and GenerateInventory rolls harvest items
 * through the virtual HarvestTypes and GenerateHarvestAmount.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

public class RegionObjectType : TypeBase, IIdentifiable, IInfoPanelItem, IDisplayName, ITextAndSprite
{
	/// <summary>
	/// Maps an item id to a range string that GetRandomFromRangeInt reads. LoadFromConfig replaces
	/// the whole map.
	/// </summary>
	protected Dictionary<string, string> harvestAmounts = new Dictionary<string, string>();
	/// <summary>
	/// Maps an attribute name to a range string for GetRandomFromRangeFloat. GenerateAttribute
	/// returns 0 for names missing here.
	/// </summary>
	protected Dictionary<string, string> generatedAttributes = new Dictionary<string, string>();
	/// <summary>
	/// Tile actions and missions share this map, and missions are stored after actions. A mission
	/// whose Id matches an action id therefore replaces that action.
	/// </summary>
	protected Dictionary<string, IContextCommand> commands = new Dictionary<string, IContextCommand>();
	/// <summary>
	/// LoadFromConfig appends to this list and to onAttributeChange, and nothing in this class
	/// clears them.
	/// </summary>
	protected List<UpdateAction> onUpdate = new List<UpdateAction>();
	protected List<UpdateAction> onAttributeChange = new List<UpdateAction>();

	public RegionObjectType() : base()
	{
	}
	
	/// <summary>
	/// Maps a property key to the label that GetDisplayPropertiesStr prints. A property whose key
	/// is not listed here is never displayed.
	/// </summary>
	private static readonly Dictionary<string, string> displayedProperties = new Dictionary<string, string> {
		{"damage", "Damage"},{"cover", "Cover"},
		{"range", "Range"},{"accuracy", "Accuracy"},
		{"defense", "Armor"},{"evade", "Evasion"}
	};
	
	public static string[] AllTypes {
		get {return TypeBase.GetItemTypes<RegionObjectType> ();}
	}

	public string Name {get; private set;}
	
	public string DisplayName
	{
		get { return Name; }
	}

	/// <summary>
	/// Reads the first default sprite of DynamicSprite, which LoadFromConfig creates, so it needs
	/// the type to be loaded first.
	/// </summary>
	public string Sprite {
		get {
			return DefaultSprite[0];
		}
	}
	public DynamicSprite DynamicSprite {get; protected set;}
	public string[] DefaultSprite {get {
			return DynamicSprite.DefaultSprite;
		}}

    public ExtraSprite[] ExtraSprites { get; private set; }
	
	public Dictionary<string, float> SpawnChance {get; private set;}
	public string SizeStr {get; private set;}
	public int Width {get; private set;}
	public int Height {get; private set;}
	//The categories of research required to unlock this object
	public List<string> ResearchCategories { get; private set; }
	
	public bool IsPassable {get; private set;}
	public bool IsShotBlocking {get; private set;}
	public string Tint {get; private set;}
	public string Offset {get; private set;}
	
	/// <summary>
	/// Returns 0 when there is no cover property. Otherwise the stored string is parsed as a float.
	/// </summary>
	public float CoverPercent { get { return Properties.ContainsKey(ConfigConstants.PropertyCover) ? float.Parse(Properties[ConfigConstants.PropertyCover]) : 0f; } }
	
	public bool IsDirectional {get; private set;}
	public virtual bool IsObscuring {get; private set;}
	public bool IsResource { get; private set; }
	public virtual bool IsBuilding { get; private set; }
	public virtual bool IsWorld { get { return false; }}
	public virtual bool IsDestructible { get; private set; }
	
	public string MinimapColor { get; private set; }
	public string MinimapSprite { get; private set; }

    public List<RegionObjectEffect> Effects { get; private set; }

    public IEnumerable<IContextCommand> Commands {
        get { return commands.Values; }
    }
	
	public List<UpdateAction> OnUpdate {
		get { return onUpdate; }
	}
	
	public List<UpdateAction> OnAttributeChange {
		get { return onAttributeChange; }
	}
	
	public virtual IEnumerable<string> HarvestTypes {
		get {return harvestAmounts.Keys;}
	}
	
	public IEnumerable<string> GeneratedAttributes {
		get {return generatedAttributes.Keys;}
	}
	
	public IEnumerable<string> CommandIds {
		get {return commands.Keys;}
	}
	
	/// <summary>
	/// Every read scans all blueprint types. It returns the first one whose constructed object is
	/// this very instance, or null.
	/// </summary>
	public BlueprintType BlueprintType
	{
		get {
		    return global::BlueprintType.AllTypes.Select(x => EntityTypeGetter<BlueprintType>.GetEntityType(x))
				.Where(x => x.ConstructedObject ==  this)
					.FirstOrDefault();
			}
	}
	
	protected override string TypesConfigFile {
		get{return "Objects";}
	}

	protected override string TypesConfigPath
	{
		get { return "objects.entity"; }
	}
	
	public override void LoadFromConfig(string id)
	{
		base.LoadFromConfig(id);

		ConfigEntity entity = TypesConfig.GetChild(id);

		Name = entity.GetValue("name");
        // Maps each region to its spawn chance, and ReduceSpawnChance scales these values later.
        SpawnChance = ParseDictionary<float>(entity, ConfigConstants.PropertyGenerateChance);
        DynamicSprite = new DynamicSprite(entity, "object_" + id);
        ResearchCategories = new List<string>();
		// Each child name under "research" becomes one category, and GetObjectsForResearch matches
		// against these.
		if (entity.HasChild ("research")) {
			ResearchCategories.AddRange (entity.GetChild ("research").ChildNames);
		}

        if (entity.HasChild(ConfigConstants.PropertyActions)) {
            ConfigEntity actionsEntity = entity.GetChild(ConfigConstants.PropertyActions);
            foreach (var childId in actionsEntity.ChildNames) 
            {
                ConfigEntity childEntity = actionsEntity.GetChild(childId);
                TileAction action = new TileAction(childId, childEntity);
                commands[action.Id] = action;
            }
        }

		// The missions value is a comma-separated list of mission ids. Each id is resolved to its
		// loaded MissionType and stored under that type's Id.
		if (entity.HasChild(ConfigConstants.PropertyMissions))
		{
			foreach (string actionId in entity.GetValue(ConfigConstants.PropertyMissions).Split(',')) {
				MissionType mission = EntityTypeGetter<MissionType>.GetEntityType(actionId);
				commands[mission.Id] = mission;
			}
		}

		// Each child becomes an UpdateAction with the child's name as its type, its "action"
		// value, its requirements and its properties. The "onattributechange" block below is read
		// the same way.
		if (entity.HasChild("onupdate"))
		{
			ConfigEntity updateEntity = entity.GetChild("onupdate");
			foreach (string updateType in updateEntity.ChildNames)
			{
				ConfigEntity childEntity = updateEntity.GetChild(updateType);
				
				Dictionary<string, string> dict = ParseDictionary<string>(childEntity, ConfigConstants.PropertyProperties);
				Dictionary<string, string> requirements = ParseDictionary<string>(childEntity, ConfigConstants.PropertyRequirements);
				
				onUpdate.Add(new UpdateAction(updateType, childEntity.GetValue("action"), requirements, dict));
			}
		}

		if (entity.HasChild("onattributechange"))
		{
			ConfigEntity updateEntity = entity.GetChild("onattributechange");
			foreach (string updateType in updateEntity.ChildNames)
			{
				ConfigEntity childEntity = updateEntity.GetChild(updateType);
				
				Dictionary<string, string> dict = ParseDictionary<string>(childEntity, ConfigConstants.PropertyProperties);
				Dictionary<string, string> requirements = ParseDictionary<string>(childEntity, ConfigConstants.PropertyRequirements);
				
				onAttributeChange.Add(new UpdateAction(updateType, childEntity.GetValue("action"), requirements, dict));
			}
		}

		if (entity.HasChild("extrasprites"))
		{
			ConfigEntity extraEntity = entity.GetChild("extrasprites");
			// The array has one slot per child, in ChildNames order. When the block is absent the
			// array is empty, so ExtraSprites is never null after a load.
			ExtraSprites = new ExtraSprite[extraEntity.ChildNames.Length];
			for (int ii = 0; ii < extraEntity.ChildNames.Length; ii++)
			{
				ExtraSprites[ii] = new ExtraSprite(extraEntity.GetChild(extraEntity.ChildNames[ii]));
			}
		}
		else
		{
			ExtraSprites = new ExtraSprite[0];
		}
		
		//Harvest
		harvestAmounts = ParseDictionary<string>(entity, "harvest");
		generatedAttributes = ParseDictionary<string>(entity, ConfigConstants.PropertyGenerateAttribute);
		
		// Size is written "WxH": "2x3" gives Width 2 and Height 3, and "1x1" is the default. A
		// value without an "x" fails at the index or at int.Parse.
		SizeStr = entity.GetValueOrDefault (ConfigConstants.PropertySize, "1x1");
		string[] size = SizeStr.Split('x');
		Width = int.Parse (size[0]);
		Height = int.Parse (size[1]);
		
		IsPassable = bool.Parse(entity.GetValueOrDefault (ConfigConstants.PropertyPassable, "false"));
		IsShotBlocking = bool.Parse (entity.GetValueOrDefault (ConfigConstants.PropertyShotBlocking, "false"));
		Tint = entity.GetValueOrDefault(ConfigConstants.PropertyTint, string.Empty);
		Offset = entity.GetValueOrDefault (ConfigConstants.PropertyOffset, string.Empty);
		// Only the exact string "1" turns this flag on. The flags below go through bool.Parse
		// instead.
		IsDirectional = entity.GetValueOrDefault (ConfigConstants.PropertyDirectional, string.Empty) == "1";
		// Objects obscure by default unless the config says "false".
		IsObscuring = bool.Parse(entity.GetValueOrDefault(ConfigConstants.PropertyObscuring, "true"));
		IsResource = bool.Parse(entity.GetValueOrDefault(ConfigConstants.PropertyIsResource, "false"));
		// When not set, this defaults to whether a blueprint type with the same id exists. That
		// boolean is passed through ToString so bool.Parse can read it back.
		IsDestructible = bool.Parse(entity.GetValueOrDefault(ConfigConstants.PropertyIsDestructible, EntityTypeGetter<BlueprintType>.HasEntity(id).ToString()));
		IsBuilding = bool.Parse(entity.GetValueOrDefault (ConfigConstants.PropertyIsBuilding, "false"));
		// Both minimap values stay null when absent, which marks an object without a minimap
		// marker.
		MinimapColor = entity.GetValueOrDefault(ConfigConstants.PropertyDisplayColor, null);
		MinimapSprite = entity.GetValueOrDefault(ConfigConstants.PropertyMinimapIcon, null);
        Effects = new List<RegionObjectEffect>();
        if (entity.HasChild(ConfigConstants.PropertyEffect))
        {
            ConfigEntity effectEntity = entity.GetChild(ConfigConstants.PropertyEffect);
            foreach(ConfigEntity effect in effectEntity.GetChildEntities())
            {
                Effects.Add(new RegionObjectEffect(effect));
            }
        }
	}
	
	/// <summary>
	/// The call goes through the type's virtual Create, so a mine type yields a MineRegionObject
	/// rather than the default object.
	/// </summary>
	public static RegionObject Create(string regionId, string objTypeId, MapPosition position)
	{
		return EntityTypeGetter<RegionObjectType>.GetEntityType(objTypeId).Create(regionId, position);
	}

	public virtual RegionObject Create(string regionId, MapPosition position)
	{
		// The corners are inclusive: at position (3,4), a 2x3 type ends at (4,6).
		MapPosition maxPosition = MapPosition.Position (position.x + Width - 1, position.y + Height - 1);
		return new RectangulareRegionObject(regionId, Id, position, maxPosition);
	}
	
	public static List<RegionObjectType> GetObjectsForCrafting(IEnumerable<string> categories)
	{
	    // This does no filtering. Every id is resolved to its type in input order, and an unknown
	    // id is handed to GetEntityType as it stands.
	    return new List<RegionObjectType>(categories.Select(x => EntityTypeGetter<RegionObjectType>.GetEntityType(x)));
	}
	
	public static List<RegionObjectType> GetObjectsForResearch(IEnumerable<string> categories)
	{
		// An object matches when any one of its research categories appears in the given list.
		return GetObjectsFiltered(
			(RegionObjectType obj) => {
				foreach (string c in categories)
				{
					if (obj.ResearchCategories.Contains(c))
					{
						return true;
					}
				}
				return false;
			}
		);
	}

	public static List<RegionObjectType> GetObjectsWithAction(string actionId)
	{
		return GetObjectsFiltered(
			(RegionObjectType obj) => {
				return obj.CommandIds.Contains(actionId);
			}
		);
	}
	
	private delegate bool ObjectFilter(RegionObjectType obj);
	
	/// <summary>
	/// The results keep the order in which GetAllEntities yields the types.
	/// </summary>
	private static List<RegionObjectType> GetObjectsFiltered(ObjectFilter filter)
	{
		List<RegionObjectType> results = new List<RegionObjectType>();
		
		foreach (RegionObjectType type in EntityTypeGetter<RegionObjectType>.GetAllEntities())
		{
			if (filter(type)) results.Add(type);
		}
		
		return results;
	}

	/// <summary>
	/// AddItems is called once per harvest type, even when the rolled amount is 0. Subclasses
	/// change both the item list and the amounts through the virtual members.
	/// </summary>
	public virtual Inventory GenerateInventory(RegionObject obj)
	{
		Inventory result = new Inventory ();
		foreach (string harvestInverntory in HarvestTypes) {
			result.AddItems(harvestInverntory, GenerateHarvestAmount(harvestInverntory, obj));
		}
		return result;
	}
	
	/// <summary>
	/// Items without a harvest range give 0. Otherwise a random integer is drawn from the
	/// configured range on each call.
	/// </summary>
	public virtual long GenerateHarvestAmount(string item, RegionObject obj)
	{
		if (!harvestAmounts.ContainsKey(item)) {
			return 0;
		}
		return ConfigUtils.GetRandomFromRangeInt (harvestAmounts [item]);
	}
	
	public float GenerateAttribute(string attribute)
	{
		if (!generatedAttributes.ContainsKey(attribute)) {
			return 0;
		}
		return ConfigUtils.GetRandomFromRangeFloat (generatedAttributes [attribute]);
	}
	
	public IContextCommand GetCommand(string actionId)
	{
		if (!commands.ContainsKey(actionId)) {
			return null;
		}
		return commands[actionId];
	}

	/// <summary>
	/// Literal backslash-n sequences in the config text become real newlines. With newlines false
	/// they become spaces, and each pair of spaces is collapsed in a single pass. Properties alone
	/// are returned when the description is empty, the text alone when there are no properties, and
	/// otherwise both separated by a blank line.
	/// </summary>
	public virtual string GetDescription(bool newlines)
	{
		string result = GetDisplayPropertiesStr ();
		string original = Description.Replace("\\n", "\n");
		if (!newlines) {
			original = original.Replace ("\n", " ").Replace ("  ", " ");
		}
		
		if (string.IsNullOrEmpty (original)) {
			return GetDisplayPropertiesStr ();
		}
		else if (string.IsNullOrEmpty (result)) {
			return original;
		}
		return original + "\n\n" + GetDisplayPropertiesStr ();
	}
	
	/// <summary>
	/// One "Label: value" line is written for each displayed property the type has, with a line
	/// break between entries. For example, damage 5 gives "Damage: 5".
	/// </summary>
	public virtual string GetDisplayPropertiesStr()
	{
		StringBuilder result = new StringBuilder ();
		foreach (string prop in displayedProperties.Keys) {
			if (Properties.ContainsKey(prop)) {
				if (result.Length > 0) {
					result.AppendLine (string.Empty);
				}
				result.Append (string.Format ("{0}: {1}", displayedProperties[prop], GetPropertyValue(prop, string.Empty)));
			}
		}
		return result.ToString ();
	}
	
	string IInfoPanelItem.Description { 
		get {return Description;}
	}
	
	/// <summary>
	/// Each region's chance is divided by 3, so 0.9 becomes 0.3. The keys are copied into a list
	/// first, so the loop never enumerates the dictionary it writes to.
	/// </summary>
	protected void ReduceSpawnChance()
	{
		List<string> regions = new List<string>(SpawnChance.Keys);
		foreach (string region in regions) {
			SpawnChance[region] = SpawnChance[region] / 3f;
		}
	}
}
