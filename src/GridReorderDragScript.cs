/*
 * Component that holds only a public placeholder RectTransform and has no behaviour.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class GridReorderDragScript : MonoBehaviour {
    public RectTransform placeholder;
}
