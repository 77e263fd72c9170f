using UnityEngine;
using System.Collections;

/// <summary>
/// Plays one clip and destroys its own GameObject once the clip has finished.
/// </summary>
public class TemporaryAudioPlayer : MonoBehaviour {
	[SerializeField] private AudioSource audioSource;
	
	public void Initialize(AudioClip clip, Vector3 position) {
		transform.position = position;
		audioSource.PlayOneShot(clip);
		
		StartCoroutine(DestroyAfterClip());
	}
	
	private IEnumerator DestroyAfterClip() {
		// Increases responsiveness and prevents objects that aren't even playing from suddenly destroying
		// themselves.
		yield return null;
		
		while(audioSource.isPlaying) {
			yield return null;
		}
		
		Destroy(gameObject);
	}
}
