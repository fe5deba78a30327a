/*
 * Screen-level checks that build a scene through Play.Start or Play.IntoGame, drive it with typed
 * commands (keys, clicks by label, waits, sticks, entering and leaving named objects), then read
 * the singletons' fields and the EngineLoop object list. Each Play.Start begins from
 * Commands.Start, so each test starts from a fresh scene, and later Play.Run calls continue from
 * where the earlier ones left it. Checks taken part way through a fade or typing use ranges, while
 * checks after it ends compare exact values.
 */
using System.Linq;
using ralnoTo.Example;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    /// <summary>Screens, menu, dialogue, camera, labels, debug window, Tmp, joystick scene, sound, screen effect.</summary>
    public class ScreenTests
    {
        /// <summary>
        /// Matches the exact object name; First throws when nothing matches, so a missing object
        /// fails the test instead of giving null.
        /// </summary>
        static GameObject Find(string name) { return EngineLoop.Objects.First(g => g.name == name); }

        [Fact]
        public void HomeHighlightFollowsArrowsAndQuitEndsTheRun()
        {
            // Key A leaves the welcome screen and DownArrow moves the highlight to quit: the
            // highlighted label is size 65, the other stays 60, and the quit label's first child
            // is switched on.
            Play.Start("game", "key A", "key DownArrow");
            var ui = UISys.instance;
            Assert.Equal(65, ui.btn_quit.GetComponent<Text>().fontSize);
            Assert.Equal(60, ui.btn_play.GetComponent<Text>().fontSize);
            Assert.True(ui.btn_quit.transform.GetChild(0).gameObject.activeSelf);
            Play.Run("key UpArrow");
            Assert.Equal(65, ui.btn_play.GetComponent<Text>().fontSize);
            // Quitting shows only as EngineLoop.QuitRequested, which stays false until the 退出游戏
            // click.
            Assert.False(EngineLoop.QuitRequested);
            Play.Run("click 退出游戏");
            Assert.True(EngineLoop.QuitRequested);
        }

        [Fact]
        public void PlayFadesTheMaskAndMovesTheCameraToTheGameView()
        {
            // At 0.3 seconds after 开始游戏 the mask is part way through its fade, so only a range is
            // checked, and the window is still Home.
            Play.Start("game", "key A", "click 开始游戏", "wait 0.3");
            var mask = UISys.instance.mask.GetComponent<CanvasGroup>();
            Assert.InRange(mask.alpha, 0.3f, 0.9f);
            Assert.Equal("Home", UISys.instance.cur);
            // Two more seconds end the fade; by then the camera has the game view's 40 degree
            // field of view, the player body is hidden and dialogue 1 has been shown.
            Play.Run("wait 2");
            Assert.Equal(0, mask.alpha);
            Assert.Equal(40, Camera.main.fieldOfView);
            Assert.False(UISys.instance.playerbody.activeSelf);
            Assert.Equal(1, DigSys.instance.lastDigid);
        }

        [Fact]
        public void EscapeMenuWarningAndBackToWelcomeRebuildTheScene()
        {
            // Escape on the welcome screen leaves the menu panel closed; only the in-game Escape
            // below opens it.
            Play.Start("game", "key Escape");
            Assert.False(UISys.instance.EnumPanel.activeSelf);
            // IntoGame builds a new scene, so first is the UISys of that scene, kept to compare
            // with the one built after confirming.
            Play.IntoGame("key Escape");
            var first = UISys.instance;
            Assert.True(first.EnumPanel.activeSelf);
            // Cancel closes the warning; the second attempt shows that two Escape presses also
            // leave it closed.
            Play.Run("click 返回标题", "click 取消");
            Assert.False(first.WarnPanel.activeSelf);
            Play.Run("click 返回标题", "key Escape", "key Escape");
            Assert.False(first.WarnPanel.activeSelf);
            // Confirming rebuilds the scene: the old UISys reference now compares equal to null, a
            // different instance exists, the window is Wel, the looping background sound is
            // announced and no dialogue is open.
            string welcome = Play.Run("click 返回标题", "click 确定", "show");
            Assert.Contains("sound: background 太空 (loop)", welcome);
            Assert.DoesNotContain("dialogue", welcome);
            Assert.NotSame(first, UISys.instance);
            Assert.True(first == null);
            Assert.Equal("Wel", UISys.instance.cur);
            // The rebuilt scene plays the intro dialogue again from its first page.
            string shown = Play.Run("key A", "click 开始游戏", "wait 3", "show");
            Assert.Contains("dialogue: ……醒醒", shown);
        }

        [Fact]
        public void DialogueTypesTapCompletesNextPageAndCloseResumes()
        {
            // Two seconds after 开始游戏 the first page is fully typed.
            Play.Start("game", "key A", "click 开始游戏", "wait 2");
            var dig = DigSys.instance;
            Assert.Equal("……醒醒。飞船遭到撞击，舱室全都乱了套。", dig.txt_dig.text);
            // A tap on a complete page moves to the next one, which starts typing again, so after
            // 0.1 s only 1 to 5 characters show; a second tap completes that page at once.
            Play.Run("click DigPanel", "wait 0.1");
            Assert.InRange(dig.txt_dig.text.Length, 1, 5);
            Play.Run("click DigPanel", "wait 0.1");
            Assert.Equal("我得先弄清楚这是哪里，再想办法逃出去。", dig.txt_dig.text);
            // While the dialogue is open the player can't move and room B's loop timer is paused;
            // closing the last page restores both.
            Assert.False(Player.instance.canMove);
            Assert.True(RoomSys.instance.rooms[1].timerPause);
            Play.Run("click DigPanel");
            Assert.False(dig.digPanel.activeSelf);
            Assert.True(Player.instance.canMove);
            Assert.False(RoomSys.instance.rooms[1].timerPause);
            // The dialogue that follows 15 seconds later ends by opening the task window with the
            // first task's text, and show lists the dialogue log as ids 1 and 2.
            Play.Run("wait 15", "click DigPanel", "wait 2", "click DigPanel");
            Assert.True(TaskSys.instance.taskInfoWnd.activeSelf);
            Assert.Equal("检测循环解除器", TaskSys.instance.taskText1.text);
            Assert.Contains("dialogue log: 1 2\n", Play.Run("show"));
        }

        [Fact]
        public void DialogueEntriesAreFoundByTheirOwnId()
        {
            // ShowDig is called directly to check that entry 10 is found by its id: its text, its
            // remaining pages in dlist with a trailing empty string, and its log entry at index 9,
            // one below the id.
            Play.IntoGame();
            DigSys.instance.ShowDig(10);
            Play.Run("wait 2");
            Assert.Equal("两个房间的循环都解除了！", DigSys.instance.txt_dig.text);
            Assert.Equal(new[] { "去看看逃生舱还能不能用。", "" }, DigSys.instance.dlist);
            Assert.True(UISys.instance.unitdigs[9].activeSelf);
            Play.Run("click DigPanel", "wait 2", "click DigPanel");
            // Right after ShowDig(7), with no time passed, its log entry at index 6 is still
            // inactive.
            DigSys.instance.ShowDig(7);
            Assert.False(UISys.instance.unitdigs[6].activeSelf);
        }

        [Fact]
        public void CameraFollowsThePlayerAndTakesEachView()
        {
            // Two seconds of stick toward +x and three of rest carry the camera more than 5 units
            // along x after the player.
            Play.IntoGame();
            var cam = Camera.main;
            var start = cam.transform.position;
            Play.Run("stick 1 0", "wait 2", "release", "wait 3");
            Assert.True(cam.transform.position.x - start.x > 5);
            // SetCamTranform places the camera at once: view 3 is camPos_puri at 60 degrees and
            // stays there a second later though the player is elsewhere; view 5 is the welcome
            // position at 44 degrees.
            CameraCtrl.instance.SetCamTranform(3);
            Assert.Equal(60, cam.fieldOfView);
            Assert.Equal(CameraCtrl.instance.camPos_puri, cam.transform.position);
            Play.Run("wait 1");
            Assert.Equal(CameraCtrl.instance.camPos_puri, cam.transform.position);
            CameraCtrl.instance.SetCamTranform(5);
            Assert.Equal(44, cam.fieldOfView);
            Assert.Equal(CameraCtrl.instance.camPos_wel, cam.transform.position);
        }

        [Fact]
        public void ItemNameFadesInNearAndOutAgain()
        {
            // Coming in range of MainPC fades its name label in: mid-fade after 0.1 s, full 0.3 s
            // later, and gone 0.3 s after leaving. The label is picked by its text because the
            // name labels share the clone name NameText(Clone).
            Play.IntoGame("enter MainPC", "wait 0.1");
            var label = EngineLoop.Objects.First(g => g.name == "NameText(Clone)" && g.GetComponent<Text>().text == "主控台").GetComponent<CanvasGroup>();
            Assert.InRange(label.alpha, 0.2f, 0.8f);
            Play.Run("wait 0.3");
            Assert.Equal(1, label.alpha);
            Play.Run("exit MainPC", "wait 0.3");
            Assert.Equal(0, label.alpha);
        }

        [Fact]
        public void DebugWindowShowsLogAndErrorLinesAndSwitchesLights()
        {
            Play.IntoGame();
            // The debug panel starts hidden, and the 调试 button toggles it.
            var panel = Find("DebugPanel");
            Assert.False(panel.activeSelf);
            Play.Run("click 调试");
            Assert.True(panel.activeSelf);
            // Lines are added under LogRoot in order, so the error is the last child and the plain
            // log the one before it; the error text ends with a space and the message.
            Debug.Log("a log line");
            Debug.LogError("an error line");
            var lines = Find("LogRoot").transform;
            var last = lines.GetChild(lines.childCount - 1);
            Assert.Equal("ErrText(Clone)", last.gameObject.name);
            Assert.EndsWith(" an error line", last.GetComponent<Text>().text);
            Assert.Equal("LogText(Clone)", lines.GetChild(lines.childCount - 2).gameObject.name);
            // 灯光 switches both lights off, and a second click turns them back on.
            Play.Run("click 灯光");
            Assert.False(Find("Light1").activeSelf);
            Assert.False(Find("Light2").activeSelf);
            Play.Run("click 灯光", "click 调试");
            Assert.True(Find("Light1").activeSelf);
            Assert.False(panel.activeSelf);
        }

        [Fact]
        public void TmpKeysDriveItsAnimator()
        {
            // Key U enters the tmp state: by 0.5 s it has logged 000 but not 111, which appears
            // within the next 0.6 s.
            Play.IntoGame();
            var ani = Find("Tmp").GetComponent<Animator>();
            string log = Play.Run("key U", "wait 0.5");
            Assert.True(ani.GetCurrentAnimatorStateInfo(0).IsName("tmp"));
            Assert.Contains("[log] 000", log);
            Assert.DoesNotContain("[log] 111", log);
            Assert.Contains("[log] 111", Play.Run("wait 0.6"));
            // Key D returns the animator to idle, logging Setidle2, and 000 is not printed
            // afterward.
            log = Play.Run("key D", "wait 0.1");
            Assert.Contains("Setidle2", log);
            Assert.True(ani.GetCurrentAnimatorStateInfo(0).IsName("idle"));
            Assert.DoesNotContain("000", Play.Run("wait 0.1"));
        }

        [Fact]
        public void JoystickSceneMovesFacesAndAimsWhilePressed()
        {
            // In the joystick scene one second of forward stick moves the character about 5 units
            // along z.
            Play.Start("joystick", "stick 0 1", "wait 1");
            var character = EngineLoop.Objects.First(g => g.GetComponent<ThirdPersonSolution>() != null).transform;
            Assert.InRange(character.position.z, 4.5f, 5.5f);
            // Without aiming, the character faces its movement, so stick +x gives 90 degrees.
            Play.Run("stick 1 0", "wait 0.1");
            Assert.Equal(90, character.rotation.eulerAngles.y, 0);
            // While stick2 aims toward -x the character faces 270 degrees even with the movement
            // stick forward; once released, it faces its movement again at 0 degrees.
            Play.Run("stick2 -1 0", "wait 0.1", "stick 0 1", "wait 0.1");
            Assert.Equal(270, character.rotation.eulerAngles.y, 0);
            Play.Run("release2", "stick 0 1", "wait 0.1");
            Assert.Equal(0, character.rotation.eulerAngles.y, 0);
        }

        [Fact]
        public void SoundsPlayByNameAndTheBackgroundLoops()
        {
            // Clicking 检查 at the loop-break box plays the 成功 effect once, while the background
            // clip 太空 keeps looping.
            Play.IntoGame("enter LoopBreakBox", "click 检查");
            var audio = AudioManager.Instance;
            Assert.Equal("太空", audio.bgSource.clip.name);
            Assert.True(audio.bgSource.loop && audio.bgSource.isPlaying);
            Assert.Equal("成功", audio.effectSource.clip.name);
            Assert.False(audio.effectSource.loop);
        }

        [Fact]
        public void ScreenEffectDistortsAlongItsCurveWithOrWithoutMaterial()
        {
            Play.IntoGame();
            var pass = Camera.main.GetComponent<Passthough>();
            // Two seconds into the curve the material holds distortion 0.2 and noise about 0.8.
            pass.StartPassThough();
            Play.Run("wait 2");
            Assert.Equal(0.2f, pass._Material.GetFloat("_DistortFactor"), 2);
            Assert.Equal(0.8f, pass._Material.GetFloat("_NoiseFactor"), 1);
            // With the material removed part way, the curve runs on without an exception and ends
            // with distortFactor back at 0 by 4.1 s.
            pass._Material = null;
            string log = Play.Run("wait 2.1");
            Assert.DoesNotContain("[exception]", log);
            Assert.Equal(0, pass.distortFactor);
        }
    }
}
