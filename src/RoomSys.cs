/*
 * Holds the scene's rooms, doors, loop-break manager and charger, and answers questions about
 * which rooms connect through open doors. Room 0 is reached through no door of its own, while
 * rooms 1 to 4 each match door index id-1. A room joins the open network through its door, and
 * room 0 is linked to every room whose door is open. Other methods set door states and unlock
 * rules, and pause or resume every timer together. Also holds the plain data classes that store
 * player and per-room values.
 */
using System.Collections.Generic;
using UnityEngine;

//房间系统，场景实例化后赋值到此实例

public class RoomSys : MonoBehaviour
{
    /// <summary>
    /// Five rooms but four doors: room 0 has no door.
    /// </summary>
    public Room[] rooms = new Room[5];
    public Door[] doors = new Door[4];
    /// <summary>
    /// The first instance is kept, and any later one destroys its whole GameObject.
    /// </summary>
    public static RoomSys instance;

    public LoopBreakMgr lbMgr;
    public Charger charger;

    public Transform uiRoot1; //图标放置点
    public Transform uiRoot2;//交互按钮放置点
    public Transform uiPEbtnRoot;//透视按钮放置点
    public GameObject txtPrefab; //图标prefab
    public GameObject interactCanvasPrefab; //交互按钮prefab
    public GameObject DoorButtonPrefab; //门交互按钮
    public GameObject PEbtnPrefab; //透视按钮

    void Awake()
    {
        // Locks the screen to either landscape direction.
        Screen.orientation = ScreenOrientation.AutoRotation;
        Screen.autorotateToLandscapeLeft = true;
        Screen.autorotateToLandscapeRight = true;
        Screen.autorotateToPortrait = false;
        Screen.autorotateToPortraitUpsideDown = false;

        if (instance == null)
        {
            instance = this; 
            return;
        }
        if (instance != null)
        {
            Destroy(this.gameObject);
        }
    }

    //获取房间能够连接到的
    public List<int> GetConnectedRoomIds(int roomId)
    {
        List<int> ret = new List<int>();
        // A room with a closed door reaches nothing, so the result is empty.
        if(roomId!=0 && !doors[roomId - 1].isOpen)
        {
            return ret;
        }
        for (int i = 0; i < 4; i++) { 
            if(doors[i].isOpen && i != roomId - 1)
            {
                ret.Add(i + 1);
            }
        }
        // For a nonzero room, both branches add 0 because its door is open at this point. Example:
        // with doors 1 and 3 open, room 1 gives [3, 0], room 0 gives [1, 3], and room 2 gives an
        // empty list.
        if (ret.Count > 0 && roomId != 0)
        {
            ret.Add(0);
        }
        else if (roomId != 0 && doors[roomId - 1].isOpen)
        {
            ret.Add(0);
        }
        return ret;
    }

    //获取具备短路条件的房间
    public List<int> GetAllConnectedRoomIds()
    {
        List<int> ret = new List<int>();
        for (int i = 0; i < 4; i++)
        {
            if (doors[i].isOpen)
            {
                ret.Add(i+1);
            }
        }
        // Room 0 is listed only when at least one door is open. Example: with doors 2 and 4 open
        // the result is [2, 4, 0].
        if(ret.Count > 0)
        {
            ret.Add(0);
        }
        return ret;
    }

    public bool[] GetDoorsIsOpen()
    {
        // Door i maps to slot i, and closed doors keep the default false.
        bool[] ret = new bool[4];
        for (int i = 0; i < 4; i++)
        {
            if (doors[i].isOpen)
            {
                ret[i] = true;
            }
        }
        return ret;
    }

    /// <summary>
    /// Changes only doors whose state differs from the requested one. Entries are read by index
    /// from 0, so the array must not be longer than doors.
    /// </summary>
    public void SetDoors(bool[] doorsOpen)
    {
        for(int i = 0; i < doorsOpen.Length; i++)
        {
            Door d = doors[i];
            if (doorsOpen[i] == d.isOpen)
            {
                // A door already open as requested but with doorState 2 gets SetDoorOpen called
                // again.
                if(d.doorState == 2)
                {
                    d.SetDoorOpen();
                }
                continue;
            }

            if (d.isOpen)
            {
                d.SetDoorClose();
            }
            else
            {
                d.SetDoorOpen();
            }
        }
    }

