/*
 * Base behaviour for one room on a looping timer: when the timer reaches loopGap the room resets
 * its connected rooms from snapshots it holds, restores player and doors when its door is open
 * (room 0 always), and plays a reset effect. Each room keeps one snapshot field per room type A to
 * E, plus a player snapshot and door states that subclasses refresh when a door opens.
 * RoomSys.instance.rooms must hold RoomA to RoomE at indices 0 to 4, since ids are cast by index.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Room : MonoBehaviour
{
    public int roomId = -1;
    public bool isLoop = true;
    public bool timerPause;
    public float loopGap;
    public float timer;
    public Image uiTimer;
    public PlayerArg savePlayer = new PlayerArg();
    public GameObject initaPrefab;
    public GameObject ef_effectArea;
    public Transform PrefabRoot;

    public RoomAarg saveRoomA;
    public RoomBarg saveRoomB;
    public RoomCarg saveRoomC;
    public RoomDarg saveRoomD;
    public RoomEarg saveRoomE;


    public bool[] doorsOpen;
    protected void Start()
    {
        doorsOpen = new bool[4];
        savePlayer.playerPos = Player.instance.transform.position;
        savePlayer.playerRot = Player.instance.transform.rotation;

        saveRoomA = new RoomAarg();
        saveRoomB = new RoomBarg();
        saveRoomC = new RoomCarg();
        saveRoomD = new RoomDarg();
        saveRoomE = new RoomEarg();
    }
    protected void Update()
    {
        if (!timerPause && isLoop)
        {
            // Example: with loopGap 20, a timer of 19.99 passes 20 on a later frame, and the frame
            // after that resets it to 0 and fires ResetByTimer.
            if (timer >= loopGap)
            {
                timer = 0;
                uiTimer.fillAmount = 0;
                ResetByTimer();
            }
            else
            {
                timer += Time.deltaTime;
                // Skips fill writes until the change exceeds 0.005, about one write every 0.1 s
                // for a 20 s loop.
                if (Mathf.Abs(timer / loopGap - uiTimer.fillAmount) > 0.005f)
                {
                    uiTimer.fillAmount = timer / loopGap;
                }
            }
        }
        if (!isLoop)
        {
            uiTimer.enabled = false;
        }
    }
    public virtual void ResetByTimer()
    {
        // Connected rooms are restored before this room's own player and door reset.
        ResetOtherRoom();
        //根据门的状态调整，如果门是关的，重置自己
        if (roomId == 0)
        {
            Player.instance.ResetPlayer(savePlayer);
            RoomSys.instance.SetDoors(doorsOpen);
        }
        else
        if (RoomSys.instance.doors[roomId - 1].isOpen) {
            RoomSys.instance.SetDoors(doorsOpen);
            Player.instance.ResetPlayer(savePlayer);
        }
        ShowEffectArea(ef_effectArea);
    }

    public virtual void ResetOtherRoom()
    {
        List<int> connectRoom = RoomSys.instance.GetConnectedRoomIds(roomId);
        var loginfo = "connectRoom:"+roomId+"-";
        foreach (var item in connectRoom) {
            loginfo += item;
        }
        Debug.Log(loginfo);
        foreach (var item in connectRoom) {
            switch (item) {
                // Each id is cast to its own subclass and receives this room's stored snapshot of
                // it, plus this room's effect prefab.
                case 0: ((RoomA)RoomSys.instance.rooms[item]).ResetByOther(saveRoomA,ef_effectArea);break;
                case 1: ((RoomB)RoomSys.instance.rooms[item]).ResetByOther(saveRoomB, ef_effectArea); break;
                case 2: ((RoomC)RoomSys.instance.rooms[item]).ResetByOther(saveRoomC, ef_effectArea); break;
                case 3: ((RoomD)RoomSys.instance.rooms[item]).ResetByOther(saveRoomD, ef_effectArea); break;
                case 4: ((RoomE)RoomSys.instance.rooms[item]).ResetByOther(saveRoomE, ef_effectArea); break;
            }
        }
    }
    public virtual void OnDoorOpen()
    {

    }

    public virtual RoomArg GetRoomArg() { return new RoomArg(); }
    public void UpdateRoomSave(RoomAarg rarg) { saveRoomA = rarg; }
    public void UpdateRoomSave(RoomBarg rarg) { saveRoomB = rarg; }
    public void UpdateRoomSave(RoomCarg rarg) { saveRoomC = rarg; }
    public void UpdateRoomSave(RoomDarg rarg) { saveRoomD = rarg; }
    public void UpdateRoomSave(RoomEarg rarg) { saveRoomE = rarg; }
    /// <summary>
    /// Pulls a fresh snapshot from every connected room into the matching field; an id outside 0 to
    /// 4 is ignored.
    /// </summary>
    public void UpdateRoomSave(List<int> connectRoom) {
        foreach (var item in connectRoom)
        {
            switch (item)
            {
                case 0: saveRoomA = (RoomAarg)RoomSys.instance.rooms[item].GetRoomArg(); break;
                case 1: saveRoomB = (RoomBarg)RoomSys.instance.rooms[item].GetRoomArg(); break;
                case 2: saveRoomC = (RoomCarg)RoomSys.instance.rooms[item].GetRoomArg(); break;
                case 3: saveRoomD = (RoomDarg)RoomSys.instance.rooms[item].GetRoomArg(); break;
                case 4: saveRoomE = (RoomEarg)RoomSys.instance.rooms[item].GetRoomArg(); break;
            }
        }
    }
    public void UpdateDoorsOpenSave()
    {
        doorsOpen = RoomSys.instance.GetDoorsIsOpen();
        // Room 0 and room 1 both clear index 0; other rooms clear their own door index, so the
        // saved set records this room's door as closed.
        if (roomId == 0) { doorsOpen[0] = false; return; }
        doorsOpen[roomId-1] = false;
    }
    public void UpdatePlayerSave()
    {
        savePlayer = Player.instance.GetPlayerArg();
    }
    public void ShowEffectArea(GameObject ef)
    {
        var efSource = ef.GetComponent<ParticleSystem>();
        // Spawns this room's own effect prefab under the room but takes its start color from the
        // passed effect, so a reset caused by another room shows that room's color.
        var tmpef = Instantiate(ef_effectArea, transform).GetComponent<ParticleSystem>();
        tmpef.startColor = efSource.startColor;
        BactMateCtrl.instance.StartBackEF(roomId + 1);
    }
}
