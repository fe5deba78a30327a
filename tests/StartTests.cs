using UnityEngine;
using Xunit;

namespace Tests
{
    public class StartTests
    {
        [Fact]
        public void RoomLoopTimerResetsTheRoomThroughTheFrameLoop()
        {
            Play.IntoGame("wait 5", "click DigPanel", "wait 2", "click DigPanel");
            var roomB = RoomSys.instance.rooms[1];
            float before = roomB.timer;
            Play.Run("wait 2");
            Assert.Equal(before + 2, roomB.timer, 1);
            string log = Play.Run("wait 15");
            Assert.Contains("B ResetByTimer", log);
            Assert.True(roomB.timer < 2);
        }

        [Fact]
        public void WelcomeHomePlayTypesTheIntroDialogue()
        {
            string shown = Play.Start("game", "show", "key A", "show", "click 开始游戏", "wait 0.1", "show", "wait 3", "show");
            Assert.Contains("window: Wel", shown);
            Assert.Contains("window: Home", shown);
            Assert.Contains("window: Game", shown);
            Assert.Contains("dialogue: ……醒醒。飞船遭到撞击，舱室全都乱了套。", shown);
        }
    }
}