    /// <summary>
    /// Locks and darkens all four doors. SetDoorsByPoint relies on this reset first.
    /// </summary>
    public void SetDoorsCanntOpen()
    {
        for(int i=0;i<4;i++)
        {
            doors[i].canOpen = false;
            doors[i].SetLight(false);
        }
    }

    public void SetDoorsByPoint(int p)
    {
        SetDoorsCanntOpen();
        // Points 2 and 3 unlock door 0, 4 adds door 2, 5 adds door 1 as well, and 6 unlocks all
        // four. Any other value leaves every door locked.
        switch (p)
        {
            case 2:
                doors[0].canOpen = true;
                doors[0].SetLight(true);
                break;
            case 3:
                doors[0].canOpen = true;
                doors[0].SetLight(true);
                break;
            case 4:
                doors[0].canOpen = true;
                doors[0].SetLight(true);
                doors[2].canOpen = true;
                doors[2].SetLight(true);
                break;
            case 5:
                doors[0].canOpen = true;
                doors[0].SetLight(true);
                doors[1].canOpen = true;
                doors[1].SetLight(true);
                doors[2].canOpen = true;
                doors[2].SetLight(true);
                break;
            case 6:
                for (int i = 0; i < 4; i++)
                {
                    doors[i].canOpen = true;
                    doors[i].SetLight(true);
                }
                break;
        }
    }

    public void AllRoomTimerPause()
    {
        for (int i = 0; i < rooms.Length; i++)
        {
            rooms[i].timerPause = true;
        }
        // The loop-break manager and the charger pause with the rooms, and the charger's transfer
        // effect pauses too.
        lbMgr.LBsTimerPause();
        charger.timerPause = true;

        charger.ef_EnergyTransfer.Pause();
    }

    public void AllRoomTimerContinue()
    {
        for (int i = 0; i < rooms.Length; i++)
        {
            rooms[i].timerPause = false;
        }
        lbMgr.LBsTimerContinue();
        charger.timerPause = false;
        
        charger.ef_EnergyTransfer.Play();
    }
}

/// <summary>
/// Player position, rotation, held item flag and item counts for storing player state.
/// </summary>
public class PlayerArg
{
    public Vector3 playerPos;
    public Quaternion playerRot;
    public bool holdItem;
    public int s1_num;
    public int s2_batteryNum;
    public int s5_unclearMatNum;
    public int s6_EnergyBoxNum;
}
    //存储无穷循环房间的参数
public class RoomArg
{
    /// <summary>
    /// Shared timer values. Each subclass below adds the fields of one room.
    /// </summary>
    public bool timerPause;
    public float timer;
    public bool isLoop = true;
}

//存储A房间参数
public class RoomAarg : RoomArg
{
    public int pcState;
    public int batteryInPC;
    public float unLockPc1State;
    public float unLockPc2State;
    public int purifierState;
    public int unclearMatInPurifier;
    /// <summary>
    /// Six flags, one per box.
    /// </summary>
    public bool[] boxState = new bool[6];

}

public class RoomBarg : RoomArg
{
    public bool batteryIsExit = true;
    public int tmpint = 8;
}

public class RoomCarg : RoomArg
{
    public bool s4_lbtimerPause;
    public bool s4_lbisLoop = true;
    public float s4_lbtimer;
    public int s6_boxInShip;
}

public class RoomDarg : RoomArg
{
    public bool s4_lbtimerPause;
    public bool unclearMatIsExit = true;
    public bool s4_lbisLoop = true;
    public float s4_lbtimer;
}

public class RoomEarg : RoomArg
{
    /// <summary>
    /// Values for the charger room: energy box presence, timer and charger state.
    /// </summary>
    public bool isEnergyBoxExist = true;
    public float s6_Ctimer;
    public int chargerState;
}
