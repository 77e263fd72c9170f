/*
 * Resolves sprite names from a serialized list, from PNG files in each mod's Sprites folder and
 * from a resources fallback. The name dictionary is built lazily on the first lookup, and
 * GetSprites caches comma-separated sets. SetSprites replaces the stored list, and GetDiff
 * compares it with another list.
 */
using System;
using System.Collections.Generic;
using System.IO;

using UnityEngine;

#pragma warning disable 0649

public class SpriteManagerScript : MonoBehaviour
{
	[SerializeField, HideInInspector]
	private List<Sprite> spriteList;

	private Dictionary<string, Sprite> allSprites;

	private Dictionary<string, Sprite[]> spriteSets = new Dictionary<string, Sprite[]>();

	public void SetSprites(List<Sprite> sprites)
	{
		spriteList = sprites;
	}

	public void GetDiff(List<Sprite> sprites, out List<Sprite> missing, out List<Sprite> extra)
	{
		missing = new List<Sprite>(sprites);
		// missing holds sprites that were given but not stored, and extra holds stored sprites
		// that were not given.
		missing.RemoveAll(x => spriteList.Contains(x));

		extra = new List<Sprite>(spriteList);
		extra.RemoveAll(x => sprites.Contains(x));
	}

	public Sprite GetSprite(string fullName, bool allowNull = false)
	{
		string name = fullName;
		int slashIndex = name.LastIndexOf('/');
		if (slashIndex > 0)
		{
			name = name.Substring(slashIndex + 1);
		}

		// "transparent" always resolves to null.
		if(name == "transparent")
		{
			return null;
		}

		Initialize();

		var result = allSprites.ContainsKey(name) ? allSprites[name] : null;

		if (result == null)
		{
			result = ResourceLoader<Sprite>.GetLoader("Sprites").GetResource(fullName, allowNull);
		}

		return result;
	}

	public Sprite GetSpriteOrDefault(string fullName, string defaultName)
	{
		var result = GetSprite(fullName);
		return result ?? GetSprite(defaultName);
	}

	public Sprite[] GetSprites(string names)
	{
		if (!spriteSets.ContainsKey(names))
		{
			var list = new List<Sprite>();
			var split = names.Split(',');
			foreach (string nextName in split)
			{
				var sprite = GetSprite(nextName);
				if (sprite != null)
				{
					list.Add(sprite);
				}
			}
			spriteSets[names] = list.ToArray();
		}
		return spriteSets[names];
	}

	private void Initialize()
	{
		// Runs once, so mod files added later are not seen. Mod PNGs are added after the list, so
		// one sharing a built-in sprite's name replaces it, and later mods replace earlier ones.
		if (allSprites == null)
		{
			allSprites = new Dictionary<string, Sprite>();
			foreach (var sprite in spriteList)
			{
				allSprites[sprite.name] = sprite;
			}

			foreach(var mod in ConfigUtils.ModList)
			{
				// Mod "x" gives Mods/x/Sprites with the platform separator, a path relative to the
				// working directory.
				string modSpritePath = string.Format("Mods{0}{1}{0}Sprites", Path.DirectorySeparatorChar, mod);
				if(Directory.Exists(modSpritePath))
				{
					var paths = new List<string>();
					GetPngsInDirRecursive(paths, modSpritePath);
					foreach(var path in paths)
					{
						try
						{
							Texture2D tex = new Texture2D(1,1);
							tex.LoadImage(File.ReadAllBytes(path));
							// LoadImage resizes the 1x1 texture to the image size, and the pivot
							// is the bottom-left corner.
							Sprite spr = Sprite.Create(tex, new Rect(0,0,tex.width,tex.height), Vector2.zero);
							string key = path.Substring(path.LastIndexOf(Path.DirectorySeparatorChar)+1);
							// The key is the file name without its folders or four-character
							// extension, so .../ui/icon.png becomes "icon".
							key = key.Remove(key.Length - 4);
							allSprites[key] = spr;
						}
						catch(Exception ex)
						{
							// A file that fails to load is logged and skipped, and the remaining
							// files still load.
							Debug.LogError("Couldn't load texture: " + path);
							Debug.LogException(ex);
						}
					}
				}
			}
		}
	}

	private void GetPngsInDirRecursive(List<string> result, string dirPath)
	{
		var pngs = Directory.GetFiles(dirPath, "*.png");
		foreach(var path in pngs)
		{
			result.Add(path);
		}
		var subDirs = Directory.GetDirectories(dirPath);
		foreach(var subDir in subDirs)
		{
			GetPngsInDirRecursive(result, subDir);
		}
	}
}
