// The start: a console program that does the engine's part. It loads the Start scene, runs frames
// and reads typed commands from standard input (see README).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace Host
{
    public static class Program
    {
        public const float FrameTime = 1f / 30f;

        public static int Main(string[] args)
        {
            Boot();
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                if (!Execute(line, Console.Out))
                    break;
            }
            return 0;
        }

        /// <summary>Points the native library at its data, registers the scenes and loads the first one.</summary>
        public static void Boot()
        {
            EngineHost.Reset();
            Directory.CreateDirectory(EngineHost.PersistentDataPath);
            SetNativeDataPath(EngineHost.PersistentDataPath);
            Scenes.Register();
            EngineHost.Start("Start");
        }

        /// <summary>Where the native library keeps its data: JALTEVIO_DATA, read from the C environment.</summary>
        public static void SetNativeDataPath(string path)
        {
            setenv("JALTEVIO_DATA", path, 1);
        }

        [System.Runtime.InteropServices.DllImport("libc")]
        static extern int setenv(string name, string value, int overwrite);

        public static void Frames(int count)
        {
            for (int i = 0; i < count; i++)
                EngineHost.Frame(FrameTime);
        }

        /// <summary>Runs one command line; false on quit.</summary>
        public static bool Execute(string line, TextWriter output)
        {
            string[] words = Split(line);
            if (words.Length == 0 || words[0].StartsWith("#"))
                return true;
            switch (words[0])
            {
                case "quit":
                    return false;
                case "frames":
                    Frames(int.Parse(words[1], CultureInfo.InvariantCulture));
                    break;
                case "wait":
                    Frames((int)Math.Ceiling(float.Parse(words[1], CultureInfo.InvariantCulture) / FrameTime));
                    break;
                case "call":
                    Call(words[1], words.Skip(2).ToArray(), output);
                    break;
                case "tap":
                    Touch(Point(words, 1), Point(words, 1));
                    break;
                case "drag":
                    Touch(Point(words, 1), Point(words, 3));
                    break;
                case "key":
                    EngineHost.QueueKey((KeyCode)Enum.Parse(typeof(KeyCode), words[1], true));
                    Frames(1);
                    break;
                case "show":
                    Show(output);
                    break;
                default:
                    output.WriteLine("unknown command: " + words[0]);
                    break;
            }
            return true;
        }

        static Vector2 Point(string[] words, int at)
        {
            return new Vector2(float.Parse(words[at], CultureInfo.InvariantCulture), float.Parse(words[at + 1], CultureInfo.InvariantCulture));
        }

        /// <summary>A touch from one point to another: began, moved in steps, ended, a frame each.</summary>
        static void Touch(Vector2 from, Vector2 to)
        {
            EngineHost.QueueTouch(0, TouchPhase.Began, from);
            int steps = from == to ? 0 : 8;
            for (int i = 1; i <= steps; i++)
                EngineHost.QueueTouch(0, TouchPhase.Moved, Vector2.Lerp(from, to, i / (float)steps));
            EngineHost.QueueTouch(0, TouchPhase.Ended, to);
            Frames(steps + 2);
        }

        /// <summary>
        /// `Type.Method args` on the first active component of that type, `Type@path.Method args` on
        /// the one at an object path: what a scene-wired button, toggle or animation event does. A static
        /// method needs no component.
        /// </summary>
        public static object Call(string target, string[] args, TextWriter output)
        {
            int dot = target.LastIndexOf('.');
            string typeName = target.Substring(0, dot), method = target.Substring(dot + 1), path = null;
            int at = typeName.IndexOf('@');
            if (at >= 0)
            {
                path = typeName.Substring(at + 1);
                typeName = typeName.Substring(0, at);
            }
            Type type = FindType(typeName);
            MethodInfo info = type.GetMethods(BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)
                .FirstOrDefault(m => m.Name == method && m.GetParameters().Length == args.Length);
            if (info == null)
            {
                output.WriteLine("call: no method " + method + " with " + args.Length + " arguments on " + typeName);
                return null;
            }
            // Static: a component's method, a static class's or a property getter. Others, such as the
            // in-app and premium callbacks that only the native library may answer, are refused.
            if (info.IsStatic && !typeof(Component).IsAssignableFrom(type) && !(type.IsAbstract && type.IsSealed) && !info.Name.StartsWith("get_"))
            {
                output.WriteLine("call: " + typeName + "." + method + " is neither a component's nor a static class's");
                return null;
            }
            Component component = info.IsStatic ? null : path == null
                ? AllObjects().SelectMany(go => go.GetComponents(type)).FirstOrDefault(c => c is Behaviour b ? b.isActiveAndEnabled : c.gameObject.activeInHierarchy)
                : Find(path)?.GetComponent(type);
            if (component == null && !info.IsStatic)
            {
                output.WriteLine("call: no active " + typeName + (path == null ? "" : " at " + path));
                return null;
            }
            ParameterInfo[] parameters = info.GetParameters();
            object[] values = new object[args.Length];
            for (int i = 0; i < args.Length; i++)
                values[i] = Convert(args[i], parameters[i].ParameterType);
            object result;
            try
            {
                result = info.Invoke(component, values);
            }
            catch (TargetInvocationException e)
            {
                // As the engine does for a script's exception: print it and go on.
                output.WriteLine("Exception: " + e.InnerException);
                return null;
            }
            if (result is System.Collections.IEnumerator routine && component is MonoBehaviour behaviour)
                behaviour.StartCoroutine(routine);
            else if (info.ReturnType != typeof(void))
                output.WriteLine("=> " + (result ?? "null"));
            return result;
        }

        static object Convert(string word, Type type)
        {
            if (type == typeof(string)) return word;
            if (type == typeof(bool)) return bool.Parse(word);
            if (type == typeof(int)) return int.Parse(word, CultureInfo.InvariantCulture);
            if (type == typeof(float)) return float.Parse(word, CultureInfo.InvariantCulture);
            if (type.IsEnum) return Enum.Parse(type, word, true);
            // A component argument (the item a button passes): its object by path, else the first active object of that name.
            if (typeof(Component).IsAssignableFrom(type))
                return (Find(word) ?? AllObjects().FirstOrDefault(go => go.name == word && go.activeInHierarchy && go.GetComponent(type) != null))?.GetComponent(type);
            // A value made from its text (a scene to load, SceneLoader.LoadScene Game).
            if (type.GetConstructor(new[] { typeof(string) }) is ConstructorInfo make) return make.Invoke(new object[] { word });
            return System.Convert.ChangeType(word, type, CultureInfo.InvariantCulture);
        }

        public static Type FindType(string name)
        {
            foreach (Assembly assembly in new[] { typeof(SceneLoader).Assembly, typeof(GameObject).Assembly })
            {
                Type type = assembly.GetTypes().FirstOrDefault(t => t.FullName == name || t.Name == name);
                if (type != null) return type;
            }
            throw new ArgumentException("no type " + name);
        }

        /// <summary>An active object by its path from a root, "Root/Child/Child".</summary>
        public static GameObject Find(string path)
        {
            string[] names = path.Split('/');
            GameObject root = EngineHost.RootObjects.FirstOrDefault(go => go.name == names[0] && go.activeInHierarchy);
            Transform current = root == null ? null : root.transform;
            for (int i = 1; current != null && i < names.Length; i++)
                current = Child(current, names[i]);
            return current == null ? null : current.gameObject;
        }

        /// <summary>A child by name; "name[N]" is the N-th (from 0) of that name, as pooled clones share one.</summary>
        static Transform Child(Transform t, string name)
        {
            int at = name.EndsWith("]") ? name.LastIndexOf('[') : -1;
            if (at < 0) return t.Find(name);
            int n = int.Parse(name.Substring(at + 1, name.Length - at - 2), CultureInfo.InvariantCulture);
            for (int i = 0; i < t.childCount; i++)
                if (t.GetChild(i).name == name.Substring(0, at) && n-- == 0) return t.GetChild(i);
            return null;
        }

        public static IEnumerable<GameObject> AllObjects()
        {
            var stack = new Stack<Transform>(EngineHost.RootObjects.Select(go => go.transform).Reverse());
            while (stack.Count > 0)
            {
                Transform t = stack.Pop();
                if (t == null) continue;
                yield return t.gameObject;
                for (int i = t.childCount - 1; i >= 0; i--)
                    stack.Push(t.GetChild(i));
            }
        }

        /// <summary>The scene's name and its active objects, with their texts and images.</summary>
        public static void Show(TextWriter output)
        {
            output.WriteLine("scene " + EngineHost.ActiveSceneName);
            foreach (GameObject root in EngineHost.RootObjects)
                Show(root.transform, 1, output);
        }

        static void Show(Transform t, int depth, TextWriter output)
        {
            if (!t.gameObject.activeSelf) return;
            var parts = new List<string>();
            foreach (Component c in t.GetComponents<Component>())
            {
                if (c == null || c is Transform) continue;
                string detail = Describe(c);
                parts.Add(detail == null ? c.GetType().Name : c.GetType().Name + " " + detail);
            }
            output.WriteLine(new string(' ', depth * 2) + t.name + (parts.Count > 0 ? " [" + string.Join(", ", parts) + "]" : ""));
            for (int i = 0; i < t.childCount; i++)
                Show(t.GetChild(i), depth + 1, output);
        }

        /// <summary>What a person would see of a component: its text, image or state.</summary>
        static string Describe(Component c)
        {
            switch (c)
            {
                case UnityEngine.UI.Text text: return Quote(text.text);
                case UnityEngine.UI.Image image: return image.sprite == null ? null : "image " + image.sprite.name;
                case UnityEngine.UI.RawImage raw: return raw.texture == null ? null : "image " + raw.texture.width + "x" + raw.texture.height;
                case UnityEngine.UI.Toggle toggle: return toggle.isOn ? "on" : "off";
                case tk2dTextMesh mesh: return Quote(mesh.text);
                case tk2dBaseSprite sprite: return sprite.Collection == null ? null : "sprite " + sprite.spriteId;
                case Popup popup: return popup.IsOpened ? "open" : null;
                case PuzzleElement piece: return (piece.isBordered ? "framed" : piece.inList ? "in list" : "on board") + (piece.inGroupedCount > 1 ? ", group of " + piece.inGroupedCount : "")
                        + (piece.rotation != PuzzleElement.Rotation.Up ? ", turned " + piece.rotation : "");
            }
            return null;
        }

        static string Quote(string s)
        {
            return string.IsNullOrEmpty(s) ? null : "\"" + s.Replace("\n", "\\n") + "\"";
        }

        static string[] Split(string line)
        {
            var words = new List<string>();
            var current = new System.Text.StringBuilder();
            bool quoted = false, any = false;
            foreach (char ch in line.Trim())
            {
                if (ch == '"') { quoted = !quoted; any = true; }
                else if (char.IsWhiteSpace(ch) && !quoted)
                {
                    if (any) words.Add(current.ToString());
                    current.Clear();
                    any = false;
                }
                else { current.Append(ch); any = true; }
            }
            if (any) words.Add(current.ToString());
            return words.ToArray();
        }
    }
}
