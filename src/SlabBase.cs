/*
 * Common behaviour for UI slabs. Initialize stores the callback set, and the pointer handlers
 * route clicks, hover and click sounds to it, while the HoverText a subclass supplies is shown in
 * the shared hover panel. Two flags record whether hover text and the onHover callback are active,
 * so OnDisable can undo them when a slab is hidden while still under the pointer.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public abstract class SlabBase : MonoBehaviour, ISlab, IPointerDownHandler, IPointerUpHandler
{
	public PanelBaseScript containingPanel;
	protected UnityActions actions;
	
	protected bool hoverActive;
	protected bool onHoverLaunched;

	public abstract void Refresh();

	protected virtual string HoverText
	{
		get { return string.Empty; }
	}

	protected virtual void Awake()
	{
	}

	protected virtual void OnDestroy()
	{
	}

	protected virtual void OnEnable()
	{
	}

	protected virtual void OnDisable()
	{
		if (hoverActive) {
			GameManager.Instance.HoverPanel.ClearHover ();
			hoverActive = false;
		}
		if (onHoverLaunched && actions.onUnhover != null) {
			actions.onUnhover ();
			onHoverLaunched = false;
		}
	}

	public virtual void Initialize(object obj, UnityActions actions, params object[] properties)
	{
		// A null set is replaced by an empty one, so later handlers can read its members without a
		// null check.
		this.actions = actions == null ? new UnityActions() : actions;
	}

	/// <summary>
	/// The default starts false, so a subclass that neither overrides nor sets it gets no click
	/// sound and no left-click action.
	/// </summary>
	public virtual bool Enabled { get; set; }

	#region IPointerUpHandler implementation

	public virtual void OnPointerUp (PointerEventData eventData)
	{
	}

	#endregion

	#region IPointerDownHandler implementation

	public virtual void OnPointerDown (PointerEventData eventData)
	{
		if (!Enabled) {
			return;
		}

		// The sound name is read from getClickSound, and nothing plays when it returns null or
		// empty.
		if (actions.getClickSound != null && !string.IsNullOrEmpty(actions.getClickSound()) && GameManager.Instance != null) {
			GameManager.Instance.SoundManager.PlayInteractionClip (actions.getClickSound ());
		}
	}

	#endregion

	#region IPointerClickHandler implementation

	public virtual void OnPointerClick (PointerEventData eventData)
	{
		// Left clicks need Enabled, but a right click reaches onRightClick even on a disabled
		// slab.
		if (eventData.button == PointerEventData.InputButton.Left && Enabled && actions.onClick != null) {
			actions.onClick ();
		} else if (eventData.button == PointerEventData.InputButton.Middle) {
			Debug.Log ("Middle click");
		} else if (eventData.button == PointerEventData.InputButton.Right && actions.onRightClick != null) {
			actions.onRightClick ();
		}
	}

	#endregion

	#region IPointerEnterHandler implementation

	public virtual void OnPointerEnter (PointerEventData eventData)
	{
		if (actions != null && actions.onHover != null) {
			actions.onHover ();
			onHoverLaunched = true;
		}

		string hovExt = HoverText;
		if (!string.IsNullOrEmpty (hovExt)) {
			GameManager.Instance.HoverPanel.InitializeTextHover (hovExt);
			hoverActive = true;
		}
	}

	#endregion

	#region IPointerExitHandler implementation

	public virtual void OnPointerExit (PointerEventData eventData)
	{
		if (actions != null && actions.onUnhover != null) {
			actions.onUnhover ();
			onHoverLaunched = false;
		}

		//Gameobject can be destroyed before OnPointerExit is called, so we have to confirm the existence of our GameManager.Instanc before trying to access it.
		if (GameManager.Instance != null){
			GameManager.Instance.HoverPanel.ClearHover ();
		}
		hoverActive = false;

	}

	#endregion

	/// <summary>
	/// Replaces any listeners on the button; with no onClick, the button ends up with none.
	/// </summary>
	protected void SetButtonActions(Button button)
	{
		button.onClick.RemoveAllListeners ();
		if (actions.onClick != null) {
			button.onClick.AddListener (actions.onClick);
		}
	}
}
