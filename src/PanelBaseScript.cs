/*
 * Drives a UI panel whose visibility is its GameObject's active state. Open activates it, redraws
 * through the subclass's RefreshDisplay and may show a help entry the first time. Close hides it,
 * tells the panel manager, can unpause time, and then fires the onClose callback once. Reopen
 * redraws without the help step.
 */
using UnityEngine;
using System;

public abstract class PanelBaseScript : MonoBehaviour
{
    /// <summary>
    /// Close clears this before invoking it, so each assigned callback runs at most once, and a
    /// handler that assigns a new callback keeps it for the next close.
    /// </summary>
    public Action onClose;
    public bool unpauseOnClose;

    /// <summary>
    /// Uses activeInHierarchy, so a panel under an inactive parent counts as not open even when its
    /// own active flag is set.
    /// </summary>
    public bool IsOpen { get { return gameObject.activeInHierarchy; } }
    public virtual bool CanClose { get { return true; } }

    protected virtual string TutorialOnOpen { get { return null; } }

    protected virtual void Awake()
    {
    }

    protected virtual void OnEnable()
    {
    }

    protected virtual void OnDisable()
    {
    }

    public virtual void Open()
    {
        // Unity's overloaded equality makes this true for a destroyed component, so opening a
        // destroyed panel does nothing.
        if (this == null || gameObject == null)
            return;
        gameObject.SetActive(true);
        RefreshDisplay();
        if (!string.IsNullOrEmpty(TutorialOnOpen) && GameManager.Instance != null)
        {
            GameState.Instance.tutorialManager.ShowHelpIfUnseen(TutorialOnOpen);
        }
    }

    public virtual void Reopen()
    {
        gameObject.SetActive(true);
        RefreshDisplay();
    }

    public virtual void Close()
    {
        Hide();
        if (unpauseOnClose && GameManager.Instance != null)
            GameManager.Instance.TimeManager.Unpause(false);
        // The callback is copied and cleared before it is called, so if it closes the panel again
        // it cannot run a second time.
        Action temp = onClose;
        onClose = null;
        if (temp != null)
        {
            temp();
        }
    }

    public virtual void Hide()
    {
        gameObject.SetActive(false);
        if (GameManager.Instance != null)
            GameManager.Instance.PanelManager.PanelHidden(this);
    }

    protected abstract void RefreshDisplay();
}
