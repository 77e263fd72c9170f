/*
 * Plays two splash movies in turn, each skippable by a click or key press, then names the main
 * menu as the transition scene's next scene and loads the transition scene.
 */
using System;
using System.Collections;
using System.Globalization;

using UnityEngine;
using UnityEngine.SceneManagement;

#pragma warning disable 0649

public class SplashScript : MonoBehaviour
{
    [SerializeField]
    private MovieTexture mimevikSplash;
    [SerializeField]
    private MovieTexture judgmentSplash;
    [SerializeField]
    private GameObject mimevikObj;
    [SerializeField]
    private GameObject judgmentObj;

    IEnumerator Start()
	{
        // The data is written with dot decimals, so numbers are read and written alike on every system.
        CultureInfo.DefaultThreadCurrentCulture = CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        Debug.LogFormat("Judgment build {0}\nTime: {1}; UTC: {2}", ConfigUtils.VersionNumber, DateTime.Now, DateTime.UtcNow);

        judgmentObj.SetActive(false);
        mimevikSplash.loop = false;
        mimevikSplash.Play();
        while(mimevikSplash.isPlaying) {
            if(Input.GetMouseButtonDown(0) || Input.anyKeyDown) {
                // Waiting one frame after a skip stops the same press, which still counts as down
                // this frame, from also skipping the next movie.
                yield return null;
                break;
            }
            yield return null;
        }
        mimevikObj.SetActive(false);
        judgmentObj.SetActive(true);

        judgmentSplash.loop = false;
        judgmentSplash.Play();

        while(judgmentSplash.isPlaying) {
            if(Input.GetMouseButtonDown(0) || Input.anyKeyDown) {
                yield return null;
                break;
            }
            yield return null;
        }

        // nextScene must be set before the transition scene loads.
        TransitionSceneScript.nextScene = SceneNames.MainMenuScene;
        SceneManager.LoadScene(SceneNames.TransitionScene);
    }
}
