/*
 * Abstract Unity view that mirrors an ICombatant on the region map: it follows the combatant's
 * world position, health, name, visibility and range, and routes clicks, right-clicks and
 * drag-selection to the selection manager. Create instantiates the 3D prefab, parents it to the
 * map and calls Initialize, which subscribes to the combatant's display, position and deletion
 * events, and Update then polls position and health every frame. Direction comes from
 * frame-to-frame movement and lets the subclass turn its model. The range display is two
 * Vectrosity circles, built lazily by ShowRangeDisplay and resized by UpdateRange only when the
 * effective range changes. On death a random dying animation plays and the object is destroyed
 * after a configured timeout.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

using Vectrosity;

public abstract class CombatantScript : MonoBehaviour, IClickHandler, IRightClickHandler
{
  public abstract Vector3 Center { get; }
  public abstract bool IsVisible { get; protected set; }
  public Animator CombatantAnimator { get { return combatantAnimator; } }

  [SerializeField]
  protected GameObject killedEffectPrefab;
  [SerializeField]
  protected float killedEffectLifetime = 1.0f;
  [SerializeField]
  protected string state;
  [SerializeField]
  protected string destination;
  [SerializeField]
  protected string nextInPath;
  [SerializeField]
  protected Texture rangeTexture;
  [SerializeField]
  protected Texture rotatingRangeTexture;
  [SerializeField]
  protected Canvas infoDisplay;
  [SerializeField]
  protected MySliderScript healthDisplay;
  [SerializeField]
  protected Text hitChanceLabel;
  [SerializeField]
  protected Text nameLabel;
  [SerializeField]
  protected Animator combatantAnimator;
  [SerializeField]
  protected SpriteRenderer minimapIcon;
  [SerializeField]
  protected StatusDisplayAutoListScript statusesList;

  /// <summary>
  /// Invoked by AttackAnimationFinished, and the next field by AbilityAnimationFinished; left null
  /// when nothing listens, which those methods check before calling.
  /// </summary>
  public Action onAttackAnimationFinished;
  public Action<bool> onAbilityAnimationFinished;
  public event Action onTaskAnimationFinished;

  protected ICombatant combatant;
  protected ParticleSystem hitEffect;
  protected Vector2 previousPosition;
  /// <summary>
  /// Backing value for Direction; it only holds normalized vectors and stays zero until the first
  /// non-zero direction is set.
  /// </summary>
  protected Vector2 _direction;

  protected Transform rangeTransform;
  protected Transform rotatingRangeTransform;

  protected VectorLine rangeVector;
  protected VectorLine rotatingRangeVector;
  /// <summary>
  /// Radius last drawn. -1 makes the next UpdateRange redraw, because a real range will not equal
  /// it.
  /// </summary>
  protected float lastRange = -1f;
  /// <summary>
  /// Negative means no override, so UpdateRange uses Combatant.Range; SetRangeOverride replaces it
  /// until ClearRangeOverride or ShowRangeDisplay resets it.
  /// </summary>
  protected float rangeOverride = -1f;

  MyContainer<CombatUnitStatusDisplay> statuses = new MyContainer<CombatUnitStatusDisplay>();

  public ICombatant Combatant { get { return combatant; } }
  public int ClickHandleOrder { get { return ZPositions.ClickOrderCombatant; } }

  public Vector2 Direction
  {
    get
    {
      return _direction;
    }
    protected set
    {
      // Normalizing before the comparison means only a change of heading calls
      // UpdateDirectionDisplay: moving by (0,2) and then (0,5) both give (0,1), so the second
      // frame does nothing.
      value = value.normalized;
      if (_direction != value)
      {
        _direction = value;
        UpdateDirectionDisplay();
      }
    }
  }

  protected float RangeLineWidth
  {
    get
    {
      // Read and parsed from display metadata on each access, so config changes take effect at
      // once; float.Parse throws if the text is not a number in the current culture.
      return float.Parse(ConfigUtils.DisplayMetadata.GetValue(ConfigConstants.MetadataRangeWidth));
    }
  }

  protected float RangeRotateSpeed
  {
    get
    {
      return float.Parse(ConfigUtils.DisplayMetadata.GetValue(ConfigConstants.MetadataRangeRotateSpeed));
    }
  }

  float InternalRangeCircleDelta
  {
    get
    {
      return float.Parse(ConfigUtils.DisplayMetadata.GetValue(ConfigConstants.MetadataRangeInternalDelta));
    }
  }

  float ExternalRangeCircleDelta
  {
    get
    {
      return float.Parse(ConfigUtils.DisplayMetadata.GetValue(ConfigConstants.MetadataRangeExternalDelta));
    }
  }

  /// <summary>
  /// OnDead picks the "Dying" animator value from 1 to this count, inclusive.
  /// </summary>
  static int DyingAnimationCount { get { return 3; } }

  protected virtual void Awake()
  {
    // Falls back to an Animator on this object when none is assigned; the 3D subclass later
    // replaces it with the model's own Animator.
    if (combatantAnimator == null)
    {
      // try to get it from this object
      combatantAnimator = GetComponent<Animator>();
    }
    // Searches this object and its children; OnEnable, ShowHit and the hit coroutine all expect
    // one to be found.
    hitEffect = GetComponentInChildren<ParticleSystem>();

    infoDisplay.sortingLayerName = "Default";
    infoDisplay.sortingOrder = ZPositions.CreaturesText;

    hitChanceLabel.color = ConfigUtils.EnemyColor;

    HideRangeDisplay();
  }

  protected virtual void Update()
  {
    if (combatant != null)
    {
      // Records the position before moving, so the difference computed below is this frame's
      // displacement.
      previousPosition = transform.position;
      SetPosition(combatant.WorldPosition);
    }
    if (rotatingRangeVector != null)
    {
      // Spins the inner circle about Z by RangeRotateSpeed degrees per second. Unscaled time keeps
      // it turning while the game is paused.
      rotatingRangeTransform.localEulerAngles = new Vector3(rotatingRangeTransform.localEulerAngles.x, rotatingRangeTransform.localEulerAngles.y, rotatingRangeTransform.localEulerAngles.z - Time.unscaledDeltaTime * RangeRotateSpeed);
    }
    healthDisplay.Value = combatant.Health;

    // Zero when the combatant did not move this frame, which is skipped so the last heading is
    // kept while standing still.
    Vector2 direction = (Vector2)transform.position - previousPosition;
    if (direction != Vector2.zero)
    {
      Direction = direction;
    }
  }

  /// <summary>
  /// Detaches the display and position handlers so the combatant stops calling into this destroyed
  /// view, and removes any range lines.
  /// </summary>
  protected virtual void OnDestroy()
  {
    HideRangeDisplay();
    if (combatant != null)
    {
      combatant.onDisplayChanged -= OnDisplayChanged;
      combatant.onPositionChanged -= OnPositionChanged;
    }
  }

  protected virtual void OnEnable()
  {
    hitEffect.Stop();
    hitChanceLabel.gameObject.SetActive(false);
    // Paired with the removal in OnDisable, so only enabled views react to drag rectangles.
    GameManager.Instance.InputManager.onDragSelect += OnDragSelect;
  }

  protected virtual void OnDisable()
  {
    GameManager.Instance.InputManager.onDragSelect -= OnDragSelect;
  }

  protected virtual void Start()
  {
    // Start runs after Create has already called Initialize, so combatant is set when the Running
    // flag is computed here.
    SetCombatMode(GameManager.Instance.IsCombatMode);
    statusesList.Initialize(statuses);
    statusesList.RefreshDisplay();
  }

  /// <summary>
  /// Always builds from the CombatantScript3D prefab. The parent is set while keeping world
  /// position, and SetPosition in Initialize then places it.
  /// </summary>
  public static CombatantScript Create(ICombatant combatant, RegionMapScript mapScript)
  {
    CombatantScript combatantInstance = Instantiate(CombatantScript3D.Prefab);
    combatantInstance.name = "Combatant " + combatant.Name;
    combatantInstance.transform.SetParent(mapScript.transform, true);
    combatantInstance.Initialize(combatant);

    return combatantInstance;
  }

  public virtual void Initialize(ICombatant combatant)
  {
    this.combatant = combatant;
    nameLabel.text = combatant.Name;
    // Enemies get the enemy colour; every other combatant type gets the survivor colour.
    if (combatant is Enemy)
    {
      nameLabel.color = ConfigUtils.EnemyColor;
    }
    else
    {
      nameLabel.color = ConfigUtils.SurvivorColor;
    }

    SetPosition(combatant.WorldPosition);
    // Starting previousPosition at the current position makes the first Update see zero movement
    // rather than a jump from the origin.
    previousPosition = combatant.WorldPosition;
    HideHitChance();
    // The health bar runs from 0 to MaxHealth; Update writes the current Health into it each
    // frame.
    healthDisplay.Initialize(0f, combatant.MaxHealth, ConfigUtils.RedGreenBarColors);
    combatant.onDisplayChanged += OnDisplayChanged;
    combatant.onDeleted += OnDead;
    combatant.onPositionChanged += OnPositionChanged;

    minimapIcon.sprite = GameManager.Instance.SpriteManager.GetSprite(combatant.MinimapSprite, false);
  }

  public void DragSelected()
  {
    GameManager.Instance.SelectionManager.CombatantDragSelected(Combatant);
  }

  // Called by the input manager when the mouse button is clicked over the game object
  public bool Clicked(bool previouslyHandled)
  {
    // If we've had a tile handle already skip this
    if (previouslyHandled)
    {
      return false;
    }


    // With the additive modifier held, the combatant is toggled in or out of the current
    // selection; otherwise it replaces the selection.
    if (GameManager.Instance.InputManager.AdditiveSelectionHeld)
    {
      // If we're trying to add to a selection - ignore existing selected objects
      GameManager.Instance.SelectionManager.ToggleCombatant(Combatant);
    }
    else
    {
      GameManager.Instance.SelectionManager.SelectCombatant(Combatant);
    }

    return true;
  }

  public bool RightClicked(bool previouslyHandled)
  {
    // If we've had a tile handle already skip this
    if (previouslyHandled)
    {
      return false;
    }

    GameManager.Instance.CombatantRightClicked(Combatant);
    return true;
  }

  public void ShowHitChance(float chance)
  {
    // Unity's overloaded equality makes this false once the object is destroyed, so calls that
    // arrive late do nothing. For example 0.456 shows as "46%".
    if (this != null) // if exists
    {
      hitChanceLabel.text = (chance * 100F).ToString("0") + "%";
      hitChanceLabel.gameObject.SetActive(true);
    }
  }

  public void HideHitChance()
  {
    if (this != null) // if exists
    {
      hitChanceLabel.gameObject.SetActive(false);
    }
  }

  /// <summary>
  /// Builds the two circle lines only when none exist; the transforms are made once and kept for
  /// later shows. Each line has 361 points so MakeCircle can close the circle.
  /// </summary>
  public void ShowRangeDisplay()
  {
    if (rangeVector == null)
    {
      if (rangeTransform == null)
      {
        rangeTransform = new GameObject("Range").transform;
        rangeTransform.SetParent(transform);
        rangeTransform.localScale = Vector3.one;
        // The outer line's transform is offset half a unit on X from the combatant; the rotating
        // line is its child at zero offset, so both share a centre.
        rangeTransform.localPosition = new Vector3(0.5f, 0.0f, 0.0f);

        rotatingRangeTransform = new GameObject("Range").transform;
        rotatingRangeTransform.SetParent(rangeTransform);
        rotatingRangeTransform.localScale = Vector3.one;
        rotatingRangeTransform.localPosition = Vector3.zero;
      }

      Vector3[] points = new Vector3[361];
      rangeVector = VectorLine.SetLine3D(Color.white, points);
      rangeVector.drawTransform = rangeTransform;
      rangeVector.texture = rangeTexture;
      rangeVector.lineWidth = RangeLineWidth;
      rangeVector.continuousTexture = true;
      rangeVector.textureScale = 36.57143f;
      rangeVector.rectTransform.GetComponent<Renderer>().sortingOrder = ZPositions.RangeDisplay;

      points = new Vector3[361];
      rotatingRangeVector = VectorLine.SetLine3D(Color.white, points);
      rotatingRangeVector.drawTransform = rotatingRangeTransform;
      rotatingRangeVector.texture = rotatingRangeTexture;
      rotatingRangeVector.lineWidth = float.Parse(ConfigUtils.DisplayMetadata.GetValue(ConfigConstants.MetadataRangeWidth));
      rotatingRangeVector.continuousTexture = true;
      rotatingRangeVector.textureScale = 36.57143f;
      rotatingRangeVector.rectTransform.GetComponent<Renderer>().sortingOrder = ZPositions.RangeDisplay;

      // Forces the ClearRangeOverride call below to draw both circles at the current range, even
      // if the range matches what was drawn before hiding.
      lastRange = -1f;
    }

    ClearRangeOverride();
  }

  public void HideRangeDisplay()
  {
    // Only the lines are destroyed; rangeTransform and rotatingRangeTransform are kept and reused
    // by the next ShowRangeDisplay.
    if (rangeVector != null)
    {
      VectorLine.Destroy(ref rangeVector);
      VectorLine.Destroy(ref rotatingRangeVector);
      rangeVector = null;
    }
  }

  public void ShowHit(Vector2 shooter)
  {
    hitEffect.Play();
    // Turns the particle effect toward the shooter. The coroutine stops it after one second and
    // leaves a blood puddle.
    hitEffect.transform.forward = (Vector3)(shooter - combatant.WorldPosition);
    StartCoroutine(StopHitEffectInSeconds(1.0f));
  }

  public void AttackAnimationFinished()
  {
    if (onAttackAnimationFinished != null)
    {
      onAttackAnimationFinished();
    }
  }

  public void TaskAnimationFinished()
  {
    if (onTaskAnimationFinished != null)
    {
      onTaskAnimationFinished();
    }
  }

  public void AbilityAnimationFinished(bool finishedBefore)
  {
    if (onAbilityAnimationFinished != null)
    {
      onAbilityAnimationFinished(finishedBefore);
    }
  }

  /// <summary>
  /// Faces from Center, not the raw world position, toward the target. Going through Direction
  /// normalizes the result and skips the update when the heading is unchanged.
  /// </summary>
  public void UpdateDirection(Vector2 target)
  {
    Vector2 position = (Vector2)Center;
    Direction = (target - position);
  }

  public virtual void AbilityStarted(AbilityType ability) { }
  public virtual void AbilityEnded(AbilityType ability) { }
  public virtual void AbilityTriggerStarted(AbilityType ability) { }
  public virtual void AbilityTriggerEnded(AbilityType ability) { }

  public virtual Vector2 GetShootAnimationSourcePosition()
  {
    return (Vector2)Center;
  }

  public void SetCombatMode(bool combatMode)
  {
    // Running is set only for a Survivor while combat mode is on; enemies always get false.
    combatantAnimator.SetBool("Running", combatant is Survivor && combatMode);
  }

  public virtual void SetCrouch(bool crouch)
  {
    combatantAnimator.SetBool("Crouching", crouch);
  }

  public void SetRangeOverride(float range)
  {
    rangeOverride = range;
    UpdateRange();
  }

  public void ClearRangeOverride()
  {
    rangeOverride = -1f;
    UpdateRange();
  }

  public void ShowStatuses(IEnumerable<CombatUnitStatusDisplay> statuses)
  {
    // Replaces the contents of the container that statusesList was bound to in Start.
    this.statuses.Clear();
    this.statuses.Add(statuses);
  }

  public void HideStatuses()
  {
    statuses.Clear();
  }

  protected abstract void UpdateDirectionDisplay();

  protected abstract Vector3 GetInfoDisplayPosition();

  public abstract void Attack();

  IEnumerator StopHitEffectInSeconds(float seconds)
  {
    // The tile is looked up when the hit happens, but the puddle is placed at Center after the
    // wait, which may be elsewhere if the combatant moved.
    RegionTile bloodTile = Combatant.Region.GetTile(RegionMapScript.ToMapPosition(Center));
    yield return new WaitForSeconds(seconds);
    bloodTile.CreateBloodPuddle(Center);
    hitEffect.Stop();
  }

  IEnumerator DestroyDeathEffectInSeconds(GameObject deathEffect, float seconds)
  {
    yield return new WaitForSeconds(seconds);
    Destroy(deathEffect);
  }

  void OnDragSelect(Vector2 start, Vector2 end)
  {
    // OnDead disables the collider, which removes dead combatants from drag selection.
    if (!GetComponent<Collider2D>().enabled)
    {
      return;
    }

    Vector3 pos = Center;
    // Min and max make the test independent of drag direction; the edges are inclusive, so a
    // Center exactly on the rectangle border counts.
    if (pos.x <= Mathf.Max(start.x, end.x) && pos.x >= Mathf.Min(start.x, end.x) &&
      pos.y <= Mathf.Max(start.y, end.y) && pos.y >= Mathf.Min(start.y, end.y))
    {
      DragSelected();
    }
  }

  protected virtual void OnPositionChanged(MapPosition oldPosition, MapPosition newPosition)
  {
    // Unity's null check guards against the event firing after this view has been destroyed.
    if (this == null)
    {
      return;
    }

    SetCrouch(Combatant.IsCrouching);
  }

  protected virtual void OnDisplayChanged()
  {
    IsVisible = Combatant.IsVisible;
    nameLabel.text = combatant.Name;
    UpdateRange();
  }

  protected void UpdateRange()
  {
    // Example: with Combatant.Range 5 and no override, actualRange is 5; after SetRangeOverride(8)
    // it is 8 until the override is cleared.
    float actualRange = rangeOverride < 0 ? Combatant.Range : rangeOverride;
    // Skips the redraw when the radius has not changed or the range display is hidden. In the
    // hidden case lastRange stays untouched, so the next show still redraws.
    if (!Utils.FloatEqual(lastRange, actualRange) && rangeVector != null)
    {
      // The outer and rotating circles are offset from the range by separate configured deltas, so
      // with range 5 and an external delta d the outer radius is 5 + d.
      rangeVector.MakeCircle(Vector3.zero, actualRange + ExternalRangeCircleDelta);
      rotatingRangeVector.MakeCircle(Vector3.zero, actualRange + InternalRangeCircleDelta);
      lastRange = actualRange;
    }
  }

  public virtual void RemovedFromMap()
  {
    Destroy(gameObject);
  }

  protected virtual void OnDead()
  {
    if (this == null)
    {
      return;
    }

    // Random.Range with integer bounds excludes the maximum, so the value is 1, 2 or 3.
    combatantAnimator.SetInteger("Dying", UnityEngine.Random.Range(1, DyingAnimationCount + 1));

    float animationTimeout = float.Parse(ConfigUtils.DisplayMetadata.GetValue(ConfigConstants.MetadataDeathAnimationTimeout));
    StartCoroutine(CoroutineUtils.DestroyInSeconds(gameObject, animationTimeout));

    if (combatant is Enemy)
    {
      // Only enemies lose their name and health display on death; survivors keep theirs until the
      // object is destroyed.
      infoDisplay.gameObject.SetActive(false);
    }

    GetComponent<Collider2D>().enabled = false;
  }

  protected void SetPosition(Vector2 position)
  {
    // Depth follows Y: z = -1 + y * YToZRatio, so with ratio r a combatant at y = 10 sits at z =
    // -1 + 10r.
    transform.position = new Vector3(position.x, position.y, -1 + (position.y * RegionTileScript.YToZRatio));
  }
}
