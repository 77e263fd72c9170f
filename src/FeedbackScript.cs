/*
 * Floating text that drifts upward, tells its spawner when the next queued text may start, and
 * destroys itself at the end of its lifetime. CreateFeedback builds it inactive under a spawner,
 * and StartFeedback activates it and runs MainCoroutine.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class FeedbackScript : MonoBehaviour
{
  static FeedbackScript Prefab
  {
    get
    {
      return ResourceLoader<FeedbackScript>.GetLoader("Prefabs").GetResource("FeedbackPrefab");
    }
  }

  [SerializeField]
  protected Text feedbackText;

  /// <summary>
  /// Polled by FeedbackSpawner: once true, the spawner moves on to the next text queued at the same
  /// position.
  /// </summary>
  public bool canSpawnNext = false;
  public bool started = false;

  protected virtual float Separation
  {
    get
    {
      return 0.75f;
    }
  }

  protected virtual float Speed
  {
    get
    {
      return 0.4f;
    }
  }

  protected virtual float Lifetime
  {
    get
    {
      return 1.5f;
    }
  }

  protected IEnumerator MainCoroutine()
  {
    // Time only advances while timeScale is above zero, using real delta time. With the defaults
    // the text rises 0.4 units per second, allows the next at 0.75 s, and is destroyed at 1.5 s
    // after rising 0.6 units.
    var time = 0f;
    while (true)
    {
      if (Time.timeScale > 0)
      {
        var delta = TimeManagerScript.GetRealDeltaTime();
        transform.Translate(0, delta * Speed, 0, Space.Self);
        time += delta;
        if (time >= Separation)
        {
          canSpawnNext = true;
        }
        if (time >= Lifetime)
        {
          // Set again here so the queue still advances when a subclass's Separation is longer than
          // its Lifetime.
          canSpawnNext = true;
          Destroy(gameObject);
          yield break;
        }
      }
      yield return null;
    }
  }

  public static FeedbackScript CreateFeedback(string text, Color color, Vector2 worldPosition, FeedbackSpawner spawner)
  {
    var obj = Instantiate(Prefab);
    obj.transform.SetParent(spawner.transform);
    obj.transform.position = worldPosition;
    // Kept inactive until the spawner starts it, so texts queued at the same position do not show
    // at once.
    obj.gameObject.SetActive(false);

    obj.Initialize(text, color);

    return obj;
  }

  public void StartFeedback()
  {
    started = true;
    gameObject.SetActive(true);
    StartCoroutine(MainCoroutine());
  }

  protected void Initialize(string text, Color color)
  {
    feedbackText.color = color;
    feedbackText.text = text;
  }
}
