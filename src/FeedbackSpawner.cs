/*
 * Queues feedback texts by world position so texts at one spot appear one after another instead of
 * overlapping. Each frame Update checks every queue's head: once it has been destroyed or allows
 * the next, it is dequeued and the new head is started, and empty queues are removed.
 */
using UnityEngine;
using System.Collections.Generic;

public class FeedbackSpawner : MonoBehaviour
{
  /// <summary>
  /// Keys use exact Vector2 equality, so only positions that match exactly share a queue.
  /// </summary>
  public Dictionary<Vector2, Queue<FeedbackScript>> feedbacks = new Dictionary<Vector2, Queue<FeedbackScript>>();

  void Update()
  {
    // Keys are copied because entries are removed inside the loop, and removing from a dictionary
    // while enumerating it would throw.
    var keys = new List<Vector2>(feedbacks.Keys);
    foreach (var key in keys)
    {
      var queue = feedbacks[key];
      var feedback = queue.Peek();
      // Unity's null check catches a text that destroyed itself. One that only allows the next is
      // dropped from the queue but keeps floating on its own.
      if (feedback == null || feedback.canSpawnNext)
      {
        queue.Dequeue();
        if (queue.Count == 0)
        {
          feedbacks.Remove(key);
          continue;
        }

        feedback = queue.Peek();
      }

      if (!feedback.started)
      {
        feedback.StartFeedback();
      }
    }
  }

  public void CreateFeedback(string text, Color color, Vector2 worldPosition)
  {
    if (!feedbacks.ContainsKey(worldPosition))
    {
      feedbacks[worldPosition] = new Queue<FeedbackScript>();
    }

    feedbacks[worldPosition].Enqueue(FeedbackScript.CreateFeedback(text, color, worldPosition, this));
  }

  public void CreateIconFeedback(string text, Color color, Region region, Vector2 worldPosition, string iconName)
  {
    // Icon feedback for any region other than the displayed one is discarded; CreateFeedback has
    // no such check.
    if (region != GameManager.Instance.DisplayedRegion)
    {
      return;
    }

    if (!feedbacks.ContainsKey(worldPosition))
    {
      feedbacks[worldPosition] = new Queue<FeedbackScript>();
    }

    feedbacks[worldPosition].Enqueue(IconFeedbackScript.CreateFeedback(text, color, worldPosition, iconName, this));
  }

  public void ClearFeedback()
  {
    foreach (var feedbackQueue in feedbacks.Values)
    {
      // Destroys every text still queued, including ones already started, then empties the queues
      // and the dictionary.
      foreach (var feedback in feedbackQueue)
      {
        if (feedback != null)
        {
          Destroy(feedback.gameObject);
        }
      }

      feedbackQueue.Clear();
    }

    feedbacks.Clear();
  }
}
