using UnityEngine;

/// <summary>
/// Shows the drag-selection rectangle from where the drag started to the pointer while the mouse
/// drags. The panel itself stays active (InputManagerScript finds it in the scene); only the box is
/// shown and hidden.
/// </summary>
public class DragDisplayPanelScript : MonoBehaviour
{
    [SerializeField]
    private GameObject selectionBox;

    private Vector3 startMousePosition;
    private bool displaying;

    private void Awake()
    {
        selectionBox.SetActive(false);
    }

    public void StartDisplay(Vector3 startMousePosition)
    {
        this.startMousePosition = startMousePosition;
        displaying = true;
        // With the pivot in the bottom-left corner, position is the corner nearest the origin.
        selectionBox.GetComponent<RectTransform>().pivot = Vector2.zero;
        selectionBox.SetActive(true);
        UpdateBox();
    }

    public void StopDisplay()
    {
        displaying = false;
        selectionBox.SetActive(false);
    }

    private void Update()
    {
        if (displaying)
        {
            UpdateBox();
        }
    }

    /// <summary>
    /// Spans the box between the start and the current pointer position in screen pixels, whichever
    /// way the pointer went.
    /// </summary>
    private void UpdateBox()
    {
        Vector3 current = Input.mousePosition;
        var rect = selectionBox.GetComponent<RectTransform>();
        rect.position = new Vector3(Mathf.Min(startMousePosition.x, current.x), Mathf.Min(startMousePosition.y, current.y), 0f);
        rect.sizeDelta = new Vector2(Mathf.Abs(current.x - startMousePosition.x), Mathf.Abs(current.y - startMousePosition.y));
    }
}
