/*
 * Shows a detail window for one survivor: name, health, energy and nutrition bars, current task,
 * three equipment slots, skills, traits and an AI-control toggle. Initialize moves the event
 * subscriptions from any previous survivor to the new one, builds the skill and trait grids, and
 * fills every display. Afterwards, onInfoDisplayChanged reruns DisplayChanged and onTraitsChanged
 * rebuilds both grids. Equipment clicks open an equip dialog whose close callback redraws the
 * slots. OnDestroy removes the handlers.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class SurvivorInfoScript : WindowPanelBaseScript
{
    [SerializeField]
    private MySliderScript healthSlider;
    [SerializeField]
    private MySliderScript energySlider;
    [SerializeField]
    private MySliderScript nutritionSlider;
    [SerializeField]
    private EquippedItemSlabScript weaponSlab;
    [SerializeField]
    private EquippedItemSlabScript armorSlab;
    [SerializeField]
    private EquippedItemSlabScript usableSlab;
    [SerializeField]
    private GridLayoutGroup skillsGrid;
    [SerializeField]
    private SkillSlabScript skillPrefab;
    [SerializeField]
    private GridLayoutGroup traitGrid;
    [SerializeField]
    private TraitSlabScript traitPrefab;
    [SerializeField]
    private SurvivorSlabScript survivorSlab;
    [SerializeField]
    private UnityEngine.UI.Button customizeButton;
    [SerializeField]
    private Button prioritiesButton;
    [SerializeField]
    private RenameSurvivorScript nameField;
    [SerializeField]
    private Text doingText;
    [SerializeField]
    private Toggle allowAiToggle;

    /// <summary>
    /// Survivor whose events this panel listens to; null until Initialize runs.
    /// </summary>
    private Survivor survivor;

    public SurvivorInfoScript() : base()
    {
    }

    /// <summary>
    /// AI control is the inverse of IsConstantlyDirectControl, and the toggle mirrors this value.
    /// </summary>
    private bool IsAiControlOn
    {
        get
        {
            return !survivor.IsConstantlyDirectControl;
        }
    }

    protected override void Awake()
    {
        base.Awake();
        prioritiesButton.onClick.AddListener(PriotiesClicked);
    }

    void OnDestroy()
    {
        // Without this, the survivor's events would keep calling handlers on a destroyed panel.
        if (survivor != null)
        {
            survivor.onInfoDisplayChanged -= DisplayChanged;
            survivor.onTraitsChanged -= TraitsChanged;
        }
    }

    public void Initialize(Survivor survivor)
    {
        Initialize(survivor.Name);

        // The panel can be reused for another survivor, so the old survivor's handlers are removed
        // before the new ones are attached.
        if (this.survivor != null)
        {
            this.survivor.onInfoDisplayChanged -= DisplayChanged;
            this.survivor.onTraitsChanged -= TraitsChanged;
        }
        this.survivor = survivor;

        survivor.onInfoDisplayChanged += DisplayChanged;
        this.survivor.onTraitsChanged += TraitsChanged;

        customizeButton.SetOnClick(() => GameManager.Instance.PanelManager.OpenSurvivorCustomization(survivor));

        survivorSlab.Initialize(survivor, new UnityActions());
        survivorSlab.Enabled = false;

        InitializeSkills();
        InitializeTraits();

        // Assigning isOn raises onValueChanged, so the listener is removed first and added back
        // afterwards. This also stops listeners from stacking when Initialize runs again.
        allowAiToggle.onValueChanged.RemoveAllListeners();
        allowAiToggle.isOn = IsAiControlOn;
        allowAiToggle.onValueChanged.AddListener(ToggleDirectControl);

        DisplayItems();
        DisplayChanged();

        GameState.Instance.tutorialManager.ShowHelpAfterCount(30, ConfigConstants.HelpIdSurvivorInfo);
    }

    private void InitializeSkills()
    {
        // One array, holding the survivor, is shared by every skill slab.
        object[] properties = new object[] { survivor };
        // Clearing first stops a TraitsChanged rebuild from duplicating slabs.
        ClearGrid(skillsGrid);
        foreach (SurvivorSkill skill in survivor.Skillset.AllSkills)
        {
            SkillSlabScript slab = GameObject.Instantiate(skillPrefab).GetComponent<SkillSlabScript>();
            slab.transform.SetParent(skillsGrid.transform);
            // SetParent keeps the world scale by default, so the local scale is reset to match the
            // grid.
            slab.transform.localScale = Vector3.one;
            slab.Initialize(skill, properties: properties);
        }
    }

    private void InitializeTraits()
    {
        ClearGrid(traitGrid);
        foreach (string traitId in survivor.Skillset.Traits)
        {
            TraitType traitType = EntityTypeGetter<TraitType>.GetEntityType(traitId);
            TraitSlabScript slab = GameObject.Instantiate(traitPrefab).GetComponent<TraitSlabScript>();
            slab.transform.SetParent(traitGrid.transform);
            slab.transform.localScale = Vector3.one;
            slab.Initialize(traitType);
        }
    }

    /// <summary>
    /// Each slot gets a new UnityActions whose click opens the equip dialog, an unequip lambda for
    /// that slot id, and hover text for the slot. Equipping or unequipping calls this again, so
    /// each slab is re-initialized with the survivor's current item.
    /// </summary>
    private void DisplayItems()
    {
        UnityActions weaponActions = new UnityActions();
        weaponActions.onClick += WeaponClicked;
        UnityAction unequipWeaponAction = () => UnequipClicked(ConfigConstants.EquipmentWeapon);
        weaponSlab.Initialize(survivor.Weapon, weaponActions,
                              unequipWeaponAction, TextUtils.GetSurvivorinfoHover(ConfigConstants.EquipmentWeapon));

        UnityActions armorActions = new UnityActions();
        armorActions.onClick += ArmorClicked;
        UnityAction unequipArmorAction = () => UnequipClicked(ConfigConstants.EquipmentArmor);
        armorSlab.Initialize(survivor.Armor, armorActions,
                             unequipArmorAction, TextUtils.GetSurvivorinfoHover(ConfigConstants.EquipmentArmor));

        UnityActions usableActions = new UnityActions();
        usableActions.onClick += UsableClicked;
        UnityAction unequipUsableAction = () => UnequipClicked(ConfigConstants.EquipmentUsable);
        usableSlab.Initialize(survivor.UsableItem, usableActions,
                              unequipUsableAction, TextUtils.GetSurvivorinfoHover(ConfigConstants.EquipmentUsable));
    }

    /// <summary>
    /// Slider ranges are set again on every call, so a changed maximum takes effect. Each
    /// colorChangeValue is the threshold divided by the matching maximum.
    /// </summary>
    private void DisplayChanged()
    {
        nameField.text = survivor.Name;
        titleLabel.text = survivor.Name;

        healthSlider.Initialize(0, survivor.MaxHealth, ConfigUtils.RedGreenBarColors);
        energySlider.Initialize(0, survivor.MaxEnergy, ConfigUtils.RedGreenBarColors);
        energySlider.colorChangeValue = Survivor.TiredThreshold / survivor.MaxEnergy;
        nutritionSlider.Initialize(0, survivor.MaxNutrition, ConfigUtils.RedGreenBarColors);
        nutritionSlider.colorChangeValue = Survivor.HungryThreshold / survivor.MaxNutrition;

        healthSlider.Value = survivor.Health;
        energySlider.Value = survivor.Energy;
        nutritionSlider.Value = survivor.Nutrition;

        doingText.text = survivor.Task == null ? "No Task" : survivor.Task.Label;

        // Existing skill slabs are refreshed in place; only TraitsChanged recreates them.
        SkillSlabScript[] skills = skillsGrid.GetComponentsInChildren<SkillSlabScript>();

        foreach (SkillSlabScript ssScript in skills)
        {
            ssScript.Refresh();
        }
    }

    private void WeaponClicked()
    {
        // A disabled slab refuses the click with an error log. An enabled one opens the weapon
        // dialog and redraws the slots when it closes.
        if (weaponSlab.Enabled == false)
        {
            NotificationCenter.ErrorLog(TextConstants.CantChangeInCombat);
        }
        else
        {
            GameManager.Instance.EquipItemInSlot(survivor, EntityTypeGetter<EquipmentSlotType>.GetEntityType(ConfigConstants.EquipmentWeapon)).
                onClose = DisplayItems;
        }
    }

    private void ArmorClicked()
    {
        // Same rule as WeaponClicked, applied to the armor slot.
        if (armorSlab.Enabled == false)
        {
            NotificationCenter.ErrorLog(TextConstants.CantChangeInCombat);
        }
        else
        {
            GameManager.Instance.EquipItemInSlot(survivor, EntityTypeGetter<EquipmentSlotType>.GetEntityType(ConfigConstants.EquipmentArmor)).
                onClose = DisplayItems;
        }
    }

    private void UsableClicked()
    {
        // Same rule as WeaponClicked, applied to the usable-item slot.
        if (usableSlab.Enabled == false)
        {
            NotificationCenter.ErrorLog(TextConstants.CantChangeInCombat);
        }
        else
        {
            GameManager.Instance.EquipItemInSlot(survivor, EntityTypeGetter<EquipmentSlotType>.GetEntityType(ConfigConstants.EquipmentUsable)).
                onClose = DisplayItems;
        }
    }

    private void UnequipClicked(string equipmentSlotId)
    {
        // Equipping null empties the slot, and the slots are then redrawn.
        survivor.EquipItem(EntityTypeGetter<EquipmentSlotType>.GetEntityType(equipmentSlotId), null);
        DisplayItems();
    }

    private void ClearGrid(GridLayoutGroup items)
    {
        int childrenCount = items.transform.childCount;
        // Children are walked from last to first. Object.Destroy takes effect at the end of the
        // frame, so the children stay until then.
        for (int i = childrenCount - 1; i >= 0; i--)
        {
            GameObject.Destroy(items.transform.GetChild(i).gameObject);
        }
    }

    private void PriotiesClicked()
    {
        GameManager.Instance.SetTaskPriorities(survivor);
    }

    private void ToggleDirectControl(bool val)
    {
        // This runs only when the requested state differs from the survivor's. Setting isOn
        // afterwards calls this handler again, but val then equals IsAiControlOn, so the call
        // stops there.
        if (val != IsAiControlOn)
        {
            survivor.ToggleDirectControl();
            GameManager.Instance.SoundManager.ClickSound();
            allowAiToggle.isOn = IsAiControlOn;
        }
    }

    private void TraitsChanged()
    {
        // Both grids are rebuilt from scratch rather than refreshed.
        InitializeSkills();
        InitializeTraits();
    }
}
