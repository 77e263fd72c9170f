/*
 * Exposes a write-only cover percentage that drives a UI slider's value.
 */
using UnityEngine;
using UnityEngine.UI;

public class TileCoverMarker : MonoBehaviour {

	[SerializeField]
	private Slider coverPercentSlider;

	public float CoverPercent {
		// Unity's Slider clamps the value to its own min and max.
		set {
			coverPercentSlider.value = value;
		}
	}
}
