// The typed commands: what a player's taps on the scene's buttons do, plus waiting and looking at the screen.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using FenteRel.CSD.UI;
using UnityEngine;
using UnityEngine.Hosting;

namespace Host
{
    /// <summary>
    /// Turns one typed line into an action on the running game: Run splits it into words and
    /// dispatches on the first, and the main loop stops only when Run answers false for "quit". Tap
    /// finds the first component whose type name or object name matches the target, chooses a
    /// public method that the given arguments can fill, converts each text argument to that
    /// parameter's type, and invokes it. Press, wait, pause and resume hand off to the host's input
    /// and clock, and Show prints the active views. Any exception from a command is caught in Run
    /// and printed after "! ", so a bad line never ends the session.
    /// </summary>
    public static class Commands
    {
        public static bool Run(string line)
        {
            // Repeated spaces give no empty words, so "tap  A  B" still yields three words; a
            // command missing its arguments, such as a bare "wait", fails on the index and is
            // printed by the catch below.
            string[] words = line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0 || words[0].StartsWith("#")) return true;
            Console.WriteLine("> " + line.Trim());
            try
            {
                switch (words[0])
                {
                    case "quit": return false;
                    case "wait": UnityHost.RunSeconds(float.Parse(words[1], CultureInfo.InvariantCulture), paced: true); break;
                    case "show": Show(); break;
                    case "tap": Tap(words[1], words[2], words.Skip(3).ToArray()); break;
                    case "press": Press(words[1]); break;
                    case "pause": UnityHost.SetApplicationPause(true); break;
                    case "resume": UnityHost.SetApplicationPause(false); break;
                    default: Console.WriteLine("commands: tap <object or view> <method> [args] | press <input button or KeyCode> | wait <seconds> | show | pause | resume | quit"); break;
                }
            }
            catch (Exception e)
            {
                // Invoke wraps whatever the called method throws in TargetInvocationException, so
                // the inner message is shown instead.
                Console.WriteLine("! " + (e is TargetInvocationException ? e.InnerException : e).Message);
            }
            return true;
        }

        // The device's input for the next frame: a key when the name is a KeyCode, else a button of the input settings.
        public static void Press(string name)
        {
            KeyCode key;
            // Without ignoreCase, TryParse is case-sensitive; a numeric name such as "32" also
            // parses as a KeyCode value.
            if (Enum.TryParse(name, out key)) HostInput.TapKey(key); else HostInput.TapButton(name);
        }

        // The target is a view or component type name, or a GameObject name (`_` for a space); active objects are preferred.
        // A vector argument is written x,y,z; what the method answers is printed after "= ".
        public static void Tap(string target, string method, string[] args)
        {
            // True sorts before false when descending, and the sort is stable, so active objects
            // come first and keep their original order among themselves.
            var objects = UnityHost.AllGameObjects.OrderByDescending(g => g.activeInHierarchy).ToList();
            foreach (var component in objects.SelectMany(g => g.GetComponents<Component>()))
            {
                bool byType = component.GetType().Name == target;
                if (!byType && component.gameObject.name != target.Replace('_', ' ')) continue;
                // Takes the first public overload whose extra parameters are all optional or
                // pointer events; for example, OnPointerDown(PointerEventData) matches with no
                // arguments and gets a pointer at (0,0).
                var m = component.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance)
                    .FirstOrDefault(x => x.Name == method && x.GetParameters().Length >= args.Length
                        && x.GetParameters().Skip(args.Length).All(p => p.IsOptional || IsPointerEvent(p.ParameterType)));
                // A component without a fitting method does not end the search; later matching
                // components are still tried.
                if (m == null) continue;
                var ps = m.GetParameters();
                var values = ps.Select((p, i) => i < args.Length ? Convert(args[i], p.ParameterType)
                    : IsPointerEvent(p.ParameterType) ? Pointer("0,0") : p.DefaultValue).ToArray();
                var result = m.Invoke(component, values);
                if (result != null) Console.WriteLine("= " + result);
                // Only the first match is called, even if several objects share the name.
                return;
            }
            Console.WriteLine("! no " + target + " with a public " + method + "(" + args.Length + " args)");
        }

        /// <summary>
        /// Enums ignore case, "_" becomes a space in strings, an Action gets a no-op, a Vector3
        /// needs all three parts ("1,2,3"), and anything else goes through ChangeType, so "0.5"
        /// becomes 0.5f.
        /// </summary>
        static object Convert(string text, Type type)
        {
            if (IsPointerEvent(type)) return Pointer(text);
            if (type.IsEnum) return Enum.Parse(type, text, true);
            if (type == typeof(string)) return text.Replace('_', ' ');
            if (type == typeof(Action)) return (Action)(() => { });
            if (type == typeof(Vector3))
            {
                var xyz = text.Split(',').Select(v => float.Parse(v, CultureInfo.InvariantCulture)).ToArray();
                return new Vector3(xyz[0], xyz[1], xyz[2]);
            }
            return System.Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
        }

        // A press, drag or release handler (a pedal, the steering wheel) gets the pointer's event; an argument "x,y" is
        // the pointer's screen position.
        static bool IsPointerEvent(Type type)
        {
            return typeof(UnityEngine.EventSystems.BaseEventData).IsAssignableFrom(type);
        }

        static UnityEngine.EventSystems.PointerEventData Pointer(string position)
        {
            var xy = position.Split(',').Select(v => float.Parse(v, CultureInfo.InvariantCulture)).ToArray();
            // A lone "120" gives (120, 0).
            var at = new Vector2(xy[0], xy.Length > 1 ? xy[1] : 0f);
            return new UnityEngine.EventSystems.PointerEventData(UnityEngine.EventSystems.EventSystem.current) { position = at, pressPosition = at };
        }

        public static void Show()
        {
            foreach (var view in UnityHost.AllGameObjects.Where(g => g.activeInHierarchy).SelectMany(g => g.GetComponents<View>()))
            {
                // Only texts on active objects with non-empty content are listed; a view with none
                // prints just its bracketed type name.
                var texts = view.GetComponentsInChildren<TMPro.TMP_Text>().Where(t => t.gameObject.activeInHierarchy && !string.IsNullOrEmpty(t.text))
                    .Select(t => t.gameObject.name + ": " + t.text);
                Console.WriteLine("[" + view.GetType().Name + "] " + string.Join(" | ", texts));
            }
        }
    }
}
