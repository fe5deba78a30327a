/*
 * Room 0, holding six storage boxes, the main PC, a loop-break box and the purifier. It saves and
 * restores box and device states through RoomAarg snapshots, sets box interactability by task, and
 * decides when door 0 may be closed.
 */
using UnityEngine;

public class RoomA : Room
{
    public StorageBox[] boxs = new StorageBox[6];
    public MainPC mainPC;
    public LoopBreakBox lbBox;
    public Purifier purifier;
    private void Awake()
    {
        // Starts the loop partly elapsed; with loopGap 20 the first reset comes after about 4
        // seconds, and at loopGap 16 or less it comes on the first frame.
        timer = 16;
    }
    private void Start()
    {
        base.Start();
        saveRoomA = new RoomAarg{boxState = new bool[6] };
    }

    public override void ResetByTimer()
    {
        Debug.Log("A ResetByTimer");
        base.ResetByTimer();
        SetStorageBoxState(saveRoomA.boxState);
        mainPC.InitiaPC();
        lbBox.InitiaBox();
        // Runs only on the first timer reset, then clears the flag.
        if (Player.instance.firstLoop) {
            DigSys.instance.ShowDig(2);
            TaskSys.instance.SetByPoint(1, 1);
            Player.instance.firstLoop = false;
        }
    }
    public void ResetByOther(RoomAarg rarg,GameObject ef)
    {
        Debug.Log("A ResetByOther");
        isLoop = rarg.isLoop;
        timerPause = rarg.timerPause;
        timer = rarg.timer;
        // Timer and device states come from the other room's snapshot, not from this room's own
        // fields.
        SetStorageBoxState(rarg.boxState);
        ShowEffectArea(ef);
        mainPC.ResetDevice(rarg.pcState,rarg.batteryInPC);
        purifier.ResetDevice(rarg.purifierState,rarg.unclearMatInPurifier);
    }
    public override RoomArg GetRoomArg()
    {
        return new RoomAarg
        {
            isLoop = isLoop, timerPause = timerPause, timer = timer,
            boxState = GetStorageBoxState(),
            pcState = mainPC.pcState,batteryInPC = mainPC.batteryNum,
            purifierState = purifier.pState,unclearMatInPurifier = purifier.unclearMatNum
        };
    }


    private  bool[] GetStorageBoxState() {
        var result = new bool[6];
        for (int i = 0; i < result.Length; i++) {
            // Only state 1 counts as kept; any other state saves as false.
            if (boxs[i].state == 1)
            {
                result[i] = true;
            }
            else {
                result[i] = false;
            }
        }
        return result;
    }
    private void SetStorageBoxState(bool[] boxState) {
        for (int i = 0; i < boxs.Length; i++) {
            // Boxes flagged true are left untouched; boxState needs at least as many entries as
            // boxs.
            if (!boxState[i])
            {
                boxs[i].InitiaBox();
            }
        }
        //任务12状态，开启所有储存箱的交互权限
        if (TaskSys.instance.curTask == 12) {
            for (int i = 0; i < boxs.Length; i++)
            {
                boxs[i].interactable = true;
            }
        }
        else
        {
            for (int i = 0; i < boxs.Length; i++)
            {
                boxs[i].interactable = false;
            }
        }
    }
    //主控台锁住时，不能关门
    public bool S2_CanCloseDoor() {
        // Example: pcState 1 with pcLock set hides door 0's button and returns false.
        if (mainPC.pcState == 1 && mainPC.pcLock)
        {
            RoomSys.instance.doors[0].btn.gameObject.SetActive(false);
            Debug.Log("现在不能关门");
            return false;
        }
        return true;
    }

    /**提纯室D 某情况下不能关门
     *任务阶段：
     * 1.玩家手里没持有“未提纯物”；
     * 2.主控室门已打开；
     * 3.主控台中无“未提纯物”；
     * 4.D储物箱中无“未提纯物”
     * 5.Purifier中没有”未提纯物“
    */
    public bool S52_CanCloseDoor() {
        var roomb = (RoomB)RoomSys.instance.rooms[1];
        var roomd = (RoomD)RoomSys.instance.rooms[3];
        // Blocks in two cases: task 52 with door 0 open, RoomD's umbox empty and the player
        // holding one, while RoomB's saved snapshot shows none held and none in the purifier; or
        // neither the player nor RoomB's snapshot holds one, yet the live purifier has one.
        if ((TaskSys.instance.curTask == 52 &&
            RoomSys.instance.doors[0].isOpen && !roomd.umbox.isExist && Player.instance.s5_unclearMatNum == 1 &&
            (roomb.savePlayer.s5_unclearMatNum == 0 && roomb.saveRoomA.unclearMatInPurifier == 0))
            ||
            (Player.instance.s5_unclearMatNum == 0 && roomb.savePlayer.s5_unclearMatNum == 0 && roomb.saveRoomA.unclearMatInPurifier == 0 &&
            purifier.unclearMatNum ==1)) {
            RoomSys.instance.doors[0].btn.gameObject.SetActive(false);
            Debug.Log("现在不能关D门");
            return false;
        }
        return true;
    }
}
