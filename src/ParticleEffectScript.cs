/*
 * Places a particle effect at the centre of the target tile on the Effects sorting layer,
 * lengthens particle lifetime by the ability's aoe value, then calls onDone straight away.
 */
using UnityEngine;
using System;


public class ParticleEffectScript : AnimatedShotEffectScript, IAbilityEffectScript {
	[SerializeField]
	ParticleSystem particles;
	[SerializeField]
	Renderer rend;
	
	public void StartEffect(AbilityType ability, CombatUnit doer, object target, Action onDone) {
		transform.position = RegionMapScript.ToTileCenter(target as MapPosition);
		transform.localScale = Vector3.one;
		rend.sortingLayerName = "Effects";
		// An aoe of 0.5 multiplies lifetime by 1.5; text that float.Parse cannot read throws.
		particles.startLifetime *= 1f + float.Parse(ability.Properties["aoe"]);
		if (onDone != null) {
			onDone();
		}
	}
}
