/*
 * Shows the serialized text in the shared hover panel while the pointer is over this object, and
 * clears it on exit.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class ShowTextOnHover : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{

	[SerializeField]
	public string text;

	public void OnPointerEnter(PointerEventData eventData)
	{
		GameManager.Instance.HoverPanel.InitializeTextHover (text);
	}

	public void OnPointerExit(PointerEventData eventData)
	{
		GameManager.Instance.HoverPanel.ClearHover ();
	}
		
}
