// The host's command runner: starts a scene the way the Unity player does and turns player commands into frames and
// input (keys, mouse buttons over world points, UI clicks, typing), then prints what the player would see. Used by
// Program (standard input) and by the tests.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Player
{
    public class PlayerSession
    {
        /// <summary>Frames run after each command, so its effects show.</summary>
        public const int SettleFrames = 5;

        /// <summary>Frames a drag takes to move from its start to its end.</summary>
        public const int DragFrames = 10;

        private bool quitCommand;

        /// <summary>True after the quit command, or once a script called Application.Quit().</summary>
        public bool Quit
        {
            get { return quitCommand || EngineHost.QuitRequested; }
        }

        /// <summary>Resets the engine, registers the scene table, loads the scene and runs a few frames.</summary>
        public void Start(string sceneName = Scenes.FirstScene)
        {
            EngineHost.Reset();
            HostInput.Reset();
            quitCommand = false;
            Scenes.Register();
            if (!EngineHost.LoadScene(sceneName))
            {
                throw new ArgumentException("No scene named '" + sceneName + "'.");
            }
            Frames(SettleFrames);
        }

        /// <summary>Runs one command and returns what it prints (lines separated by '\n'; empty when it prints nothing).</summary>
        public string Run(string command)
        {
            List<string> words = Split(command);
            if (words.Count == 0)
            {
                return "";
            }
            try
            {
                return Execute(words[0].ToLowerInvariant(), words.Skip(1).ToList());
            }
            catch (CommandException e)
            {
                return "error: " + e.Message;
            }
        }

        private string Execute(string name, List<string> args)
        {
            switch (name)
            {
                case "wait":
                    Frames(ParseInt(Arg(args, 0, "frame count")));
                    return "";
                case "seconds":
                    // Frames are 1/60 s of unscaled time each.
                    Frames((int)Math.Ceiling(ParseFloat(Arg(args, 0, "seconds")) * 60f));
                    return "";
                case "click":
                    return Click(Target(args), PointerEventData.InputButton.Left);
                case "rclick":
                    return Click(Target(args), PointerEventData.InputButton.Right);
                case "hover":
                    return Hover(Target(args));
                case "key":
                    return Key(Arg(args, 0, "key names"));
                case "hold":
                    return Hold(Arg(args, 0, "key names"), true);
                case "release":
                    return Hold(Arg(args, 0, "key names"), false);
                case "type":
                    return TypeInto(Arg(args, 0, "target"), string.Join(" ", args.Skip(1)));
                case "mouse":
                    return Mouse(ParseFloat(Arg(args, 0, "x")), ParseFloat(Arg(args, 1, "y")), PointerEventData.InputButton.Left);
                case "rmouse":
                    return Mouse(ParseFloat(Arg(args, 0, "x")), ParseFloat(Arg(args, 1, "y")), PointerEventData.InputButton.Right);
                case "uidrag":
                    return UiDrag(Reachable(FindOrFail(Arg(args, 0, "target"))), ParseFloat(Arg(args, 1, "dx")), ParseFloat(Arg(args, 2, "dy")));
                case "drag":
                    return Drag(ParseFloat(Arg(args, 0, "x1")), ParseFloat(Arg(args, 1, "y1")),
                        ParseFloat(Arg(args, 2, "x2")), ParseFloat(Arg(args, 3, "y2")));
                case "screen":
                    return Screen();
                case "at":
                    return At(ParseFloat(Arg(args, 0, "x")), ParseFloat(Arg(args, 1, "y")));
                case "quit":
                    quitCommand = true;
                    return "";
                default:
                    throw new CommandException("unknown command '" + name + "'");
            }
        }

        // ------------------------------------------------------------------ commands

        private string Click(GameObject target, PointerEventData.InputButton button)
        {
            // The path before the click: a button that loads another scene leaves no object to name.
            string path = PathOf(target);
            PressOnUi(target, button);
            Frames(SettleFrames);
            return (button == PointerEventData.InputButton.Right ? "right-clicked " : "clicked ") + path;
        }

        // The pointer moves onto the object (null: it stays, off the UI) and the button goes down there in one frame and
        // up in the next, as a real click does.
        private void PressOnUi(GameObject target, PointerEventData.InputButton button)
        {
            PointerOn(target);
            int mouseButton = button == PointerEventData.InputButton.Right ? 1 : 0;
            EngineHost.MouseButtonDown(mouseButton);
            HostInput.PointerDown(target, button);
            Frame();
            EngineHost.MouseButtonUp(mouseButton);
            HostInput.PointerUp(target);
            Frame();
        }

        private string Hover(GameObject target)
        {
            HostInput.PointerMove(target);
            Frames(SettleFrames);
            return "hovering " + PathOf(target);
        }

        private string Key(string names)
        {
            foreach (KeyCode key in Keys(names))
            {
                EngineHost.PressKey(key);
            }
            Frames(SettleFrames);
            return "";
        }

        // Held keys stay down (e.g. Shift for the clicks that follow) until released.
        private string Hold(string names, bool down)
        {
            foreach (KeyCode key in Keys(names))
            {
                if (down)
                {
                    EngineHost.HoldKey(key);
                }
                else
                {
                    EngineHost.ReleaseKey(key);
                }
            }
            Frame();
            return "";
        }

        private static List<KeyCode> Keys(string names)
        {
            List<KeyCode> keys = new List<KeyCode>();
            foreach (string keyName in names.Split('+'))
            {
                KeyCode key;
                if (!Enum.TryParse(keyName, true, out key) || !Enum.IsDefined(typeof(KeyCode), key))
                {
                    throw new CommandException("no key named '" + keyName + "'");
                }
                keys.Add(key);
            }
            return keys;
        }

        // Clicking the field selects it and gives it the focus; the text is typed in the next frame and Return is
        // pressed in the one after, which ends the edit.
        private string TypeInto(string targetName, string text)
        {
            GameObject target = Reachable(FindOrFail(targetName));
            InputField field = target.GetComponentInParent<InputField>();
            if (field == null)
            {
                throw new CommandException(PathOf(target) + " is not an input field");
            }
            PressOnUi(target, PointerEventData.InputButton.Left);
            if (!field.isFocused)
            {
                Frames(SettleFrames);
                throw new CommandException(PathOf(field.gameObject) + " does not take input");
            }
            HostInput.TypeText(text);
            Frame();
            EngineHost.PressKey(KeyCode.Return);
            HostInput.SubmitText();
            Frames(SettleFrames);
            return "typed into " + PathOf(field.gameObject) + ": " + field.text;
        }

        // The pointer moves to the point in one frame (off the UI), then the button goes down and up.
        private string Mouse(float x, float y, PointerEventData.InputButton button)
        {
            MoveMouse(x, y);
            Frame();
            PressOnUi(null, button);
            Frames(SettleFrames);
            return "";
        }

        // A UI object pressed, dragged by (dx, dy) screen pixels and released over itself (it moves with the pointer).
        private string UiDrag(GameObject target, float dx, float dy)
        {
            PointerOn(target);
            Vector3 start = Input.mousePosition;
            DragPointer(target, t => start + new Vector3(dx * t, dy * t, 0f));
            return "dragged " + PathOf(target);
        }

        private string Drag(float x1, float y1, float x2, float y2)
        {
            MoveMouse(x1, y1);
            Frame();
            DragPointer(null, t => WorldToScreen(x1 + (x2 - x1) * t, y1 + (y2 - y1) * t));
            return "";
        }

        // The left button goes down over the object (null: off the UI), the pointer moves to screenAt(t) for t up to 1
        // over DragFrames frames, and the button goes up.
        private void DragPointer(GameObject target, Func<float, Vector3> screenAt)
        {
            EngineHost.MouseButtonDown(0);
            HostInput.PointerDown(target, PointerEventData.InputButton.Left);
            Frame();
            for (int i = 1; i <= DragFrames; i++)
            {
                EngineHost.SetMousePosition(screenAt((float)i / DragFrames));
                HostInput.PointerDrag();
                Frame();
            }
            EngineHost.MouseButtonUp(0);
            HostInput.PointerUp(target);
            Frame();
            Frames(SettleFrames);
        }

        // A UI object's position under a canvas is its screen point (the canvases cover the screen).
        private static void PointerOn(GameObject target)
        {
            if (target != null && target.GetComponentInParent<Canvas>() != null)
            {
                EngineHost.SetMousePosition(target.transform.position);
            }
        }

        private void MoveMouse(float x, float y)
        {
            EngineHost.SetMousePosition(WorldToScreen(x, y));
            HostInput.PointerMove(null);
        }

        private static Vector3 WorldToScreen(float x, float y)
        {
            Camera camera = Camera.main;
            if (camera == null)
            {
                throw new CommandException("no main camera in " + EngineHost.ActiveSceneName);
            }
            Vector3 screen = camera.WorldToScreenPoint(new Vector3(x, y, 0f));
            return new Vector3(screen.x, screen.y, 0f);
        }

        /// <summary>
        /// The active UI: each active object that shows text, an image or takes a click, one a line, as
        /// "path: what it shows and its state".
        /// </summary>
        public string Screen()
        {
            StringBuilder output = new StringBuilder();
            output.Append("scene ").Append(EngineHost.ActiveSceneName);
            foreach (GameObject go in ActiveObjects())
            {
                string description = Describe(go);
                if (description.Length > 0)
                {
                    output.Append('\n').Append(PathOf(go)).Append(':').Append(description);
                }
            }
            return output.ToString();
        }

        private static string Describe(GameObject go)
        {
            StringBuilder parts = new StringBuilder();
            foreach (Text text in go.GetComponents<Text>())
            {
                if (text.enabled && text.text.Length > 0)
                {
                    parts.Append(" text ").Append(Quote(text.text));
                }
            }
            foreach (InputField field in go.GetComponents<InputField>())
            {
                parts.Append(" input ").Append(Quote(field.text)).Append(field.isFocused ? " focused" : "");
            }
            foreach (Button button in go.GetComponents<Button>())
            {
                parts.Append(" button");
            }
            foreach (Toggle toggle in go.GetComponents<Toggle>())
            {
                parts.Append(" toggle ").Append(toggle.isOn ? "on" : "off");
            }
            foreach (Slider slider in go.GetComponents<Slider>())
            {
                parts.Append(" slider ").Append(slider.value.ToString(CultureInfo.InvariantCulture));
            }
            foreach (Image image in go.GetComponents<Image>())
            {
                if (image.enabled)
                {
                    parts.Append(" image ").Append(image.sprite != null ? image.sprite.name : "(none)");
                    if (!image.color.Equals(Color.white))
                    {
                        parts.Append(" color ").Append(image.color);
                    }
                }
            }
            foreach (RawImage image in go.GetComponents<RawImage>())
            {
                if (image.enabled)
                {
                    parts.Append(" rawimage ").Append(image.texture != null ? image.texture.name : "(none)");
                }
            }
            bool selectable = go.GetComponents<Selectable>().Length > 0;
            if (!selectable && (go.GetComponents<IPointerClickHandler>().Length > 0 || go.GetComponents<IPointerDownHandler>().Length > 0))
            {
                parts.Append(" clickable");
            }
            if (parts.Length == 0)
            {
                return "";
            }
            if (selectable && go.GetComponents<Selectable>().All(s => !s.IsInteractable()))
            {
                parts.Append(" (not interactable)");
            }
            if (!HostInput.ReceivesPointer(go))
            {
                parts.Append(" (pointer passes through)");
            }
            if (Hidden(go))
            {
                parts.Append(" (hidden)");
            }
            if (EventSystem.current != null && EventSystem.current.currentSelectedGameObject == go)
            {
                parts.Append(" (selected)");
            }
            return parts.ToString();
        }

        // Faded out by a CanvasGroup with alpha 0 on it or a parent.
        private static bool Hidden(GameObject go)
        {
            for (Transform t = go.transform; t != null; t = t.parent)
            {
                if (t.gameObject.GetComponents<CanvasGroup>().Any(g => g.enabled && g.alpha <= 0f))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// What stands at world point (x, y): the objects whose enabled colliders hold it (nearest first), then the
        /// other objects whose sprites cover it, each with its scripts (and a sprite's colour).
        /// </summary>
        public string At(float x, float y)
        {
            List<string> lines = new List<string>();
            List<GameObject> listed = new List<GameObject>();
            foreach (RaycastHit2D hit in Physics2D.GetRayIntersectionAll(new Ray(new Vector3(x, y, -1000f), new Vector3(0f, 0f, 1f))))
            {
                GameObject go = hit.collider.gameObject;
                listed.Add(go);
                lines.Add(PathOf(go) + ":" + Scripts(go));
            }
            foreach (GameObject go in ActiveObjects())
            {
                foreach (SpriteRenderer sprite in go.GetComponents<SpriteRenderer>())
                {
                    Bounds bounds = sprite.bounds;
                    if (!sprite.enabled || listed.Contains(go)
                        || x < bounds.min.x || x > bounds.max.x || y < bounds.min.y || y > bounds.max.y)
                    {
                        continue;
                    }
                    listed.Add(go);
                    lines.Add(PathOf(go) + ": sprite " + (sprite.sprite != null ? sprite.sprite.name : "(none)")
                        + " color " + sprite.color + Scripts(go));
                }
            }
            if (lines.Count == 0)
            {
                return "nothing at " + Format(x) + "," + Format(y);
            }
            return string.Join("\n", lines);
        }

        private static string Scripts(GameObject go)
        {
            StringBuilder names = new StringBuilder();
            foreach (MonoBehaviour script in go.GetComponents<MonoBehaviour>())
            {
                names.Append(' ').Append(script.GetType().Name);
            }
            return names.ToString();
        }

        // ------------------------------------------------------------------ targets

        /// <summary>
        /// The first active object (in hierarchy order) whose path is target or ends with "/target"; else the first
        /// that shows the text target (a Text or an InputField).
        /// </summary>
        public GameObject FindTarget(string target)
        {
            // "TARGET#N" picks the N-th match, for objects that share one path (the rows of a list).
            int hash = target.LastIndexOf('#');
            int skip = 0;
            if (hash > 0 && int.TryParse(target.Substring(hash + 1), out int n) && n > 0)
            {
                skip = n - 1;
                target = target.Substring(0, hash);
            }
            List<GameObject> objects = ActiveObjects().ToList();
            GameObject match = objects.Where(go => PathOf(go) == target || PathOf(go).EndsWith("/" + target)).Skip(skip).FirstOrDefault();
            if (match != null)
            {
                return match;
            }
            return objects.Where(go => go.GetComponents<Text>().Any(t => t.enabled && t.text.Trim() == target)
                || go.GetComponents<InputField>().Any(f => f.text.Trim() == target)).Skip(skip).FirstOrDefault();
        }

        /// <summary>The object's path in the hierarchy, e.g. "Canvas/MainMenu/newButton".</summary>
        public static string PathOf(GameObject go)
        {
            List<string> names = new List<string>();
            for (Transform t = go.transform; t != null; t = t.parent)
            {
                names.Add(t.gameObject.name);
            }
            names.Reverse();
            return string.Join("/", names);
        }

        /// <summary>The active objects, depth first from the roots in sibling order.</summary>
        public static IEnumerable<GameObject> ActiveObjects()
        {
            foreach (GameObject root in EngineHost.RootGameObjects.ToList())
            {
                foreach (GameObject go in ActiveTree(root.transform))
                {
                    yield return go;
                }
            }
        }

        private static IEnumerable<GameObject> ActiveTree(Transform t)
        {
            if (t.gameObject == null || !t.gameObject.activeInHierarchy)
            {
                yield break;
            }
            yield return t.gameObject;
            for (int i = 0; i < t.childCount; i++)
            {
                foreach (GameObject go in ActiveTree(t.GetChild(i)))
                {
                    yield return go;
                }
            }
        }

        // A UI object the pointer can reach.
        private GameObject Target(List<string> args)
        {
            return Reachable(FindOrFail(string.Join(" ", args)));
        }

        private static GameObject Reachable(GameObject target)
        {
            if (!HostInput.ReceivesPointer(target))
            {
                throw new CommandException(PathOf(target) + " lets the pointer pass through (a CanvasGroup blocks no raycasts)");
            }
            return target;
        }

        private GameObject FindOrFail(string target)
        {
            if (target.Length == 0)
            {
                throw new CommandException("missing target");
            }
            GameObject go = FindTarget(target);
            if (go == null)
            {
                throw new CommandException("no active object '" + target + "'");
            }
            return go;
        }

        // ------------------------------------------------------------------ frames and parsing

        private void Frame()
        {
            if (!Quit)
            {
                EngineHost.RunFrame();
            }
        }

        private void Frames(int count)
        {
            for (int i = 0; i < count && !Quit; i++)
            {
                EngineHost.RunFrame();
            }
        }

        // Words split at spaces; a word in double quotes may hold spaces.
        private static List<string> Split(string line)
        {
            List<string> words = new List<string>();
            StringBuilder word = null;
            bool quoted = false;
            foreach (char c in (line ?? "").Trim())
            {
                if (c == '"')
                {
                    quoted = !quoted;
                    word = word ?? new StringBuilder();
                }
                else if (char.IsWhiteSpace(c) && !quoted)
                {
                    if (word != null)
                    {
                        words.Add(word.ToString());
                        word = null;
                    }
                }
                else
                {
                    (word = word ?? new StringBuilder()).Append(c);
                }
            }
            if (word != null)
            {
                words.Add(word.ToString());
            }
            return words;
        }

        private static string Arg(List<string> args, int index, string what)
        {
            if (index >= args.Count)
            {
                throw new CommandException("missing " + what);
            }
            return args[index];
        }

        private static int ParseInt(string s)
        {
            int value;
            if (!int.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out value) || value < 0)
            {
                throw new CommandException("not a frame count: '" + s + "'");
            }
            return value;
        }

        private static float ParseFloat(string s)
        {
            float value;
            if (!float.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out value))
            {
                throw new CommandException("not a number: '" + s + "'");
            }
            return value;
        }

        private static string Format(float f)
        {
            return f.ToString(CultureInfo.InvariantCulture);
        }

        private static string Quote(string s)
        {
            return "\"" + s.Replace("\\", "\\\\").Replace("\"", "\\\"").Replace("\n", "\\n") + "\"";
        }

        private class CommandException : Exception
        {
            public CommandException(string message) : base(message)
            {
            }
        }
    }
}
