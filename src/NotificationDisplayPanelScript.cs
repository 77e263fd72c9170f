/*
 * Shows a notification as a titled window with its message and an optional sprite. The title is
 * set through the base Initialize, while the message and image are filled in RefreshDisplay.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Panel displaying notifications like blueprint researched or build complete
/// </summary>
public class NotificationDisplayPanelScript : WindowPanelBaseScript
{
	[SerializeField]
	protected Text messageLabel;
	[SerializeField]
	protected GameObject imageObj;
	[SerializeField]
	protected Image image;

	protected Notification notification;

	public void Initialize(Notification notification)
	{
		this.notification = notification;
		Initialize(notification.Title);
	}

	protected override void RefreshDisplay() 
	{
		// Literal backslash-n pairs in the stored message become real line breaks.
		messageLabel.text = notification.Message.Replace("\\n", "\n");
		// The image part is optional on the prefab; when it is present, it is hidden for
		// notifications without an image name.
		if(imageObj != null)
		{
			if(!String.IsNullOrEmpty(notification.Image))
			{
				imageObj.SetActive(true);
				image.sprite = GameManager.Instance.SpriteManager.GetSprite(notification.Image, false);
			}
			else
			{
				imageObj.SetActive(false);
			}
		}
	}
}
