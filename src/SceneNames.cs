/// <summary>
/// The names of the game's scenes, as loaded with SceneManager.LoadScene.
/// </summary>
public static class SceneNames
{
    public const string SplashScene = "SplashScene";
    public const string TransitionScene = "TransitionScene";
    public const string MainMenuScene = "MainMenuScene";
    public const string RegionScene = "RegionScene";
}
