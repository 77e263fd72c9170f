using System;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Runs onRightClick when the element is right-clicked; does nothing while it is null.
/// </summary>
public class DoOnRightclick : MonoBehaviour, IPointerClickHandler
{
    public Action onRightClick;

    public void OnPointerClick(PointerEventData eventData)
    {
        if (eventData.button == PointerEventData.InputButton.Right && onRightClick != null)
        {
            onRightClick();
        }
    }
}
