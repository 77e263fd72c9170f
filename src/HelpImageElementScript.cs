/*
 * Displays an image element of a help page. It shows the first sprite and, when there are several,
 * cycles through them at the element's frame rate. The animation starts from Initialize if the
 * object is active, and again from OnEnable, because disabling the object stops its coroutines.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class HelpImageElementScript : HelpBaseElementScript
{
    [SerializeField]
    private Image image;

    private HelpImageElement imageElement;

    public override void Initialize(HelpBaseElement element)
    {
        base.Initialize(element);

        imageElement = element as HelpImageElement;

        if (imageElement == null)
        {
            Debug.LogError("Element is not an image element");
        }

        Sprite initialSprite = GameManager.Instance.SpriteManager.GetSprite(imageElement.Sprites[0]);

        image.sprite = initialSprite;

        if (gameObject.activeInHierarchy && imageElement.Sprites.Length > 1)
        {
            StartCoroutine(UpdateSpriteCoroutine());
        }
    }

    /// <summary>
    /// imageElement is null until Initialize has run, so an enable that comes before initialization
    /// starts nothing.
    /// </summary>
    public void OnEnable()
    {
        if (imageElement != null && imageElement.Sprites.Length > 1)
        {
            StartCoroutine(UpdateSpriteCoroutine());
        }
    }

    /// <summary>
    /// Sprites are looked up once before the loop. Frames advance on real time, so the time scale
    /// has no effect. At UpdateFps 4 each frame shows for 0.25 seconds, and the modulo wraps the
    /// index, so three sprites play 0, 1, 2, 0 and so on.
    /// </summary>
    private IEnumerator UpdateSpriteCoroutine()
    {
        Sprite[] sprites = new Sprite[imageElement.Sprites.Length];
        for (int i = 0; i < imageElement.Sprites.Length; i++)
        {
            sprites[i] = GameManager.Instance.SpriteManager.GetSprite(imageElement.Sprites[i]);
        }

        int currentFrame = 0;
        float waitTime = 1f / imageElement.UpdateFps;

        while (true)
        {
            image.sprite = sprites[currentFrame];

            float nextFrame = Time.realtimeSinceStartup + waitTime;
            while (Time.realtimeSinceStartup < nextFrame)
            {
                yield return null;
            }

            currentFrame = (currentFrame + 1) % sprites.Length;
        }
    }
}
