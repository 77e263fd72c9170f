using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Base for window panels: right click closes when CanClose is true, and the close button is wired
/// in Initialize.
/// </summary>
public abstract class WindowPanelBaseScript : PanelBaseScript, IPointerClickHandler
{
	[SerializeField]
	protected Button closeButton;

	[SerializeField]
	protected Text titleLabel;

	private bool initialized = false;
	
	public void OnPointerClick(PointerEventData eventData)
	{
		if (CanClose && eventData.button == PointerEventData.InputButton.Right)
		{
			Close();
		}
	}

	protected void Initialize(string title)
	{
		if (!initialized)
		{
			// if we have inactive gameobject (i.e. WindowPanel) all elements in that gameobject must be activated before GetComponentsInChildren then deactivated again
			bool oldActiveState = gameObject.activeSelf;
			// GetComponentsInChildren skips inactive children, so the object is activated briefly
			// for the name lookup.
			gameObject.SetActive (true);

			// initialize all variables if they are null
			if (closeButton == null || titleLabel == null)
			{
				foreach (Transform child in GetComponentsInChildren<Transform>())
				{
					if (child.name == "CloseButton")
					{
						closeButton = child.GetComponent<Button>();
					}
					if (child.name == "Title")
					{
						titleLabel = child.GetComponent<Text>();
					}
				}
			}

			gameObject.SetActive (oldActiveState);

			if (closeButton != null)
			{
				// Removing listeners first keeps Close from being added twice.
				closeButton.onClick.RemoveAllListeners();
				closeButton.onClick.AddListener(this.Close);
			}

			initialized = true;
		}

		// The title is set on every call, but the lookup and wiring run only once.
		if (titleLabel != null)
		{
			titleLabel.text = title;
		}
	}

	protected override void RefreshDisplay ()
	{
	
	}
}
