/// <summary>
/// The mouse button numbers Input.GetMouseButton takes.
/// </summary>
public static class MouseButton
{
    public const int MiddleMouse = 2;
}
