/*
 * Watches two LoopBreaker devices each frame. The first frame both are lit at once, it ends the
 * loop for good: it clears the loop flags on rooms 2 and 3 and on saveRoomC and saveRoomD of room
 * 1, stops both breakers with their lights on, sets task point 5 step 1, shows dialogue 10 and
 * plays the break effect. It can also pause or resume both breakers' timers together.
 */
using UnityEngine;
using UnityEngine.Rendering;

public class LoopBreakMgr : MonoBehaviour
{
    public bool mgrIsLoop = true;
    public LoopBreaker lb1;
    public LoopBreaker lb2;
    public ParticleSystem ef_break;

    private void Update()
    {
        if (!mgrIsLoop)
            return;

        if (lb1.isLight && lb2.isLight)
        {
            Debug.Log($"2房循环解除！");

            // Cleared first so this block runs at most once; every later frame returns at the
            // guard above.
            mgrIsLoop = false;
            RoomSys.instance.rooms[2].isLoop = false;
            RoomSys.instance.rooms[3].isLoop = false;
            lb1.BreakLoop();
            lb2.BreakLoop();
            RoomSys.instance.rooms[1].saveRoomC.isLoop = false;
            RoomSys.instance.rooms[1].saveRoomD.isLoop = false;
            RoomSys.instance.rooms[1].saveRoomC.s4_lbisLoop = false;
            RoomSys.instance.rooms[1].saveRoomD.s4_lbisLoop = false;
            TaskSys.instance.SetByPoint(5, 1);
            DigSys.instance.ShowDig(10);
            ef_break.gameObject.SetActive(true);
            ef_break.Play();

        }
    }

    /// <summary>
    /// 暂停两个Loopbreaker
    /// </summary>
    public void LBsTimerPause()
    {
        lb1.timerPause = true;
        lb2.timerPause = true;
    }
    /// <summary>
    /// 启动两个Loopbreaker
    /// </summary>
    public void LBsTimerContinue()
    {
        lb1.timerPause = false;
        lb2.timerPause = false;
    }
}
