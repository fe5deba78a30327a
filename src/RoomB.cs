/*
 * Room with the battery box; it saves the box's presence in RoomBarg snapshots and, when its door
 * opens, exchanges snapshots with its connected rooms.
 */
using UnityEngine;

public class RoomB : Room
{
    public BatteryBox batteryBox;
    public int tmpint = 8;
    private void Start()
    {
        base.Start();
        // Battery present initially, so the first own reset puts it back.
        saveRoomB = new RoomBarg
        {
            batteryIsExit = true
        };
    }

    public override void ResetByTimer()
    {
        Debug.Log("B ResetByTimer");
        base.ResetByTimer();
        // Restores the box from this room's own snapshot, not from the live state.
        batteryBox.ResetDevice(saveRoomB.batteryIsExit);
    }

    public void ResetByOther(RoomBarg rarg,GameObject ef)
    {
        Debug.Log("B ResetByOther");
        isLoop = rarg.isLoop;
        timerPause = rarg.timerPause;
        timer = rarg.timer;
        ShowEffectArea(ef);
        batteryBox.ResetDevice(rarg.batteryIsExit);
    }
    public override void OnDoorOpen()
    {
        Debug.Log("B OnDoorOpen");
        var connectRoom = RoomSys.instance.GetConnectedRoomIds(roomId);
        doorsOpen = RoomSys.instance.GetDoorsIsOpen();

        // Pushes this room's snapshot into each connected room, then pulls theirs into this room,
        // then saves door states and the player.
        var argToSave = (RoomBarg)GetRoomArg();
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
        return new RoomBarg
        {
            isLoop = isLoop, timerPause = timerPause, timer = timer,
            tmpint = tmpint,
            batteryIsExit = batteryBox.isExist
        };
    }
}
