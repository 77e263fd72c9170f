/*
 * Lets a grid child be dragged to a new position within its GridLayoutGroup. On the first drag
 * event the item moves onto the canvas and a placeholder takes its slot, and the accumulated drag
 * distance is turned into a target index that the placeholder follows. A drop, or releasing the
 * mouse button, puts the item back at that index and reports it through itemMoved, while cancel
 * restores the starting index. Grid, canvas, slot size and placeholder prefab are looked up once,
 * on first use.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class GridReorderDragSlotScript : MonoBehaviour, UnityEngine.EventSystems.IDragHandler, UnityEngine.EventSystems.IDropHandler
{
    /// <summary>
    /// Called with the final sibling index on drop, before the item is put back into the grid.
    /// </summary>
    public Action<int> itemMoved;
    private bool paramsCalculated = false;
    private bool dragInProgress = false;
    [SerializeField]
    private GridLayoutGroup grid;
    private Canvas parentCanvas;
    private RectTransform gridRectTransform;
    private RectTransform rectTransform;
    private Transform placeholderPrefab;
    private Vector2 slotSize;

    private Transform placeHolder;
    private Vector2 totalDelta;
    private int origIndex;
    private int currentIndex;

    void Update()
    {
        if (dragInProgress && !Input.GetMouseButton(0))
        {
            // Release mouse button detection for touch screens
            OnDrop(null);
        }
    }

    public void OnDrag(PointerEventData eventData)
    {
        CalculateParameters();

        if (grid == null)
        {
            return;
        }

        if (!dragInProgress)
        {
            dragInProgress = true;
            totalDelta = Vector2.zero;
            // origIndex anchors the index calculation and is where cancel puts the item back;
            // currentIndex tracks the placeholder.
            origIndex = currentIndex = transform.GetSiblingIndex();
            placeHolder = placeholderPrefab == null ? new GameObject("Placeholder").transform : Instantiate(placeholderPrefab);
            placeHolder.SetParent(gridRectTransform);
            placeHolder.SetSiblingIndex(currentIndex);
            transform.SetParent(parentCanvas.transform);
            GameManager.Instance.InputManager.cancelPressed += CancelPressed;
            GameManager.Instance.HoverPanel.DisableHover = true;
        }

        // The index comes from the total movement since the drag began, not from the last event's
        // delta, so small moves add up across events.
        totalDelta += eventData.delta;
        var newIndex = CalcuateIndexFromDelta(origIndex, totalDelta);
        if (newIndex != currentIndex)
        {
            currentIndex = newIndex;
            placeHolder.SetSiblingIndex(newIndex);
        }
        rectTransform.position = rectTransform.position + (Vector3)eventData.delta;
    }

    public void OnDrop(PointerEventData eventData)
    {
        CalculateParameters();

        GameManager.Instance.SoundManager.PlayInteractionClip("drag_release");

        // Cleanup runs before the grid check, so drag state, the cancel subscription and hover
        // suppression are reset even without a grid.
        CleanupAfterDrag();
        if (grid == null)
        {
            return;
        }

        if (itemMoved != null)
        {
            itemMoved(currentIndex);
        }
        transform.SetParent(gridRectTransform);
        transform.SetSiblingIndex(currentIndex);
        if (placeHolder != null)
        {
            Destroy(placeHolder.gameObject);
        }
    }

    public void OnDisable()
    {
        CleanupAfterDrag();
    }

    private void CleanupAfterDrag()
    {
        dragInProgress = false;
        GameManager.Instance.InputManager.cancelPressed -= CancelPressed;
        GameManager.Instance.HoverPanel.DisableHover = false;
    }

    private void CalculateParameters()
    {
        if (paramsCalculated)
        {
            return;
        }
        paramsCalculated = true;

        grid = GetComponentInParent<GridLayoutGroup>();
        parentCanvas = GetComponentInParent<Canvas>();
        if (grid == null)
        {
            Debug.LogWarning("GridReorderDragScript - Grid not set");
            return;
        }

        // The slot pitch is cell size plus spacing, scaled from a 1080-pixel reference height to
        // the screen; a 100 cell with 10 spacing on a 720-pixel screen gives about 73.3 pixels.
        slotSize = (grid.cellSize + grid.spacing) * Screen.height / 1080f;

        gridRectTransform = grid.transform as RectTransform;
        rectTransform = transform as RectTransform;

        // Placeholder parent needs to be rect transform
        var parent = GetComponentInParent<GridReorderDragScript>();
        // The placeholder prefab comes from an enclosing GridReorderDragScript; without one,
        // OnDrag creates an empty GameObject instead.
        if (parent != null)
        {
            placeholderPrefab = parent.placeholder;
        }
    }

    private int CalcuateIndexFromDelta(int startIndex, Vector2 delta)
    {
        // horizontal means constraintCount fixes the column count; otherwise it fixes rows and the
        // two axes swap roles. With 4 columns, index 6 is column 2, row 1, and a drag of one slot
        // right and one slot down gives column 3, row 2, index 11, which is then clamped to the
        // last child.
        var horizontal = grid.constraint == GridLayoutGroup.Constraint.FixedColumnCount;

        // X is column, Y is row
        // Start in bottom left
        int xStart = startIndex % grid.constraintCount;
        int yStart = startIndex / grid.constraintCount;
        // When using fixed row count, x and y are swapped
        int start = horizontal ? xStart : yStart;
        int other = horizontal ? yStart : xStart;

        // At this point the child count includes the placeholder but not the dragged item, which
        // sits on the canvas, so subtracting one gives the highest index.
        int numChildren = grid.transform.childCount - 1;
        int maxOther = numChildren / grid.constraintCount; // Amount of lists - 1 (maxOther for fixed row count is just 0, since the grid only has one band/row, but we need to use max x instead)

        int max = horizontal ? grid.constraintCount - 1 : maxOther; // Max allowed new index
        int maxOtherDimension = horizontal ? maxOther : grid.constraintCount - 1;
        
        int deltaY = -Mathf.RoundToInt(delta.y / slotSize.y); // Y axis is inverted
        int newOtherOffset = Mathf.Clamp(other + deltaY, 0, maxOtherDimension); // Clamp to grid
        int deltaX = Mathf.RoundToInt(delta.x / slotSize.x);
        int newOffset = Mathf.Clamp(start + deltaX, 0, max); // Clamp to grid

        // When using fixed row count, x and y are swapped
        int xOffset = horizontal ? newOffset : newOffset * grid.constraintCount;
        int yOffset = horizontal ? newOtherOffset * grid.constraintCount : newOtherOffset;

        int newIndex = Mathf.Clamp(xOffset + yOffset, 0, gridRectTransform.childCount - 1);
        return newIndex;
    }

    private void CancelPressed()
    {
        // Cancel puts the item back at origIndex without calling itemMoved.
        if (dragInProgress)
        {
            dragInProgress = false;
            GameManager.Instance.InputManager.cancelPressed -= CancelPressed;
            transform.SetParent(gridRectTransform);
            transform.SetSiblingIndex(origIndex);
            Destroy(placeHolder.gameObject);
        }
    }
}
