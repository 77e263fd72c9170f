using System.Collections.Generic;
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
}
