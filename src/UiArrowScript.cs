/*
 * Stretches and rotates a UI arrow every frame, in edit mode too, so it runs from a point on one
 * rect to a point on another. Each endpoint is a fraction of its rect, added to the rect's
 * bottom-left corner. GUI sizes are converted to transform-position units by the canvas's
 * pixel-to-rect ratio. The arrow is placed at the origin point, turned toward the destination
 * point, and given a width equal to the distance between them.
 */
using UnityEngine;

[ExecuteInEditMode]
public class UiArrowScript : MonoBehaviour {
    [SerializeField]
    private RectTransform origin;

    [SerializeField]
    private RectTransform destination;

    [SerializeField]
    private Vector2 originRelativePosition = Vector2.zero;

    [SerializeField]
    private Vector2 destinationRelativePosition = Vector2.zero;

    /// <summary>
    /// Zero means the ratio has not been computed yet.
    /// </summary>
    private Vector2 _canvasToWorldMulti = Vector2.zero;

    private Canvas _canvas = null;

    private Transform sizeParent = null;

    private float sizeMultiplier = 0f;

    private RectTransform RectTransform {
        get {
            return transform as RectTransform;
        }
    }

    private Canvas Canvas {
        get {
            if (_canvas == null) {
                _canvas = GetComponentInParent<Canvas>();
            }

            return _canvas;
        }
    }

    private Vector2 CanvasToWorldMulti {
        get {
            // Computed once: a canvas whose pixel rect is 1920x1080 and whose rect is 960x540
            // gives (2,2).
            if (_canvasToWorldMulti == Vector2.zero) {
                Vector2 canvasScreenSize = Canvas.pixelRect.size;
                RectTransform rt = Canvas.GetComponent<RectTransform>();
                _canvasToWorldMulti = new Vector2(canvasScreenSize.x / rt.rect.size.x, canvasScreenSize.y / rt.rect.size.y);
            }

            return _canvasToWorldMulti;
        }
    }

    private void Update() {
        Refresh();
    }

    private void Awake() {
        // Make positioning of arrow easier by using a standardized position for all arrows.
        RectTransform.anchorMin = RectTransform.anchorMax = new Vector2(0f, 0.5f);
        // The left-middle pivot makes the position the arrow's tail, so the width extends toward
        // the destination.
        RectTransform.pivot = new Vector2(0f, 0.5f);
    }

    public void Initialize(RectTransform origin, Vector2 originRelativePosition, RectTransform destination, Vector2 destinationRelativePosition, Transform sizeParent) {
        this.origin = origin;
        this.originRelativePosition = originRelativePosition;
        this.destination = destination;
        this.destinationRelativePosition = destinationRelativePosition;
        this.sizeParent = sizeParent;

        Refresh();
    }

    private void Refresh() {
        if (origin == null || destination == null) {
            return;
        }
        // When set, sizeParent must have a non-zero x scale; a scale of 0.5 gives a multiplier of
        // 2. Without it no scaling is applied.
        sizeMultiplier = sizeParent != null ? 1 / sizeParent.localScale.x : 1f;

        Vector2 originSize = origin.rect.size;
        Vector2 bottomLeftOrigin = GetBottomLeft(origin);
        // With originRelativePosition (1,0.5) on a 100x40 rect, a ratio of (2,2) and no
        // sizeParent, the point lands 200 right and 40 up from the bottom-left.
        Vector2 originPosition = bottomLeftOrigin + GuiToWorld(new Vector2(originRelativePosition.x * originSize.x, originRelativePosition.y * originSize.y));

        Vector2 destinationSize = destination.rect.size;
        Vector2 bottomLeftDestination = GetBottomLeft(destination);
        Vector2 destinationPosition = bottomLeftDestination + GuiToWorld(new Vector2(destinationRelativePosition.x * destinationSize.x, destinationRelativePosition.y * destinationSize.y));

        RectTransform.position = originPosition;

        // Setting right turns the arrow's local x axis along the origin-to-destination vector.
        RectTransform.right = destinationPosition - originPosition;

        // Keep the set position of the arrow
        Vector2 desiredWidthHeight = new Vector2((WorldToGui(destinationPosition) - WorldToGui(originPosition)).magnitude, RectTransform.sizeDelta.y);
        // The width is the distance converted back to GUI units, and the height is kept.
        RectTransform.sizeDelta = desiredWidthHeight;
    }

    private Vector2 GetBottomLeft(RectTransform rect) {
        Vector2 size = GuiToWorld(rect.rect.size);
        Vector2 pivotOffset= new Vector2(rect.pivot.x * size.x, rect.pivot.y * size.y);

        // With pivot (0.5,0.5) and a converted size of (200,100), a rect at (500,300) has its
        // bottom-left at (400,250).
        return (Vector2)rect.position - pivotOffset;
    }

    private Vector2 GetTopRight(RectTransform rect) {
        Vector2 size = GuiToWorld(rect.rect.size);
        Vector2 pivotOffset= new Vector2(rect.pivot.x * size.x, rect.pivot.y * size.y);

        return (Vector2)rect.position + pivotOffset;
    }

    private Vector2 WorldToGui(Vector2 worldPoint) {
        // With a ratio of (2,2) and a sizeMultiplier of 2, a distance of 200 stays 200 in GUI
        // units, and GuiToWorld reverses this conversion.
        return new Vector2(worldPoint.x / CanvasToWorldMulti.x, worldPoint.y / CanvasToWorldMulti.y) * sizeMultiplier;
    }

    private Vector2 GuiToWorld(Vector2 guiPoint) {
        return new Vector2(guiPoint.x * CanvasToWorldMulti.x, guiPoint.y * CanvasToWorldMulti.y) / sizeMultiplier;
    }
}
