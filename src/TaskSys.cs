/*
 * Holds the current task code, switches which devices can be interacted with at each task point,
 * and fills the task info panel. SetByPoint first sets the doors for a point through RoomSys, then
 * writes curTask as the point times ten plus a stage (1 when s2 is 1, else 2 for points 1 and 5),
 * so point 5 with s2 2 gives 52, and sets each device's interactable flag. UpdateTaskInfo shows
 * text for a fixed set of dig ids and replays the panel animation. Other code reads curTask to
 * gate box interaction, door closing and counter text.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TaskSys : MonoBehaviour
{
    public static TaskSys instance;
    private void Awake()
    {
        // Keeps the first instance; a later copy neither replaces it nor is destroyed.
        if (instance == null) {
            instance = this;
        }
    }

    /// <summary>
    /// Stays 0 until SetByPoint runs.
    /// </summary>
    public int curTask = 00;

    public GameObject taskInfoWnd;
    public Text taskText1;
    public Text taskText2;

    public Animator anitor;
    /// <summary>
    /// 循环解除器
    /// </summary>
    public LoopBreakBox loopBreakBox;
    /// <summary>
    /// 所有储物箱
    /// </summary>
    public StorageBox[] storageArr = new StorageBox[4];
    /// <summary>
    /// 主控台
    /// </summary>
    public MainPC mainPC;
    /// <summary>
    /// 电池
    /// </summary>
    public BatteryBox batteryBox;
    /// <summary>
    /// 未提纯物
    /// </summary>
    public UnClearMatBox unClearMatBox;
    /// <summary>
    /// 提纯机
    /// </summary>
    public Purifier purifier;
    /// <summary>
    /// 充能机
    /// </summary>
    public Charger charger;
    /// <summary>
    /// 船
    /// </summary>
    public Ship ship;

    // Start is called before the first frame update
    void Start()
    {
        // Starts with every device locked and the panel hidden; doors follow point 1 before any
        // task code is set.
        SetAllNoInteractable();
        taskInfoWnd.SetActive(false);
        RoomSys.instance.SetDoorsByPoint(1);
        AudioManager.Instance.PlayAudio("太空", true);
    }

    private void Update()
    {
        // Key N jumps straight to point 5, stage 1.
        if (Input.GetKeyDown(KeyCode.N))
        {
            SetByPoint(5, 1);
        }
        // Key Z writes fixed counters into the player, main PC and purifier without changing
        // curTask.
        if (Input.GetKeyDown(KeyCode.Z)) {
            Player.instance.s1_num = 3;
            mainPC.batteryNum = 2;
            mainPC.tryPasswordNum = 2;
            purifier.unclearMatNum = 0;
        }
    }
    public void SetAllNoInteractable()
    {
        loopBreakBox.interactable = false;
        SetStorageBoxsNoInteractable();
        mainPC.interactable = false;
        batteryBox.interactable = false;
        unClearMatBox.interactable = false;
        purifier.interactable = false;
        charger.interactable = false;
        ship.interactable = false;
    }
    public void SetStorageBoxsNoInteractable()
    {
        for (int i = 0; i < storageArr.Length; i++)
        {
            storageArr[i].interactable = false;
        }
    }
    public void SetStorageBoxsInteractable()
    {
        for (int i = 0; i < storageArr.Length; i++)
        {
            storageArr[i].interactable = true;
        }

    }
    /// <summary>
    /// 传送回任务节点，根据任务节点开启相应交互
    /// </summary>
    /// <param name="s1">任务节点</param>
    /// <param name="s2">任务内部状态</param>
    public void SetByPoint(int s1, int s2 = 1)
    {
        // Runs before the switch, so even an unknown point still calls SetDoorsByPoint before the
        // error is logged.
        RoomSys.instance.SetDoorsByPoint(s1);
        switch (s1)
        {
            case 1:
                // s2 equal to 1 gives task 11 with storage boxes locked; any other s2 gives 12
                // with them open. The loop-break box is open in both.
                if (s2 == 1)
                {
                    curTask = 11;
                    loopBreakBox.interactable = true;
                    SetStorageBoxsNoInteractable();
                }
                else
                {
                    curTask = 12;
                    loopBreakBox.interactable = true;
                    SetStorageBoxsInteractable();
                }

                mainPC.interactable = false;
                batteryBox.interactable = false;
                unClearMatBox.interactable = false;
                
                purifier.interactable = false;
                charger.interactable = false;
                ship.interactable = false;

                break;
            // Point 2 opens only the main PC and battery box.
            case 2:
                curTask = 21;
                loopBreakBox.interactable = false;
                SetStorageBoxsNoInteractable();
                mainPC.interactable = true;
                batteryBox.interactable = true;
                unClearMatBox.interactable = false;

                purifier.interactable = false;
                charger.interactable = false;
                ship.interactable = false;
                break;
            // Point 3 leaves only the main PC open.
            case 3:
                curTask = 31;
                loopBreakBox.interactable = false;
                SetStorageBoxsNoInteractable();
                mainPC.interactable = true;
                batteryBox.interactable = false;
                unClearMatBox.interactable = false;

                purifier.interactable = false;
                charger.interactable = false;
                ship.interactable = false;

                break;
            // Point 4 locks every device set here.
            case 4:
                curTask = 41;
                loopBreakBox.interactable = false;
                SetStorageBoxsNoInteractable();
                mainPC.interactable = false;
                batteryBox.interactable = false;
                unClearMatBox.interactable = false;
                
                purifier.interactable = false;
                charger.interactable = false;
                ship.interactable = false;

                break;
            case 5:
                loopBreakBox.interactable = false;
                SetStorageBoxsNoInteractable();
                mainPC.interactable = false;
                batteryBox.interactable = false;
                // s2 equal to 1 (task 51) opens only the ship; any other s2 (task 52) opens the
                // unclearMat box and purifier instead.
                if (s2 == 1)
                {
                    curTask = 51;
                    unClearMatBox.interactable = false;
                    
                    purifier.interactable = false;
                    ship.interactable = true;
                }
                else {
                    curTask = 52;
                    unClearMatBox.interactable = true;
                    
                    purifier.interactable = true;

                    ship.interactable = false;
                }
                charger.interactable = false;
                break;
            // Point 6 opens purifier, charger and ship.
            case 6:
                curTask = 61;
                loopBreakBox.interactable = false;
                SetStorageBoxsNoInteractable();
                mainPC.interactable = false;
                batteryBox.interactable = false;
                unClearMatBox.interactable = false;
                
                purifier.interactable = true;
                charger.interactable = true;
                ship.interactable = true;

                break;

            // curTask keeps its previous value here.
            default: Debug.LogError("不存在的TaskPoint：" + s1); break;
        }
    }

    /// <summary>
    /// Both setters default to an empty string, which clears the line.
    /// </summary>
    public void SetTaskText1(string _str = "") {
        taskText1.text = _str;
    }
    public void SetTaskText2(string _str = "")
    {
        taskText2.text = _str;
    }
    /// <summary>
    /// Dig ids that have task text; UpdateTaskInfo ignores any other id, such as 5, 7, 8 or 12.
    /// </summary>
    List<int> existTaskList = new List<int> { 2, 3, 4, 6, 9, 10, 11, 13,14 };
    public bool IsDigidExistTask(int _digid)
    {
        return existTaskList.Contains(_digid);        
    }
    public void UpdateTaskInfo(int _digid)
    {
        // Returns before the animation, so an unlisted id changes nothing visible.
        if (!IsDigidExistTask(_digid)) {
            return;
        }
        // Replays the panel animation from its start on layer 0 for each listed id.
        anitor.Play("taskInfoMove",0,0);
        switch (_digid)
        {
            case 2: 
                // Only id 2 activates the panel; the later ids change the text without activating
                // it.
                taskInfoWnd.SetActive(true);
                SetTaskText1("检测循环解除器");
                SetTaskText2("");
                AudioManager.Instance.PlayAudio("任务", false);
                break;
            case 3:
                SetTaskText1("寻找3个备用零件");
                // The second line holds a progress counter starting at zero, which other code such
                // as Player.ResetPlayer rewrites.
                SetTaskText2("（0/3）");
                AudioManager.Instance.PlayAudio("任务", false);
                break;
            case 4:
                SetTaskText1("为主控台安装电池");
                SetTaskText2("（0/3）");
                AudioManager.Instance.PlayAudio("任务", false);
                    break;
            case 6:
                SetTaskText1("尝试破解密码");
                SetTaskText2("（需多试几次）");
                AudioManager.Instance.PlayAudio("任务", false);
                break;
            case 9: 
                SetTaskText1("使两个房间的循环");
                SetTaskText2("解除器同时点亮");
                AudioManager.Instance.PlayAudio("任务", false);
                break;
            case 10: 
                SetTaskText1("检查逃生舱");
                SetTaskText2("");
                AudioManager.Instance.PlayAudio("任务", false);
                break;
            case 11:
                SetTaskText1("将核原料送到主控室");
                SetTaskText2("提纯（0/3）");
                AudioManager.Instance.PlayAudio("任务", false);
                break;
            case 13: 
                SetTaskText1("开启能源舱舱门");
                SetTaskText2("");
                AudioManager.Instance.PlayAudio("任务", false);
                break;
            // Last listed id, with a two-item counter.
            case 14: SetTaskText1("安装核能箱"); SetTaskText2("（0/2）");
                AudioManager.Instance.PlayAudio("任务", false);
                break;
        }
    }

}
