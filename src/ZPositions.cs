/// <summary>
/// Sorting orders of the map's sprites, lowest drawn first, and the z layers of the camera and
/// sounds. Terrain takes TileBackground + terrain sorting order * TileBackgroundLayers + one of the
/// three layer indices.
/// </summary>
public static class ZPositions
{
    public const int TileBackground = -1000;
    public const int TileBackgroundLayers = 3;
    public const int TileBackgroundMaskIndex = 0;
    public const int TileBackgroundDisplayIndex = 1;
    public const int TileBackgroundClearMaskIndex = 2;

    public const int Grid = -100;
    public const int TileDecoration = -90;
    public const int TileFloorContent = -80;
    public const int BloodPuddle = -75;
    public const int TileNonObscuringContent = -70;
    public const int TileResource = -60;
    public const int TileHighlight = -50;

    /// <summary>
    /// Obscuring objects and creatures.
    /// </summary>
    public const int TileContentMin = 0;

    public const int DarkenDisplay = 500;
    public const int BuildPreview = 600;
    public const int AvailabilityIndicator = 610;
    public const int RangeDisplay = 700;
    public const int DestinationIndicator = 710;
    public const int SelectedUnitIndicator = 720;
    public const int SelectedUnitTargetIndicator = 730;
    public const int TaskForce = 740;
    public const int Bullets = 800;
    public const int CreaturesText = 900;
    public const int Haze = 1000;
    public const int FogMask = 1100;
    public const int Fog = 1110;
    public const int FogMaskClear = 1120;

    /// <summary>
    /// The camera's z; the map lies at z 0 and above, in front of it.
    /// </summary>
    public const int Camera = -10;

    /// <summary>
    /// The z of sounds played at a map point, level with the camera (and its listener).
    /// </summary>
    public const int Sounds = -10;

    /// <summary>
    /// Click handlers with a higher order are asked first, so a creature gets the click before its tile.
    /// </summary>
    public const int ClickOrderTile = 0;
    public const int ClickOrderCombatant = 10;
}
