/*
 * Controls the orthographic map camera: edge and keyboard scrolling, middle-mouse dragging with
 * optional momentum, eased zoom toward a target size, and scripted slides to a map position.
 * Update runs every frame; it first steps the zoom animation, then either starts the drag
 * coroutine or reads zoom and scroll input. Zoom requests only change targetZoom, and AnimateZoom
 * moves every camera in zoomCameras toward it each frame. Scroll and drag movement goes through
 * MoveCamera, which clamps the camera to the region map bounds and cancels any slide or follow in
 * progress. The zoomDisabled and scrollDisabled sets let other code block input.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CameraScript : MonoBehaviour {
    [SerializeField]
    private float startZoom = 4;
    [SerializeField]
    public Vector2 maxZoom = new Vector2(4, 16);
    [SerializeField]
    public bool zoomOnMouse = true;
    [SerializeField]
    private float zoomRate = 15;
    [SerializeField]
    private float fastZoomDistance = 3;
    [SerializeField]
    private float slowZoomDistance = 1;
    [SerializeField]
    private float fastZoomSpeed = 16;
    [SerializeField]
    private float slowZoomSpeed = 1.5f;
    [SerializeField]
    private float manualZoomRate = 2;
    [SerializeField]
    private bool useMomentum = true;
    [SerializeField]
    private float momentumSlowMultiplier = 4;
    [SerializeField]
    private float minDragSqrDistance = 0.002f;
    [SerializeField]
    private float maxScrollspeed = 10;
    [SerializeField]
    private float scrollAcceleration = 10;
    [SerializeField]
    private float cameraLerpSpeed = 8;
    [SerializeField]
    private float cameraSlideDistance = 0.5f;
    [SerializeField]
    private float cameraSlideSpeed = 4;
    [SerializeField]
    private MonoBehaviour[] envEffectScripts;
    [SerializeField]
    private bool edgeScrollInEditor;

    private Camera myCamera;
    private float currentScrollSpeed;
    private bool edgeScroll;
    /// <summary>
    /// Holds this camera and any child cameras; every zoom change is applied to all of them so they
    /// stay in step.
    /// </summary>
    private Camera[] zoomCameras;
    /// <summary>
    /// Orthographic size the zoom animation eases toward; the current size is read from the cameras
    /// themselves.
    /// </summary>
    private float targetZoom;
    private Coroutine slideCoroutine;
    private Coroutine followCoroutine;

    /// <summary>
    /// Any object added here blocks wheel and keyboard zoom until it is removed, so several systems
    /// can hold a block at once; scrollDisabled works the same way for all movement through
    /// MoveCamera.
    /// </summary>
    public HashSet<System.Object> zoomDisabled = new HashSet<System.Object>();
    public HashSet<System.Object> scrollDisabled = new HashSet<System.Object>();

    public MapPosition CurrentPosition {
        get {
            return RegionMapScript.ToMapPosition(transform.position);
        }
    }

    public float CurrentZoom {
        get {
            return myCamera.orthographicSize;
        }
    }

	// Use this for initialization
    private void Awake() {
        myCamera = GetComponent<Camera>();
        zoomCameras = GetComponentsInChildren<Camera>();
        // Immediate, so the cameras start at startZoom with targetZoom matching, rather than
        // animating in.
        SetZoom(startZoom, true);
		edgeScroll = edgeScrollInEditor;
        edgeScroll = true;
    }
	
	// Update is called once per frame
    private void Update() {
        // Zoom animates every frame, even during a drag, so targetZoom changes made elsewhere
        // still take effect.
        AnimateZoom();
        if (Input.GetMouseButtonDown(MouseButton.MiddleMouse)) {
            // The drag runs as its own coroutine across frames; in the frame the button goes down,
            // zoom and scroll input are skipped.
            StartCoroutine(DragMouse());
        } else {
            float scrollWheel = Input.GetAxis(StringConstants.ZoomInput);
            bool keyboardZoom = false;
            // A non-zero wheel axis wins; otherwise the held zoom keys give +1 or -1 and select
            // the slower manual zoom rate.
            if (scrollWheel == 0) {
                scrollWheel = GameManager.Instance.InputManager.IsKeyHeld(KeyId.ZoomIn, false) ? 1 : (GameManager.Instance.InputManager.IsKeyHeld(KeyId.ZoomOut, false) ? -1 : 0);
                keyboardZoom = true;
            }
            if (scrollWheel != 0 && zoomDisabled.Count == 0) {
                SetTargetZoom(scrollWheel, keyboardZoom);
            }
            int xDirection = 0;
            // Edge scrolling triggers when the cursor is within one pixel of a screen edge, and a
            // held direction key works regardless. Right wins over left, and up wins over down.
            if ((Input.mousePosition.x >= myCamera.pixelWidth - 1 && edgeScroll) || GameManager.Instance.InputManager.IsKeyHeld(KeyId.Right, true)) {
                xDirection = 1;
            } else if ((Input.mousePosition.x <= 1 && edgeScroll) || GameManager.Instance.InputManager.IsKeyHeld(KeyId.Left, true)) {
                xDirection = -1;
            }
            int yDirection = 0;
            if ((Input.mousePosition.y >= myCamera.pixelHeight - 1 && edgeScroll)  || GameManager.Instance.InputManager.IsKeyHeld(KeyId.Up, true)) {
                yDirection = 1;
            } else if ((Input.mousePosition.y <= 1 && edgeScroll) || GameManager.Instance.InputManager.IsKeyHeld(KeyId.Down, true)) {
                yDirection = -1;
            }

            // Speed accelerates while any direction is held and resets to zero as soon as none is,
            // so each new scroll starts slow. Example: with scrollAcceleration 10, holding for 0.5
            // s gives a speed of 5, clamped to maxScrollspeed.
            if (xDirection != 0 || yDirection != 0) {
                currentScrollSpeed = currentScrollSpeed + scrollAcceleration * TimeManagerScript.GetRealDeltaTime();
            } else {
                currentScrollSpeed = 0;
            }
            currentScrollSpeed = Mathf.Clamp(currentScrollSpeed, 0, maxScrollspeed);
            // Speed scales with zoom so panning covers a similar screen distance at any zoom. At
            // size 8 with startZoom 4 and speed 5, the camera moves 2 × 5 = 10 world units per
            // real second.
            float realScrollSpeed = myCamera.orthographicSize / startZoom * TimeManagerScript.GetRealDeltaTime() * currentScrollSpeed;
            MoveCamera(new Vector3(xDirection * realScrollSpeed, yDirection * realScrollSpeed, 0));
        }
    }

    private void Start() {
        // Applied once at start and again on each graphics change; OnDestroy removes the handler.
        GraphicsChanged();
        EventDispatch.onGraphicsChanged += GraphicsChanged;
    }

    private void OnDestroy() {
        EventDispatch.onGraphicsChanged -= GraphicsChanged;
    }

    /// <summary>
    /// Scales every zoom camera's size directly, without the maxZoom clamp, and sets targetZoom to
    /// match so AnimateZoom keeps it. The factor is rate while the left bracket key is held and
    /// 1/rate otherwise, scaled to the frame: rate 2 at dt 0.02 gives 1 + (2 − 1) × 0.02 = 1.02.
    /// </summary>
    public void ZoomOut(float rate) {
        foreach (var camera in zoomCameras) {
            float adjustedRate = Input.GetKey(KeyCode.LeftBracket) ? rate : (1f / rate);
            adjustedRate = 1 + (adjustedRate - 1) * TimeManagerScript.GetRealDeltaTime();
            camera.orthographicSize *= adjustedRate;
            targetZoom = camera.orthographicSize;
        }
    }

    public void Reposition(MapPosition pos, bool slide = false) {
        Reposition(pos.x, pos.y, slide);
    }

    public void Reposition(int x, int y, bool slide) {
        Vector3 pos = RegionMapScript.ToWorldPosition(x, y);
        Reposition(pos, slide);
    }

    public void Reposition(Vector3 position, bool slide) {
        // Cancels any drag, glide, slide or follow first. The z is forced to the camera depth, and
        // an instant move is clamped to the map bounds.
        StopAllCoroutines();
        position.z = ZPositions.Camera;
        if (!slide) {
            transform.position = position;
            ClampCamera();
        } else {
            if (slideCoroutine != null) {
                StopCoroutine(slideCoroutine);
            }
            slideCoroutine = StartCoroutine(MoveCameraEnumerator(position));
        }
    }

    public void ResetZoom() {
        SetZoom(startZoom, true);
    }

    public void SetZoom(float zoomSize) {
        SetZoom(zoomSize, true);
    }

    /// <summary>
    /// Zooming in (positive input) divides targetZoom by a frame-scaled factor, and zooming out
    /// multiplies it; the result is clamped to maxZoom. Because the step starts from targetZoom,
    /// repeated ticks stack before the animation catches up. Example: zoomRate 15 at dt 0.02 gives
    /// 1.3, so one tick in takes a target of 8 to about 6.15.
    /// </summary>
    private void SetTargetZoom(float scrollWheel, bool keyboardZoom) {
        float zoomRateAdjust = 1 + (keyboardZoom ? manualZoomRate : zoomRate) * TimeManagerScript.GetRealDeltaTime();
        if (scrollWheel > 0) {
            SetZoom(Mathf.Clamp(targetZoom / zoomRateAdjust, maxZoom.x, maxZoom.y), false);
        } else {
            SetZoom(Mathf.Clamp(targetZoom * zoomRateAdjust, maxZoom.x, maxZoom.y), false);
        }
    }

    #region private methods
    private void AnimateZoom() {
        Vector3 zoomTarget = myCamera.ScreenToWorldPoint(Input.mousePosition);
        Vector3 zoomDirection = transform.position - zoomTarget;
        float currentZoom = myCamera.orthographicSize;
        // Inverting keeps the ratio at 1 or more, so zooming in and zooming out use the same
        // distance measure.
        float zoomRatio = currentZoom / targetZoom;
        if (zoomRatio < 1) {
            zoomRatio = 1 / zoomRatio;
        }
        float zoomRate;
        if (zoomRatio > fastZoomDistance) {
            zoomRate = fastZoomSpeed;
        } else if (zoomRatio < slowZoomDistance) {
            zoomRate = slowZoomSpeed;
        } else {
            // Example with the defaults (slow 1, fast 3, speeds 1.5 and 16): a ratio of 2 gives t
            // = (2 − 1) / 3 ≈ 0.33 and a rate of about 6.3.
            zoomRate = Mathf.Lerp(slowZoomSpeed, fastZoomSpeed, (zoomRatio - slowZoomDistance) / (fastZoomDistance / slowZoomDistance));
        }
        // The rate becomes a per-frame factor: 6.3 at dt 0.016 gives about 1.085. The steps below
        // cap the result at targetZoom so it never overshoots.
        zoomRate = 1 + (zoomRate - 1) * TimeManagerScript.GetRealDeltaTime();
        float newZoom;
        if (targetZoom > currentZoom) {
            newZoom = currentZoom * zoomRate;
            if (newZoom > targetZoom) {
                newZoom = targetZoom;
            }
        } else {
            newZoom = currentZoom / zoomRate;
            if (newZoom < targetZoom) {
                newZoom = targetZoom;
            }
        }
        if (newZoom != currentZoom) {
            foreach (var camera in zoomCameras) {
                // Scaling the camera's offset from the cursor's world point by the size ratio
                // keeps that point under the cursor; at half the size, the camera moves halfway
                // toward it.
                if (zoomOnMouse) {
                    camera.transform.position = zoomTarget + zoomDirection * (newZoom / currentZoom);
                }
                camera.orthographicSize = newZoom;
            }
        }
    }

    /// <summary>
    /// Drag the camera using the mouse.
    /// </summary>
    private IEnumerator DragMouse() {
        Vector2 momentum = Vector2.zero;
        Vector3 dragStartPosition = myCamera.ScreenToWorldPoint(Input.mousePosition);
        dragStartPosition.z = 0;
        // The first phase waits until the cursor has moved past minDragSqrDistance in world space,
        // so a click without movement does not shift the camera.
        while (Input.GetMouseButton(MouseButton.MiddleMouse)) {
            Vector3 pos = myCamera.ScreenToWorldPoint(Input.mousePosition);
            pos.z = 0;
            if ((dragStartPosition - pos).sqrMagnitude > minDragSqrDistance) {
                break;
            }
            yield return null;
        }

        // The world point under the cursor is sampled before and after each yield. Moving the
        // camera by the difference keeps the grabbed point under the cursor, and momentum is that
        // move per real second.
        while (Input.GetMouseButton(MouseButton.MiddleMouse)) {
            Vector3 dragOrigin = myCamera.ScreenToWorldPoint(Input.mousePosition);
            dragOrigin.z = 0;
            float time = Time.realtimeSinceStartup;
            yield return null;
            time = Time.realtimeSinceStartup - time;
            Vector3 pos = myCamera.ScreenToWorldPoint(Input.mousePosition);
            pos.z = 0;
            Vector3 move = dragOrigin - pos;
            momentum = move / time;
            MoveCamera(move);
        }
        if (!useMomentum) {
            yield break;
        }
        // After release the camera glides. Each frame momentum loses time × momentumSlowMultiplier
        // of itself (0.02 s × 4 = 8%), until its squared size reaches 0.05 or the button is
        // pressed again.
        while (momentum.sqrMagnitude > 0.05f && !Input.GetMouseButton(MouseButton.MiddleMouse)) {
            float time = Time.realtimeSinceStartup;
            yield return null;
            time = Time.realtimeSinceStartup - time;
            MoveCamera(momentum * time);
            momentum -= momentum * time * momentumSlowMultiplier;
        }
    }

    /// <summary>
    /// Vector3 arguments lose z here, so moves stay in the map plane. Moves under 0.01 units are
    /// ignored. An accepted move clamps to the map and cancels the slide and follow coroutines, so
    /// user input takes over.
    /// </summary>
    private void MoveCamera(Vector2 movement) {
        if (scrollDisabled.Count > 0) {
            return;
        }
        if (movement.sqrMagnitude < 0.0001f) {
            return;
        }
        transform.Translate(movement);
        ClampCamera();
        if (slideCoroutine != null) {
            StopCoroutine(slideCoroutine);
            slideCoroutine = null;
        }
        if (followCoroutine != null) {
            StopCoroutine(followCoroutine);
            followCoroutine = null;
        }
    }

    /// <summary>
    /// Only the camera center is clamped to the map's corner points; the visible area can still
    /// extend past the edges.
    /// </summary>
    private void ClampCamera() {
        Vector3 position = transform.position;
        Vector3 bottomLeft = GameManager.Instance.RegionMapScript.BottomLeft;
        Vector3 topRight = GameManager.Instance.RegionMapScript.TopRight;
        transform.position = new Vector3(Mathf.Clamp(position.x, bottomLeft.x, topRight.x), Mathf.Clamp(position.y, bottomLeft.y, topRight.y), position.z);
    }

    /// <summary>
    /// Always updates targetZoom, with no clamp. When immediate, it also writes the size to every
    /// camera; otherwise AnimateZoom eases toward it.
    /// </summary>
    private void SetZoom(float orthographicSize, bool immediate) {
        targetZoom = orthographicSize;
        if (immediate) {
            foreach (var camera in zoomCameras) {
                camera.orthographicSize = orthographicSize;
            }
        }
    }

    /// <summary>
    /// Uses unscaled time, so the slide still runs when game time is slowed or paused.
    /// </summary>
    private IEnumerator MoveCameraEnumerator(Vector3 targetPosition) {
        while ((transform.position - targetPosition).sqrMagnitude > cameraSlideDistance * cameraSlideDistance) {
            transform.position = Vector3.Lerp(transform.position, targetPosition, cameraLerpSpeed * Time.unscaledDeltaTime);
            yield return null;
        }
        while (transform.position != targetPosition) {
            transform.position = Vector3.MoveTowards(transform.position, targetPosition, cameraSlideSpeed * Time.unscaledDeltaTime);
            yield return null;
        }
    }

    /// <summary>
    /// Copies the survivor's map object position each frame, keeping the camera's own z, and ends
    /// once the looked-up script compares equal to null.
    /// </summary>
    private IEnumerator FollowCoroutine(Survivor target) {
        var followScript = GameManager.Instance.RegionMapScript.GetSurvivorScript(target.Uid);
        while (followScript != null) {
            transform.position = new Vector3(followScript.transform.position.x, followScript.transform.position.y, transform.position.z);
            yield return null;
        }
    }

    private void GraphicsChanged() {
        bool on = SettingsPanelScript.SavedEnvEffects;
        foreach (var script in envEffectScripts) {
            script.enabled = on;
        }
    }
    #endregion
}
