/*
 * Builds the game scene in code and fills the two tables Commands relies on: Hover for
 * highlightable buttons and Overlays for panels that block taps. Build clears both tables, then
 * creates the objects group by group and assigns every field the scripts read, using SetField for
 * the player's non-public joystick field. Later groups hand out objects made by earlier ones, such
 * as the ship given to the charger and the charger given to the purifier, so the group order
 * matters. SceneValues supplies the tunable numbers, and Device and Breaker place each device
 * relative to its room as a labelled trigger.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using ralnoTo.UI;
using static Host.Build;

namespace Host
{
    /// <summary>Scene values: plain numbers chosen so the whole game can be played through.</summary>
    static class SceneValues
    {
        /// <summary>
        /// There is one gap per room in the order A to E, indexed by the roomId that Build assigns,
        /// so the length must stay five.
        /// </summary>
        public static readonly float[] RoomLoopGap = { 30, 20, 20, 20, 40 }; // rooms A-E; A starts at 16 (RoomA.Awake)
        /// <summary>
        /// PlayerSpeed is copied into Player.speed.
        /// </summary>
        public const float PlayerSpeed = 4;
        /// <summary>
        /// TalkSpeed is copied into DigSys.talkSpeed.
        /// </summary>
        public const float TalkSpeed = 0.03f;
        public const float LoopBreakerGap = 6;     // the two loop breakers of rooms C and D
        public const float LightUpLife = 1.5f;
        /// <summary>
        /// This offset is passed as startOffest to D's breaker only; C's breaker gets 0.
        /// </summary>
        public const float LoopBreakerDOffset = 3; // D lights half a loop after C
        public const float JoystickRadius = 100;
        /// <summary>
        /// This is the screen position of the game stick's centre; Commands offsets stick input
        /// from here by JoystickRadius.
        /// </summary>
        public static readonly Vector3 JoystickCenter = new Vector3(200, 200, 0);
        /// <summary>
        /// There is one flag per storage box, StorageBox1 to StorageBox6, copied into existItem;
        /// three of the six are true.
        /// </summary>
        public static readonly bool[] BoxHoldsPart = { true, false, true, false, true, false };
    }

    /// <summary>
    /// Scene 0, the game, as the Unity scene held it: every object, component and field the scripts
    /// read. Buttons that the scene wired to public methods are wired to the same methods here.
    /// </summary>
    static class GameScene
    {
        /// <summary>Buttons the pointer highlights when it passes over them (EventTrigger in the scene).</summary>
        public static readonly Dictionary<GameObject, Action> Hover = new Dictionary<GameObject, Action>();

        /// <summary>Full-screen panels, topmost first: while one shows, taps reach only its buttons.</summary>
        public static readonly List<GameObject> Overlays = new List<GameObject>();

        public static string DialogueFile
        {
            // Resolved against the program's base directory rather than the working directory, so
            // it is found wherever the host is started from.
            get { return Path.Combine(AppContext.BaseDirectory, "Data", "dig.txt"); }
        }

        public static void Build()
        {
            // Clearing first stops a second Build from leaving entries that point at objects from
            // the previous build.
            Hover.Clear();
            Overlays.Clear();
            // This inactive root holds the templates, which are therefore never active in the
            // hierarchy, so VisibleButtons and the walk-in lookup pass over them.
            var prefabs = Make("Prefabs", null, false);

            // Camera
            var camGo = Make("Main Camera").At(0, 4, -8);
            // The tag is what lets ScreenText find this camera through Camera.main.
            camGo.tag = "MainCamera";
            camGo.AddComponent<Camera>().fieldOfView = 44;
            var camCtrl = camGo.AddComponent<CameraCtrl>();
            // Each view CameraCtrl can switch to gets one position and rotation; the start
            // position (0, 4, -8) equals the wel view's.
            camCtrl.camPos_game = new Vector3(0, 12, -10); camCtrl.camRot_game = new Vector3(50, 0, 0);
            camCtrl.camPos_pc = new Vector3(-3, 3, 1); camCtrl.camRot_pc = new Vector3(20, 0, 0);
            camCtrl.camPos_puri = new Vector3(3, 3, 1); camCtrl.camRot_puri = new Vector3(20, 0, 0);
            camCtrl.camPos_ship = new Vector3(0, 6, 4); camCtrl.camRot_ship = new Vector3(30, 0, 0);
            camCtrl.camPos_wel = new Vector3(0, 4, -8); camCtrl.camRot_wel = new Vector3(10, 0, 0);
            var pass = camGo.AddComponent<Passthough>();
            pass._Material = Material("Passthough");
            pass.NoiseTexture = new Texture { name = "Noise" };
            // The curve rises from 0 to 1 at the midpoint and falls back to 0 at the end.
            pass.curve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(0.5f, 1), new Keyframe(1, 0));

            // UI
            var canvas = Make("Canvas");
            var ui = Make("UISys").AddComponent<UISys>();
            ui.WelWnd = Make("WelWnd", canvas.transform);
            Label("WelText", ui.WelWnd.transform, "按任意键继续");
            ui.HomeWnd = Make("HomeWnd", canvas.transform);
            // The home buttons use HomeButton, so their label sits on the button and child 0 is
            // free for the selection marker that ScreenText reads.
            ui.btn_play = HomeButton("BtnPlay", ui.HomeWnd.transform, "开始游戏", ui.ClickGame);
            ui.btn_quit = HomeButton("BtnQuit", ui.HomeWnd.transform, "退出游戏", ui.ClickQuit);
            // These entries let Commands' arrow keys and clicks call OverBtn, with true for the
            // play button and false for the quit button.
            Hover[ui.btn_play] = () => ui.OverBtn(true);
            Hover[ui.btn_quit] = () => ui.OverBtn(false);
            ui.playerbody = Make("HomePlayerBody", ui.HomeWnd.transform);
            ui.GameWnd = Make("GameWnd", canvas.transform);
            var game = ui.GameWnd.transform;
            ui.mask = Make("Mask", canvas.transform);
            // The mask starts fully transparent, and ScreenText prints this alpha.
            ui.mask.AddComponent<CanvasGroup>().alpha = 0;
            ui.mask.AddComponent<Animation>();
            // The menu and warning panels start hidden and become the first two overlays below.
            ui.EnumPanel = Make("Menu", canvas.transform, false);
            ui.WarnPanel = Make("Warn", canvas.transform, false);
            Button("BtnMenu", game, "菜单", () => ui.SetEnum(true));
            Button("BtnContinue", ui.EnumPanel.transform, "继续游戏", () => ui.SetEnum(false));
            Button("BtnToWel", ui.EnumPanel.transform, "返回标题", () => ui.SetWarn(true));
            Label("WarnText", ui.WarnPanel.transform, "返回标题将丢失进度");
            Button("BtnWarnYes", ui.WarnPanel.transform, "确定", ui.ClickToWel);
            Button("BtnWarnNo", ui.WarnPanel.transform, "取消", () => ui.SetWarn(false));
            var digLog = Make("DigLog", game);
            ui.unitdigs = new GameObject[16];
            // Sixteen entries, Dig1 to Dig16, all start hidden; ScreenText prints the 1-based
            // numbers of the ones shown.
            for (int i = 0; i < 16; i++) ui.unitdigs[i] = Make("Dig" + (i + 1), digLog.transform, false);

            // Dialogue
            var dig = Make("DigSys").AddComponent<DigSys>();
            dig.talkSpeed = SceneValues.TalkSpeed;
            // The whole file is read while building; if it is missing, the read throws and the
            // scene is left half built.
            dig.digtxt = new TextAsset(File.ReadAllText(DialogueFile));
            // The panel is itself a button, so tapping it anywhere calls OnClickDig; its empty
            // label, child 0, becomes txt_dig.
            var digPanel = Button("DigPanel", game, "", dig.OnClickDig);
            digPanel.name = "DigPanel";
            dig.digPanel = digPanel.gameObject;
            dig.txt_dig = digPanel.transform.GetChild(0).GetComponent<Text>();
            // The order is topmost first, warning above menu above dialogue, so VisibleButtons
            // limits taps to whichever of them shows first.
            Overlays.AddRange(new[] { ui.WarnPanel, ui.EnumPanel, dig.digPanel });

            // UI prefabs
            var uiRoot1 = Make("UIRoot1", game);
            var uiRoot2 = Make("UIRoot2", game);
            var peRoot = Make("PEBtnRoot", game);
            // These templates stay under Prefabs and are never active themselves.
            var interactPrefab = Make("InteractCanvas", prefabs.transform);
            Button("InteractBtn", interactPrefab.transform, "检查");
            Make("ProgressBar", interactPrefab.transform).AddComponent<Image>().fillAmount = 0;
            var pePrefab = Make("PECanvas", prefabs.transform);
            // The PE button template starts inactive, and ScreenText leaves buttons under a
            // PECanvas copy out of its list.
            Button("PEBtn", pePrefab.transform, "检查", null, false);
            var doorBtnPrefab = Button("DoorBtn", prefabs.transform, "开启", null, false).gameObject;
            var namePrefab = Make("NameText", prefabs.transform);
            namePrefab.AddComponent<Text>();
            // The name and tip templates start at alpha 0, and ScreenText prints their copies only
            // while alpha is above 0.
            namePrefab.AddComponent<CanvasGroup>().alpha = 0;
            var tipPrefab = Make("TipText", prefabs.transform);
            tipPrefab.AddComponent<Text>();
            tipPrefab.AddComponent<CanvasGroup>().alpha = 0;

            // Rooms
            var roomSys = Make("RoomSys").AddComponent<RoomSys>();
            roomSys.uiRoot1 = uiRoot1.transform;
            roomSys.uiRoot2 = uiRoot2.transform;
            roomSys.uiPEbtnRoot = peRoot.transform;
            roomSys.txtPrefab = namePrefab;
            roomSys.interactCanvasPrefab = interactPrefab;
            roomSys.DoorButtonPrefab = doorBtnPrefab;
            roomSys.PEbtnPrefab = pePrefab;
            // Room A sits at the origin, and B to E sit ten units away along +x, +z, -x and -z;
            // the door positions below are derived from these.
            var roomA = Make("RoomA").At(0, 0, 0).AddComponent<RoomA>();
            var roomB = Make("RoomB").At(10, 0, 0).AddComponent<RoomB>();
            var roomC = Make("RoomC").At(0, 0, 10).AddComponent<RoomC>();
            var roomD = Make("RoomD").At(-10, 0, 0).AddComponent<RoomD>();
            var roomE = Make("RoomE").At(0, 0, -10).AddComponent<RoomE>();
            roomSys.rooms = new Room[] { roomA, roomB, roomC, roomD, roomE };
            var timers = Make("RoomTimers", game);
            for (int i = 0; i < 5; i++)
            {
                // The array index gives the roomId, the loop gap and the letter: index 2 is room
                // C, with roomId 2, gap 20 and TimerC.
                var room = roomSys.rooms[i];
                room.roomId = i;
                room.loopGap = SceneValues.RoomLoopGap[i];
                room.uiTimer = Make("Timer" + "ABCDE"[i], timers.transform).AddComponent<Image>();
                // Every timer starts empty; ScreenText prints the fill as a percentage while the
                // image is enabled.
                room.uiTimer.fillAmount = 0;
                room.ef_effectArea = Particles("EffectArea" + "ABCDE"[i], prefabs.transform).gameObject;
                // The red channel grows by 0.2 per room, from 0 for A to 0.8 for E.
                room.ef_effectArea.GetComponent<ParticleSystem>().startColor = new Color(0.2f * i, 0.5f, 1, 1);
            }

            // Player
            var playerGo = Make("Player").At(0, 0, 0);
            playerGo.tag = "Player";
            // The collider lets Commands pass the player as the object walking into a trigger, and
            // the Player tag is how it is found.
            playerGo.AddComponent<Collider>();
            var rb = playerGo.AddComponent<Rigidbody>();
            var player = playerGo.AddComponent<Player>();
            player.speed = SceneValues.PlayerSpeed;
            player.playerRb = rb;
            player.body = Make("Body", playerGo.transform);
            player.anim = player.body.AddComponent<Animator>();
            player.itemRoot = Make("ItemRoot", playerGo.transform).transform;
            player.tipTextPrefab = tipPrefab;
            player.pf_battery = Make("Battery", prefabs.transform);
            // Each item template carries its own tag.
            player.pf_battery.tag = "s2_battery";
            player.pf_unclearMat = Make("UnclearMat", prefabs.transform);
            player.pf_unclearMat.tag = "s5_unclearMat";
            player.pf_EnergyBox = Make("EnergyBox", prefabs.transform);
            player.pf_EnergyBox.tag = "s6_energyBox";
            var stick = Make("Joystick", game).AddComponent<Joystick>();
            stick.transform.position = SceneValues.JoystickCenter;
            stick.maxRadius = SceneValues.JoystickRadius;
            Make("DirectionArrow", stick.transform).AddComponent<DirectionArrow>();
            // The field is set through SetField, as the inspector would, since it is not assigned
            // through a public member here.
            SetField(player, "joystick1", stick);
            camCtrl.player = playerGo.transform;

            // Devices of room A
            var lightDown = Material("LightDown");
            var lightUp = Material("LightUp");
            var lbBox = Device<LoopBreakBox>("LoopBreakBox", roomA, -2, 3, "循环解除器");
            // Every breaker light starts on the LightDown material, and ScreenText lists a Light
            // object as lit once its material is named LightUp.
            lbBox.targerLight = Renderer("Light", lbBox.transform, lightDown);
            lbBox.mat_lightDown = lightDown; lbBox.mat_lightUp = lightUp;
            lbBox.ef_break = Particles("BreakEffect", lbBox.transform, false);
            roomA.lbBox = lbBox;
            roomA.boxs = new StorageBox[6];
            for (int i = 0; i < 6; i++)
            {
                // The boxes run along z -3 at x -4, -2.5, -1, 0.5, 2 and 3.5 relative to room A.
                roomA.boxs[i] = Device<StorageBox>("StorageBox" + (i + 1), roomA, -4 + i * 1.5f, -3, "储物箱");
                roomA.boxs[i].existItem = SceneValues.BoxHoldsPart[i];
            }
            var pc = Device<MainPC>("MainPC", roomA, -3, 1, "主控台");
            // The screen starts hidden; while it shows, ScreenText prints the name of its current
            // sprite.
            pc.screenCanvas = Make("Screen", pc.transform, false);
            pc.screenImg = Make("ScreenImage", pc.screenCanvas.transform).AddComponent<Image>();
            pc.spTrypw = new Sprite { name = "TryPassword" };
            pc.spEntry = new Sprite { name = "Entry" };
            pc.spEntry2 = new Sprite { name = "Entry2" };
            roomA.mainPC = pc;
            var purifier = Device<Purifier>("Purifier", roomA, 3, 1, "提纯机");
            // This renderer is named PipeLight rather than Light, so ScreenText's lit line never
            // includes it.
            purifier.screenMesh = Renderer("PipeLight", purifier.transform, lightDown);
            purifier.lightUp = lightUp;
            roomA.purifier = purifier;

            // Room B, C, D, E
            var battery = Device<BatteryBox>("BatteryBox", roomB, 0, 2, "电池");
            battery.batteryGo = Make("Battery", battery.transform);
            roomB.batteryBox = battery;
            var lbC = Breaker("LoopBreakerC", roomC, 0, lightDown, lightUp);
            // Both breakers sit at the same room offset, differing only in startOffest: 0 for C
            // and LoopBreakerDOffset for D.
            var lbD = Breaker("LoopBreakerD", roomD, SceneValues.LoopBreakerDOffset, lightDown, lightUp);
            var lbMgr = Make("LoopBreakMgr").AddComponent<LoopBreakMgr>();
            lbMgr.lb1 = lbC; lbMgr.lb2 = lbD;
            lbMgr.ef_break = Particles("BreakEffect", lbMgr.transform, false);
            // The manager holds both breakers, and RoomSys reaches them through it.
            roomSys.lbMgr = lbMgr;
            // Room C is at (0, 0, 10), so the ship ends up at (2, 0, 13).
            var ship = Device<Ship>("Ship", roomC, 2, 3, "逃生舱");
            ship.boxRoot = Make("BoxRoot", ship.transform).transform;
            // The ship's BoxRoot gets two empty slots, BoxSlot1 and BoxSlot2.
            Make("BoxSlot1", ship.boxRoot);
            Make("BoxSlot2", ship.boxRoot);
            ship.animtor = ship.gameObject.AddComponent<Animator>();
            roomC.ship = ship;
            var umBox = Device<UnClearMatBox>("UnClearMatBox", roomD, 0, 2, "核原料");
            umBox.unclearMatGo = Make("UnclearMat", umBox.transform);
            roomD.umbox = umBox;
            var charger = Device<Charger>("Charger", roomE, 0, 2, "充能机");
            charger.aniPipe = Make("Pipe", charger.transform).AddComponent<Animator>();
            charger.ef_EnergyTransfer = Particles("EnergyTransfer", charger.transform, false);
            charger.ef_work = Particles("Work", charger.transform, false);
            charger.startLight = Make("StartLight", charger.transform, false);
            charger.EnergyBoxGo = Make("EnergyBox", charger.transform);
            charger.aniBox = charger.EnergyBoxGo.AddComponent<Animator>();
            // ScreenText reaches the ship through RoomSys.charger.ship, so this link is also what
            // the ship line depends on.
            charger.ship = ship;
            charger.ef_emp = Particles("EMP", prefabs.transform).gameObject;
            roomE.charger = charger;
            roomSys.charger = charger;
            // One charger is shared by room E, RoomSys and the purifier.
            purifier.charger = charger;

            // Doors: door n opens room n + 1
            var green = Material("DoorLightGreen");
            var red = Material("DoorLightRed");
            roomSys.doors = new Door[4];
            for (int i = 0; i < 4; i++)
            {
                var room = roomSys.rooms[i + 1];
                var door = Trigger<Door>(Make("Door" + (i + 1)));
                // Each door stands halfway between room A at the origin and the room it opens:
                // Door1, for room B at (10, 0, 0), stands at (5, 0, 0).
                door.transform.position = room.transform.position * 0.5f;
                // doorId is 0-based while the object names are 1-based, so Door1 has doorId 0.
                door.doorId = i;
                door.room = room;
                door.doorTf = Make("DoorBody", door.transform).transform;
                door.doorTf.gameObject.AddComponent<Animator>();
                door.navOb = Make("NavBlock", door.transform);
                // Every door light starts red; ScreenText reports a door as lit only once its
                // material is lightCanOpen.
                door.lightmesh = Renderer("DoorLight", door.transform, red);
                door.lightCanOpen = green;
                door.lightNotCanOpen = red;
                door.uiOffset = new Vector3(0, 2, 0);
                roomSys.doors[i] = door;
            }

            // Systems
            var task = Make("TaskSys").AddComponent<TaskSys>();
            task.taskInfoWnd = Make("TaskInfo", game);
            task.taskText1 = Label("TaskText1", task.taskInfoWnd.transform, "");
            task.taskText2 = Label("TaskText2", task.taskInfoWnd.transform, "");
            task.anitor = task.taskInfoWnd.AddComponent<Animator>();
            task.loopBreakBox = lbBox;
            // The task system shares room A's array of boxes rather than receiving a separate
            // list.
            task.storageArr = roomA.boxs;
            task.mainPC = pc;
            task.batteryBox = battery;
            task.unClearMatBox = umBox;
            task.purifier = purifier;
            task.charger = charger;
            task.ship = ship;

            var bact = Make("BactMateCtrl").AddComponent<BactMateCtrl>();
            bact.m1 = Material("Distort1"); bact.m2 = Material("Distort2"); bact.m3 = Material("Distort3");
            bact.m4 = Material("Distort4"); bact.m5 = Material("Distort5");
            bact.effs = new GameObject[5];
            // There is one effect object per distort material, BackEffect1 to BackEffect5, and
            // ScreenText lists the active ones.
            for (int i = 0; i < 5; i++) bact.effs[i] = Make("BackEffect" + (i + 1), bact.transform);

            var audio = Make("AudioManager").AddComponent<AudioManager>();
            var clipNames = new[] { "太空", "开门", "任务", "成功", "失败", "试密码", "电脑", "传输", "爆炸" };
            // Each clip is named so that ScreenText can print which one each source holds.
            audio.clips = Array.ConvertAll(clipNames, n => new AudioClip { name = n });
            audio.bgSource = audio.gameObject.AddComponent<AudioSource>();
            audio.effectSource = audio.gameObject.AddComponent<AudioSource>();

            // Debug window and the lights it switches
            var lights = Make("Lights");
            // The debug window sits under DebugWnd, whose buttons VisibleButtons leaves tappable
            // even while an overlay shows.
            var debug = Make("DebugWnd", canvas.transform).AddComponent<DebugWnd>();
            debug.btnOpen = Button("BtnDebug", debug.transform, "调试");
            debug.debugWnd = Make("DebugPanel", debug.transform);
            Button("BtnLight", debug.debugWnd.transform, "灯光", debug.ClickLigth);
            debug.root = Make("LogRoot", debug.debugWnd.transform).transform;
            // The log and error line templates stay under Prefabs; ScreenText counts their copies.
            debug.logText = Label("LogText", prefabs.transform, "").gameObject;
            debug.errText = Label("ErrText", prefabs.transform, "").gameObject;
            // ScreenText reads Light1 alone to report the debug lights as on or off.
            debug.lights = new[] { Make("Light1", lights.transform), Make("Light2", lights.transform) };

            var tmp = Make("Tmp").AddComponent<Tmp>();
            tmp.ani = tmp.gameObject.AddComponent<Animator>();
            // The idle state is played from its start at build time.
            tmp.ani.Play("idle", 0, 0);
        }

        /// <summary>The label is on the button itself; child 0 marks it as selected.</summary>
        static GameObject HomeButton(string name, Transform parent, string label, UnityEngine.Events.UnityAction onClick)
        {
            var go = Make(name, parent);
            go.AddComponent<Button>().onClick.AddListener(onClick);
            // Unlike Build.Button, the Text sits on the button itself, so LabelOf finds it before
            // looking at any child.
            var text = go.AddComponent<Text>();
            text.text = label;
            text.fontSize = 60;
            // The marker is child 0 and starts hidden; ScreenText reads its activeSelf to name the
            // highlighted home button.
            Make("Selected", go.transform, false);
            return go;
        }

        static T Device<T>(string name, Room room, float x, float z, string label) where T : Component, new()
        {
            var go = Make(name, room.transform);
            // Offsets are relative to the room: room D at (-10, 0, 0) with x 0 and z 2 puts the
            // device at (-10, 0, 2).
            go.transform.position = room.transform.position + new Vector3(x, 0, z);
            var device = Trigger<T>(go);
            // ItemName carries the label shown for the device.
            var itemName = go.AddComponent<ItemName>();
            itemName.iname = label;
            return device;
        }

        static LoopBreaker Breaker(string name, Room room, float offset, Material down, Material up)
        {
            var lb = Device<LoopBreaker>(name, room, 0, 3, "循环破坏器");
            lb.loopGap = SceneValues.LoopBreakerGap;
            lb.lightUpLife = SceneValues.LightUpLife;
            lb.startOffest = offset;
            lb.mat_lightDown = down; lb.mat_lightUp = up;
            lb.targerLight = Renderer("Light", lb.transform, down);
            // Only rooms C and D can take a breaker; for any other room the cast throws.
            if (room is RoomC c) c.loopBreaker = lb; else ((RoomD)room).loopBreaker = lb;
            return lb;
        }
    }
}
