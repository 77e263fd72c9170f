using UnityEngine;

using UnityEngine.UI;

using UnityEngine.Events;



/// <summary>

/// Panel that shows the current mission description. It stays closed while there is no description.

/// </summary>

public class CurrentMissionPanelScript : PanelBaseScript {



	/// <summary>

	/// Reference to a text object that will display the mission/objective

	/// description.

	/// </summary>

	[SerializeField]

	private Text missionDescriptionLabel;



	/// <summary>

	/// Button that opens up the detailed quest panel.

	/// </summary>

	[SerializeField]

	private Button helpButton;



	/// <summary>

	/// Force the panel closed if we have no valid data.

	/// </summary>



	public override void Open() {

		// Open depends on Initialize having set the label first. An empty or null description
		// closes the panel instead.
		if (string.IsNullOrEmpty(missionDescriptionLabel.text)) {

			Close(); return;

		}

		base.Open();

	}



    public void Initialize(string missionDescription, string missionPopupTitle, string missionPopupMessage) {

        this.missionDescriptionLabel.text = missionDescription;

        // Clears earlier listeners so that calling Initialize again does not stack popups on one
        // click.
        helpButton.onClick.RemoveAllListeners();

        helpButton.onClick.AddListener(() => {

            NotificationCenter.PopNotification(missionPopupTitle, missionPopupMessage, null, false, null);

        });

    }



	protected override void RefreshDisplay () {



	}

}
