/*
 * Concrete combatant view that loads a 3D model prefab under a placeholder and drives that model's
 * Animator. It adds floating bob, yaw facing and hover highlight, and hands weapon and task
 * display for survivors to a SurvivorDisplayHandler. Initialize runs the base setup first, then
 * SetupModel replaces combatantAnimator with the model's Animator, so IsVisible, facing and
 * animation calls act on the model from then on. Whenever the combatant reports a display change,
 * OnDisplayChanged reapplies the weapon, animator controller, task callbacks and Moving flag. The
 * ability hooks toggle animator bools named by the ability and swap the held weapon.
 */
using System.Collections.Generic;

using UnityEngine;

public class CombatantScript3D : CombatantScript
{
  [SerializeField]
  GameObject modelPlaceholder;
  [SerializeField]
  RuntimeAnimatorController animationController;
  [SerializeField]
  SpriteRenderer shadow;
  [SerializeField]
  AnimationClip crouchClip;

  /// <summary>
  /// Toggles every renderer under the model, and does nothing if the value is unchanged; it needs
  /// the model created by SetupModel.
  /// </summary>
  public override bool IsVisible
  {
    get
    {
      return _isVisible;
    }

    protected set
    {
      if (_isVisible == value)
      {
        return;
      }
      _isVisible = value;
      foreach (Renderer renderer in model.GetComponentsInChildren<Renderer>())
      {
        renderer.enabled = _isVisible;
      }
    }
  }

  public override Vector3 Center
  {
    get
    {
      // Offsets the world position by half a unit on both axes: a combatant at (3,4) has Center
      // (3.5,4.5).
      return Combatant.WorldPosition + new Vector2(0.5f, 0.5f);
    }
  }

  public List<Renderer> RendererList { get { return renderers; } }
  public GameObject Model { get { return model; } }
  /// <summary>
  /// Name of the controller last applied. SetAnimationController compares against it to skip
  /// reloading when the name has not changed.
  /// </summary>
  string currentAnimationController = null;
  Vector3 modelPlaceholderOrig;
  /// <summary>
  /// A random phase fixed in Awake, so floating combatants do not bob in step with each other.
  /// </summary>
  float floatRandomOffset;
  AnimationClip idleClip;
  GameObject model;
  List<Renderer> renderers;
  bool _isVisible = true; //Don't try to set this directly. Use IsVisible
  SurvivorDisplayHandler survivorDisplay;

  public static CombatantScript Prefab
  {
    get
    {
      // Loads the prefab by name from the prefabs directory on every access; Create calls this.
      return ResourceLoader<CombatantScript>.GetLoader(StringConstants.PrefabsDir).GetResource("NewCombatant3dPrefab");
    }
  }

  static float HighlightShaderValue
  {
    get
    {
      return float.Parse(ConfigUtils.DisplayMetadata.GetValue(ConfigConstants.MetadataHighlightShaderValue));
    }
  }

  protected override void Awake()
  {
    base.Awake();

    // The rest position of the placeholder. Bobbing adds to it each frame instead of adding to the
    // previous frame's offset, so the offset does not drift.
    modelPlaceholderOrig = modelPlaceholder.transform.localPosition;
    floatRandomOffset = UnityEngine.Random.Range(0, 360f);
  }

  protected override void Update()
  {
    base.Update();

    if (combatant.Floating > 0f && !Combatant.Incapacitated)
    {
      // Sine at 3 radians per second, scaled by Floating: with Floating 0.2 the model moves
      // between 0.2 below and 0.2 above its rest position. When incapacitated, updates stop and
      // the model stays where it was.
      float floatValue = Mathf.Sin(floatRandomOffset + (Time.time * 3f));
      modelPlaceholder.transform.localPosition = modelPlaceholderOrig + (Vector3.up * floatValue * combatant.Floating);
    }

    if (combatant.Moving)
    {
      // While moving, playback speed follows the combatant's normalized animation speed; otherwise
      // it is reset to normal speed.
      combatantAnimator.speed = combatant.AnimationSpeedNormalized;
      combatantAnimator.applyRootMotion = false;
    }
    else
    {
      combatantAnimator.speed = 1f;
    }
  }

