/*
 * Turns one text command per call into player input on the StandIn.Engine scene: button and toggle
 * taps, input-field text, joystick drags, clicks, mouse axes, key presses, timed waits and a
 * listing of readable text. Execute splits the line on spaces and picks a handler from the first
 * word and the argument count. Most handlers then call StandIn.Engine.Step so the scene reacts
 * before the next command arrives. The only state kept between calls is the dragging flag, which
 * pairs drag and release across separate commands. Taps and the text listing walk up each object's
 * parents so that canvas groups can block taps or hide text.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using LormeRel.Input;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Example
{
    /// <summary>
    /// Runs the typed commands: a player's taps, drags, clicks and keys, waits, and a look at the
    /// screen. Reusable by tests, which pass their own writer.
    /// </summary>
    public static class Host
    {
        // Whether the joystick is held, so the first drag begins one.
        static bool dragging;

        /// <summary>
        /// Runs one command line; false once it is quit. Log lines go to the same output.
        /// </summary>
        public static bool Execute(string line, TextWriter output)
        {
            // Every call points the engine's log at this writer, so scene log lines and command
            // replies come out interleaved in order.
            StandIn.Engine.Log = output;
            string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            // A blank or all-space line does nothing and keeps the session running.
            if (words.Length == 0)
            {
                return true;
            }

            // Each case guard checks the word count and, for numeric commands, that every argument
            // parses. A line that fails its guard falls through to default and prints the usage
            // text, so "drag 1 x" is reported as unknown and nothing runs.
            switch (words[0])
            {
                case "tap" when words.Length == 2:
                    Tap(words[1], output);
                    break;
                case "type" when words.Length >= 2:
                    // The text is the rest of the line after the name, spaces included.
                    int start = line.IndexOf(words[1]) + words[1].Length;
                    Type(words[1], line.Substring(start).Trim(), output);
                    break;
                case "drag" when words.Length == 3 && TryNumbers(words, 1, 2, out float[] drag):
                    Drag(drag[0], drag[1], output);
                    break;
                case "release" when words.Length == 1:
                    Release(output);
                    break;
                case "click" when words.Length == 3 && TryNumbers(words, 1, 2, out float[] click):
                    StandIn.Engine.Click(click[0], click[1]);
                    StandIn.Engine.Step();
                    break;
                // Example: "mouse 3 -2" parses words 1 to 2, and scroll becomes 0. "mouse 3 -2 1"
                // parses words 1 to 3 and sets scroll to 1.
                case "mouse" when (words.Length == 3 || words.Length == 4) && TryNumbers(words, 1, words.Length - 1, out float[] mouse):
                    StandIn.Engine.SetAxis("Mouse X", mouse[0]);
                    StandIn.Engine.SetAxis("Mouse Y", mouse[1]);
                    StandIn.Engine.SetAxis("Mouse ScrollWheel", mouse.Length > 2 ? mouse[2] : 0f);
                    StandIn.Engine.Step();
                    break;
                case "key" when words.Length == 2:
                    // Enum.TryParse also accepts numeric strings such as "32", so any word that
                    // parses as an integer is refused here. Only named KeyCode members, matched
                    // case-insensitively, are pressed.
                    if (!Enum.TryParse(words[1], true, out KeyCode key) || int.TryParse(words[1], out _))
                    {
                        output.WriteLine("no key named " + words[1]);
                        break;
                    }
                    StandIn.Engine.PressKey(key);
                    StandIn.Engine.Step();
                    break;
                // wait hands the seconds to StandIn.Engine.Run rather than doing a single Step.
                case "wait" when words.Length == 2 && TryNumbers(words, 1, 1, out float[] wait):
                    StandIn.Engine.Run(wait[0]);
                    break;
                case "show" when words.Length == 1:
                    Show(output);
                    break;
                // quit has no guard, so it matches even with extra words after it.
                case "quit":
                    return false;
                default:
                    output.WriteLine("unknown command: " + line.Trim() + " (tap NAME, type NAME TEXT, drag X Y, release, click X Y, mouse DX DY [SCROLL], key NAME, wait SECONDS, show, quit)");
                    break;
            }
            return true;
        }

        /// <summary>
        /// Parses words[first..last] inclusive with the invariant culture, so "0.5" reads the same
        /// under any locale. On the first failure it returns false and leaves the array partly
        /// filled. Example: first 1 and last 2 give a two-element array from words[1] and words[2].
        /// </summary>
        static bool TryNumbers(string[] words, int first, int last, out float[] numbers)
        {
            numbers = new float[last - first + 1];
            for (int i = first; i <= last; i++)
            {
                if (!float.TryParse(words[i], NumberStyles.Float, CultureInfo.InvariantCulture, out numbers[i - first]))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// The live scene objects with that name that are active in the hierarchy.
        /// </summary>
        static List<GameObject> Find(string name)
        {
            // Names can repeat, so every match is returned. activeInHierarchy also drops objects
            // whose parent is inactive.
            return StandIn.Engine.SceneObjects.Where(go => go.name == name && go.activeInHierarchy).ToList();
        }

        /// <summary>
        /// A screen whose canvas group lets touches through takes no taps, as on a device.
        /// </summary>
        static bool Reachable(GameObject go)
        {
            // Walks from the object itself up to the root. Any canvas group on the way with
            // blocksRaycasts off makes the object unreachable, whatever nearer groups allow.
            for (Transform t = go.transform; t != null; t = t.parent)
            {
                CanvasGroup group = t.GetComponent<CanvasGroup>();
                if (group != null && !group.blocksRaycasts)
                {
                    return false;
                }
            }
            return true;
        }

        static bool Visible(GameObject go)
        {
            for (Transform t = go.transform; t != null; t = t.parent)
            {
                CanvasGroup group = t.GetComponent<CanvasGroup>();
                // A group at alpha 0 or below hides everything under it; a partly faded group
                // still counts as visible.
                if (group != null && group.alpha <= 0f)
                {
                    return false;
                }
            }
            return true;
        }

        static void Tap(string name, TextWriter output)
        {
            List<GameObject> found = Find(name);
            if (found.Count == 0)
            {
                output.WriteLine("no active object named " + name);
                return;
            }

            // Objects sharing the name are tried in scene order. The first reachable one with a
            // usable button or toggle takes the tap, and unreachable ones are skipped without a
            // message.
            foreach (GameObject go in found)
            {
                if (!Reachable(go))
                {
                    continue;
                }
                // Active, enabled and interactable (its screens' canvas groups included).
                Button button = go.GetComponent<Button>();
                if (button != null && button.IsActive() && button.IsInteractable())
                {
                    button.onClick.Invoke();
                    StandIn.Engine.Step();
                    return;
                }
                Toggle toggle = go.GetComponent<Toggle>();
                if (toggle != null && toggle.IsActive() && toggle.IsInteractable())
                {
                    toggle.isOn = !toggle.isOn;
                    StandIn.Engine.Step();
                    return;
                }
            }
            // Reached both when no match is reachable and when none has an active, interactable
            // button or toggle.
            output.WriteLine(name + " cannot be tapped now (no usable button or toggle)");
        }

        static void Type(string name, string text, TextWriter output)
        {
            // Takes the first active object of that name that carries an InputField; same-named
            // objects without one are passed over.
            InputField field = Find(name).Select(go => go.GetComponent<InputField>()).FirstOrDefault(f => f != null);
            if (field == null)
            {
                output.WriteLine("no active input field named " + name);
                return;
            }
            // Only the text is set; unlike tap and drag, no engine Step follows.
            field.text = text;
        }

        static VirtualJoystick Joystick(TextWriter output)
        {
            // Takes the first active object in scene order that has a VirtualJoystick. When none
            // is active it prints a note and returns null.
            VirtualJoystick joystick = StandIn.Engine.SceneObjects.Where(go => go.activeInHierarchy)
                .Select(go => go.GetComponent<VirtualJoystick>()).FirstOrDefault(j => j != null);
            if (joystick == null)
            {
                output.WriteLine("no active joystick");
            }
            return joystick;
        }

        static void Drag(float x, float y, TextWriter output)
        {
            VirtualJoystick joystick = Joystick(output);
            if (joystick == null)
            {
                return;
            }
            // The first drag after a release sends OnBeginDrag at the origin before moving. Later
            // drags send only OnDrag, so a run of drag commands acts as one continuous hold.
            if (!dragging)
            {
                joystick.OnBeginDrag(Pointer(0f, 0f));
                dragging = true;
            }
            joystick.OnDrag(Pointer(x, y));
            StandIn.Engine.Step();
        }

        static void Release(TextWriter output)
        {
            VirtualJoystick joystick = Joystick(output);
            if (joystick == null)
            {
                return;
            }
            // With no drag in progress there is nothing to end, so OnEndDrag is not sent and the
            // flag stays false.
            if (!dragging)
            {
                output.WriteLine("the joystick is not held");
                return;
            }
            joystick.OnEndDrag(Pointer(0f, 0f));
            dragging = false;
            StandIn.Engine.Step();
        }

        static PointerEventData Pointer(float x, float y)
        {
            // The event is built with no event system and carries only a position; the joystick
            // handlers receive nothing else.
            PointerEventData data = new PointerEventData(null);
            data.position = new Vector2(x, y);
            return data;
        }

        /// <summary>
        /// The state, then every text a player could read: its object active, the component
        /// enabled, the text not empty and no enclosing canvas group faded out.
        /// </summary>
        static void Show(TextWriter output)
        {
            // The state line always comes first, even before any state manager exists.
            output.WriteLine("state: " + (StateManager.instance != null ? StateManager.instance.currentState.ToString() : "(no state manager)"));
            // ToList takes a snapshot of the object list before the walk.
            foreach (GameObject go in StandIn.Engine.SceneObjects.ToList())
            {
                // Visible checks only alpha, not blocksRaycasts, so text on a screen that ignores
                // taps but is still drawn stays in the listing.
                if (!go.activeInHierarchy || !Visible(go))
                {
                    continue;
                }
                // Legacy Text and TextMeshProUGUI components are both listed, each on its own
                // line.
                foreach (Text text in go.GetComponents<Text>())
                {
                    ShowText(go, text.enabled, text.text, output);
                }
                foreach (TextMeshProUGUI text in go.GetComponents<TextMeshProUGUI>())
                {
                    ShowText(go, text.enabled, text.text, output);
                }
            }
        }

        static void ShowText(GameObject go, bool enabled, string text, TextWriter output)
        {
            if (enabled && !string.IsNullOrEmpty(text))
            {
                // Newlines become spaces so each text fits on one output line, prefixed with its
                // object's name.
                output.WriteLine(go.name + ": " + text.Replace("\n", " "));
            }
        }
    }
}
