/*
 * Prints a text snapshot of the scene for the show command. In the joystick scene, found by its
 * ThirdPersonSolution, it prints the character's position and heading and stops. Otherwise it
 * reads the game's singletons and finds runtime copies by their "(Clone)" names, writing one line
 * per aspect of the screen. Lines for hidden parts are left out, so a missing line means that part
 * is not showing.
 */
using System.IO;
using System.Linq;
using ralnoTo.Example;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    /// <summary>What the screen shows, as text: read off the scene's UI and objects.</summary>
    static class ScreenText
    {
        public static void Print(TextWriter o)
        {
            var solution = EngineLoop.Objects.Select(g => g.GetComponent<ThirdPersonSolution>()).FirstOrDefault(s => s != null);
            if (solution != null)
            {
                o.WriteLine($"character: at {solution.transform.position} facing {solution.transform.rotation.eulerAngles.y:0}");
                return;
            }
            var ui = UISys.instance;
            // Open panels are appended to ui.cur, so with both open the line ends in " + menu +
            // warning".
            string window = ui.cur + (ui.EnumPanel.activeSelf ? " + menu" : "") + (ui.WarnPanel.activeSelf ? " + warning" : "");
            // Child 0 of each home button is its Selected marker; the play button is checked
            // first, and if neither marker shows it prints none.
            string selectedBtn = ui.btn_play.transform.GetChild(0).gameObject.activeSelf ? "开始游戏"
                : ui.btn_quit.transform.GetChild(0).gameObject.activeSelf ? "退出游戏" : "none";
            o.WriteLine($"window: {window}   (home highlight: {selectedBtn}, mask {ui.mask.GetComponent<CanvasGroup>().alpha:0.0})");
            var cam = Camera.main;
            o.WriteLine($"camera: at {cam.transform.position} fov {cam.fieldOfView:0}");
            var dig = DigSys.instance;
            if (dig.digPanel.activeInHierarchy) o.WriteLine("dialogue: " + dig.txt_dig.text);
            if (ui.GameWnd.activeInHierarchy)
                o.WriteLine("dialogue log: " + string.Join(" ", Enumerable.Range(1, ui.unitdigs.Length).Where(n => ui.unitdigs[n - 1].activeSelf)));
            var task = TaskSys.instance;
            if (task.taskInfoWnd.activeInHierarchy) o.WriteLine($"task: {task.taskText1.text} {task.taskText2.text}");
            var player = Player.instance;
            // Only the first tip copy found is considered, and it is printed only while its alpha
            // is above 0.
            var tip = EngineLoop.Objects.FirstOrDefault(g => g.name == "TipText(Clone)");
            if (tip != null && tip.GetComponent<CanvasGroup>().alpha > 0) o.WriteLine("tip: " + tip.GetComponent<Text>().text);
            var labels = EngineLoop.Objects.Where(g => g.name == "NameText(Clone)" && g.activeInHierarchy && g.GetComponent<CanvasGroup>().alpha > 0)
                .Select(g => $"{g.GetComponent<Text>().text} {g.GetComponent<CanvasGroup>().alpha:0.0}");
            if (labels.Any()) o.WriteLine("names: " + string.Join(", ", labels));
            // Every active button is listed except those whose parent is a PECanvas copy.
            var buttons = EngineLoop.Objects.Where(g => g.activeInHierarchy && g.GetComponent<Button>() != null)
                .Select(g => g.GetComponent<Button>())
                .Where(b => !(b.transform.parent != null && b.transform.parent.name == "PECanvas(Clone)"))
                .Select(b => "[" + (Commands.LabelOf(b) == "" ? b.name : Commands.LabelOf(b)) + (b.interactable ? "" : " (busy)") + "]");
            o.WriteLine("buttons: " + string.Join(" ", buttons));
            var rooms = RoomSys.instance.rooms.Select(r =>
                r.name.Substring(4) + (r.uiTimer.enabled ? $" {r.uiTimer.fillAmount * 100:0}%" : " stopped"));
            o.WriteLine("loops: " + string.Join(", ", rooms));
            var doors = RoomSys.instance.doors.Select(d =>
                d.name + " " + (d.doorState == 2 ? "moving" : d.isOpen ? "open" : "closed") + (d.lightmesh.material == d.lightCanOpen ? " (lit)" : " (locked)"));
            o.WriteLine("doors: " + string.Join(", ", doors));
            // Breaker indicators are objects named exactly Light, so Light1, Light2 and PipeLight
            // are not matched; each lit one is reported by its parent's name, such as
            // LoopBreakerC.
            var lit = EngineLoop.Objects.Where(g => g.name == "Light" && g.GetComponent<MeshRenderer>().material.name == "LightUp")
                .Select(g => g.transform.parent.name);
            o.WriteLine("lit: " + string.Join(", ", lit));
            // The first child of itemRoot is the held item, printed without its "(Clone)" suffix.
            var held = player.itemRoot.childCount > 0 ? player.itemRoot.GetChild(0).gameObject.name.Replace("(Clone)", "") : "nothing";
            o.WriteLine($"player: at {player.transform.position} facing {player.transform.rotation.eulerAngles.y:0}, {player.curState}, holding {held}");
            // Only the first DirectionArrow found is reported, with its local z angle in whole
            // degrees.
            var arrow = EngineLoop.Objects.FirstOrDefault(g => g.name == "DirectionArrow");
            if (arrow != null && arrow.activeInHierarchy) o.WriteLine($"stick arrow: {arrow.transform.localEulerAngles.z:0}");
            // The main PC is reached through room A, the first entry of rooms.
            var pc = RoomSys.instance.rooms[0].GetComponent<RoomA>().mainPC;
            if (pc.screenCanvas.activeInHierarchy) o.WriteLine("pc screen: " + pc.screenImg.sprite?.name);
            var ship = RoomSys.instance.charger.ship;
            if (ship.animtor.GetBool("isEjecting")) o.WriteLine("ship: ejecting");
            var pass = cam.GetComponent<Passthough>();
            // The distortion line appears only while the timer is strictly between 0 and
            // totalTime.
            if (pass.timer > 0 && pass.timer < pass.totalTime) o.WriteLine($"screen effect: distortion {pass._Material.GetFloat("_DistortFactor"):0.000}");
            var effects = BactMateCtrl.instance.effs.Where(e => e.activeSelf).Select(e => e.name);
            if (effects.Any()) o.WriteLine("effects: " + string.Join(", ", effects));
            var audio = AudioManager.Instance;
            o.WriteLine($"sound: background {audio.bgSource.clip?.name ?? "-"}{(audio.bgSource.loop ? " (loop)" : "")}, last {audio.effectSource.clip?.name ?? "-"}");
            var debugPanel = EngineLoop.Objects.FirstOrDefault(g => g.name == "DebugPanel");
            if (debugPanel != null && debugPanel.activeInHierarchy)
            {
                var lines = EngineLoop.Objects.Where(g => g.name == "LogText(Clone)" || g.name == "ErrText(Clone)").ToList();
                // Light1's state alone stands for the debug lights.
                o.WriteLine($"debug: {lines.Count} lines, lights {(EngineLoop.Objects.First(g => g.name == "Light1").activeSelf ? "on" : "off")}");
                // Skip(Count - 3) keeps the last three lines; with fewer than three the count is
                // negative, nothing is skipped and every line is printed.
                foreach (var g in lines.Skip(lines.Count - 3))
                    o.WriteLine((g.name.StartsWith("Err") ? "  error " : "  log   ") + g.GetComponent<Text>().text);
            }
        }
    }
}
