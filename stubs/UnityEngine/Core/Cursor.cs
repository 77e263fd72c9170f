// Stand-in for UnityEngine.Cursor: holds the cursor image, hotspot and lock state that scripts set.
namespace UnityEngine
{
    public sealed class Cursor
    {
        internal static Texture2D texture;
        internal static Vector2 hotspot;
        internal static CursorMode mode;
        static CursorLockMode _lockState;

        internal static void Reset()
        {
            texture = null;
            hotspot = new Vector2(0f, 0f);
            mode = CursorMode.Auto;
            _lockState = CursorLockMode.None;
        }

        /// <summary>
        /// The value is only stored here. In Unity, Locked also pins the cursor to the window
        /// centre.
        /// </summary>
        public static CursorLockMode lockState { get { return _lockState; } set { _lockState = value; } }

        public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode cursorMode)
        {
            Cursor.texture = texture;
            Cursor.hotspot = hotspot;
            mode = cursorMode;
        }
    }
}
