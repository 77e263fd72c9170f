/*
 * Inspector data for one survivor animation, holding frame textures, size, pivot and timing, with
 * Interval giving seconds per frame (30 fps gives about 0.033).
 */
using System;

using UnityEngine;

public class SurvivorAnimationData : MonoBehaviour
{
	public Texture2D[] parts;
	public string animationName;
	public UnityEngine.Object animationFolder;
	public Vector2 frameSize;
	public Vector2 pivot;
	public AnimationClip clip;
	public float fps = 30;
	public bool loop = true;
	public float Interval { get { return 1f / fps; } }
	public int pixelsPerUnit = 128;
}
