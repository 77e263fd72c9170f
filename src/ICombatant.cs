/*
 * Contract for a unit that fights on a region map. It combines identity and info-slab display with
 * pathing toward map positions or region objects, stepping along the path, damage, healing and
 * death. It also exposes combat stats, map and world position, AI chances and presentation data
 * such as animation controller, weapon sounds, model prefab and minimap sprite. Events tell
 * listeners when the unit's path, position or display changes or when it is deleted. Visible tiles
 * are set and removed per region.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public interface ICombatant : IIdentifiable, IInfoSlab
{
	#region Events

	event Action onPathChanged;

	/// <summary>
	/// Raised with two map positions when the unit's position changes.
	/// </summary>
	event Action<MapPosition, MapPosition> onPositionChanged;

	event Action onDeleted;

	event Action onDisplayChanged;

	#endregion Events

	#region Public Methods

	/// <summary>
	/// The distance parameter defaults to 0 when omitted.
	/// </summary>
	bool SetDestination(MapPosition target, int distance = 0);

	bool SetDestination(MapPosition target, int distance, bool direct);

	bool SetDestinationObject(RegionObject target, int distance);

	bool MoveTowardsTarget(float moveTime);

	void TakeDamage(float damage);

	void Dead();

	void AddedToRegion(Region region);

	void SetVisibleTiles(Region region);

	void RemoveVisibleTiles(Region region);

	void Heal(float amount);

	#endregion Public Methods

	#region Public Properties

	string Name { get; }

	float Health { get; set; }

	float MaxHealth { get; }

	bool Incapacitated { get; }

	float Damage { get; }

	float Defense { get; }

	float Range { get; }

	float AttackSpeed { get; }

	float Accuracy { get; }

	float Evasion { get; }

	MyContainer<IInfoSlab> DisplayInfo { get; }

	Vector2 WorldPosition { get; }

	MapPosition MapPosition { get; }

	List<MapPosition> Path { get; }

	string AnimationController { get; }

	string WeaponAnimation { get; }

	string WeaponAttackSound { get; }

	string WeaponHitSound { get; }

	string WeaponMissSound { get; }

	string TypeId { get; }

	int GroupNumber { get; }

	Region Region { get; }

	string ModelPrefab { get; }

	Dictionary<string, float> AiChances { get; }

	bool Moving { get; set; }

	float Floating { get; }

	long Uid { get; }

	float AnimationSpeedNormalized { get; }

	bool IsVisible { get; }

	string StateStr { get; }

	MapPosition Destination { get; }

	MapPosition NextInPath { get; }

	bool IsInTileCenter { get; }

	bool IsCrouching { get; }

	string MinimapSprite { get; }

	#endregion Public Properties
}
