/*
 * Routes mouse and keyboard input once per frame. Each Update first handles mouse presses. Then,
 * when a key goes down and no focused InputField has the keyboard, it calls the key callbacks that
 * other scripts registered. Those scripts can switch off clicks, right clicks, drags or keys
 * through the Intercept/Release pairs. Key callbacks registered with overrideInterception still
 * fire while keys are intercepted. A left press starts a coroutine that decides between a click
 * and a drag by how far the pointer travels. Clicks go to IClickHandler components under the
 * cursor, and finished drags raise onDragSelect with world-space corners.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Vectrosity;

public class InputManagerScript : MonoBehaviour
{
    /// <summary>
    /// Seconds of real time; read only by ClickCoroutineTime.
    /// </summary>
    [SerializeField]
    private float maxClickTime = 1.0f;

    /// <summary>
    /// Screen pixels the pointer may travel before a press becomes a drag. It is compared squared:
    /// with 15 the limit is 225, so a move of (10,11) gives 221 and stays a click, while (11,11)
    /// gives 242 and becomes a drag.
    /// </summary>
    [SerializeField]
    private float maxClickDelta = 15f;

    public Text mousePos;

    private Camera mainCamera;

    private bool clicksIntercepted;
    private bool rightClicksIntercepted;
    private bool dragsIntercepted;
    private bool keysIntercepted;

    /// <summary>
    /// One set per key, so registering the same delegate twice for a key keeps a single entry.
    /// </summary>
    private Dictionary<KeyId, HashSet<Action>> onKeyPressed = new Dictionary<KeyId, HashSet<Action>>();
    /// <summary>
    /// The "Overrided" tables are dispatched even while keysIntercepted is true.
    /// </summary>
    private Dictionary<KeyId, HashSet<Action>> onKeyPressedOverrided = new Dictionary<KeyId, HashSet<Action>>();
    private HashSet<Action<KeyId>> onAnyKeyPressed = new HashSet<Action<KeyId>>();
    private HashSet<Action<KeyId>> onAnyKeyPressedOverrided = new HashSet<Action<KeyId>>();

    public event Action<Vector2, Vector2> onDragSelect;
    public event Action cancelPressed;

    public bool KeysIntercepted
    {
        get { return keysIntercepted; }
    }

    /// <summary>
    /// Found once in Awake; shows the rectangle while a drag is in progress.
    /// </summary>
    private DragDisplayPanelScript dragDisplay;

    #region KEYS

    public bool AdditiveSelectionHeld
    {
        get { return IsKeyHeld(KeyId.ToggleSelection); }
    }

    public bool MultiCraftSelectionHeld
    {
        get { return IsKeyHeld(KeyId.MultiCraft); }
    }

    public bool MultiBuildSelectionHeld
    {
        get { return IsKeyHeld(KeyId.MultiBuild); }
    }
    #endregion

    /// <summary>
    /// The camera is cached for the raycasts in GetCollidersAtMousePosition. mousePos is replaced
    /// by the Text on an object named "MousePos", or by null, which turns the readout off.
    /// </summary>
    private void Awake()
    {
        mainCamera = Camera.main;
        dragDisplay = FindObjectOfType<DragDisplayPanelScript>();
        var mousePosObject = GameObject.Find("MousePos");
        mousePos = mousePosObject != null ? mousePosObject.GetComponent<Text>() : null;
    }

    private void Update()
    {
        // Mouse handling runs before key dispatch and is not affected by keysIntercepted.
        HandleMouseInput();

        if (Input.anyKeyDown)
        {
            // Hotkeys are skipped while a text field is focused, so typing into it does not
            // trigger game actions.
            bool inInputField = false;
            var selectableObject = EventSystem.current.currentSelectedGameObject;
            if (selectableObject != null)
            {
                var inputField = selectableObject.GetComponent<InputField>();
                if (inputField != null && inputField.isFocused)
                {
                    inInputField = true;
                }
            }

            if (!inInputField)
            {
                // Cancel fires whenever the key goes down, even while keys are intercepted.
                if (cancelPressed != null && Input.GetKeyDown(KeyCancel))
                {
                    cancelPressed();
                }

                // Override tables go first, so their callbacks run before the normal ones in the
                // same frame.
                DispatchKeyPressed(onKeyPressedOverrided);
                DispatchAnyKeyPressed(onAnyKeyPressedOverrided);
                if (!keysIntercepted)
                {
                    DispatchKeyPressed(onKeyPressed);
                    DispatchAnyKeyPressed(onAnyKeyPressed);
                }
            }
        }

        if (mousePos != null)
        {
            mousePos.text = "Mouse Position: " + Input.mousePosition;
        }
    }

    #region API

    /// <summary>
    /// These flags are plain booleans, not counters: one Release undoes any number of Intercept
    /// calls.
    /// </summary>
    public void InterceptClicks()
    {
        clicksIntercepted = true;
    }

    public void ReleaseClicks()
    {
        clicksIntercepted = false;
    }

    public void InterceptRightClicks()
    {
        rightClicksIntercepted = true;
    }

    public void ReleaseRightClicks()
    {
        rightClicksIntercepted = false;
    }

    public void InterceptDrags()
    {
        dragsIntercepted = true;
    }

    public void ReleaseDrags()
    {
        dragsIntercepted = false;
    }

    public void InterceptKeys()
    {
        Debug.Log("Intercepting keys");
        keysIntercepted = true;
    }

    public void ReleaseKeys()
    {
        Debug.Log("Releasing keys");
        keysIntercepted = false;
    }

    public void RegisterKeyPressed(KeyId key, Action action, bool overrideInterception = false)
    {
        var dict = overrideInterception ? onKeyPressedOverrided : onKeyPressed;
        if (!dict.ContainsKey(key))
        {
            // Sets are created lazily on the first registration for a key.
            dict[key] = new HashSet<Action>();
        }

        dict[key].Add(action);
    }

    public void UnregisterKeyPressed(KeyId key, Action action, bool overrideInterception = false)
    {
        var dict = overrideInterception ? onKeyPressedOverrided : onKeyPressed;
        if (dict.ContainsKey(key))
        {
            dict[key].Remove(action);
            // Empty sets are dropped so that DispatchKeyPressed only polls keys that still have
            // callbacks. Passing a different overrideInterception flag than at registration
            // removes nothing.
            if (dict[key].Count == 0)
            {
                dict.Remove(key);
            }
        }
    }

    /// <summary>
    /// An any-key handler is called once for each KeyId whose bound key went down this frame.
    /// </summary>
    public void RegisterKeyPressed(Action<KeyId> action, bool overrideInterception = false)
    {
        var table = overrideInterception ? onAnyKeyPressedOverrided : onAnyKeyPressed;

        table.Add(action);
    }

    public void UnregisterKeyPressed(Action<KeyId> action, bool overrideInterception = false)
    {
        var table = overrideInterception ? onAnyKeyPressedOverrided : onAnyKeyPressed;

        table.Remove(action);
    }

    public IEnumerable<T> GetObjectsOfTypeAtMousePosition<T>() where T : class
    {
        // Every MonoBehaviour implementing T on each hit collider is added, so one collider can
        // contribute several entries. The list is built eagerly from the current mouse position.
        var res = new List<T>();
        foreach (var collider in GetCollidersAtMousePosition())
        {
            foreach (var script in collider.GetComponents<MonoBehaviour>())
            {
                if (script is T)
                {
                    res.Add(script as T);
                }
            }
        }
        return res;
    }

    public static KeyCode KeyCancel
    {
        get { return KeyCode.Escape; }
    }

    /// <summary>
    /// Determines whether the specified key is being held. Ignores interceptions!
    /// </summary>
    public bool IsKeyHeld(KeyId key, bool falseWhenIntercepted = false)
    {
        // The default false lets held modifiers such as ToggleSelection keep working while keys
        // are intercepted.
        return Input.GetKey(KeyBindingUtils.GetKeycode(key)) && (!falseWhenIntercepted || !keysIntercepted);
    }

    /// <summary>
    /// Determines whether the specified key was pressed down this frame.
    /// </summary>
    public bool IsKeyDown(KeyId key, bool falseWhenIntercepted = true)
    {
        return Input.GetKeyDown(KeyBindingUtils.GetKeycode(key)) && (!falseWhenIntercepted || !keysIntercepted);
    }

    #endregion

    #region mouse input

    private void HandleMouseInput()
    {
        // When the pointer is over UI, no click, right click or drag starts at all.
        if (EventSystem.current.IsPointerOverGameObject())
        {
            return;
        }

        if (!clicksIntercepted && Input.GetMouseButtonDown(0))
        {
            // A left click is resolved only on release, by the coroutine; a right click acts
            // immediately on press.
            StartCoroutine(ClickCoroutinePosition(0, HandleLeftClick));
        }
        if (!rightClicksIntercepted && Input.GetMouseButtonDown(1))
        {
            HandleRightClick();
        }
    }

    private void HandleLeftClick()
    {
        var clickhandled = false;
        // Handlers run in descending ClickHandleOrder, and each is told whether an earlier one
        // claimed the click. Once it is true it stays true: with orders 5 and 1, if the order-5
        // handler returns true, the order-1 handler gets Clicked(true).
        foreach (var handler in GetObjectsOfTypeAtMousePosition<IClickHandler>().OrderByDescending(handler => handler.ClickHandleOrder))
        {
            clickhandled = handler.Clicked(clickhandled) || clickhandled;
        }
    }

    private void HandleRightClick()
    {
        var clickhandled = false;
        foreach (var handler in GetObjectsOfTypeAtMousePosition<IRightClickHandler>().OrderByDescending(handler => handler.ClickHandleOrder))
        {
            clickhandled = handler.RightClicked(clickhandled) || clickhandled;
        }
    }

    private IEnumerator ClickCoroutineTime(int buttonNumber, Action clickEnd)
    {
        // Calls clickEnd if the button is released within maxClickTime real seconds; holding
        // longer ends the coroutine without a call.
        float maxClickEnd = Time.realtimeSinceStartup + maxClickTime;
        while (Time.realtimeSinceStartup < maxClickEnd)
        {
            if (!Input.GetMouseButton(buttonNumber))
            {
                clickEnd();
                yield break;
            }

            yield return null;
        }
    }

    private IEnumerator ClickCoroutinePosition(int buttonNumber, Action clickEnd)
    {
        var originalMousePostion = Input.mousePosition;
        var delta = Vector3.zero;
        // While the pointer stays within maxClickDelta of the press point, a release counts as a
        // click.
        while (delta.sqrMagnitude <= maxClickDelta * maxClickDelta)
        {
            if (!Input.GetMouseButton(buttonNumber))
            {
                clickEnd();
                yield break;
            }

            yield return null;

            // Delta is measured after the yield, so the first pass checks the button with zero
            // movement.
            delta = Input.mousePosition - originalMousePostion;
        }


        //this mouse hold was a dragging mouse hold.
        if (dragsIntercepted)
        {
            // With drags intercepted, a press that moved too far produces neither a click nor a
            // drag.
            yield break;
        }

        // The rectangle is anchored at the press point, not where the threshold was crossed.
        dragDisplay.StartDisplay(originalMousePostion);

        while (Input.GetMouseButton(buttonNumber))
        {
            yield return null;
            // Escape during a drag hides the rectangle and skips onDragSelect.
            if (Input.GetKeyDown(KeyCancel))
            {
                dragDisplay.StopDisplay();
                yield break;
            }
        }

        dragDisplay.StopDisplay();

        if (onDragSelect != null)
        {
            // Both screen points are converted through Camera.main, and the Vector3 results are
            // narrowed to Vector2 for the event.
            onDragSelect(Camera.main.ScreenToWorldPoint(originalMousePostion), Camera.main.ScreenToWorldPoint(Input.mousePosition));
        }
    }

    private IEnumerable<Collider2D> GetCollidersAtMousePosition()
    {
        // Casts a 2D ray from the camera through the cursor and collects every collider it
        // intersects.
        var hits = Physics2D.GetRayIntersectionAll(mainCamera.ScreenPointToRay(Input.mousePosition));
        return hits.Cast<RaycastHit2D>().Select(hit => hit.collider);
    }

    //workaround to be able to less-efficiently iterate on dictionaries sets that are modified in the in the loop
    private void DispatchKeyPressed(Dictionary<KeyId, HashSet<Action>> dict)
    {
        // Keys are copied so callbacks may register or unregister during dispatch; keys removed by
        // an earlier callback are skipped below.
        var keys = new List<KeyId>(dict.Keys);
        foreach(var keyId in keys)
        {
            if (!dict.ContainsKey(keyId))
            {
                continue;
            }

            if(Input.GetKeyDown(KeyBindingUtils.GetKeycode(keyId)))
            {
                // The action set is copied for the same reason.
                var value = new List<Action>(dict[keyId]);
                foreach (var action in value)
                {
                    action();
                }
            }
        }
    }

    private void DispatchAnyKeyPressed(HashSet<Action<KeyId>> actions)
    {
        // This query is lazy, so it is re-evaluated for each action. Each handler receives every
        // KeyId whose bound keycode went down, including several KeyIds that share one keycode.
        var keyIds = ((KeyId[])Enum.GetValues(typeof (KeyId))).Where(x => Input.GetKeyDown(KeyBindingUtils.GetKeycode(x)));
        foreach (var action in new List<Action<KeyId>>(actions))
        {
            foreach(var keyId in keyIds)
            {
                action(keyId);
            }
        }
    }
    #endregion
}
