using UnityEngine;
using UnityEngine.UI;
using System;

/// <summary>
/// Yes/no panel that reports the chosen answer through a callback.
/// </summary>
public class ConfirmationPanelScript : WindowPanelBaseScript {

	[SerializeField]
	private Text messageLabel;
	[SerializeField]
	private Button positiveButton;
	[SerializeField]
	private Button negativeButton;
	
	private Action<bool> callback;

	protected override void Awake () {
		base.Awake ();
        
        // Remove listeners on button to ensure already-defined function isn't performed twice
		positiveButton.onClick.RemoveAllListeners();
        // this function gets called to work when button is clicked
        positiveButton.onClick.AddListener(ClickedPositive);
        
        // Remove listeners on button to ensure already-defined function isn't performed twice
		negativeButton.onClick.RemoveAllListeners();
        // this function gets called to work when button is clicked
        negativeButton.onClick.AddListener(ClickedNegative);
	}
    
    // Sets the title and message and stores the callback that receives the answer.
	public void Initialize(string title, string text, Action<bool> callback) {
		base.Initialize(title);

		this.messageLabel.text = text;
		this.callback = callback;
	}

    protected override void RefreshDisplay() {
	}

    // Closes the panel and invokes the callback with true.
	private void ClickedPositive() {
		Close();
		// Closed first so the callback can open another panel; callback must be set by Initialize
		// before a click.
		callback(true);
	}

    // Closes the panel and invokes the callback with false.
    private void ClickedNegative () {
        Close();
        callback(false);
    }
}
