/*
 * Room with the charger; snapshots store its timer, state and energy box presence, and are
 * exchanged with connected rooms when the door opens.
 */
using UnityEngine;

public class RoomE : Room
{
    public Charger charger;

    #region 刷新方法
    private void Start()
    {
        // No own initial snapshot is set, so saveRoomE keeps the fresh RoomEarg created by the
        // base Start.
        base.Start();
    }

    public override void ResetByTimer()
    {
        Debug.Log("E ResetByTimer");
        base.ResetByTimer();
        // An own reset sets charger timer and state to 0 with the energy box present.
        charger.ResetDevice(0, 0,true);
    }



    public void ResetByOther(RoomEarg rarg,GameObject ef)
    {
        isLoop = rarg.isLoop;
        timerPause = rarg.timerPause;
        timer = rarg.timer;
        Debug.Log("E ResetByOther");
        ShowEffectArea(ef);
        // Argument order matches the snapshot: timer, state, then box presence.
        charger.ResetDevice(rarg.s6_Ctimer, rarg.chargerState,rarg.isEnergyBoxExist);

    }
    public override void OnDoorOpen()
    {
        Debug.Log("E OnDoorOpenr");
        var connectRoom = RoomSys.instance.GetConnectedRoomIds(roomId);
        doorsOpen = RoomSys.instance.GetDoorsIsOpen();

        var argToSave = (RoomEarg)GetRoomArg();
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
        return new RoomEarg
        {
            isLoop = isLoop, timerPause = timerPause, timer = timer,
            s6_Ctimer = charger.timer, chargerState = charger.cState,isEnergyBoxExist = charger.isEBExist
        };
    }
    #endregion
}
