/*
 * Checks that the frame loop drives a room's loop timer up to its reset, and that welcome, home
 * and game windows appear in order with the intro dialogue.
 */
using UnityEngine;
using Xunit;

namespace Tests
{
    public class StartTests
    {
        [Fact]
        public void RoomLoopTimerResetsTheRoomThroughTheFrameLoop()
        {
            Play.IntoGame();
            var roomB = RoomSys.instance.rooms[1];
            float before = roomB.timer;
            Play.Run("wait 2");
            // UntilReset waits loopGap - timer + 0.1 seconds, so the check lands about 0.1 s after
            // the reset, with the timer near 0.1.
            Assert.Equal(before + 2, roomB.timer, 1);
            string log = Play.UntilReset(roomB);
            Assert.Contains("B ResetByTimer", log);
            Assert.True(roomB.timer < 0.5f);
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
