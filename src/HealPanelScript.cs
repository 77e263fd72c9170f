/*
 * Lets the player pick survivors to heal with medicine and set how much health each one gets, then
 * spends the medicine and starts heal tasks. Initialize preselects every survivor the filter
 * accepts. Clicking a slab toggles that survivor in selectedSurvivors and asks the list to
 * rebuild. GetProperties gives each slab its selected flag and a heal target, which by default is
 * the most health the unclaimed medicine can buy. SlabInitialized records the target of each
 * selected slab and keeps it current through onTargetValueChange. The cost text and the done
 * button follow inventory events, which are subscribed only while the panel is enabled.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class HealPanelScript : ListWindowBaseScript<Survivor, HealSlabScript>
{
    [SerializeField]
    private Button doneButton;

    [SerializeField]
    private Text totalCostText;

    private HealSlabScript _slabPrefab;

    private List<Survivor> selectedSurvivors = new List<Survivor>();

    private Func<Survivor, bool> filter;

    private Dictionary<Survivor, float> healPerSurvivor = new Dictionary<Survivor, float>();

    /// <summary>
    /// Health restored per unit of medicine, parsed from the general config on every read;
    /// float.Parse throws if the config value is not a number.
    /// </summary>
    public static float HealPerMedicine
    {
        get
        {
            return float.Parse(ConfigUtils.GeneralConfig.GetValue(ConfigConstants.HealPerMedicine));
        }
    }

    protected override HealSlabScript SlabPrefab
    {
        get
        {
            if (_slabPrefab == null)
            {
                _slabPrefab = ResourceLoader<HealSlabScript>.GetLoader(StringConstants.PrefabsDir).GetResource("HealSlabPrefab");
            }
            return _slabPrefab;
        }
    }

    protected override string TutorialOnOpen
    {
        get
        {
            return ConfigConstants.HelpIdHealing;
        }
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        GameState.Instance.inventory.onChanged += UpdateCostsText;
        GameState.Instance.inventory.onRefreshed += UpdateCostsText;
    }

    protected override void OnDisable()
    {
        GameState.Instance.inventory.onChanged -= UpdateCostsText;
        GameState.Instance.inventory.onRefreshed -= UpdateCostsText;
        base.OnDisable();
    }

    public virtual void Initialize(IContainer<Survivor> survivors, Func<Survivor, bool> filter, string title)
    {
        // Reset before the list is rebuilt, so targets from an earlier opening are not reused.
        healPerSurvivor = new Dictionary<Survivor, float>();
        base.Initialize(survivors, title);
        // The list's sort key is current health.
        ListComponent.Sort = (Survivor x) => x.Health;
        // Starts with every survivor the filter accepts already selected, copied into a new list
        // so later toggles do not touch the container.
        selectedSurvivors = new List<Survivor>(survivors.Contents.Where((Survivor x) => filter(x)));
        // Clearing first keeps repeated Initialize calls from stacking ClickedDone handlers.
        doneButton.onClick.RemoveAllListeners();
        doneButton.onClick.AddListener(ClickedDone);
        // Shown here, but UpdateCostsText hides it again whenever the total cost exceeds stock.
        doneButton.gameObject.SetActive(true);
        this.filter = filter;
    }

    protected override UnityEngine.Events.UnityAction GetOnClick(Survivor item)
    {
        return (UnityEngine.Events.UnityAction)(() =>
        {
            if (selectedSurvivors.Contains(item))
            {
                selectedSurvivors.Remove(item);
            }
            else
            {
                selectedSurvivors.Add(item);
            }
            // Rebuilding makes GetProperties hand the toggled slab its new selected flag.
            ListComponent.ContainerChanged();
        });
    }

    protected override bool ShouldShow(Survivor item)
    {
        return filter(item);
    }

    protected override object[] GetProperties(Survivor item)
    {
        // Medicine left after the selected slabs' claims. Example: 10 in stock, 4 claimed and
        // HealPerMedicine 5 means 6 units can add 30 health, so a survivor at 40/100 gets min(100,
        // 70) = 70. The outer Max never lets the result drop below current health, even when the
        // budget is negative.
        var medicineAvailable = GetAvailableMedicine() - GetTotalCost();
        var max = Mathf.Max(Mathf.Min(item.MaxHealth, item.Health + (medicineAvailable * HealPerMedicine)), item.Health);
        // A target stored by SlabInitialized or by a slider change takes precedence over the
        // computed maximum.
        var healValue = healPerSurvivor == null || !healPerSurvivor.ContainsKey(item) ? max : healPerSurvivor[item];
        return new object[] { selectedSurvivors.Contains(item), healValue };
    }

    protected override void SlabInitialized(HealSlabScript slab, Survivor item, int index)
    {
        base.SlabInitialized(slab, item, index);
        // Only selected survivors get a tracked target and a change listener, but every slab
        // refreshes the cost text.
        if (selectedSurvivors.Contains(item))
        {
            healPerSurvivor[item] = slab.HealTarget;
            slab.onTargetValueChange += (float newValue) =>
            {
                healPerSurvivor[item] = newValue;
                UpdateCostsText();
            };
        }
        UpdateCostsText();
    }

    private void ClickedDone()
    {
        foreach (var survivor in selectedSurvivors)
        {
            // A survivor who already has a heal task in the needs group is skipped, so no medicine
            // is taken for them.
            if (GameState.Instance.tasks.HasTaskOfType<HealTask>(ConfigConstants.TaskGroupNeeds, survivor))
            {
                continue;
            }
            var healSlab = ListComponent.GetSlab(survivor);
            var medicineCount = healSlab.MedicineAmount;

            // The task uses the count RemoveItems returns rather than the slab's request, and no
            // task is created when that count is 0.
            medicineCount = GameState.Instance.inventory.RemoveItems(ConfigConstants.ItemMedicine, medicineCount);
			if (medicineCount == 0)
			{
				continue;
			}

            GameState.Instance.tasks.CreateHealTask(survivor, medicineCount);
            survivor.RecalcTask();
        }
        Close();
    }

    private void UpdateCostsText()
    {
        Debug.Log("UpdateCostsText");
        var totalCost = GetTotalCost();
        var availableMed = GetAvailableMedicine();
        totalCostText.text = string.Format("{0}/{1}", totalCost, availableMed);
        // Green text and a visible done button appear only when stock covers the total. For
        // example, 12/10 turns red and hides the button, so ClickedDone cannot run.
        totalCostText.color = availableMed >= totalCost ? ConfigUtils.GreenColor : ConfigUtils.RedColor;
        doneButton.gameObject.SetActive(availableMed >= totalCost);
    }

    /// <summary>
    /// Sums MedicineAmount over slabs whose survivor is selected, so unselected slabs add nothing;
    /// with no slabs it returns 0.
    /// </summary>
    private long GetTotalCost()
    {
        long num = 0L;
        foreach (var healSlab in ListComponent.GetAllSlabs())
        {
            if (!selectedSurvivors.Contains(healSlab.Survivor))
            {
                continue;
            }
            num += healSlab.MedicineAmount;
        }
        return num;
    }

    private long GetAvailableMedicine()
    {
        return GameState.Instance.inventory.GetItemCount(ConfigConstants.ItemMedicine);
    }
}
