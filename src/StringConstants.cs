/// <summary>
/// Resource folders, sprite and input names and other technical strings.
/// </summary>
public static class StringConstants
{
    /// <summary>
    /// Resources folder of the UI slab and display prefabs.
    /// </summary>
    public const string PrefabsDir = "Prefabs";
    public const string AttackPrefabsDir = "Prefabs/Attacks";
    public const string OngoingEffectPrefabsDir = "Prefabs/OngoingEffects";

    public const string HighlightWhiteSpriteName = "highlight_white";

    /// <summary>
    /// The input axis that zooms the camera: the mouse wheel.
    /// </summary>
    public const string ZoomInput = "Mouse ScrollWheel";

    public const string FeedbackUrl = "http://www.studio.example/feedback";
}
