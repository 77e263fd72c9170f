using System.Collections.Generic;
using System.Linq;
using UnityEngine.UI;
using UnityEngine.Events;

public static class ExtensionUtils
{
  /// <summary>
  /// Removes every previous listener first, so repeated calls leave one handler; passing null
  /// clears the control's handlers.
  /// </summary>
  public static void SetOnClick(this Button button, UnityAction onClick)
  {
    button.onClick.RemoveAllListeners();
    if (onClick != null)
      button.onClick.AddListener(onClick);
  }

  public static void SetOnValueChanged(this InputField input, UnityAction<string> onChange)
  {
    input.onValueChanged.RemoveAllListeners();
    if (onChange != null)
      input.onValueChanged.AddListener(onChange);
  }

  public static void SetOnValueChanged(this Toggle input, UnityAction<bool> onChange)
  {
    input.onValueChanged.RemoveAllListeners();
    if (onChange != null)
      input.onValueChanged.AddListener(onChange);
  }

  public static void SetOnEndEdit(this InputField input, UnityAction<string> onChange)
  {
    input.onEndEdit.RemoveAllListeners();
    if (onChange != null)
      input.onEndEdit.AddListener(onChange);
  }

  public static void SetOnValueChanged(this Slider input, UnityAction<float> onChange)
  {
    input.onValueChanged.RemoveAllListeners();
    if (onChange != null)
      input.onValueChanged.AddListener(onChange);
  }

  /// <summary>
  /// Stops at the first element, so it does not walk the whole sequence the way Count() does.
  /// </summary>
  public static bool IsEmpty<T>(this IEnumerable<T> container) {
    foreach (var element in container)
      return false;
    return true;
  }

  /// <summary>
  /// Compares as sets: order and duplicates are ignored, so [1,1,2] equals [2,1].
  /// </summary>
  public static bool EqualsUnordered<T>(this IEnumerable<T> container, IEnumerable<T> other)
  {
    HashSet<T> set1 = new HashSet<T>(container);
    HashSet<T> set2 = new HashSet<T>(other);

    foreach (T e1 in set1)
      if (!set2.Contains(e1))
        return false;

    foreach (T e2 in set2)
      if (!set1.Contains(e2))
        return false;

    return true;
  }

  /// <summary>
  /// A random option that is not among the existing ones; when every option is taken, any option.
  /// </summary>
  public static T GetNonRecurringRandom<T>(this IEnumerable<T> options, IEnumerable<T> existing)
  {
    HashSet<T> used = new HashSet<T>(existing);
    List<T> free = options.Where(x => !used.Contains(x)).ToList();
    if (free.Count == 0)
      free = options.ToList();
    return free[UnityEngine.Random.Range(0, free.Count)];
  }

  public static T GetRandomElement<T>(this T[] array)
  {
    return array[UnityEngine.Random.Range(0, array.Length)];
  }

  /// <summary>
  /// Drops the points of a tile path that can be skipped by walking straight: from each kept point
  /// the path goes to the farthest following point still reachable in a straight line. The first
  /// and last points stay.
  /// </summary>
  public static List<MapPosition> SmoothPath(this List<MapPosition> path, System.Func<MapPosition, MapPosition, bool> canWalkBetween)
  {
    if (path.Count < 3)
      return path;
    List<MapPosition> result = new List<MapPosition> { path[0] };
    MapPosition anchor = path[0];
    for (int i = 2; i < path.Count; i++)
    {
      if (!canWalkBetween(anchor, path[i]))
      {
        anchor = path[i - 1];
        result.Add(anchor);
      }
    }
    result.Add(path[path.Count - 1]);
    return result;
  }
}
