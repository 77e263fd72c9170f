// Stands in for UnityEngine's script attributes: SerializeField, HideInInspector, ExecuteInEditMode.
using System;

namespace UnityEngine
{
	/// <summary>Marks a non-public field that scene or prefab data fills, as a public field would be.</summary>
	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute
	{
	}

	/// <summary>Editor-only: keeps a serialized field out of the inspector. Has no effect at run time.</summary>
	[AttributeUsage(AttributeTargets.Field)]
	public sealed class HideInInspector : Attribute
	{
	}

	/// <summary>Editor-only: lets a script run in the editor. Has no effect in a built game.</summary>
	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ExecuteInEditMode : Attribute
	{
	}
}
