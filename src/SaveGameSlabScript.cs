/*
 * Shows one save slot for either the save or the load screen: a new-slot placeholder, or a saved
 * game's name, time, day, details and snapshot with a delete button. Deleting asks for
 * confirmation, removes the game, and reopens whichever screen this slab was built for so the list
 * reflects the deletion.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class SaveGameSlabScript : SlabBase, IPointerEnterHandler, IEventSystemHandler, IPointerExitHandler, IPointerClickHandler
{
	[SerializeField]
	private Text slotLabel;

	[SerializeField]
	private Text detailsLabel;

	[SerializeField]
	private Text dayLabel;

	[SerializeField]
	private Text timeLabel;

	[SerializeField]
	private Button deleteButton;

	[SerializeField]
	private RawImage snapshotImage;

	public Action onDelete;

	private SaveGameSlot displayedObj;

	private bool isSave;

	public override void Initialize(object slabContent, UnityActions actions, object[] properties)
	{
		base.Initialize(slabContent, actions, properties);
		// Reset on every Initialize, so a replacement handler must be assigned afterwards. The
		// button reads the field at click time through DeleteButtonCallback.
		onDelete = OnDeleteClicked;
		if (slabContent is SaveGameSlot)
		{
			displayedObj = (slabContent as SaveGameSlot);
		}
		else
		{
			Debug.LogError("slabContent is not SaveGameSlot, but " + slabContent.GetType());
			return;
		}
		// properties[0] must be a bool: true for the save screen, false for load.
		if (properties.Length < 1 || !(properties[0] is bool))
		{
			Debug.LogError("no properties[0] that is bool, expecting save/load");
			return;
		}
		isSave = (bool)properties[0];
		// New slots have nothing to delete or preview.
		if (displayedObj.newSlot)
		{
			slotLabel.text = "New Slot";
			timeLabel.text = string.Empty;
			dayLabel.text = string.Empty;
			detailsLabel.text = string.Empty;
			deleteButton.gameObject.SetActive(false);
			snapshotImage.gameObject.SetActive(false);
		}
		else
		{
			slotLabel.text = displayedObj.Name;
			timeLabel.text = Utils.GetTimeString((long)displayedObj.gameTime);
			// Day is zero padded to two digits, so day 7 shows as 07.
			dayLabel.text = string.Format(TextConstants.SaveGameDayLabel, Utils.GetDay((long)displayedObj.gameTime).ToString("00"));
			detailsLabel.text = displayedObj.details + "\nBuild " + displayedObj.saveGameVersion;
			deleteButton.gameObject.SetActive(true);
			deleteButton.onClick.RemoveAllListeners();
			deleteButton.onClick.AddListener(DeleteButtonCallback);
			snapshotImage.texture = displayedObj.Snapshot;
			// A saved game without a snapshot hides the image instead of showing an empty one.
			if (snapshotImage.texture == null)
			{
				snapshotImage.gameObject.SetActive(false);
			}
		}
		Refresh();
	}

	public override void Refresh()
	{
	}

	private void DeleteButtonCallback()
	{
		onDelete();
	}

	private void OnDeleteClicked()
	{
		GameManager.Instance.PanelManager.DisplayConfirmationPanel(TextConstants.DeleteSavedGameTitle, TextConstants.DeleteSavedGameText, DeleteConfirmationCallback, true);
	}

	private void DeleteConfirmationCallback(bool confirmed)
	{
		if (confirmed)
		{
			displayedObj.DeleteGame();
			if (isSave)
			{
				GameManager.Instance.PanelManager.OpenSaveGame();
			}
			else
			{
				GameManager.Instance.PanelManager.OpenLoadGame();
			}
		}
	}
}
