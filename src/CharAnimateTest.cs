/*
 * Loops every child SpriteRenderer through frames: Awake stores each sprite name's prefix, then a
 * coroutine swaps sprites at frameRate.
 */
using UnityEngine;
using System.Collections;

public class CharAnimateTest : MonoBehaviour {

	[SerializeField]
	float frameRate = 30f;

	[SerializeField]
	int frameCount = 27;

	SpriteRenderer[] renderers;
	string[] prefixes;

	public void Awake()
	{
		renderers = GetComponentsInChildren<SpriteRenderer>();
		prefixes = new string[renderers.Length];

		for (int i=0; i < renderers.Length; i++)
		{
			// Drops the last two characters, so "Arm_00" becomes "Arm_"; names need at least two.
			prefixes[i] = renderers[i].sprite.name.Substring(0, renderers[i].sprite.name.Length - 2);
		}
	}

	public void Start()
	{
		StartCoroutine(Animate());
	}

	public IEnumerator Animate()
	{
		int frame = 0;
		while (true)
		{
			for (int i=0; i < renderers.Length; i++)
			{
				// Reloads every frame; the loaded array needs at least frameCount entries.
				renderers[i].sprite = Resources.LoadAll<Sprite>("Sprites/CharacterParts/" + prefixes[i])[frame];
			}

			yield return new WaitForSeconds(1f / frameRate);
			// With 27 frames, 26 wraps to 0.
			frame = (frame+1) % frameCount;
		}
	}

}
