/*
 * Command button for one combat ability, drawn with the ability's sprite and no label, whose
 * shortcut comes from its slot index.
 */
using UnityEngine;
using UnityEngine.Events;
using System;

public class AbilityCommandButton : CommandButton
{
    private AbilityType ability;
    private int index;

    public AbilityCommandButton(AbilityType ability, int index, UnityAction action)
        : base(ability.Sprite, null, action) {
        this.index = index;
        this.ability = ability;
    }

    public AbilityType Ability { get { return ability; } }

    public override KeyId Shortcut {
        get {
            // Index 2 maps to KeyId.CombatAction2; Enum.Parse throws if no member has that name.
            return (KeyId) Enum.Parse(typeof(KeyId), "CombatAction" + index);
        }
    }
}
