using UnityEngine;
using System.Collections;

/// <summary>
/// Tile indicator showing a task's progress, animation, sound and ongoing effect while it runs.
/// </summary>
public class TaskIndicatorScript : MonoBehaviour {
	[SerializeField]
	private AlphaProgressBarScript progress;
	private Animator animator;

	private TaskBase task;
	private AudioSource audioSource;
	private CombatantScript taskSurvivorScript;
	private GameObject ongoingEffect;

    // OnDestroy Method
    // Unsubscribes from the task events.
	private void OnDestroy () {
        if (task != null) {
			task.onTaskStarted -= StartWork;
			task.onTaskEnded -= StopWork;
		}
	}

    // OnEnable method
    // Subscribes to the pause and unpause events of the TimeManager.
    private void OnEnable () {
        GameManager.Instance.TimeManager.onPause += Paused;
        GameManager.Instance.TimeManager.onUnpause += Unpaused;
	}

    // OnDisable method
    // Pause and unpause handlers are removed, as is the animation audio handler.
    private void OnDisable () {
        // GameManager may already be gone when the scene unloads.
        if (GameManager.Instance != null) {
            GameManager.Instance.TimeManager.onPause -= Paused;
            GameManager.Instance.TimeManager.onUnpause -= Unpaused;
		}
		if (taskSurvivorScript != null) {
			// Only the task-animation handler is removed here; PlayAudio removes the
			// attack-animation one.
			taskSurvivorScript.onTaskAnimationFinished -= PlayAudioOnce;
		}
	}

    // Create Method. Creates an indicator on the tile for the task.
    public static TaskIndicatorScript Create(RegionTileScript tileScript, TaskBase task) {
        TaskIndicatorScript newTaskIndicatorScript = Instantiate<TaskIndicatorScript>(Prefab);
		newTaskIndicatorScript.name = Prefab.name + tileScript.Tile.position;
		newTaskIndicatorScript.transform.SetParent(tileScript.transform);
		
        SpriteRenderer spriteRenderer = newTaskIndicatorScript.GetComponent<SpriteRenderer>();
		Vector3 offset = spriteRenderer.bounds.size;
        // Offset by half the sprite size from the tile's top, with z set relative to the camera.
        newTaskIndicatorScript.transform.localPosition = new Vector3(
			offset.x / 2, 
			RegionMapScript.ToTop(0) - offset.y / 2, 
			ZPositions.Camera + 1 - tileScript.transform.position.z);

		newTaskIndicatorScript.Initialize(task);

		return newTaskIndicatorScript;
	}

	// called from the onTaskStarted event of TaskBase
	public void StartWork() {
        gameObject.SetActive(true);
		animator.SetBool("Performing", true);
		progress.gameObject.SetActive(true);
        // Started by name so StopWork can stop it by the same string.
        StartCoroutine("ProgressCoroutine");
		
		// No sound starts while paused; Unpaused starts it later.
		if (!GameManager.Instance.TimeManager.IsPaused) {
			PlayAudio();
		}

		// Skipped when an effect already exists, so repeated starts make one effect.
		if (task.OngoingPrefab != null && ongoingEffect == null) {
			var loader = ResourceLoader<GameObject>.GetLoader(StringConstants.OngoingEffectPrefabsDir);
			var prefab = loader.GetResource(task.OngoingPrefab);
			if (prefab != null) {
				ongoingEffect = Instantiate(prefab);
				ongoingEffect.transform.SetParent(transform, false);

				if (task.UsedRegionObject != null) {
					ongoingEffect.transform.position = task.UsedRegionObject.CenterWorldPosition;
				}
				else {
					ongoingEffect.transform.position = RegionMapScript.ToTileCenter(task.DisplayPosition);
				}
			}
		}
	}

