/*
 * Region object type that adds a heal dialog command after base loading.
 */
using UnityEngine;

public class InfirmaryObjectType : RegionObjectType {

	public override void LoadFromConfig(string id) {
		base.LoadFromConfig(id);

		commands.Add("healdialog", new HealDialogCommand());
	}
}
