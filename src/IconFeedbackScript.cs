/*
 * Floating feedback that shows text and an icon. It is built from a prefab loaded by name, placed
 * at a world position under a spawner's transform and created inactive. Separation and Speed
 * override base values from FeedbackScript with fixed numbers.
 */
using UnityEngine;
using UnityEngine.UI;

public class IconFeedbackScript : FeedbackScript 
{
    [SerializeField]
    private Image feedbackIcon;

    private static IconFeedbackScript Prefab
    {
        get
        {
            return ResourceLoader<IconFeedbackScript>.GetLoader("Prefabs").
                GetResource("IconFeedbackPrefab");
        }
    }

    protected override float Separation
    {
        get
        {
            return 0.8f;
        }
    }

    protected override float Speed
    {
        get
        {
            return 0.7f;
        }
    }
 
    public static IconFeedbackScript CreateFeedback(string text, Color color, Vector2 worldPosition,
                                                    string iconName, FeedbackSpawner spawner)
    {
        // Every read of the Prefab property fetches the prefab through ResourceLoader again.
        var feedbackObject = (IconFeedbackScript)Instantiate(Prefab);
        
        feedbackObject.transform.SetParent(spawner.transform);
        feedbackObject.transform.position = worldPosition;
        // The object is returned inactive, so it shows only once something else activates it.
        feedbackObject.gameObject.SetActive(false);
        
        Sprite sprite = GameManager.Instance.SpriteManager.GetSprite(iconName);
        feedbackObject.Initialize(text, color, sprite); 

        return feedbackObject;
    }
    
    /// <summary>
    /// feedbackText is inherited from FeedbackScript, and feedbackIcon is the serialized image on
    /// this prefab.
    /// </summary>
    protected void Initialize(string text, Color color, Sprite sprite)
    {
        this.feedbackText.color = color;
        this.feedbackText.text = text; 
        this.feedbackIcon.sprite = sprite;
    }
}