  protected override void UpdateDirectionDisplay()
  {
    Vector2 direction = Direction;
    if (direction == Vector2.zero)
    {
      return;
    }

    // Vector2.Angle is unsigned (0 to 180), so it is negated for leftward directions: (1,0) gives
    // 90, (-1,0) gives -90, and (0,-1) gives 180.
    float rotY = Vector2.Angle(Vector2.up, direction);
    if (direction.x < 0)
    {
      rotY = -rotY;
    }

    model.transform.localEulerAngles = new Vector3(0f, rotY, 0f);
  }

  protected override Vector3 GetInfoDisplayPosition()
  {
    // Keeps the info canvas's local X and Z and pins its height at 0.9.
    return new Vector3(infoDisplay.transform.localPosition.x, 0.9f, infoDisplay.transform.localPosition.z);
  }

  protected override void OnDestroy()
  {
    base.OnDestroy();
    if (survivorDisplay != null)
    {
      survivorDisplay.OnDestroy();
    }
  }

  protected override void OnEnable()
  {
    base.OnEnable();
    // Instantiate enables the object before Initialize runs, when Combatant is still null, so this
    // refresh only happens on later re-enables.
    if (Combatant != null)
    {
      OnDisplayChanged();
    }
  }

  protected override void OnDisable()
  {
    base.OnDisable();
    // Clears the hover highlight so a disabled combatant does not come back still lit.
    OnMouseExit();
  }

  protected void OnMouseEnter()
  {
    foreach (Renderer renderer in this.renderers)
    {
      // Sets the shader's _HighLight to the configured value on each cached model renderer;
      // OnMouseExit sets it back to 0.
      renderer.material.SetFloat("_HighLight", HighlightShaderValue);
    }
  }

  void OnMouseExit()
  {
    foreach (Renderer renderer in this.renderers)
    {
      renderer.material.SetFloat("_HighLight", 0f);
    }
  }

  public override void Attack()
  {
    combatantAnimator.SetTrigger("Attack");
  }

  /// <summary>
  /// SetupModel must come before the Direction assignment, because setting Direction calls
  /// UpdateDirectionDisplay, which rotates the model. -up faces the model at 180 degrees.
  /// </summary>
  public override void Initialize(ICombatant combatant)
  {
    base.Initialize(combatant);

    SetupModel();
    Direction = -Vector2.up;

    if (combatant is Survivor)
    {
      // Created before OnDisplayChanged below so that call can already set weapons and task
      // callbacks for a survivor.
      survivorDisplay = new SurvivorDisplayHandler(combatant as Survivor, this);
    }

    OnDisplayChanged();
    if (combatant != null)
    {
      foreach (Renderer render in renderers)
      {
        render.sortingLayerName = "Default";
        render.sortingOrder = ZPositions.TileContentMin;
      }
      shadow.sortingOrder = ZPositions.TileContentMin;
    }

    // Shadows are hidden when the display metadata turns them off; the value must parse as a bool.
    if (!bool.Parse(ConfigUtils.DisplayMetadata.GetValue(ConfigConstants.MetadataPathShadowsActive)))
    {
      shadow.gameObject.SetActive(false);
    }
  }

  public override void AbilityStarted(AbilityType ability)
  {
    // Clears crouch before starting the ability's animation. AbilityEnded clears the bool and
    // restores crouch from the combatant's state.
    if (!string.IsNullOrEmpty(ability.PerformAnimation))
    {
      SetCrouch(false);
      combatantAnimator.SetBool(ability.PerformAnimation, true);
    }
    // Shows the ability's weapon in the right hand; the no-argument overload restores the default
    // when the ability ends.
    SetWeaponPrefab(ability.WeaponPrefab, true);
  }

  public override void AbilityEnded(AbilityType ability)
  {
    if (!string.IsNullOrEmpty(ability.PerformAnimation))
    {
      combatantAnimator.SetBool(ability.PerformAnimation, false);
    }
    SetWeaponPrefab();
    SetCrouch(combatant.IsCrouching);
  }

