/*
 * Turns typed commands into engine input, one line at a time, and echoes each line before acting
 * on it. Start must run first: it clears the shared static state, installs a scene loader in
 * EngineLoop and loads scene 0. The held sticks and the keyboard selection are static, so they
 * outlive any one Commands instance until the next Start. Most commands step the engine once after
 * acting, so the scene's reaction shows in the next show. Clicks only reach buttons under the
 * topmost visible overlay, and walk-in commands pair a named collider with the Player-tagged one.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using ralnoTo.UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Host
{
    /// <summary>
    /// The player's input as typed commands, one a line: key, click, enter/exit, stick/release
    /// (stick2/release2), wait, show. It passes input in and prints what the screen shows.
    /// </summary>
    public class Commands
    {
        readonly TextWriter output;
        /// <summary>
        /// These sticks have had a pointer-down without a matching release; membership decides
        /// whether the next stick command presses or drags.
        /// </summary>
        static readonly HashSet<Joystick> held = new HashSet<Joystick>();
        /// <summary>
        /// This is the object last highlighted by an arrow key or by clicking a hovered button;
        /// Return taps it.
        /// </summary>
        static GameObject selected;

        public Commands(TextWriter output) { this.output = output; }

        /// <summary>Builds scene 0 (the game) or, with "joystick", the joystick example scene.</summary>
        public static void Start(string scene)
        {
            held.Clear();
            selected = null;
            // The loader ignores the index it is given and builds whichever scene Start was called
            // with.
            EngineLoop.SceneLoader = n => { if (scene == "joystick") JoystickScene.Build(); else GameScene.Build(); };
            EngineLoop.LoadScene(0);
            // One step right after loading, so the new scene has advanced a frame before the first
            // command.
            EngineLoop.Step();
        }

        public bool Finished { get { return EngineLoop.QuitRequested; } }

        public void RunAll(TextReader input)
        {
            string line;
            while (!Finished && (line = input.ReadLine()) != null) Execute(line);
        }

        public void Execute(string line)
        {
            // Splits on whitespace into at most two parts, keeping the rest of the line as one
            // argument: "stick 0.5 -1" gives "stick" and "0.5 -1".
            var parts = line.Trim().Split((char[])null, 2, StringSplitOptions.RemoveEmptyEntries);
            // Blank lines and lines starting with # are skipped without being echoed.
            if (parts.Length == 0 || parts[0].StartsWith("#")) return;
            output.WriteLine("> " + line.Trim());
            string arg = parts.Length > 1 ? parts[1].Trim() : "";
            switch (parts[0])
            {
                case "key": Key(arg); break;
                case "click": Click(arg); break;
                case "enter": Trigger(arg, true); break;
                case "exit": Trigger(arg, false); break;
                case "stick": Stick(0, arg); break;
                case "stick2": Stick(1, arg); break;
                case "release": Release(0); break;
                case "release2": Release(1); break;
                case "wait":
                    // The invariant culture makes "0.5" parse the same on any locale; "wait 2"
                    // runs the engine for two seconds.
                    if (float.TryParse(arg, NumberStyles.Float, CultureInfo.InvariantCulture, out var s)) EngineLoop.Run(s);
                    else Error("wait takes seconds: " + arg);
                    break;
                case "show": Show(); break;
                default: Error("unknown command: " + parts[0]); break;
            }
            if (Finished) output.WriteLine("(the game has quit)");
        }

        void Error(string message) { output.WriteLine("error: " + message); }

        void Key(string name)
        {
            // Names match KeyCode members ignoring case, so "return" works; None is refused.
            if (!Enum.TryParse<KeyCode>(name, true, out var key) || key == KeyCode.None) { Error("unknown key: " + name); return; }
            // The event system's keyboard navigation: arrows select a highlighted button, Return taps it.
            var choices = GameScene.Hover.Keys.Where(g => g != null && g.activeInHierarchy).ToList();
            // Candidates follow the Hover dictionary's order and only count while active in the
            // hierarchy.
            if ((key == KeyCode.UpArrow || key == KeyCode.DownArrow) && choices.Count > 0)
            {
                int i = choices.IndexOf(selected);
                // With no selection, Up picks the first choice and Down the last; otherwise Up
                // moves back one and Down forward one. With two choices and the first selected,
                // Down gives index 1, and a second Down clamps to stay there.
                i = i < 0 ? (key == KeyCode.UpArrow ? 0 : choices.Count - 1) : i + (key == KeyCode.UpArrow ? -1 : 1);
                selected = choices[Math.Clamp(i, 0, choices.Count - 1)];
                // Runs the hover action as a passing pointer would, which in the game scene moves
                // the home highlight.
                GameScene.Hover[selected]();
            }
            else if (key == KeyCode.Return && selected != null && selected.activeInHierarchy)
            {
                selected.GetComponent<Button>().onClick.Invoke();
            }
            // The key still reaches the engine after navigation, so scripts polling input also see
            // it.
            EngineLoop.PressKey(key);
        }

        /// <summary>
        /// When an overlay shows, only buttons under the first active entry of Overlays are
        /// reachable, plus anything under DebugWnd. With no overlay, every active, enabled and
        /// interactable button is.
        /// </summary>
        static IEnumerable<Button> VisibleButtons()
        {
            var overlay = GameScene.Overlays.FirstOrDefault(g => g != null && g.activeInHierarchy);
            return EngineLoop.Objects.Where(g => g.activeInHierarchy && (overlay == null || Under(g, overlay) || g.transform.GetComponentInParent<DebugWnd>() != null))
                .Select(g => g.GetComponent<Button>()).Where(b => b != null && b.isActiveAndEnabled && b.interactable);
        }

        static bool Under(GameObject g, GameObject root)
        {
            // The walk starts at g itself, so the root counts as being under itself.
            for (var t = g.transform; t != null; t = t.parent) if (t.gameObject == root) return true;
            return false;
        }

        /// <summary>The button's own text, else its first child's; "" without one.</summary>
        internal static string LabelOf(Button b)
        {
            var text = b.GetComponent<Text>();
            // The button's own Text wins, which is where HomeButton puts it; otherwise child 0,
            // where Build.Button puts it.
            if (text == null && b.transform.childCount > 0) text = b.transform.GetChild(0).GetComponent<Text>();
            return text == null ? "" : text.text;
        }

        void Click(string name)
        {
            // Matches either the object name or the shown label; if several match, the first in
            // EngineLoop.Objects order is tapped.
            var button = VisibleButtons().FirstOrDefault(b => b.gameObject.name == name || LabelOf(b) == name);
            if (button == null) { Error("no button to tap: " + name); return; }
            // A hoverable button becomes the keyboard selection and is hovered before the click,
            // as a pointer passes over it first.
            if (GameScene.Hover.TryGetValue(button.gameObject, out var hover)) { selected = button.gameObject; hover(); }
            button.onClick.Invoke();
            EngineLoop.Step();
        }

        void Trigger(string name, bool enter)
        {
            // Only active objects that carry a Collider are found, and the player is the first
            // Player-tagged object.
            var target = EngineLoop.Objects.FirstOrDefault(g => g.name == name && g.activeInHierarchy && g.GetComponent<Collider>() != null);
            var player = EngineLoop.Objects.FirstOrDefault(g => g.CompareTag("Player"))?.GetComponent<Collider>();
            if (target == null || player == null) { Error("nothing to walk into named " + name); return; }
            if (enter) EngineLoop.TriggerEnter(target, player); else EngineLoop.TriggerExit(target, player);
            EngineLoop.Step();
        }

        static Joystick StickAt(int index)
        {
            // The index counts Joystick components in EngineLoop.Objects order: 0 for stick and
            // release, 1 for stick2 and release2.
            return EngineLoop.Objects.Select(g => g.GetComponent<Joystick>()).Where(j => j != null).Skip(index).FirstOrDefault();
        }

        void Stick(int index, string arg)
        {
            var xy = arg.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (xy.Length != 2 || !float.TryParse(xy[0], NumberStyles.Float, CultureInfo.InvariantCulture, out var x)
                || !float.TryParse(xy[1], NumberStyles.Float, CultureInfo.InvariantCulture, out var y)) { Error("stick takes X Y"); return; }
            var stick = StickAt(index);
            // A stick that has left the screen is dropped from held, so once it is back the next
            // stick command starts with a fresh press.
            if (stick == null || !stick.gameObject.activeInHierarchy) { held.Remove(stick); Error("the stick is not on screen"); return; }
            // X and Y are fractions of maxRadius around the stick's centre. With radius 100 at
            // (200, 200), "stick 1 0" points at (300, 200) and "stick 0.5 -0.5" at (250, 150).
            var data = new PointerEventData { position = (Vector2)stick.transform.position + new Vector2(x, y) * stick.maxRadius };
            // The first command after a release is a pointer-down; later ones while the stick is
            // held are drags.
            if (held.Add(stick)) ((IPointerDownHandler)stick).OnPointerDown(data);
            else ((IDragHandler)stick).OnDrag(data);
            EngineLoop.Step();
        }

        void Release(int index)
        {
            var stick = StickAt(index);
            // Release is refused unless the stick is held, and it lifts the pointer at the stick's
            // centre.
            if (stick == null || !held.Remove(stick)) { Error("the stick is not held"); return; }
            ((IPointerUpHandler)stick).OnPointerUp(new PointerEventData { position = stick.transform.position });
            EngineLoop.Step();
        }

        void Show() { ScreenText.Print(output); }
    }
}
