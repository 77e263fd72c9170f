/*
 * One row of the key-binding screen, showing an action's label and its bound key. When the row's
 * toggle turns on, it captures the next keyboard key and stores it through KeyBindingUtils. The
 * toggle and isActive drive the capture coroutine, which polls every frame until a key is accepted
 * or the row is switched off.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class KeyBindingScript : MonoBehaviour
{
	[SerializeField]
	private Text label;

	[SerializeField]
	private Toggle toggle;

	[SerializeField]
	private Text selectedKeyLabel;

	private bool isActive;

	private KeyId keyId;

	private KeyCode CurrentKey
	{
		get
		{
			return KeyBindingUtils.GetKeycode(keyId);
		}
		set
		{
			KeyBindingUtils.SetKeycode(keyId, value);
		}
	}

	private void OnDisable()
	{
		// Disabling the row during a capture releases the keys held by the input manager, but only
		// while a GameManager exists.
		if (isActive && (UnityEngine.Object)GameManager.Instance != (UnityEngine.Object)null)
		{
            GameManager.Instance.InputManager.ReleaseKeys();
        }
	}

	public void Initialize(KeyId keyId, ToggleGroup toggleGroup, bool enabled)
	{
		this.keyId = keyId;
		toggle.SetOnValueChanged(OnInputChanged);
		toggle.group = toggleGroup;
		label.text = TextUtils.GetTextOrDefault("keymapping.action." + keyId.ToString().ToLower(), keyId.ToString());
		UpdateLabel();
		if (!enabled)
		{
			toggle.interactable = false;
			// A row that is disabled gets a non-interactive toggle and a tooltip explaining why.
			toggle.gameObject.AddComponent<TextTooltipOnHover>().Text = "Modified from title screen only";
		}
	}

	private void OnInputChanged(bool val)
    {
		if (val)
        {
			isActive = true;
			StartCoroutine(InputCaptureCoroutine());
        }
		else
        {
			isActive = false;
		}
    }

	private IEnumerator InputCaptureCoroutine()
    {
	    KeyCode keyCode;
	    while (true)
	    {
	        // Switching the row off (e.g. by choosing another row) ends the capture.
	        if (!isActive)
	        {
	            yield break;
	        }
	        if (!Input.anyKeyDown)
	        {
                yield return null;
				continue;
            }
		    keyCode = KeyCode.None;
		    // Scans every KeyCode for the first one pressed this frame; if none matches, keyCode
		    // stays None.
		    foreach (KeyCode value in Enum.GetValues(typeof(KeyCode)))
		    {
			    if (Input.GetKeyDown(value))
			    {
				    keyCode = value;
				    break;
			    }
		    }
		    // Mouse and joystick codes are rejected and polling resumes on the next frame;
		    // KeyCode.None passes this check.
		    if (!IsInvalidKey(keyCode))
		    {
				break;
		    }
            yield return null;
	    }
		UpdateKey(keyCode);
		// Turning the toggle off clears isActive through OnInputChanged.
		toggle.isOn = false;
	}

	private bool IsInvalidKey(KeyCode code)
	{
		string text = code.ToString().ToLower();
		if (text.StartsWith("mouse") || text.StartsWith("joy"))
		{
			return true;
		}
		return false;
	}

	private void UpdateKey(KeyCode code)
	{
		CurrentKey = code;
		UpdateLabel();
	}

	private void UpdateLabel()
	{
		selectedKeyLabel.text = GetKeyLabel();
	}

	private string GetKeyLabel()
	{
        return KeyBindingUtils.GetKeyDisplayStr(keyId);
    }
}
