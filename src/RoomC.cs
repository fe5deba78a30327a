/*
 * Room with a loop breaker and the ship; snapshots carry the loop breaker's loop, pause and timer
 * values and the ship's box count, and opening the door exchanges snapshots with connected rooms
 * as the other rooms do.
 */
using UnityEngine;

public class RoomC : Room
{
    public LoopBreaker loopBreaker;
    public Ship ship;

    #region 刷新方法
    private void Start()
    {
        base.Start();
        saveRoomC = new RoomCarg
        {
            s4_lbisLoop = true,
            s4_lbtimerPause = false,
            s4_lbtimer = 0,
        };
    }

    public override void ResetByTimer()
    {
        Debug.Log(" C ResetByTimer");
        base.ResetByTimer();
        // An own reset turns the breaker's loop back on and unpauses it but keeps its current
        // timer, and resets the ship to 0.
        loopBreaker.ResetDevice(true,false,loopBreaker.timer);
        ship.ResetDevice(0);
    }



    public void ResetByOther(RoomCarg rarg,GameObject ef)
    {
        isLoop = rarg.isLoop;
        timerPause = rarg.timerPause;
        timer = rarg.timer;
        Debug.Log("C ResetByOther");

        ShowEffectArea(ef);
        // Values come from the triggering room's snapshot of this room, so the breaker may stay
        // paused or off.
        loopBreaker.ResetDevice(rarg.s4_lbisLoop,rarg.s4_lbtimerPause,rarg.s4_lbtimer);
        ship.ResetDevice(rarg.s6_boxInShip);

    }
    public override void OnDoorOpen()
    {
        Debug.Log("C OnDoorOpen");
        var connectRoom = RoomSys.instance.GetConnectedRoomIds(roomId);
        doorsOpen = RoomSys.instance.GetDoorsIsOpen();

        var argToSave = (RoomCarg)GetRoomArg();
        foreach (var item in connectRoom)
        {
            RoomSys.instance.rooms[item].UpdateRoomSave(argToSave);
        }
        UpdateRoomSave(connectRoom);
        UpdateDoorsOpenSave();
        UpdatePlayerSave();
    }
    public override RoomArg GetRoomArg()
    {
        return new RoomCarg
        {
            isLoop = isLoop, timerPause = timerPause, timer = timer,
            s4_lbisLoop = loopBreaker.isLoop,
            s4_lbtimerPause = loopBreaker.timerPause,
            s4_lbtimer = loopBreaker.timer,
            s6_boxInShip = ship.boxNum,
        };
    }
    #endregion
}
