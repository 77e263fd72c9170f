// Stands in for UnityEngine.TextureFormat: the pixel format of a Texture2D.
namespace UnityEngine
{
	public enum TextureFormat
	{
		RGBA32 = 4
	}
}
