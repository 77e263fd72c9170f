// Stand-ins for UnityEngine's plain asset types: TextAsset, AudioClip, Font, Material, Shader, ScriptableObject, Motion,
// AnimationClip, RuntimeAnimatorController and AnimatorOverrideController. Missing art is a blank placeholder of the type.
using System.Collections.Generic;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        private readonly string _text;

        public TextAsset() : this("") { }

        public TextAsset(string text)
        {
            _text = text;
        }

        public string text { get { return _text; } }
    }

    public sealed class AudioClip : Object { }

    public sealed class Font : Object
    {
        private Material _material = new Material();

        public Material material { get { return _material; } set { _material = value; } }
    }

    /// <summary>A material's texture and named shader properties (state only; nothing is drawn).</summary>
    public class Material : Object
    {
        internal readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        internal readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
        private Texture _mainTexture;

        public Material() { }

        public Material(Material source)
        {
            objectName = source.objectName;
            _mainTexture = source._mainTexture;
            foreach (var kv in source.floats) floats[kv.Key] = kv.Value;
            foreach (var kv in source.colors) colors[kv.Key] = kv.Value;
        }

        public Texture mainTexture { get { return _mainTexture; } set { _mainTexture = value; } }

        public void SetColor(string name, Color color) { colors[name] = color; }

        public void SetFloat(string name, float value) { floats[name] = value; }
    }

    public class Shader : Object
    {
        internal static readonly Dictionary<string, float> globalFloats = new Dictionary<string, float>();

        internal static void Reset() { globalFloats.Clear(); }

        public static void SetGlobalFloat(string name, float value) { globalFloats[name] = value; }
    }

    public abstract class ScriptableObject : Object { }

    public class Motion : Object { }

    public sealed class AnimationClip : Motion { }

    public class RuntimeAnimatorController : Object { }

    public class AnimatorOverrideController : RuntimeAnimatorController
    {
        private RuntimeAnimatorController _controller;

        public AnimatorOverrideController() { }

        public RuntimeAnimatorController runtimeAnimatorController { get { return _controller; } set { _controller = value; } }
    }
}
