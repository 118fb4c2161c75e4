// Stand-in for the Unity player: typed commands stand in for the touch screen (list what is shown, tap, let time pass, pause, resume, quit).
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using System.Threading;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
    public sealed class CommandConsole
    {
        private readonly TextReader _input;
        private readonly TextWriter _output;
        private readonly ConcurrentQueue<string> _commands = new ConcurrentQueue<string>();
        private volatile bool _inputEnded;

        public CommandConsole(TextReader input, TextWriter output)
        {
            _input = input;
            _output = output;
        }

        // True once the input has ended and every command read has been taken.
        public bool isFinished
        {
            get { return _inputEnded && _commands.IsEmpty; }
        }

        // Reads the input on a background thread; the commands wait for the frame loop's thread (TryTake, Execute).
        public void StartReading()
        {
            Thread reader = new Thread(ReadLines);
            reader.IsBackground = true;
            reader.Name = "Player input";
            reader.Start();
        }

        public bool TryTake(out string command)
        {
            return _commands.TryDequeue(out command);
        }

        private void ReadLines()
        {
            try
            {
                string line;
                while ((line = _input.ReadLine()) != null)
                {
                    line = line.Trim();
                    if (line.Length > 0 && !line.StartsWith("#", StringComparison.Ordinal))
                    {
                        _commands.Enqueue(line);
                    }
                }
            }
            catch (IOException)
            {
            }
            _inputEnded = true;
        }

        #region Commands

        // Runs one command on the frame loop's thread, between frames; false when it was "quit".
        public bool Execute(string line)
        {
            List<string> words = Split(line);
            if (words.Count == 0)
            {
                return true;
            }

            _output.WriteLine("> " + line);
            string command = words[0].ToLowerInvariant();
            List<string> args = words.GetRange(1, words.Count - 1);
            try
            {
                switch (command)
                {
                    case "list":
                        List(args.Count > 0 ? args[0] : null);
                        break;
                    case "tap":
                        Tap(args);
                        break;
                    case "wait":
                        Wait(args);
                        break;
                    case "key":
                        Key(args);
                        break;
                    case "pause":
                        EngineLoop.SendApplicationPause(true);
                        break;
                    case "resume":
                        EngineLoop.SendApplicationPause(false);
                        break;
                    case "quit":
                        EngineLoop.SendApplicationQuit();
                        return false;
                    default:
                        _output.WriteLine("unknown command '" + words[0] + "' (list [object], tap <object> <Method> [args...], key <KeyCode>, wait <seconds>, pause, resume, quit)");
                        break;
                }
            }
            catch (Exception e)
            {
                _output.WriteLine("error: " + (e is TargetInvocationException && e.InnerException != null ? e.InnerException : e));
            }
            _output.Flush();
            return true;
        }

        private void Wait(List<string> args)
        {
            double seconds;
            if (args.Count != 1 || !double.TryParse(args[0], NumberStyles.Float, CultureInfo.InvariantCulture, out seconds) || seconds < 0)
            {
                _output.WriteLine("usage: wait <seconds>");
                return;
            }
            EngineLoop.RunFor(seconds);
        }

        // Presses a key of the device for the next frame (e.g. "key Escape": Android's back button).
        private void Key(List<string> args)
        {
            KeyCode key;
            if (args.Count != 1 || !Enum.TryParse(args[0], true, out key))
            {
                _output.WriteLine("usage: key <KeyCode>");
                return;
            }
            Input.PressKey(key);
        }

        // The active objects (all, or the named one and below) with their components and what they show.
        private void List(string root)
        {
            if (root != null)
            {
                GameObject go = GameObject.Find(root);
                if (go == null)
                {
                    _output.WriteLine("no active object '" + root + "'");
                    return;
                }
                ListObject(go.transform, 0);
                return;
            }

            foreach (Transform transform in UnityEngine.Object.FindObjectsOfType<Transform>())
            {
                if (transform.parent == null && (transform.gameObject.hideFlags & HideFlags.HideInHierarchy) == 0)
                {
                    ListObject(transform, 0);
                }
            }
        }

        private void ListObject(Transform transform, int depth)
        {
            GameObject go = transform.gameObject;
            if (!go.activeInHierarchy)
            {
                return;
            }

            StringBuilder line = new StringBuilder();
            line.Append(' ', depth * 2).Append(go.name);
            List<string> components = new List<string>();
            List<string> states = new List<string>();
            foreach (Component component in go.GetComponents<Component>())
            {
                if (component == null || component is Transform)
                {
                    continue;
                }
                Behaviour behaviour = component as Behaviour;
                components.Add(component.GetType().Name + (behaviour != null && !behaviour.enabled ? " (disabled)" : string.Empty));
                string state = Describe(component);
                if (state != null)
                {
                    states.Add(state);
                }
            }
            if (components.Count > 0)
            {
                line.Append(" [").Append(string.Join(", ", components)).Append(']');
            }
            if (states.Count > 0)
            {
                line.Append(' ').Append(string.Join(" ", states));
            }
            _output.WriteLine(line.ToString());

            for (int i = 0; i < transform.childCount; i++)
            {
                ListObject(transform.GetChild(i), depth + 1);
            }
        }

        private static string Describe(Component component)
        {
            if (component is TMP_Text tmpText)
            {
                return "text=" + Quote(tmpText.text);
            }
            if (component is Text text)
            {
                return "text=" + Quote(text.text);
            }
            if (component is InputField inputField)
            {
                return "text=" + Quote(inputField.text);
            }
            if (component is Button button)
            {
                return "interactable=" + (button.interactable ? "true" : "false");
            }
            if (component is Toggle toggle)
            {
                return "isOn=" + (toggle.isOn ? "true" : "false") + " interactable=" + (toggle.interactable ? "true" : "false");
            }
            if (component is Slider slider)
            {
                return "value=" + slider.value.ToString(CultureInfo.InvariantCulture);
            }
            return null;
        }

        private static string Quote(string text)
        {
            return "\"" + (text ?? string.Empty).Replace("\\", "\\\\").Replace("\"", "\\\"").Replace("\n", "\\n") + "\"";
        }

        // Calls a public method of a component of the named active object, as the button wired to it would.
        private void Tap(List<string> args)
        {
            if (args.Count < 2)
            {
                _output.WriteLine("usage: tap <object name or path> <Method> [args...]");
                return;
            }

            GameObject go = FindNth(args[0]);
            if (go == null)
            {
                _output.WriteLine("no active object '" + args[0] + "'");
                return;
            }

            string methodName = args[1];
            List<string> values = args.GetRange(2, args.Count - 2);
            foreach (Component component in go.GetComponents<Component>())
            {
                if (component == null)
                {
                    continue;
                }
                foreach (MethodInfo method in component.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public))
                {
                    object[] parameters;
                    if (method.Name != methodName || method.ContainsGenericParameters || !TryConvert(method.GetParameters(), values, out parameters))
                    {
                        continue;
                    }

                    // Unlike a touch on the device, this calls the method directly, so it runs
                    // even when the Button that would call it is not interactable or is covered by
                    // another element; a real touch goes through the EventSystem, and a
                    // non-interactable Button ignores it.
                    object result = method.Invoke(component, parameters);
                    IEnumerator routine = result as IEnumerator;
                    MonoBehaviour behaviour = component as MonoBehaviour;
                    if (routine != null && behaviour != null)
                    {
                        behaviour.StartCoroutine(routine);
                    }
                    else if (method.ReturnType != typeof(void))
                    {
                        _output.WriteLine(component.GetType().Name + "." + methodName + " returned " + (result ?? "null"));
                    }
                    return;
                }
            }
            _output.WriteLine("no public method " + methodName + " taking " + values.Count + " argument(s) on the components of '" + args[0] + "'");
        }

        // The named active object; "name#2" is the second active object of that name or path, in the order list shows them.
        private static GameObject FindNth(string name)
        {
            int hash = name.LastIndexOf('#');
            int n;
            if (hash < 0 || !int.TryParse(name.Substring(hash + 1), NumberStyles.None, CultureInfo.InvariantCulture, out n) || n < 1)
            {
                return GameObject.Find(name);
            }
            List<GameObject> found = new List<GameObject>();
            foreach (Transform transform in UnityEngine.Object.FindObjectsOfType<Transform>())
            {
                if (transform.parent == null)
                {
                    CollectByPath(transform, name.Substring(0, hash).Split('/'), found);
                }
            }
            return n <= found.Count ? found[n - 1] : null;
        }

        // The active objects from this one down whose name and those above it end with the path's names (a path that starts
        // with "/" from a root).
        private static void CollectByPath(Transform transform, string[] names, List<GameObject> found)
        {
            if (!transform.gameObject.activeInHierarchy)
            {
                return;
            }
            Transform above = transform;
            int i = names.Length - 1;
            while (i >= 0 && above != null && above.name == names[i])
            {
                above = above.parent;
                i--;
            }
            if (i < 0 || (i == 0 && names[0].Length == 0 && above == null))
            {
                found.Add(transform.gameObject);
            }
            for (int child = 0; child < transform.childCount; child++)
            {
                CollectByPath(transform.GetChild(child), names, found);
            }
        }

        // The words as the method's parameters; optional parameters left out take their defaults.
        private static bool TryConvert(ParameterInfo[] parameters, List<string> values, out object[] converted)
        {
            converted = null;
            if (values.Count > parameters.Length)
            {
                return false;
            }
            object[] result = new object[parameters.Length];
            for (int i = 0; i < parameters.Length; i++)
            {
                if (i >= values.Count)
                {
                    if (!parameters[i].IsOptional)
                    {
                        return false;
                    }
                    result[i] = parameters[i].DefaultValue;
                    continue;
                }
                object value;
                if (!TryConvertValue(values[i], parameters[i].ParameterType, out value))
                {
                    return false;
                }
                result[i] = value;
            }
            converted = result;
            return true;
        }

        private static bool TryConvertValue(string text, Type type, out object value)
        {
            value = null;
            try
            {
                if (type == typeof(string))
                {
                    value = text;
                }
                else if (type.IsEnum)
                {
                    value = Enum.Parse(type, text, true);
                }
                else if (type == typeof(bool))
                {
                    value = bool.Parse(text);
                }
                else if (type.IsPrimitive || type == typeof(decimal))
                {
                    value = Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
                }
                else if (typeof(UnityEngine.EventSystems.BaseEventData).IsAssignableFrom(type) && text == "pointer")
                {
                    // The word "pointer": a touch's event data (e.g. for an EventTrigger's OnPointerDown).
                    value = Activator.CreateInstance(type, new object[] { UnityEngine.Object.FindObjectOfType<UnityEngine.EventSystems.EventSystem>() });
                }
                else if (typeof(GameObject) == type)
                {
                    value = GameObject.Find(text);
                    return value != null;
                }
                else if (typeof(ScriptableObject).IsAssignableFrom(type))
                {
                    // A data asset of the game's bundles (e.g. a CharacterData) by its name, as the AssetManager finds it.
                    MethodInfo getAsset = typeof(SoltaVex.Core.AssetManager).GetMethod("GetAsset").MakeGenericMethod(type);
                    value = getAsset.Invoke(SoltaVex.Core.AssetManager.Instance, new object[] { text, null });
                    return value != null;
                }
                else if (typeof(Component).IsAssignableFrom(type))
                {
                    GameObject go = GameObject.Find(text);
                    value = go == null ? null : go.GetComponent(type);
                    return value != null;
                }
                else
                {
                    return false;
                }
                return true;
            }
            catch (Exception e) when (e is FormatException || e is ArgumentException || e is OverflowException || e is InvalidCastException)
            {
                return false;
            }
        }

        // Words separated by spaces; "double quotes" keep a name with spaces in one word.
        private static List<string> Split(string line)
        {
            List<string> words = new List<string>();
            StringBuilder word = new StringBuilder();
            bool quoted = false;
            bool any = false;
            foreach (char c in line)
            {
                if (c == '"')
                {
                    quoted = !quoted;
                    any = true;
                }
                else if (char.IsWhiteSpace(c) && !quoted)
                {
                    if (any)
                    {
                        words.Add(word.ToString());
                        word.Clear();
                        any = false;
                    }
                }
                else
                {
                    word.Append(c);
                    any = true;
                }
            }
            if (any)
            {
                words.Add(word.ToString());
            }
            return words;
        }

        #endregion
    }
}
