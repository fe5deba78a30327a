/*
 * Room with a loop breaker and the unclearMat box; it follows RoomC's snapshot handling, storing
 * the box's presence in place of the ship count.
 */
using UnityEngine;

public class RoomD : Room
{
    public LoopBreaker loopBreaker;
    public UnClearMatBox umbox;

    #region 刷新方法
    private void Start()
    {
        base.Start();
        // The box starts present and the breaker starts looping, unpaused, at timer 0 in the
        // snapshot.
        saveRoomD = new RoomDarg
        {
            unclearMatIsExit = true,
            s4_lbisLoop = true,
            s4_lbtimerPause = false,
            s4_lbtimer = 0,
        };
    }

    public override void ResetByTimer()
    {
        Debug.Log(" D ResetByTimer");
        base.ResetByTimer();
        // Same breaker reset as RoomC, keeping the current timer; the box comes back from this
        // room's own snapshot, not from the live box.
        loopBreaker.ResetDevice(true, false, loopBreaker.timer);
        umbox.ResetDevice(saveRoomD.unclearMatIsExit);
    }



    public void ResetByOther(RoomDarg rarg,GameObject ef)
    {
        isLoop = rarg.isLoop;
        timerPause = rarg.timerPause;
        timer = rarg.timer;
        Debug.Log("D ResetByOther");

        ShowEffectArea(ef);
        loopBreaker.ResetDevice(rarg.s4_lbisLoop,rarg.s4_lbtimerPause,rarg.s4_lbtimer);
        umbox.ResetDevice(rarg.unclearMatIsExit);

    }
    public override void OnDoorOpen()
    {
        Debug.Log("D OnDoorOpenr");
        var connectRoom = RoomSys.instance.GetConnectedRoomIds(roomId);
        doorsOpen = RoomSys.instance.GetDoorsIsOpen();

        // Pushed to every connected room before their snapshots are pulled back, then doors and
        // player are saved.
        var argToSave = (RoomDarg)GetRoomArg();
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
        return new RoomDarg
        {
            isLoop = isLoop, timerPause = timerPause, timer = timer,
            s4_lbisLoop = loopBreaker.isLoop,
            s4_lbtimerPause = loopBreaker.timerPause,
            s4_lbtimer = loopBreaker.timer,
            unclearMatIsExit = umbox.isExist
        };
    }
    #endregion
}
