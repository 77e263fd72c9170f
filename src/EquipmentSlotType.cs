/*
 * Equipment slot type loaded from the equipslots section, holding just a required display name.
 */
using UnityEngine;

public class EquipmentSlotType : TypeBase {

	public static string[] ItemTypes {
		get { return GetItemTypes<EquipmentSlotType>(); }
	}

	public string Name { get; private set; }

	protected override string TypesConfigPath { get { return "equipslots.entity"; } }
	
	public override void LoadFromConfig(string id) {
		base.LoadFromConfig(id);
		
		var entity = TypesConfig.GetChild(id);
		
		Name = entity.GetValue("name");
	}
}
