/*
 * Opens and closes a room door through two buttons that share one handler, which is swapped
 * between AniDoorOpen and AniDoorClose as the door settles. Both directions play the same DoorOpen
 * clip from the current progress, forward at Speed 1 or backward at Speed -1, and set doorState to
 * 2. Update calls CheckIsOpen, which ends the motion in SetDoorOpen or SetDoorClose once
 * normalizedTime leaves the 0 to 1 range. Those methods set the final frame, toggle navOb to allow
 * or block passage and re-enable the buttons. Buttons appear on player trigger entry only while
 * canOpen is true.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.AI;

// 房间门，触发按钮，播放门动画，通知房间切换状态
// 代码分层：从接口到核心到UI，核心和表现分开

public class Door : MonoBehaviour
{
    #region 门状态
    // 0=关闭，1=开启，2=开或关动画中
    public int doorState = 0;
    /// <summary>
    /// Door 0 skips the second close check in AniDoorClose, and door 3 is never closed by it. Door
    /// 3 also raises the charger pipe when opening.
    /// </summary>
    public int doorId = -1;
    public string doorTip = "";
    #endregion

    #region UI部分
    public bool canOpen = false;
    public bool isOpen = false;
    public Transform doorTf; // 门体transform
    public Button btn; // 触发按钮
    public Text btn_text; // 按钮显示文本
    public Button btn2; // PE触发按钮
    public Text btn_text2; // PE按钮显示文本
    #endregion

    public Room room;

    private Animator anitor;// 门体的动画控件
    /// <summary>
    /// It is reset only in SetDoorClose, so after the first show OnTriggerStay does nothing until
    /// the door has closed again.
    /// </summary>
    public bool canTriggerStay = true; // 用于解决trigger stay中跳转场景后再次进去的bug

    //按钮UI跟随
    public Vector3 uiOffset;

    //房间导航相关
    public GameObject navOb; // 当前房门可通行显隐碰撞体

    //房门灯光
    public MeshRenderer lightmesh; // 改材质来表示门锁状态
    public Material lightCanOpen;
    public Material lightNotCanOpen;
    void Start()
    {
        //获取UI
        GetUIelement();
        
        //获取动画控件
        anitor = doorTf.GetComponent<Animator>();
        // Speed 0 freezes the clip, so the door holds still until a click sets a direction.
        anitor.SetFloat("Speed", 0);

        //添加点击方法
        btn.onClick.AddListener(AniDoorOpen);
        btn_text.text = "开启";
        btn2.onClick.AddListener(AniDoorOpen);
        btn_text2.text = "开启";
    }

    private void GetUIelement()
    {
        btn = Instantiate(RoomSys.instance.DoorButtonPrefab, RoomSys.instance.uiRoot2).GetComponent<Button>();
        btn_text = btn.transform.GetChild(0).GetComponent<Text>();
        // btn2 is the first child of the new PE prefab, so enabling and disabling it toggles that
        // child, not the prefab root.
        btn2 = Instantiate(RoomSys.instance.PEbtnPrefab, RoomSys.instance.uiPEbtnRoot).transform.GetChild(0).GetComponent<Button>();
        btn_text2 = btn2.transform.GetChild(0).GetComponent<Text>();
    }

    void Update()
    {
        //按钮跟随
        btn.transform.position = Camera.main.WorldToScreenPoint(transform.position + uiOffset);

        CheckIsOpen();
    }
    

    private void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Player") && canOpen)
        {
            btn.gameObject.SetActive(true);
            btn2.gameObject.SetActive(true);
        }
    }

    private void OnTriggerExit(Collider other)
    {
        if (other.CompareTag("Player"))
        {
            btn.gameObject.SetActive(false);
            btn2.gameObject.SetActive(false);
        }
    }
    

    private void OnTriggerStay(Collider other)
    {
        if (other.CompareTag("Player") && canOpen && canTriggerStay)
        {
            btn.gameObject.SetActive(true);
            btn2.gameObject.SetActive(true);
            canTriggerStay = false;
        }
    }

    public void CheckIsOpen()
    {
        if (doorState == 2)
        {
            // The code treats normalizedTime above 1 as fully open after forward play, and below 0
            // as fully shut after backward play at Speed -1.
            AnimatorStateInfo info = anitor.GetCurrentAnimatorStateInfo(0);


            //检查是否在开门动画中
            // 检查动画是否结束（已经开完门或者关完门）
            //执行Play("DoorOpen")后会有一帧的等待再正式执行该动画
            if (info.normalizedTime > 1.0f)
            {
                SetDoorOpen();
            }
            else if(info.normalizedTime < 0)
            {
                SetDoorClose();
            }
        }
    }

    // 关门
    public void AniDoorClose()
    {
        // rooms[0] must be a RoomA or the cast throws. Its two checks can refuse closing, showing
        // dialogue 7 or 16 instead.
        RoomA room1 = (RoomA)RoomSys.instance.rooms[0];
        if (!room1.S2_CanCloseDoor())
        {
            DigSys.instance.ShowDig(7);
            return;
        }
        if(!room1.S52_CanCloseDoor() && doorId != 0)
        {
            DigSys.instance.ShowDig(16);
            return;
        }
        // Door 3 passes the checks but returns here, so it is never closed.
        if(doorId == 3)
        {
            return;
        }

        doorState = 2;

        // Closing blocks the way at once, while opening only clears it in SetDoorOpen when the
        // animation ends.
        navOb.SetActive(true);
        AudioManager.Instance.PlayAudio("开门", false);

        AnimatorStateInfo info = anitor.GetCurrentAnimatorStateInfo(0);

        float normalizedTime = info.normalizedTime;  // 当前动画播放进度
        // Reverses from the current point if the clip is mid-play, otherwise from the end. For
        // example, clicked at 0.4 while opening, the door plays back from 0.333.
        if (info.IsName("DoorOpen")) // 动画名称是"DoorOpen"
        {
            if (normalizedTime >= 1.0f)
            {
                normalizedTime = 1;
            }
        }
        else
        {
            normalizedTime = 1;
        }
        // 当前动画时间-0.067（为了播放得更自然完整）
        anitor.Play("DoorOpen",0,normalizedTime-0.067f);
        anitor.SetFloat("Speed", -1);

        // 播放动画时不可再操作
        btn.interactable = false;
        btn2.interactable = false;
        // isOpen stays true while closing; only SetDoorClose clears it.
        isOpen = true;
    }

    // 开门
    public void AniDoorOpen()
    {
        // 如果是起飞门前，则判断插排是否连接上
        if (doorId == 3)
        {
            // 如果未连接则尝试连接
            RoomE roomE = (RoomE)RoomSys.instance.rooms[4];
            // rooms[4] must be a RoomE. The pipe is raised only if it is not already connected,
            // and the door opens either way.
            if (!roomE.charger.isPipeConnect)
            {
                roomE.charger.AniPipeUp();
            }
        }

        doorState = 2;
        AudioManager.Instance.PlayAudio("开门", false);

        AnimatorStateInfo info = anitor.GetCurrentAnimatorStateInfo(0);

        float normalizedTime = info.normalizedTime;  // 当前动画播放进度
        // This mirrors closing: a shut door, or one not in the clip, starts at 0 and plays from
        // 0.067, and one caught closing at 0.5 reopens from 0.567.
        if (info.IsName("DoorOpen")) // 动画名称是"DoorOpen"
        {
            if (normalizedTime <= 0.0f)
            {
                normalizedTime = 0;
            }
        }
        else
        {
            normalizedTime = 0;
        }
        // 当前动画时间+0.067（为了播放得更自然完整）
        anitor.Play("DoorOpen", 0, normalizedTime + 0.067f);
        anitor.SetFloat("Speed", 1);

        // 播放动画时不可再操作
        btn.interactable = false;
        btn2.interactable = false;
        // The room is told right away, as the animation starts, not when the door is fully open.
        isOpen = true;

        // 通知房间开门
        room.OnDoorOpen();
    }

    public void SetDoorClose()
    {
        doorState = 0;
        // 当前房门不可通行
        navOb.SetActive(true);
        // 设置门体为关闭状态
        anitor.Play("DoorOpen", 0, 0);
        anitor.SetFloat("Speed", 0);

        isOpen = false;

        //关门相关操作
        btn.onClick.AddListener(AniDoorOpen);
        btn.onClick.RemoveListener(AniDoorClose);
        btn.interactable = true;
        btn2.onClick.AddListener(AniDoorOpen);
        btn2.onClick.RemoveListener(AniDoorClose);
        btn2.interactable = true;

        btn_text.text = "开启";
        btn_text2.text = "开启";
        canTriggerStay = true;
    }
    public void SetDoorOpen()
    {
        doorState = 1;
        // 设置当前房门可通行
        navOb.SetActive(false);
        // 设置门体为开启状态
        anitor.Play("DoorOpen", 0, 1);
        anitor.SetFloat("Speed", 0);

        isOpen = true;

        //开始关门相关操作
        btn.onClick.AddListener(AniDoorClose);
        btn.onClick.RemoveListener(AniDoorOpen);
        btn.interactable = true;
        btn2.onClick.AddListener(AniDoorClose);
        btn2.onClick.RemoveListener(AniDoorOpen);
        btn2.interactable = true;

        btn_text.text = "关闭";
        btn_text2.text = "关闭";
    }

    /// <summary>
    /// The parameter hides the canOpen field, so only the light material changes and the field
    /// itself is not set.
    /// </summary>
    public void SetLight(bool canOpen)
    {
        if (canOpen)
        {
            lightmesh.material = lightCanOpen;
        }
        else
        {
            lightmesh.material = lightNotCanOpen;
        }
    }
}
