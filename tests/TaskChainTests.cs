/*
 * Chain checks that play the command files plays/task1.txt onward through Play.Tasks, which starts
 * one new game and runs each file in order, then read the state each task leaves: loop flags,
 * device states, the current task point and which doors unlock. Since Play.Tasks always starts a
 * new game, the check for task n replays every earlier task. After task n the task point reads 10
 * × (n + 1) + 1, for example 21 after task 1 and 61 after task 5.
 */
using System.Linq;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>Each task played from where the one before leaves the game.</summary>
    public class TaskChainTests
    {
        /// <summary>
        /// Room A sits at rooms[0] and is cast to reach its devices; the cast throws if that slot
        /// holds another room type.
        /// </summary>
        static RoomA RoomA { get { return (RoomA)RoomSys.instance.rooms[0]; } }

        [Fact]
        public void Task1PartsFromThreeBoxesBreakRoomALoop()
        {
            // Task 1's output includes the shortage refusal for 3 parts, and it ends with room A's
            // loop off, its loop-break box at state 1 and door 0 unlockable.
            string printed = Play.Tasks(1);
            Assert.Contains("s1_num零件不足，缺少：3个", printed);
            Assert.False(RoomA.isLoop);
            Assert.Equal(1, RoomA.lbBox.state);
            Assert.Equal(21, TaskSys.instance.curTask);
            Assert.True(RoomSys.instance.doors[0].canOpen);
        }

        [Fact]
        public void Task2ThreeBatteriesBringThePasswordStage()
        {
            // After task 2 the main PC holds all 3 batteries and stands at password stage 1, with
            // dialogue 6 the last shown.
            Play.Tasks(2);
            Assert.Equal(3, RoomA.mainPC.batteryNum);
            Assert.Equal(1, RoomA.mainPC.pcState);
            Assert.Equal(31, TaskSys.instance.curTask);
            Assert.Equal(6, DigSys.instance.lastDigid);
        }

        [Fact]
        public void Task3ThirdPasswordTrySucceeds()
        {
            // Task 3 meets two refusals on its way, the locked PC after a wrong password and a
            // door that may not close yet, then reaches PC state 2 and unlocks door 2.
            string printed = Play.Tasks(3);
            Assert.Contains("MainPC密码错误，主机锁死", printed);
            Assert.Contains("现在不能关门", printed);
            Assert.Equal(2, RoomA.mainPC.pcState);
            Assert.Equal(41, TaskSys.instance.curTask);
            Assert.True(RoomSys.instance.doors[2].canOpen);
        }

        [Fact]
        public void Task4LoopBreakersBroughtIntoStepBreakBothLoops()
        {
            // Task 4 clears the loops of rooms 2 and 3 together.
            string printed = Play.Tasks(4);
            Assert.Contains("2房循环解除！", printed);
            Assert.False(RoomSys.instance.rooms[2].isLoop);
            Assert.False(RoomSys.instance.rooms[3].isLoop);
            Assert.Equal(51, TaskSys.instance.curTask);
        }

        [Fact]
        public void Task5ThreeMaterialsPurifiedOpenTaskPoint6()
        {
            // After task 5 the purifier holds 3 materials at state 1, and door 3 unlocks for task
            // point 61.
            Play.Tasks(5);
            Assert.Equal(3, RoomA.purifier.unclearMatNum);
            Assert.Equal(1, RoomA.purifier.pState);
            Assert.Equal(61, TaskSys.instance.curTask);
            Assert.True(RoomSys.instance.doors[3].canOpen);
        }

        [Fact]
        public void Task6TwoEnergyBoxesEjectTheShipAndReturnToWelcome()
        {
            // Task 6 ends with the window back at Wel and no boxes in the ship.
            string printed = Play.Tasks(6);
            Assert.Contains("飞船能量箱填装完成", printed);
            Assert.Equal("Wel", UISys.instance.cur);
            Assert.Equal(0, RoomSys.instance.charger.ship.boxNum);
        }

        [Fact]
        public void ChargerOverloadAtTwentySecondsEmptiesTheShip()
        {
            // UntilReset on room E (rooms[4]) puts its timer near 0.1, so the following waits are
            // counted from that reset.
            Play.Tasks(5);
            var charger = RoomSys.instance.charger;
            Play.UntilReset(RoomSys.instance.rooms[4]);
            Play.Run("enter Door4", "click 开启", "wait 1", "click DigPanel", "wait 2", "click DigPanel", "exit Door4",
                "enter Purifier", "click 开始传输", "exit Purifier", "wait 5.5");
            // Once the transfer has run 5.5 s the charger reaches state 3 and a box can be carried
            // to the ship.
            Assert.Equal(3, charger.cState);
            Play.Run("enter Charger", "click 拿起核能箱", "exit Charger", "enter Ship", "click 放核能箱", "exit Ship");
            Assert.Equal(1, charger.ship.boxNum);
            // Fifteen seconds later the charger turns to state 4, the ship's box count drops back
            // to 0 and dialogue 15 is shown.
            Play.Run("wait 15");
            Assert.Equal(4, charger.cState);
            Assert.Equal(0, charger.ship.boxNum);
            Assert.Equal(15, DigSys.instance.lastDigid);
        }

        [Fact]
        public void RoomBResetsBringBackTheChargerAndTheHeldEnergyBox()
        {
            Play.Tasks(5);
            var charger = RoomSys.instance.charger;
            Play.Run("exit Purifier");
            Play.UntilReset(RoomSys.instance.rooms[4]);
            // Door 1 opens before door 4, so room E's reset opens it again; reopened holding the box, room B
            // saves the box taken and the player holding it, and each of its resets closes door 1.
            Play.Run("enter Door1", "click 开启", "wait 1", "exit Door1",
                "enter Door4", "click 开启", "wait 1", "click DigPanel", "wait 2", "click DigPanel", "exit Door4",
                "enter Purifier", "click 开始传输", "exit Purifier", "wait 5.5", "enter Charger", "click 拿起核能箱", "exit Charger",
                "enter Door1", "click 关闭", "wait 1.5", "click 开启", "wait 1", "exit Door1", "wait 11",
                "enter Door1", "click 开启", "wait 1", "exit Door1", "wait 12", "wait 2", "click DigPanel");
            // At the end of that block the charger is in state 4; room B's next reset, within 8
            // seconds, brings back state 3 with no box ready and the box animation in
            // EnergyBoxDown.
            Assert.Equal(4, charger.cState);
            Play.Run("wait 8");
            Assert.Equal(3, charger.cState);
            Assert.False(charger.isEBReady);
            Assert.True(charger.aniBox.GetCurrentAnimatorStateInfo(0).IsName("EnergyBoxDown"));
            // Room E's reset takes the box; door 4 reopened saves the charger idle into room B, whose reset
            // hands the box back.
            Play.Run("wait 12", "wait 2", "click DigPanel", "wait 19", "enter Door4", "click 开启", "wait 1", "exit Door4", "wait 8");
            // After the second block the player holds one energy box again, and the purifier
            // offers 开始传输 once more.
            Assert.Equal(1, Player.instance.s6_EnergyBoxNum);
            Assert.Contains("[开始传输]", Play.Run("enter Purifier", "show"));
        }

        [Fact]
        public void PickUpAndInstallRefusals()
        {
            // With no battery held the main PC refuses with 缺少电池.
            Play.Tasks(1);
            var player = Player.instance;
            Play.Run("enter MainPC", "click 安装电池");
            Assert.Equal("缺少电池", Tip());
            Play.Run("exit MainPC", "enter Door1", "click 开启", "wait 1", "enter BatteryBox", "click 拿起");
            Assert.True(player.CompareHoldItemTag("s2_battery"));
            // Putting the battery down returns it to its box (isExist true) and empties the hand.
            Play.Run("click 放下");
            Assert.False(player.holdItem);
            Assert.True(RoomSys.instance.rooms[1].GetComponent<RoomB>().batteryBox.isExist);
            var roomB = RoomSys.instance.rooms[1];
            // Key Z presets the main PC with 2 batteries; the battery picked up again is still
            // held after room B's reset, which restores the box, so taking from it is refused with
            // 已持有物品, and one install then gives 3.
            Play.Run("key Z", "click 拿起", "exit BatteryBox", "click 关闭", "exit Door1");
            Play.UntilReset(roomB);
            Assert.True(player.holdItem);
            Play.Run("enter BatteryBox", "click 拿起");
            Assert.Equal("已持有物品", Tip());
            Play.Run("exit BatteryBox", "enter MainPC", "click 安装电池", "wait 3", "exit MainPC");
            Assert.Equal(3, RoomA.mainPC.batteryNum);
        }

        [Fact]
        public void ShipAndPurifierRefuseWithoutTheirItem()
        {
            // Key N jumps to task point 51 and the ship's dialogue is read; SetByPoint(6) then
            // opens task point 6 directly, without playing to it.
            Play.IntoGame("key N", "enter Door2", "click 开启", "wait 1", "enter Ship", "click 检查", "wait 3",
                "click DigPanel", "wait 2", "click DigPanel", "exit Ship");
            TaskSys.instance.SetByPoint(6);
            Play.Run("enter Ship", "click 放核能箱");
            // With nothing held the ship refuses with 缺少核能箱 and the purifier with 缺少材料, and the
            // purifier's count stays 0.
            Assert.Equal("缺少核能箱", Tip());
            Play.Run("exit Ship", "enter Purifier", "click 安装核原料");
            Assert.Equal("缺少材料", Tip());
            Assert.Equal(0, RoomA.purifier.unclearMatNum);
        }

        static string Tip()
        {
            // Reads the first TipText(Clone) in the object list; First throws when no tip has been
            // created yet.
            return EngineLoop.Objects.First(g => g.name == "TipText(Clone)").GetComponent<UnityEngine.UI.Text>().text;
        }
    }
}
