/*
 * Shows a blood puddle sprite at the puddle's world position and destroys itself once the puddle
 * model reports that it should go. Create builds the object with its sprite renderer and
 * component, then Initialize reads the model. The onDestroy callback runs from Unity's OnDestroy,
 * so the creator is told when the object is gone.
 */
using UnityEngine;

public class BloodPuddleScript : MonoBehaviour
{
    BloodPuddle puddle;
    public event System.Action onDestroy;
    
    void Update()
    {
        if (puddle.ShouldDestroy)
        {
            Object.Destroy(gameObject);
        }
    }
    
    void OnDestroy()
    {
        if (onDestroy != null)
        {
            onDestroy();
        }
    }
    
    public static BloodPuddleScript Create(BloodPuddle puddle, System.Action onDestroy)
    {
        var go = new GameObject("Blood Puddle");
        var script = go.AddComponent<BloodPuddleScript>();
        // The SpriteRenderer has to exist before Initialize runs, because Initialize fetches it
        // with GetComponent.
        go.AddComponent<SpriteRenderer>();
        script.Initialize(puddle);
        script.onDestroy = onDestroy;
        return script;
    }
    
    public void Initialize(BloodPuddle puddle)
    {
        this.puddle = puddle;
        transform.position = puddle.WorldPosition;
        
        SpriteRenderer spriteRenderer = gameObject.GetComponent<SpriteRenderer>();
        spriteRenderer.sprite = GameManager.Instance.SpriteManager.GetSprite(puddle.Sprite);
        spriteRenderer.sortingOrder = ZPositions.BloodPuddle;
    }
}