    // StopWork Method
    // Stops the animation, the progress display, the progress coroutine and the audio,
    // and destroys the ongoing effect.
    public void StopWork() {
		animator.SetBool("Performing", false);
		progress.gameObject.SetActive(false);
        StopCoroutine("ProgressCoroutine");
        StopAudio();

		if (ongoingEffect != null) {
			// The reference is not cleared, but a destroyed object compares equal to null, so a
			// later start creates a new effect.
			Destroy(ongoingEffect);
		}
	}

    // Initialize
    // Stores the task, loads its sound and sets looping,
    // subscribes StartWork and StopWork to the task's start and end,
    // and calls StartWork if the task has already started.
    private void Initialize(TaskBase task) {
        this.task = task;

        if (!string.IsNullOrEmpty(task.Sound)) {
            audioSource.clip = ResourceLoader<AudioClip>.GetLoader("Audio").GetResource(task.Sound);
		}
		audioSource.loop = task.SoundLoop;
		task.onTaskStarted += StartWork;
		task.onTaskEnded += StopWork;

		// A task already running when the indicator is created starts showing at once.
		if (task.IsStarted) {
			StartWork();
		}
	}

    // onPause handler
    private void Paused() {
        StopAudio();
	}

    // onUnpause handler
    private void Unpaused() {
        if (task != null && task.IsStarted) {
            PlayAudio();
		}
	}

    // Plays the task sound, or plays it at the end of the survivor's task or attack animation.
	private void PlayAudio() {
		// Detaches earlier handlers so repeated calls leave at most one subscription.
		if (taskSurvivorScript != null) {
			taskSurvivorScript.onTaskAnimationFinished -= PlayAudioOnce;
			taskSurvivorScript.onAttackAnimationFinished -= PlayAudioOnce;
		}

		// Sound is tied to the survivor's animation here instead of played directly.
		if (task.SoundOnAnimationEnd && task.AssignedTo != null) {
			taskSurvivorScript = GameManager.Instance.RegionMapScript.GetSurvivorScript(task.AssignedTo.Uid);
			if (taskSurvivorScript == null) {
                Debug.LogErrorFormat("Can't find survivor script {0}", task.AssignedTo.Name);
				return;
			}
			if (task.SoundOnAnimationEndCombat) {
				var soundName = task.AssignedTo.WeaponAttackSound;
				if (string.IsNullOrEmpty(soundName)) {
					// Falls back to the hit sound when the weapon has no attack sound.
					soundName = task.AssignedTo.WeaponHitSound;
                }

				audioSource.clip = ResourceLoader<AudioClip>.GetLoader("Audio").GetResource(soundName);

				taskSurvivorScript.onAttackAnimationFinished += PlayAudioOnce;
			}
			else {
				taskSurvivorScript.onTaskAnimationFinished += PlayAudioOnce;
			}
		}
		else if (audioSource.clip != null) {
			audioSource.Play();
		}
	}

    // Plays the clip unless it is already playing or missing
	private void PlayAudioOnce() {
        // A clip still playing is not restarted, so fast animation loops do not overlap sounds.
        if (audioSource == null || audioSource.isPlaying || audioSource.clip == null)
        {
            return;
        }
        audioSource.Play();
	}

    // audio is stopped
    private void StopAudio ()
    {
		if (taskSurvivorScript != null) {
			taskSurvivorScript.onTaskAnimationFinished -= PlayAudioOnce;
		}
		
		// Paused, not stopped, so a looping clip resumes where it left off.
		audioSource.Pause();
	}

    // Updates the progress bar with the task's completion every frame.
   private IEnumerator ProgressCoroutine() {
		// Runs until StopWork stops it or the object is disabled.
		while (true) {
			progress.SetProgress(task.PercentComplete);
			yield return null;
		}
	}

    // Prefab of the task indicator.
    private static TaskIndicatorScript Prefab
    {
        get { return ResourceLoader<TaskIndicatorScript>.GetLoader(StringConstants.PrefabsDir).GetResource("TaskIndicatorPrefab"); }
    }

    // Awake method.
    // Gets the Animator and AudioSource components.
    private void Awake ()
    {
		animator = GetComponent<Animator>();
		audioSource = GetComponent<AudioSource>();
    }
}
