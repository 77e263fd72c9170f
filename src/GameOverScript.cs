/*
 * Fades in a game-over image and its shadow using real time, so the fade ignores the time scale,
 * and returns to the title screen after a fixed total time.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameOverScript : MonoBehaviour
{
    [SerializeField]
    protected Image gameOverImage;

    [SerializeField]
    protected Image shadowImage;

    [SerializeField]
    protected float fadeTime = 3f;

    [SerializeField]
    protected float totalTime = 5f;

    private float startTime;

    void Start()
    {
        startTime = Time.realtimeSinceStartup;
    }

    // Update is called once per frame
    void Update()
    {
        float timePassed = (Time.realtimeSinceStartup - startTime);

        // Alpha is timePassed / fadeTime: with fadeTime 3, one second gives about 0.33, and the
        // images reach full opacity at three seconds.
        shadowImage.color = new Color(shadowImage.color.r, shadowImage.color.g, shadowImage.color.b, timePassed / fadeTime);
        gameOverImage.color = new Color(gameOverImage.color.r, gameOverImage.color.g, gameOverImage.color.b, timePassed / fadeTime);

        if (timePassed >= totalTime)
        {
            GameManager.Instance.BackToTitle();
        }
    }
}
