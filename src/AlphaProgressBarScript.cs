/*
 * Shows progress by lowering the sprite material's alpha cutoff as progress rises.
 */
using UnityEngine;

public class AlphaProgressBarScript : MonoBehaviour
{
	private Material material;

	private void OnEnable()
	{
		if (material == null)
		{
			material = GetComponent<SpriteRenderer>().material;
		}
	}

	public void SetProgress(float progress)
	{
		// Progress 0.25 gives a cutoff of 0.75, and the clamp keeps it within 0.01 to 0.99. This
		// relies on the material cached in OnEnable.
		material.SetFloat("_Cutoff", Mathf.Clamp(1f - progress, 0.01f, 0.99f));
	}
}
