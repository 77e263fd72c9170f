/*
 * Intermediate scene step that frees unused assets, then loads whichever scene name is in a static
 * field.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class TransitionSceneScript : MonoBehaviour
{
	#region Public Fields

	/// <summary>
	/// Static, so it keeps its value across scene loads and can be set before this scene starts.
	/// </summary>
	public static string nextScene = "MainMenuScene";

	#endregion Public Fields

	#region Private Methods

	private void Start()
	{
		Resources.UnloadUnusedAssets();

		SceneManager.LoadScene(nextScene);
	}

	#endregion Private Methods
}
