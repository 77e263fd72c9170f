using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Helpers shared across the game: map distances, game state shortcuts, game clock conversions,
/// text and UI hierarchy helpers.
/// </summary>
public static class Utils
{
    #region Map

    /// <summary>
    /// Tile distance scaled by 100 (so it stays an int): straight steps cost 100 and diagonal
    /// steps diagonalCost, 141 being the true diagonal and 100 counting a diagonal as one step.
    /// </summary>
    public static int GetDistanceMultiplied(MapPosition a, MapPosition b, int diagonalCost = 141)
    {
        int dx = Math.Abs(a.x - b.x);
        int dy = Math.Abs(a.y - b.y);
        int diagonal = Math.Min(dx, dy);
        int straight = Math.Max(dx, dy) - diagonal;
        return straight * 100 + diagonal * diagonalCost;
    }

    /// <summary>
    /// The first of the positions nearest to target.
    /// </summary>
    public static MapPosition GetClosestPosition(IEnumerable<MapPosition> positions, MapPosition target)
    {
        MapPosition closest = null;
        int closestDistance = int.MaxValue;
        foreach (MapPosition position in positions)
        {
            int distance = GetDistanceMultiplied(position, target);
            if (distance < closestDistance)
            {
                closest = position;
                closestDistance = distance;
            }
        }
        return closest;
    }

    /// <summary>
    /// The tile of the base on the world map.
    /// </summary>
    public static MapPosition BasePosition
    {
        get { return GameState.Instance.regions.WorldRegion.objects.GetObjectsOfType(ConfigConstants.BaseObjectId)[0].TilePositions.First(); }
    }

    /// <summary>
    /// Equal in x and y; z is ignored.
    /// </summary>
    public static bool AreaVectorsEqual(Vector2 a, Vector3 b)
    {
        return FloatEqual(a.x, b.x) && FloatEqual(a.y, b.y);
    }

    public static bool FloatEqual(float a, float b)
    {
        return Mathf.Abs(a - b) < 0.0001f;
    }

    #endregion Map

    #region Game state

    public static IEnumerable<Survivor> AllSurvivors
    {
        get { return GameState.Instance.allObjects.GetAllObjectsOfType<Survivor>(AllObjects.GameObjectType.Creature); }
    }

    public static int SurvivorCount
    {
        get { return AllSurvivors.Count(); }
    }

    public static IEnumerable<ResearchType> CompletedResearch
    {
        get { return GameState.Instance.researchedTechnologies.Contents.Select(x => EntityTypeGetter<ResearchType>.GetEntityType(x)); }
    }

    /// <summary>
    /// The items of the dictionary key (itemId = count).
    /// </summary>
    public static Inventory GetInventoryFromConfig(ConfigEntity entity, string key)
    {
        return ConfigUtils.ParseInventory(entity, key);
    }

    #endregion Game state

    #region Time

    /// <summary>
    /// Game time is counted in game minutes.
    /// </summary>
    public static float HourLength
    {
        get { return 60f; }
    }

    public static float DayLength
    {
        get { return 24f * HourLength; }
    }

    /// <summary>
    /// Days are numbered from 1: the game starts on day 1.
    /// </summary>
    public static long GetDay(long gameTime)
    {
        return gameTime / (long)DayLength + 1;
    }

    /// <summary>
    /// The hour of the day, 0 to 23.
    /// </summary>
    public static long GetHour(long gameTime)
    {
        return gameTime % (long)DayLength / (long)HourLength;
    }

    /// <summary>
    /// The time of day as hours and minutes, e.g. "07:05".
    /// </summary>
    public static string GetTimeString(long gameTime)
    {
        return string.Format("{0:00}:{1:00}", GetHour(gameTime), gameTime % (long)HourLength);
    }

    #endregion Time

    #region Text

    public static string CapitalizeWord(string word)
    {
        if (string.IsNullOrEmpty(word))
        {
            return word;
        }
        return char.ToUpper(word[0]) + word.Substring(1);
    }

    /// <summary>
    /// Logs the message (formatted with args when given) with the current game day and time.
    /// </summary>
    public static void DebugTime(string message, params object[] args)
    {
        long gameTime = (long)GameManager.Instance.TimeManager.GameTime;
        Debug.LogFormat("[Day {0} {1}] {2}", GetDay(gameTime), GetTimeString(gameTime), args.Length > 0 ? string.Format(message, args) : message);
    }

    #endregion Text

    #region Unity

    /// <summary>
    /// Instantiates the prefab as the last child of parent.
    /// </summary>
    public static T AddSlab<T>(Transform parent, T prefab) where T : Component
    {
        T slab = UnityEngine.Object.Instantiate(prefab);
        slab.transform.SetParent(parent, false);
        return slab;
    }

    public static void RemoveAllChildren(Transform parent)
    {
        for (int i = parent.childCount - 1; i >= 0; i--)
        {
            UnityEngine.Object.Destroy(parent.GetChild(i).gameObject);
        }
    }

    /// <summary>
    /// Searches the whole hierarchy below parent, depth first; null when no child has the name.
    /// </summary>
    public static Transform FindChildWithName(Transform parent, string name)
    {
        for (int i = 0; i < parent.childCount; i++)
        {
            Transform child = parent.GetChild(i);
            if (child.name == name)
            {
                return child;
            }
            Transform found = FindChildWithName(child, name);
            if (found != null)
            {
                return found;
            }
        }
        return null;
    }

    /// <summary>
    /// Places a hover panel (pivot top left) beside the mouse, on the side of the cursor that
    /// keeps it on screen.
    /// </summary>
    public static void SetHoverPosition(RectTransform rect)
    {
        Vector3 position = Vector3.zero;
        position.x = Input.mousePosition.x <= Screen.width / 2
            ? Input.mousePosition.x + 5
            : Input.mousePosition.x - 5 - rect.rect.width;
        position.y = Input.mousePosition.y <= Screen.height / 2
            ? Input.mousePosition.y + 20 + rect.rect.height
            : Input.mousePosition.y - 20;
        rect.position = position;
    }

    /// <summary>
    /// What the screenshot camera shows (it renders into GameManager.saveGameTexture while the
    /// save panel is open), as a Texture2D for the save slot.
    /// </summary>
    public static Texture2D GetScreenSnapshot()
    {
        RenderTexture renderTexture = GameManager.Instance.saveGameTexture;
        RenderTexture previous = RenderTexture.active;
        RenderTexture.active = renderTexture;
        Texture2D snapshot = new Texture2D(renderTexture.width, renderTexture.height, TextureFormat.RGBA32, false);
        snapshot.ReadPixels(new Rect(0, 0, renderTexture.width, renderTexture.height), 0, 0);
        snapshot.Apply();
        RenderTexture.active = previous;
        return snapshot;
    }

    #endregion Unity
}
