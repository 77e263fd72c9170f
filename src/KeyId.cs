/*
 * Names the input actions that can be bound to keys. These cover selection, camera movement and
 * zoom, back, pause, game speed, help, command panels, six combat action slots, ten survivor
 * selection slots and setting a selection group.
 */
using UnityEngine;
using UnityEngine.UI;

public enum KeyId
{
	SelectAll,
	Right,
	Left,
	Up,
	Down,
	ZoomIn,
	ZoomOut,
	Back,
	Pause,
	Faster,
	Slower,
	Help,
	ToggleSelection,
	MultiCraft,
	MultiBuild,
	CommandMission,
	CommandInventory,
	CommandActions,
	CommandBuild,
	CommandCraft,
	CommandResearch,
	CommandTasks,
	CommandWorld,
	CommandBase,
	CombatAction1,
	CombatAction2,
	CombatAction3,
	CombatAction4,
	CombatAction5,
	CombatAction6,
	SelectSurvivor1, SelectSurvivor2, SelectSurvivor3, SelectSurvivor4, SelectSurvivor5,
	SelectSurvivor6, SelectSurvivor7, SelectSurvivor8, SelectSurvivor9, SelectSurvivor10,
	SetSelectionGroup
}
