/*
 * Lets the player pick a target health for one survivor and shows the medicine cost of reaching
 * it. Initialize wires the selection toggle, the sliders and the step buttons from properties.
 * Each target change recomputes the cost label and raises onTargetValueChange. Toggling, or
 * clicking the survivor icon, only forwards to the owner's onClick action.
 */
using UnityEngine;
using UnityEngine.UI;

public class HealSlabScript : SlabBase
{
	public event System.Action<float> onTargetValueChange;

	[SerializeField]
	private Toggle selectionToggle;

	[SerializeField]
	private RectTransform survivorIconPlaceholder;

	[SerializeField]
	private SkillSlabScript skillSlab;

	[SerializeField]
	private MySliderScript targetHealthSlider;

	[SerializeField]
	private MySliderScript currentHealthSlider;

	[SerializeField]
	private Button decreaseButton;

	[SerializeField]
	private Button increaseButton;

	[SerializeField]
	private Text costsText;

	private Survivor survivor;

	public int MedicineAmount
	{
		get
		{
			return GetCosts(targetHealthSlider.Value - survivor.Health);
		}
	}

	public float HealTarget
	{
		get
		{
			return targetHealthSlider.Value;
		}
	}

	public Survivor Survivor
	{
		get
		{
			return survivor;
		}
	}

	public override void Initialize(object slabContent, UnityActions actions, object[] properties)
	{
		base.Initialize(slabContent, actions, properties);
		survivor = (slabContent as Survivor);
		if (survivor == null)
		{
			Debug.LogError("slabContent is not Survivor, but " + slabContent.GetType());
			return;
		}
		// properties must hold exactly two entries: [0] the selected flag and [1] the stored
		// target health as a float.
		if (properties.Length != 2)
		{
			Debug.LogError("Incorrect Properties Length");
			return;
		}
		selectionToggle.isOn = (bool)properties[0];
		selectionToggle.onValueChanged.RemoveAllListeners();
		selectionToggle.onValueChanged.AddListener(Toggled);
		currentHealthSlider.Initialize(0f, survivor.MaxHealth, ConfigUtils.RedGreenBarColors);
		targetHealthSlider.Initialize(0f, survivor.MaxHealth, new Color[] { ConfigUtils.HealTargetColor });
		// Subscribed before Value is set below, so a change notification from that assignment
		// already updates the cost label.
		targetHealthSlider.onValueChanged += ValueChanged;
		// Unselected survivors start at their current health, which costs zero medicine.
		targetHealthSlider.Value = (selectionToggle.isOn ? ((float)properties[1]) : ((float)survivor.Health));
		targetHealthSlider.Interactable = selectionToggle.isOn;
		increaseButton.onClick.RemoveAllListeners();
		increaseButton.onClick.AddListener(Increase);
		decreaseButton.onClick.RemoveAllListeners();
		decreaseButton.onClick.AddListener(Decrease);
		targetHealthSlider.Interactable = selectionToggle.isOn;
		increaseButton.interactable = selectionToggle.isOn;
		decreaseButton.interactable = selectionToggle.isOn;
		Refresh();
		SetSurvivorIcon();
	}

	public override void Refresh()
	{
		skillSlab.Initialize(survivor.Skillset.GetSkill(ConfigConstants.SkillCombat), new UnityActions(), new object[] { survivor });
		currentHealthSlider.Value = survivor.Health;
		targetHealthSlider.SetThresholds(survivor.Health, survivor.MaxHealth);
	}

	public void Toggled(bool selected)
	{
		Clicked();
	}

	public void Clicked()
	{
		actions.onClick();
	}

	private void SetSurvivorIcon()
	{
		SurvivorSlabScript survivorSlabScript = Object.Instantiate(ResourceLoader<SurvivorSlabScript>.GetLoader(StringConstants.PrefabsDir).GetResource("SurvivorPanelSlabPrefab"));
		survivorSlabScript.transform.SetParent(survivorIconPlaceholder);
		UnityActions actions = new UnityActions();
		actions.onClick = Clicked;
		survivorSlabScript.Initialize(survivor, actions, null);
	}

	private void ValueChanged(float newValue)
	{
		int costs = GetCosts(newValue - (float)survivor.Health);
		costsText.text = string.Format("x {0}", costs);
		if (this.onTargetValueChange != null)
		{
			this.onTargetValueChange(newValue);
		}
	}

	/// <summary>
	/// Rounds up so any partial unit costs a full medicine. With HealPerMedicine 10, healing 23
	/// costs ceil(2.3) = 3. A target below current health gives zero or a negative count.
	/// </summary>
	private int GetCosts(float healAmount)
	{
		return Mathf.CeilToInt(healAmount / HealPanelScript.HealPerMedicine);
	}

	/// <summary>
	/// Steps by whole medicine units. At health 35 and target 58 the cost is 3, so with
	/// HealPerMedicine 10 the new target is 35 + 4 × 10 = 75.
	/// </summary>
	private void Increase()
	{
		int costs = GetCosts(targetHealthSlider.Value - (float)survivor.Health);
		SetByMedicineAmount(costs + 1);
	}

	/// <summary>
	/// Drops one unit from the rounded-up cost, so with the same 35 and 58 the target becomes 35 +
	/// 2 × 10 = 55.
	/// </summary>
	private void Decrease()
	{
		int costs = GetCosts(targetHealthSlider.Value - (float)survivor.Health);
		SetByMedicineAmount(costs - 1);
	}

	private void SetByMedicineAmount(int medicineAmount)
	{
		targetHealthSlider.Value = (float)survivor.Health + (float)medicineAmount * HealPanelScript.HealPerMedicine;
	}
}
