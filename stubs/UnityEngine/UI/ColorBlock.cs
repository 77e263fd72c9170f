// Stand-in for UnityEngine.UI.ColorBlock: the tints a Selectable shows in its states.
namespace UnityEngine.UI
{
    public struct ColorBlock
    {
        public Color normalColor { get; set; }

        public Color disabledColor { get; set; }

        /// <summary>Unity's defaults: white, and a half-transparent grey when disabled.</summary>
        public static ColorBlock defaultColorBlock
        {
            get
            {
                ColorBlock block = new ColorBlock();
                block.normalColor = new Color(1f, 1f, 1f, 1f);
                block.disabledColor = new Color(200f / 255f, 200f / 255f, 200f / 255f, 128f / 255f);
                return block;
            }
        }
    }
}
