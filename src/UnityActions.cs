/*
 * Optional callbacks and a click-sound lookup handed to a slab's Initialize.
 */
using System;
using UnityEngine.Events;

public class UnityActions
{
	public UnityAction onClick;

	public UnityAction onHover;

	public UnityAction onUnhover;

	public UnityAction onRightClick;

	public Func<string> getClickSound;
}
