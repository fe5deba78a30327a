/*
 * Checks the rules of the world: task points and the devices and doors they open, room
 * connectivity, player movement and held items, and the loop resets that roll state back. Most
 * checks build a new game with Play.IntoGame or Play.Tasks, then drive commands or call RoomSys
 * and TaskSys methods such as SetByPoint and SetDoorsByPoint to reach a state without playing to
 * it. Resets are reached with Play.UntilReset, which stops just past the room's next loop, so the
 * checks after it see the reset state.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>Task points, the player, room loops and doors, with the rules they rest on.</summary>
    public class WorldTests
    {
        /// <summary>
        /// These properties read the singletons on every access, so they follow the scene that each
        /// Play.Start rebuilds.
        /// </summary>
        static RoomSys Rooms { get { return RoomSys.instance; } }
        static RoomA RoomA { get { return (RoomA)Rooms.rooms[0]; } }

        [Fact]
        public void TaskPointsOpenTheirDevicesAndKeysNAndZJumpAhead()
        {
            // After the intro the task point is 11, and of the two devices only the loop-break box
            // is interactable.
            Play.IntoGame();
            Assert.Equal(11, TaskSys.instance.curTask);
            Assert.True(RoomA.lbBox.interactable);
            Assert.False(RoomA.mainPC.interactable);
            // Key N jumps to task point 51: the ship becomes interactable and the first three
            // doors unlock.
            Play.Run("key N");
            Assert.Equal(51, TaskSys.instance.curTask);
            Assert.True(Rooms.charger.ship.interactable);
            Assert.Equal(new[] { true, true, true, false }, Rooms.doors.Select(d => d.canOpen));
            // Key Z presets 3 parts held, 2 batteries installed and 2 password tries.
            Play.Run("key Z");
            Assert.Equal(3, Player.instance.s1_num);
            Assert.Equal(2, RoomA.mainPC.batteryNum);
            Assert.Equal(2, RoomA.mainPC.tryPasswordNum);
            // SetByPoint(2) enables the main PC and room B's battery box; an unknown point such as
            // 9 is reported as 不存在的TaskPoint：9 in the captured console text.
            TaskSys.instance.SetByPoint(2);
            Assert.True(RoomA.mainPC.interactable && Rooms.rooms[1].GetComponent<RoomB>().batteryBox.interactable);
            Assert.Contains("不存在的TaskPoint：9", Play.Capture(_ => TaskSys.instance.SetByPoint(9)));
        }

        [Fact]
        public void DoorsUnlockAndLightByTaskPoint()
        {
            Play.IntoGame();
            // Each task point maps to an unlock pattern for doors 0 to 3, and a door's light uses
            // the lightCanOpen material exactly where the door can open; point 7 locks all four
            // again.
            var expected = new Dictionary<int, bool[]>
            {
                [1] = new[] { false, false, false, false },
                [3] = new[] { true, false, false, false },
                [4] = new[] { true, false, true, false },
                [5] = new[] { true, true, true, false },
                [6] = new[] { true, true, true, true },
                [7] = new[] { false, false, false, false },
            };
            foreach (var point in expected)
            {
                Rooms.SetDoorsByPoint(point.Key);
                Assert.Equal(point.Value, Rooms.doors.Select(d => d.canOpen));
                Assert.Equal(point.Value, Rooms.doors.Select(d => d.lightmesh.material == d.lightCanOpen));
            }
        }

        [Fact]
        public void ConnectedRoomsFollowTheOpenDoors()
        {
            // Setting isOpen directly, without the door animation, is enough to join rooms. With
            // doors 0 and 2 open, door 0 joins rooms 0 and 1 and door 2 joins 0 and 3: room 0
            // reaches 1 and 3, room 1 reaches 3 through 0, and room 4 nothing; a room never lists
            // itself, and the union keeps the order found.
            Play.IntoGame();
            Assert.Empty(Rooms.GetConnectedRoomIds(0));
            Assert.Empty(Rooms.GetConnectedRoomIds(2));
            Rooms.doors[0].isOpen = true;
            Rooms.doors[2].isOpen = true;
            Assert.Equal(new[] { 1, 3 }, Rooms.GetConnectedRoomIds(0));
            Assert.Equal(new[] { 3, 0 }, Rooms.GetConnectedRoomIds(1));
            Assert.Empty(Rooms.GetConnectedRoomIds(4));
            Assert.Equal(new[] { 1, 3, 0 }, Rooms.GetAllConnectedRoomIds());
            // With door 2 closed, room 1 is joined only to 0.
            Rooms.doors[2].isOpen = false;
            Assert.Equal(new[] { 0 }, Rooms.GetConnectedRoomIds(1));
        }

        [Fact]
        public void JoystickMovesTurnsAndAnimatesThePlayer()
        {
            // One second of forward stick moves the player about 4 units along z, sets the run
            // state and its isRunning flag, and shows the direction arrow turned 90 degrees.
            Play.IntoGame("stick 0 1", "wait 1");
            var player = Player.instance;
            var arrow = EngineLoop.Objects.First(g => g.name == "DirectionArrow");
            Assert.InRange(player.transform.position.z, 3.5f, 4.5f);
            Assert.Equal("run", player.curState);
            Assert.True(player.anim.GetBool("isRunning"));
            Assert.True(arrow.activeSelf);
            Assert.Equal(90, arrow.transform.localEulerAngles.z, 0);
            // Stick toward -x turns the player to 270 degrees; half a second after release the
            // player is idle and the arrow hidden.
            Play.Run("stick -1 0", "wait 0.1");
            Assert.Equal(270, player.transform.rotation.eulerAngles.y, 0);
            Play.Run("release", "wait 0.5");
            Assert.Equal("idle", player.curState);
            Assert.False(arrow.activeSelf);
            var stopped = player.transform.position;
            // With the loop-break box's dialogue open, a second of stick leaves the position
            // unchanged.
            Play.Run("enter LoopBreakBox", "click 检查", "stick 1 0", "wait 1");
            Assert.Equal(stopped, player.transform.position);
        }

        [Fact]
        public void HeldItemAndTipFollowThePlayersActions()
        {
            // Installing parts with none held shows 零件不足; the tip is fully shown after 0.3 s and
            // faded out 2.5 s later.
            Play.IntoGame("enter LoopBreakBox", "click 检查", "wait 2", "click DigPanel", "wait 2", "click DigPanel", "click 安装零件");
            var tip = EngineLoop.Objects.First(g => g.name == "TipText(Clone)");
            Assert.Equal("零件不足", tip.GetComponent<UnityEngine.UI.Text>().text);
            Play.Run("wait 0.3");
            Assert.Equal(1, tip.GetComponent<CanvasGroup>().alpha);
            Play.Run("wait 2.5");
            Assert.Equal(0, tip.GetComponent<CanvasGroup>().alpha);
            // Searching a storage box puts the player in the use state with movement locked; both
            // are restored within 3 seconds.
            Play.Run("exit LoopBreakBox", "enter StorageBox1", "click 检查", "wait 0.5");
            Assert.Equal("use", Player.instance.curState);
            Assert.False(Player.instance.canMove);
            Play.Run("wait 2.5");
            Assert.Equal("idle", Player.instance.curState);
            Assert.True(Player.instance.canMove);
        }

        [Fact]
        public void RoomALoopPutsPlayerAndBoxesBackWithItsEffects()
        {
            // Searching StorageBox1 gives one part and sets box 0 to state 1, and a second of
            // stick moves the player off the origin, so the reset has state to undo.
            Play.IntoGame("enter LoopBreakBox", "click 检查", "wait 2", "click DigPanel", "wait 2", "click DigPanel", "exit LoopBreakBox",
                "enter StorageBox1", "click 检查", "wait 3", "exit StorageBox1", "stick 1 0", "wait 1", "release");
            Assert.Equal(1, Player.instance.s1_num);
            Assert.Equal(1, RoomA.boxs[0].state);
            Assert.NotEqual(Vector3.zero, Player.instance.transform.position);
            int areas = RoomA.transform.childCount;
            var effect = BactMateCtrl.instance.effs[0];
            // The reset puts the player at the origin, clears the part and the box state, adds one
            // child under room A, and turns on the first effect with a positive distortion that is
            // off and back at 0 within 0.4 s.
            Play.UntilReset(RoomA);
            Assert.Equal(Vector3.zero, Player.instance.transform.position);
            Assert.Equal(0, Player.instance.s1_num);
            Assert.Equal(0, RoomA.boxs[0].state);
            Assert.Equal(areas + 1, RoomA.transform.childCount);
            Assert.True(effect.activeSelf);
            Assert.True(BactMateCtrl.instance.m1.GetFloat("_DistortStrength") > 0);
            Play.Run("wait 0.4");
            Assert.False(effect.activeSelf);
            Assert.Equal(0, BactMateCtrl.instance.m1.GetFloat("_DistortStrength"));
        }

        [Fact]
        public void RoomsJoinedByAnOpenDoorResetTogether()
        {
            Play.Tasks(1);
            var roomB = Rooms.rooms[1];
            var battery = roomB.GetComponent<RoomB>().batteryBox;
            // With door 1 open, a battery from room B installed in room A's PC joins the two
            // rooms' fate: room B's timer reset also resets room A, logged as A ResetByOther,
            // which takes the battery out of the PC, restores it to its box and closes door 0.
            Play.Run("enter Door1", "click 开启", "wait 1", "exit Door1", "enter BatteryBox", "click 拿起", "exit BatteryBox",
                "enter MainPC", "click 安装电池", "wait 4", "click DigPanel", "exit MainPC");
            Assert.Equal(1, RoomA.mainPC.batteryNum);
            Assert.False(battery.isExist);
            string log = Play.UntilReset(roomB);
            Assert.Contains("A ResetByOther", log);
            Assert.Equal(0, RoomA.mainPC.batteryNum);
            Assert.True(battery.isExist);
            Assert.False(Rooms.doors[0].isOpen);
        }

        [Fact]
        public void DoorOpensAndClosesThroughItsAnimation()
        {
            Play.IntoGame("key N", "enter Door2");
            var door = Rooms.doors[1];
            // Room C logs OnDoorOpen; the door is in state 2 while moving, 1 when open (with its
            // nav obstacle hidden) and 0 when closed.
            string log = Play.Run("click 开启", "wait 0.5");
            Assert.Contains("C OnDoorOpen", log);
            Assert.Equal(2, door.doorState);
            Play.Run("wait 0.5");
            Assert.Equal(1, door.doorState);
            Assert.False(door.navOb.activeSelf);
            // isOpen stays true through the closing animation and turns false only once the state
            // reaches 0.
            Play.Run("click 关闭", "wait 0.5");
            Assert.Equal(2, door.doorState);
            Assert.True(door.isOpen);
            Play.Run("wait 0.5");
            Assert.Equal(0, door.doorState);
            Assert.False(door.isOpen);
            // Door 4 is still locked at task point 51, so its button is hidden.
            Play.Run("exit Door2", "enter Door4");
            Assert.False(Rooms.doors[3].btn.gameObject.activeSelf);
        }

        [Fact]
        public void DoorCloseRefusals()
        {
            Play.Tasks(2);
            // After task 2, closing door 1 following the password dialogue is refused with
            // dialogue 7 and the door stays open.
            Play.Run("enter Door1", "click 开启", "wait 1", "exit Door1", "enter MainPC", "click 试密码", "wait 3", "click DigPanel", "wait 2", "click DigPanel",
                "exit MainPC", "enter Door1", "click 关闭");
            Assert.Equal(7, DigSys.instance.lastDigid);
            Assert.True(Rooms.doors[0].isOpen);
            // Tasks(4) starts a new game; after that replay, trying to close door 3 right after
            // taking from UnClearMatBox is refused with dialogue 16 and door 3 stays in the open
            // state 1.
            Play.Tasks(4);
            Play.Run("click DigPanel", "wait 2", "click DigPanel", "enter Door2", "click 开启", "wait 1", "exit Door2", "enter Ship", "click 检查",
                "wait 3", "click DigPanel", "wait 2", "click DigPanel", "exit Ship", "enter Door1", "click 开启", "wait 1", "exit Door1",
                "enter Door3", "click 开启", "wait 1", "exit Door3", "enter UnClearMatBox", "click 拿起", "exit UnClearMatBox", "enter Door3", "click 关闭");
            Assert.Equal(16, DigSys.instance.lastDigid);
            Assert.Equal(1, Rooms.doors[2].doorState);
        }
    }
}
