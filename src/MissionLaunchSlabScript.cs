/*
 * Shows a survivor's weapon, armor and usable slots, with a combat skill readout, for mission
 * setup. A slot click opens an equip selection for that slot, and each slot's unequip callback
 * clears it. Both paths end in the owner's onItemChange so the owner can react. The optional
 * selection toggle and the survivor icon forward clicks to the owner's onClick action.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class MissionLaunchSlabScript : SlabBase
{
	[SerializeField]
	private Toggle selectionToggle;

	[SerializeField]
	private RectTransform survivorIconPlaceholder;

	[SerializeField]
	private EquippedItemSlabScript weaponSlab;

	[SerializeField]
	private EquippedItemSlabScript armorSlab;

	[SerializeField]
	private EquippedItemSlabScript usableSlab;

	[SerializeField]
	private SkillSlabScript skillSlab;

	private Survivor survivor;

	private Action onItemChange;

	/// <summary>
	/// True only when the slab sits in a panel whose unpauseOnClose is true; the value is passed to
	/// the equip call for all three slots.
	/// </summary>
	private bool PauseOnWeaponChange
	{
		get
		{
			bool result = true;
			return base.containingPanel != null && base.containingPanel.unpauseOnClose == result;
		}
	}

	public override void Initialize(object slabContent, UnityActions actions, object[] properties)
	{
		base.Initialize(slabContent, actions, properties);
		survivor = (slabContent as Survivor);
		if (survivor == null)
		{
			Debug.LogError("slabContent is not Survivor, but " + slabContent.GetType());
		}
		else
		{
			// properties must hold three entries: [0] the selected flag, [1] the Action run after
			// equipment changes, [2] whether the toggle is shown.
			if (properties.Length != 3)
			{
				Debug.LogError("Incorrect Properties Length");
				return;
			}
			bool flag = (bool)properties[2];
			if (flag)
			{
				selectionToggle.isOn = (bool)properties[0];
				selectionToggle.onValueChanged.RemoveAllListeners();
				selectionToggle.onValueChanged.AddListener(Toggled);
			}
			else
			{
				// A hidden toggle gets no listener, leaving the survivor icon as the only way to
				// raise Clicked.
				selectionToggle.gameObject.SetActive(false);
			}
			onItemChange = (Action)properties[1];
			Refresh();
			SetSurvivorIcon();
		}
	}

	public override void Refresh()
	{
		UnityActions actions = new UnityActions();
		actions.onClick = WeaponClicked;
		// Each delegate captures its own slot id, so reusing the callback variable for the next
		// slot does not change arrays already built.
		UnityAction callback = delegate
		{
			UnequipClicked(ConfigConstants.EquipmentWeapon);
		};
		object[] properties = new object[2]
		{
			callback,
			TextUtils.GetSurvivorinfoHover(ConfigConstants.EquipmentWeapon)
		};
		weaponSlab.Initialize(survivor.Weapon, actions, properties);
		UnityActions actions2 = new UnityActions();
		actions2.onClick = ArmorClicked;
		callback = delegate
		{
			UnequipClicked(ConfigConstants.EquipmentArmor);
		};
		properties = new object[2]
		{
			callback,
			TextUtils.GetSurvivorinfoHover(ConfigConstants.EquipmentArmor)
		};
		armorSlab.Initialize(survivor.Armor, actions2, properties);
		UnityActions actions3 = new UnityActions();
		actions3.onClick = UsableClicked;
		callback = delegate
		{
			UnequipClicked(ConfigConstants.EquipmentUsable);
		};
		properties = new object[2]
		{
			callback,
			TextUtils.GetSurvivorinfoHover(ConfigConstants.EquipmentUsable)
		};
		usableSlab.Initialize(survivor.UsableItem, actions3, properties);
		skillSlab.Initialize(survivor.Skillset.GetSkill(ConfigConstants.SkillCombat), new UnityActions(), new object[] { survivor });
	}

	public void Toggled(bool selected)
	{
		Clicked();
	}

	public void Clicked()
	{
		actions.onClick();
	}

	private void WeaponClicked()
	{
		// The returned panel's onClose is set so the owner hears of the change once the selection
		// closes.
		GameManager.Instance.EquipItemInSlot(survivor, EntityTypeGetter<EquipmentSlotType>.GetEntityType(ConfigConstants.EquipmentWeapon), PauseOnWeaponChange).onClose = onItemChange;
	}

	private void ArmorClicked()
	{
		GameManager.Instance.EquipItemInSlot(survivor, EntityTypeGetter<EquipmentSlotType>.GetEntityType(ConfigConstants.EquipmentArmor), PauseOnWeaponChange).onClose = onItemChange;
	}

	private void UsableClicked()
	{
		GameManager.Instance.EquipItemInSlot(survivor, EntityTypeGetter<EquipmentSlotType>.GetEntityType(ConfigConstants.EquipmentUsable), PauseOnWeaponChange).onClose = onItemChange;
	}

	private void UnequipClicked(string equipmentSlotId)
	{
		// Equipping null empties the slot; onItemChange then lets the owner react.
		survivor.EquipItem(EntityTypeGetter<EquipmentSlotType>.GetEntityType(equipmentSlotId), null);
		onItemChange();
	}

	private void SetSurvivorIcon()
	{
		SurvivorSlabScript survivorSlabScript = UnityEngine.Object.Instantiate(ResourceLoader<SurvivorSlabScript>.GetLoader(StringConstants.PrefabsDir).GetResource("SurvivorPanelSlabPrefab"));
		survivorSlabScript.transform.SetParent(survivorIconPlaceholder);
		UnityActions actions = new UnityActions();
		actions.onClick = Clicked;
		survivorSlabScript.Initialize(survivor, actions, null);
	}
}
