/*
 * Delegate-configured list of command buttons that also tilts and shifts each button's background
 * according to its position, using arrays set in the inspector.
 */
using UnityEngine;

public class MainCommandsAutoListScript : DelegateAutoListScript<CommandButton, CommandButtonScript>
{
    [SerializeField] private Vector3[] rotations;
    [SerializeField] private Vector3[] positionDeltas;

    protected override void SlabInitialized(CommandButtonScript slab, CommandButton item, int index)
    {
        base.SlabInitialized(slab, item, index);

        // Past the end of either array, the slab gets no rotation or offset; index 3 with three
        // rotations uses Vector3.zero.
        var rotation = index < rotations.Length ? rotations[index] : Vector3.zero;
        var posDelta = index < positionDeltas.Length ? positionDeltas[index] : Vector3.zero;
        slab.SetBgRotation(rotation, posDelta);
    }
}
