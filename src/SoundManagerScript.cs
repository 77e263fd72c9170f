/*
 * Central audio service that resolves clip names against a serialized list, with a resource-folder
 * fallback. It plays one-shot sounds on fixed or temporary sources and drives layered music. Game
 * music uses only the first layer, while combat music loads one clip per layer and lets
 * SetCombatLayers choose which layers get a nonzero target volume. StopMusic resets the layer
 * count, so the next SetCombatLayers call always applies.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

#pragma warning disable 0649

public class SoundManagerScript : MonoBehaviour
{
	[SerializeField]
	private MusicLayer[] musicPlayers = new MusicLayer[0];

	[SerializeField]
	private AudioSource interactionPlayer;

	[SerializeField]
	private AudioSource ambiencePlayer;

	[SerializeField]
	private AudioSource combatPlayer;

	[SerializeField]
	private TemporaryAudioPlayer movablePlayerPrefab;

	[SerializeField]
	private AudioClip[] clipList = new AudioClip[0];

	[SerializeField]
	private AudioClip gameMusic;

	[SerializeField]
	private AudioClip[] combatLevels = new AudioClip[0];

	[SerializeField]
	private float gameMusicVolume = 0.1f;

	[SerializeField]
	private float combatMusicVolume = 0.16f;

	private Dictionary<string, AudioClip> allClips;

	private Dictionary<string, AudioClip[]> audioSets = new Dictionary<string, AudioClip[]>();

	private int currentLayers;

	private bool isCombatMusic;

	public bool IsCombatMusic { get { return isCombatMusic; } }

	public AudioClip GetClip(string fullName, bool allowNull = false)
	{
		// Only the part after the last slash is looked up in the list, so "sfx/click" looks up
		// "click", while a slash at index 0 is kept. The resource fallback still gets the full
		// name.
		string name = fullName;
		int slashIndex = name.LastIndexOf('/');
		if (slashIndex > 0)
		{
			name = name.Substring(slashIndex + 1);
		}

		// "quiet" always returns null, and the play methods skip null clips.
		if(name == "quiet")
		{
			return null;
		}

		if(allClips == null)
		{
			// Built once on first use, and with duplicate clip names the later clip wins.
			allClips = new Dictionary<string, AudioClip>();
			foreach (var clip in clipList)
			{
				allClips[clip.name] = clip;
			}
		}

		var result = allClips.ContainsKey(name) ? allClips[name] : null;

		if (result == null)
		{
			result = ResourceLoader<AudioClip>.GetLoader("Audio").GetResource(fullName, allowNull);
		}

		return result;
	}

	public AudioClip GetClipOrDefault(string fullName, string defaultName)
	{
		var result = GetClip(fullName);
		return result ?? GetClip(defaultName);
	}

	public AudioClip[] GetClips(string names)
	{
		// Cached under the whole comma string, and names resolving to null are dropped, so
		// "a,quiet" yields at most one clip.
		if (!audioSets.ContainsKey(names))
		{
			var list = new List<AudioClip>();
			var split = names.Split(',');
			foreach (string nextName in split)
			{
				var clip = GetClip(nextName);
				if (clip != null)
				{
					list.Add(clip);
				}
			}
			audioSets[names] = list.ToArray();
		}
		return audioSets[names];
	}

	public void PlayCombatSound(string clipName)
	{
		if (String.IsNullOrEmpty(clipName))
		{
			return;
		}

		AudioClip clip = GetClip(clipName);
		if(clip == null)
		{
			return;
		}

		combatPlayer.PlayOneShot(clip);
	}

	public void PlayClipAtPoint(string clipName, Vector2 position)
	{
		PlayClipAtPoint(GetClip(clipName), new Vector3(position.x, position.y, ZPositions.Sounds));
	}

	public void PlayClipAtPoint(AudioClip clip, Vector3 position)
	{
		if (clip == null)
		{
			return;
		}

		// Each call spawns its own player object, so sounds at different points can overlap.
		var audioPlayer = (TemporaryAudioPlayer)Instantiate(movablePlayerPrefab);
		audioPlayer.Initialize(clip, new Vector3(position.x, position.y, ZPositions.Sounds));
	}

    public void PlayInteractionClip(string clipName)
	{
		PlayInteractionClip(GetClip(clipName));
	}

	public void PlayInteractionClip(AudioClip clip)
	{
		if (clip == null)
		{
			return;
		}

		interactionPlayer.PlayOneShot(clip);
	}

	public void ClickSound()
	{
		PlayInteractionClip("click");
	}

	public void ToggleMusicEnabled()
	{
		ambiencePlayer.enabled = !ambiencePlayer.enabled;
		foreach (var player in musicPlayers)
		{
			player.ToggleMusicEnabled();
		}
	}

	public void StopMusic()
	{
		ambiencePlayer.Stop();
		foreach (var player in musicPlayers)
		{
			player.Stop();
		}
		currentLayers = 0;
	}

	public void ActivateCombatMusic()
	{
		StopMusic();
		ambiencePlayer.Play();
		// Needs at least as many music layers as combat clips. Every layer starts at volume 0, and
		// SetCombatLayers(1) then zeroes the target of all but the first.
		for(int i = 0; i < combatLevels.Length; i++)
		{
			var player = musicPlayers[i];
			player.SetClip(combatLevels[i], combatMusicVolume);
			player.Volume = 0f;
			player.targetVolume = combatMusicVolume;
			player.Play();
		}
		SetCombatLayers(1);
		isCombatMusic = true;
	}

	public void ActivateGameMusic()
	{
		StopMusic();
		ambiencePlayer.Play();
		musicPlayers[0].SetClip(gameMusic, gameMusicVolume);
		musicPlayers[0].Play();
		musicPlayers[0].Volume = 0f;
		musicPlayers[0].targetVolume = gameMusicVolume;
		isCombatMusic = false;
	}

	public void SetCombatLayers(int layer)
	{
		if (currentLayers != layer)
		{
			Debug.Log("Setting audio layers: " + layer);
			currentLayers = layer;
			for(int i = 0; i < musicPlayers.Length; i++)
			{
				// Only index layer-1 is on, plus index 3 at layer 3, so layer 3 turns on indices 2
				// and 3, layer 2 turns on index 1, and layer 0 turns on none.
				var shouldBeOn = i == layer - 1 || (i == 3 && layer == 3);
				musicPlayers[i].targetVolume = shouldBeOn
                    ? combatMusicVolume
                    : 0;
			}
		}
	}

	public void IncreaseCombatLayers(int layers)
	{
		// Layers only go up here, and a lower value is ignored.
		if(layers > currentLayers)
		{
			SetCombatLayers(layers);
		}
	}

	public static void PlayClipAtCamera(string clipName)
	{
		// Without a GameManager the clip loads straight from resources and plays at the main
		// camera, bypassing the clip list and the quiet rule.
		if(GameManager.Instance != null)
			GameManager.Instance.SoundManager.PlayInteractionClip(clipName);
		else {
			var clip = ResourceLoader<AudioClip>.GetLoader("Audio").GetResource(clipName);
			if(clip != null) AudioSource.PlayClipAtPoint(clip, Camera.main.transform.position);
		}
	}
}
