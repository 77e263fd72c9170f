/*
 * Keeps a grid of warning icons in sync with game state. Initialize builds one slab for each
 * effect type and event type that has a warning sprite, plus fixed food, water, attack, fatigue,
 * rescue and event warnings, each tied to a predicate. While the panel is enabled, a coroutine
 * re-checks the predicates every half to one second and toggles the matching slabs; a newly active
 * warning plays a sound and flies a clone of its icon into its grid cell. The panel shows only
 * while the base region is displayed.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using UnityEngine.Events;
using UnityEngine.UI;
using System;
using System.Linq;
using System.Globalization;

public class WarningPanelScript : MonoBehaviour
{
	[SerializeField]
	GridLayoutGroup grid;
	[SerializeField]
	SpriteAndHoverSlabScript slabPrefab;
	[SerializeField]
	AudioClip warningSound;
	[SerializeField]
	RectTransform animationAppearLocation;

	static string WarningIdAttacked = "attacked";
	static string WarningIdNoFood = "nofood";
	static string WarningIdLowFood = "lowfood";
	static string WarningIdTired = "tired";
	static string WarningIdHelpNeeded = "helpNeeded";
	static string WarningIdNoWater = "nowater";
	static string WarningIdLowWater = "lowwater";
	static string WarningIdEventActive = "eventactive";

	/// <summary>
	/// Stays false until Initialize finishes, so checks that run earlier, including the one from
	/// OnEnable before Start, do nothing.
	/// </summary>
	bool isInitialized = false;

	Vector3 animationAppearPosition;

	Dictionary<string, SpriteAndHoverSlabScript> slabs = new Dictionary<string, SpriteAndHoverSlabScript> ();
	Dictionary<string, WarningItem> items = new Dictionary<string, WarningItem> ();
	/// <summary>
	/// Maps item id to nutrition per unit; GetFoodAmount fills it on first use.
	/// </summary>
	Dictionary<string, float> foodTypes;

	public class WarningItem
	{
		public string id;
		public string sprite;
		public string text;
		public Func<bool> isActive;

		public WarningItem (string id, string sprite, string text, Func<bool> isActive)
		{
			this.id = id;
			this.sprite = sprite;
			this.text = text;
			this.isActive = isActive;
		}
	}

	void OnEnable ()
	{
		// Unity stops a component's coroutines when its object is deactivated, so the refresh loop
		// is restarted on each enable.
		StartCoroutine (RefreshCoroutine ());
		CheckAndRefresh ();
	}

	void Start ()
	{
		animationAppearPosition = animationAppearLocation.position;
		Initialize ();
		CheckAndRefresh ();
		EventDispatch.onRegionChanged += DisplayedRegionChanged;
	}

	void OnDestroy ()
	{
		EventDispatch.onRegionChanged -= DisplayedRegionChanged;
	}

	public virtual void Initialize ()
	{
		// Anything already under the grid is destroyed, so a repeated Initialize does not
		// duplicate slabs.
		foreach (Transform child in grid.transform) {
			Destroy (child.gameObject);
		}

		foreach (string key in EffectType.AllTypes) {
			EffectType effectType = EntityTypeGetter <EffectType>.GetEntityType (key);
			if (!string.IsNullOrEmpty (effectType.Sprite)) {
				// The lambda captures this iteration's id and asks the effect manager whether that
				// effect is currently present.
				string effectIdCopy = key;
				AddWarningItem (key, effectType.Sprite, effectType.HoverText, () => GameState.Instance.effectManager.GetEffect (effectIdCopy) != null);
			}
		}

		AddWarningItem (WarningIdAttacked, "warning_attacked", "Attack Imminent\n\nEnemies have been spotted nearby\nand may attack any second", IsIncomingAttack);
		AddWarningItem (WarningIdNoFood, "warning_nofood", "Survivors are starving\n\nStarving survivors lose\nhealth over time", IsNoFood);
		AddWarningItem (WarningIdNoWater, "warning_nowater", "Out of water\n\nSurvivors lose health\nover time", IsNoWater);
		AddWarningItem (WarningIdTired, "warning_tired", "Survivors are tired\n\nTired survivors perform\npoorly in combat", IsTired);
		AddWarningItem (WarningIdLowFood, "warning_lowfood", "Food is running out", IsLowFood);
		AddWarningItem (WarningIdLowWater, "warning_lowwater", "Water is running out", IsLowWater);
		AddWarningItem (WarningIdHelpNeeded, "warning_helpneeded", "Stranger requires assistance\n\nRescue missions are launched\nfrom the world map", IsRescue);
		AddWarningItem (WarningIdEventActive, "warning_randomevent", "Event Active\n\nThere is an active\nevent in the world map\nfor a limited time\nwindow.", IsEventActive);

		foreach (string eventTypeId in EventType.AllTypes) {
			EventType eventType = EntityTypeGetter<EventType>.GetEntityType (eventTypeId);
			if (!string.IsNullOrEmpty (eventType.WarningSprite)) {
				// Event warnings use keys made of "event_" plus the type id, and clicking one
				// calls the event type's DisplayActiveEvent.
				AddWarningItem (string.Format ("event_{0}", eventTypeId), eventType.WarningSprite, eventType.WarningText, () => eventType.IsActive (), () => { eventType.DisplayActiveEvent (); });
			}
		}

		isInitialized = true;
	}

	private WarningItem AddWarningItem (string id, string sprite, string text, Func<bool> isActive, UnityAction onClick = null)
	{
		WarningItem item = new WarningItem (id, sprite, text, isActive);
		SpriteAndHoverSlabScript slab = Instantiate (slabPrefab);
		slab.transform.SetParent (grid.transform, false);
		slab.Initialize (sprite, text);
		// The slab starts in its current state, so a warning that is already true at startup
		// appears without the fly-in animation or sound.
		slab.gameObject.SetActive (item.isActive());

		if (onClick != null) {
			slab.OnClick = onClick;
		}

		slabs [item.id] = slab;
		items [item.id] = item;

		return item;
	}

	private float GetFoodAmount ()
	{
		if (foodTypes == null) { // just caches item ids where it is a food
			foodTypes = new Dictionary<string, float> ();
			foreach (ItemType itemType in EntityTypeGetter<ItemType>.GetAllEntities()) {
				if (itemType.Properties.ContainsKey("nutrition")) {
					// Nutrition is parsed with the invariant culture, so a value like "0.5" reads
					// the same in every locale.
					foodTypes [itemType.Id] = float.Parse (itemType.Properties ["nutrition"], CultureInfo.InvariantCulture);
				}
			}
		}

		float res = 0;
		foreach (var kv in foodTypes) {
			// For example, 4 units of nutrition 2.5 plus 2 units of nutrition 1 give 12.
			res += GameState.Instance.inventory.GetItemCount (kv.Key) * kv.Value;
		}

		return res;
	}

	private long GetWaterAmount ()
	{
		return GameState.Instance.inventory.GetItemCount (ConfigConstants.ItemWater);
	}

	private IEnumerator RefreshCoroutine ()
	{
		while (true) {
			CheckAndRefresh ();
				
			yield return new WaitForSeconds (UnityEngine.Random.Range (0.5f, 1.0f));
		}
	}

	// in seconds
	const int lowBufferPeriod = 12 * 60;
	/// <summary>
	/// The low warnings turn on below 720 seconds' worth of consumption. Once on, they need 180
	/// more seconds' worth before they clear, which keeps them from flickering at the threshold.
	/// </summary>
	const int wasLowBufferPeriod = 3 * 60;

	private void CheckAndRefresh ()
	{
		if (!isInitialized) {
			return;
		}

		foreach (var kv in slabs) {
			bool activeNow = items [kv.Key].isActive ();
			SpriteAndHoverSlabScript slab = kv.Value;
			// Only changes are acted on: turning off just hides the slab, while turning on also
			// starts the fly-in.
			if (activeNow != slab.gameObject.activeSelf) {
				slab.gameObject.SetActive (activeNow);
				if (activeNow) {
					SpriteAndHoverSlabScript slabClone = Instantiate (slab);
					// The clone is parented to the panel rather than the grid, so the layout group
					// does not position it while it moves.
					slabClone.transform.SetParent (transform, false);
					WarningAppearAnimator animator = slabClone.gameObject.AddComponent<WarningAppearAnimator>();
					// Disables slab.// This is to prevent flashing animations when it is animating.
					CanvasGroup group = slab.gameObject.AddComponent<CanvasGroup>();
					group.alpha = 0;
					// When the animator finishes or is disabled, AnimationComplete removes the
					// CanvasGroup and the real slab becomes visible.
					animator.Initialize (animationAppearPosition, slab.GetComponent<RectTransform>(), () => { AnimationComplete(slab);});
					animator.StartAnimation ();
					GameManager.Instance.SoundManager.PlayClipAtPoint (warningSound, Camera.main.transform.position);
				}
			}
		}
	}

	void AnimationComplete(SpriteAndHoverSlabScript slab)
	{
		Destroy (slab.gameObject.GetComponent<CanvasGroup> ());
	}

	void DisplayedRegionChanged (Region region)
	{
		// Warnings show only while the base region is displayed; disabling the panel also stops
		// the refresh coroutine.
		if (region.Id == RegionManager.BaseRegionId)
		{
			gameObject.SetActive (true);
		}
		else
		{
			gameObject.SetActive (false);
		}
	}

	bool IsOn (string warningId)
	{
		return slabs.ContainsKey (warningId) && slabs [warningId].gameObject.activeSelf;
	}
		
	private bool IsNoFood ()
	{
		int starvingSurvivorsCount = GameState.Instance.regions.BaseRegion.survivors.AllSurvivors.Where (x => x.Nutrition <= 0).Count ();
		return starvingSurvivorsCount > 0;
	}

	private bool IsLowFood ()
	{
		float food = GetFoodAmount ();
		int survivorCount = GameState.Instance.allObjects.GetAllObjectsOfType <Survivor>(AllObjects.GameObjectType.Creature).Count();
		// With 3 survivors the threshold is HungerRate × 720 × 3 × SimulationTimeFactor. While the
		// warning is on, HungerRate × 180 × 3 × SimulationTimeFactor is added, so food worth 900
		// seconds is needed to clear it.
		float value = Survivor.HungerRate * lowBufferPeriod * survivorCount * TimeManagerScript.SimulationTimeFactor;
		value = IsOn (WarningIdLowFood) ? value + Survivor.HungerRate * wasLowBufferPeriod * survivorCount * TimeManagerScript.SimulationTimeFactor : value;
		return food < value;
	}

	private bool IsIncomingAttack ()
	{
		return GameState.Instance.orchestrator.IsUnderAttack;
	}

	private bool IsTired ()
	{
		int tiredSurvivors = GameState.Instance.regions.BaseRegion.survivors.AllSurvivors.Where (x => x.Energy <= 0).Count();
		return tiredSurvivors > 0;
	}

	private bool IsRescue ()
	{
		return GameState.Instance.regions.WorldRegion.objects.GetObjectsOfType ("rescuemission").Count > 0;
	}

	private bool IsEventActive ()
	{
		return GameState.Instance.regions.WorldRegion.objects.GetObjectsWithTag ("randomevent").Count > 0;
	}

	private bool IsNoWater ()
	{
		int survivorCount = GameState.Instance.allObjects.GetAllObjectsOfType <Survivor>(AllObjects.GameObjectType.Creature).Count();
		// While off, this warning appears only when water is at or below zero; once on, it stays
		// until stock exceeds 180 seconds' worth of drinking.
		float drinkValue = IsOn (WarningIdNoWater) ? (Survivor.DrinkRate * wasLowBufferPeriod * survivorCount * TimeManagerScript.SimulationTimeFactor) : 0;
		return GetWaterAmount () <= drinkValue;
	}

	private bool IsLowWater ()
	{
		float water = GetWaterAmount ();
		// The low-water warning is suppressed while the out-of-water warning is showing.
		if (IsOn (WarningIdNoWater)) {
			return false;
		}

		int survivorCount = GameState.Instance.allObjects.GetAllObjectsOfType<Survivor>(AllObjects.GameObjectType.Creature).Count();

		float value = Survivor.DrinkRate * lowBufferPeriod * survivorCount * TimeManagerScript.SimulationTimeFactor;
		value = IsOn (WarningIdLowWater) ? value + Survivor.DrinkRate * wasLowBufferPeriod * survivorCount * TimeManagerScript.SimulationTimeFactor : value;
		return water < value;
	}
}

/// <summary>
/// Plays the fly-in on a cloned warning icon. Over 0.5 seconds it fades in while growing from 64 to
/// 256 units at the start point, holds for 0.2 seconds, then in 0.2 seconds shrinks and moves onto
/// the destination cell's size and position. Unscaled time keeps it running when the time scale
/// changes, and Initialize must be called before StartAnimation.
/// </summary>
public class WarningAppearAnimator : MonoBehaviour
{
	Vector3 worldStartPosition;
	Vector2 appearStartSize;
	Vector2 moveStartSize;
	RectTransform destination;
	Action onAnimationComplete;

	/// <summary>
	/// Destroying the object also disables it, so the completion callback runs both at the normal
	/// end and when the panel is hidden mid-flight.
	/// </summary>
	void OnDisable()
	{
		if (onAnimationComplete != null)
		{
			onAnimationComplete ();
		}
		Destroy (gameObject);
	}

	public void Initialize(Vector3 worldStartPosition, RectTransform destination, Action onAnimationComplete)
	{
		this.destination = destination;
		this.onAnimationComplete = onAnimationComplete;
		this.worldStartPosition = worldStartPosition;
		this.moveStartSize = new Vector2 (256, 256);
		this.appearStartSize = new Vector2 (64, 64);
	}

	public void StartAnimation()
	{
		StartCoroutine (Animate());
	}

	IEnumerator Animate()
	{
		float animationTime = 0.2f;
		float appearTime = 0.5f;

		RectTransform rect = GetComponent<RectTransform>();
		CanvasGroup group = gameObject.AddComponent<CanvasGroup> ();
		group.alpha = 0;

		transform.position = worldStartPosition;
		rect.sizeDelta = this.appearStartSize;

		yield return null;

		float currentTime = 0;
		while (currentTime < appearTime) {
			group.alpha = Mathf.Lerp (0, 1, currentTime / appearTime);
			rect.sizeDelta = Vector2.Lerp (appearStartSize, moveStartSize, currentTime / appearTime);
			yield return null;
			currentTime += Time.unscaledDeltaTime;
		}

		for (float i = 0; i < 0.2f; i+= Time.unscaledDeltaTime)
		{
			yield return null;
		}

		currentTime = 0;
		while (currentTime < animationTime) {
			rect.sizeDelta = Vector2.Lerp (this.moveStartSize, this.destination.sizeDelta, currentTime / animationTime);
			transform.position = Vector3.Lerp (this.worldStartPosition, this.destination.position, currentTime / animationTime);
			yield return null;
			currentTime += Time.unscaledDeltaTime;
		}

		Destroy (gameObject);
	}
}