  public override void AbilityTriggerStarted(AbilityType ability)
  {
    if (!string.IsNullOrEmpty(ability.TriggerAnimation))
    {
      SetCrouch(false);
      combatantAnimator.SetBool(ability.TriggerAnimation, true);
    }
    SetWeaponPrefab(ability.WeaponPrefab, true);
  }

  public override void AbilityTriggerEnded(AbilityType ability)
  {
    if (!string.IsNullOrEmpty(ability.TriggerAnimation))
    {
      combatantAnimator.SetBool(ability.TriggerAnimation, false);
    }
    SetWeaponPrefab();
    SetCrouch(combatant.IsCrouching);
  }

  public override Vector2 GetShootAnimationSourcePosition()
  {
    if (survivorDisplay == null)
    {
      return base.GetShootAnimationSourcePosition();
    }

    Vector2 position = base.GetShootAnimationSourcePosition();
    // Survivors adjust the base Center through their display handler; other combatants shoot from
    // Center.
    return survivorDisplay == null ? position : survivorDisplay.GetShootAnimationSourcePosition(position);
  }

  protected void SetupModel()
  {
    GameObject modelPrefab = ResourceLoader<GameObject>.GetLoader("Prefabs").GetResource(combatant.ModelPrefab);

    if (modelPrefab == null)
    {
      Debug.LogError("Combatant has no model prefab: " + combatant.Name);
    }
    // Instantiated at the origin, then parented without keeping world position, so it sits at the
    // placeholder's local origin.
    model = Instantiate(modelPrefab, Vector3.zero, Quaternion.identity) as GameObject;
    model.transform.SetParent(modelPlaceholder.transform, false);

    combatantAnimator = model.GetComponent<Animator>();
    combatantAnimator.applyRootMotion = false;
    SetAnimationController();
    // Cached once; the highlight methods and Initialize's sorting loop use this list rather than
    // searching the model again.
    renderers = new List<Renderer>(model.GetComponentsInChildren<Renderer>());
    foreach (Renderer render in this.renderers)
    {
      render.sortingLayerName = "Default";
    }
  }

  protected override void OnDisplayChanged()
  {
    base.OnDisplayChanged();
    SetWeaponPrefab();
    SetAnimationController();
    if (survivorDisplay != null)
    {
      survivorDisplay.SetTaskCallbacks();
    }
    combatantAnimator.SetBool("Moving", Combatant.Moving);
  }

  void SetAnimationController()
  {
    // Skips the reload when the requested name matches the last one applied.
    if (currentAnimationController == combatant.AnimationController)
    {
      return;
    }
    Debug.Log("Changing animation controller for " + Combatant.Name + " to " + combatant.AnimationController);
    RuntimeAnimatorController animController = ResourceLoader<RuntimeAnimatorController>.GetLoader("Animations").GetResource(combatant.AnimationController);
    // The name is recorded even when loading fails and the serialized fallback is used, so a
    // missing resource is not reloaded until the name changes.
    currentAnimationController = combatant.AnimationController;
    if (animController == null)
    {
      animController = animationController;
    }
    // The chosen controller is wrapped in a new AnimatorOverrideController before being assigned
    // to the model's Animator.
    AnimatorOverrideController overrideController = new AnimatorOverrideController();
    overrideController.runtimeAnimatorController = animController;

    combatantAnimator.runtimeAnimatorController = overrideController;
  }

  protected override void OnDead()
  {
    base.OnDead();
    // Hides the shadow along with the base death handling; the null check allows prefabs without a
    // shadow.
    if (shadow != null)
    {
      shadow.gameObject.SetActive(false);
    }
  }

  private void SetWeaponPrefab()
  {
    // Both weapon overloads do nothing for non-survivors, which have no display handler.
    if (survivorDisplay == null)
    {
      return;
    }

    survivorDisplay.SetWeaponPrefab();
  }

  private void SetWeaponPrefab(string newWeaponPrefabName, bool rightHand)
  {
    if (survivorDisplay == null)
    {
      return;
    }

    survivorDisplay.SetWeaponPrefab(newWeaponPrefabName, rightHand);
  }
}
