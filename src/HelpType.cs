/*
 * Help topic with a required title and pages built from the optional pages child, each HelpPage
 * receiving this topic.
 */
using System.Collections.Generic;
using UnityEngine;

public class HelpType : TypeBase {

	public static string[] AllTypes {
		get { return GetItemTypes<HelpType>(); }
	}
	
	protected override string TypesConfigFile { get { return "Help"; } }

	protected override string TypesConfigPath { get { return "help.entity"; } }
	
	public string Title { get; private set; }

	public List<HelpPage> HelpPages { get; private set; }
	
	public override void LoadFromConfig(string id) {
		base.LoadFromConfig(id);
		
		var entity = TypesConfig.GetChild(id);
		Title = entity.GetValue ("title");

		// Created fresh on every load, so a topic without pages has an empty list rather than
		// null.
		HelpPages = new List<HelpPage> ();
		
		if (entity.HasChild("pages")) {
			foreach (var page in entity.GetChild ("pages").GetChildEntities ()) {
				HelpPages.Add (new HelpPage (page, this));
			}
		}
	}
}
