/*
 * Runs the purification stage. The player loads three impure material items into the machine and
 * can take them back out before the third, then starts a transfer to the linked Charger once its
 * pipe is connected. unclearMatNum counts loaded items, and pState records whether the buttons
 * load material (0) or start the transfer (1). On trigger entry the offered action depends on the
 * player's hands and the count. Loading the third item plays a camera cutscene, lights the pipe
 * strip and closes door 0. ResetDevice restores a saved count and state.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Purifier : MonoBehaviour, IDevice
{
    GameObject interactCanvas;
    [Space]
    public Vector3 uiOffset;
    public GameObject canvas;
    public Button btnOpen;		//交互按键（UI）
    public Text btnText;    //按键文本
    public GameObject canvas2;
    public Button btnOpen2;
    public Text btnText2;
    /// <summary>
    /// 在3任务的状态
    /// 0初始化  1填充核原料   2核原料传输
    /// </summary>
    public int pState;
    /// <summary>
    /// 是否能交互
    /// </summary>
    public bool interactable = true;
    /// <summary>
    /// 初始是三个不纯净核原料
    /// </summary>
    public int unclearMatNum;
    /// <summary>
    /// 与电池充能装置的连接状态
    /// </summary>
    public Charger charger;
    /// <summary>
    /// 管道灯带
    /// </summary>
    public MeshRenderer screenMesh;
    /// <summary>
    /// 亮起的灯
    /// </summary>
    public Material lightUp;
    private bool firstDigUnMat = true;
    private bool firstDigPipe = true;

    void Start()
    {
        GetUIelement();
        InitiaPurifier();
    }

    void GetUIelement()
    {
        // Uses the same prefab layout as the other devices: the button at child 0 with its label
        // as its first child.
        interactCanvas = Instantiate(RoomSys.instance.interactCanvasPrefab, RoomSys.instance.uiRoot2);
        canvas = interactCanvas;
        btnOpen = interactCanvas.transform.GetChild(0).GetComponent<Button>();
        btnText = interactCanvas.transform.GetChild(0).GetChild(0).GetComponent<Text>();

        canvas2 = Instantiate(RoomSys.instance.PEbtnPrefab, RoomSys.instance.uiPEbtnRoot);
        btnOpen2 = canvas2.transform.GetChild(0).GetComponent<Button>();
        btnText2 = canvas2.transform.GetChild(0).GetChild(0).GetComponent<Text>();
    }

    void Update()
    {
        canvas.transform.position = Camera.main.WorldToScreenPoint(transform.position + uiOffset);

        // Turns interaction back on every frame while task 61 is current and the charger has not
        // started transferring, so the lock set in StartTransferUnclear holds only once
        // charger.isStartTrans is true or another task is current.
        if(TaskSys.instance.curTask == 61 && !charger.isStartTrans)
        {
            interactable = true;
        }
    }

    public void InitiaPurifier()
    {
        InitiaCanvas();

        UpdatePurifierByState(0);
    }

    public void InitiaCanvas()
    {
        canvas.SetActive(false);
        canvas2.SetActive(false);
        btnOpen.gameObject.SetActive(true);
        btnOpen2.gameObject.SetActive(true);
    }

    //当角色进入提纯装置（电池充能装置）触发区域
    private void OnTriggerEnter(Collider collider)
    {
        if (collider.CompareTag("Player")&& interactable)
        {
            //如果角色持有燃料棒未装载
            if ((Player.instance.holdItem || unclearMatNum == 0) && unclearMatNum < 3)
            {
                InitiaCanvas();
                canvas.SetActive(true);
                canvas2.SetActive(true);

                btnText.text = "安装核原料";
                btnText2.text = "安装核原料";
                btnOpen.onClick.RemoveAllListeners();
                btnOpen.onClick.AddListener(PutDownUnclearMat);
                btnOpen2.onClick.RemoveAllListeners();
                btnOpen2.onClick.AddListener(PutDownUnclearMat);
            }
            else if (unclearMatNum >= 3)
            {
                InitiaCanvas();
                canvas.SetActive(true);
                canvas2.SetActive(true);

                // A full machine switches to stage 1, which rebinds both buttons to start the
                // transfer.
                UpdatePurifierByState(1);
            }
            else
            {
                InitiaCanvas();
                canvas.SetActive(true);
                canvas2.SetActive(true);

                btnText.text = "取出核原料";
                btnText2.text = "取出核原料";
                btnOpen.onClick.RemoveAllListeners();
                btnOpen.onClick.AddListener(PickUpUnclearMat);
                btnOpen2.onClick.RemoveAllListeners();
                btnOpen2.onClick.AddListener(PickUpUnclearMat);
            }
        }
    }

    private void OnTriggerExit(Collider collider)
    {
        if (collider.CompareTag("Player"))
        {
            canvas.SetActive(false);
            canvas2.SetActive(false);
            // Unlike InitiaCanvas this also hides the buttons; OnTriggerEnter calls InitiaCanvas
            // first, which shows them again.
            btnOpen.gameObject.SetActive(false);
            btnOpen2.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// 填充原料（没3返回安装原料，否则点击安装提纯器磁条）
    /// </summary>
    private void PutDownUnclearMat()
    {
        // Checks the player's material count rather than holdItem, so a player holding something
        // else is offered loading but refused here.
        if (Player.instance.s5_unclearMatNum == 0)
        {
            Debug.Log("缺少材料");
            Player.instance.ShowTip("缺少材料");
            AudioManager.Instance.PlayAudio("失败");
            InitiaCanvas();
            return;
        }

        //安装材料
        unclearMatNum += 1;
        Debug.Log($"提纯器核原料已填装" + unclearMatNum);
        string unClearNumtext = "提纯（" + unclearMatNum + "/3）";
        TaskSys.instance.SetTaskText2(unClearNumtext);
        AudioManager.Instance.PlayAudio("成功");

        if (firstDigUnMat)
        {
            DigSys.instance.ShowDig(12);
            firstDigUnMat = false;
        }

        Player.instance.DelItemUnclearMat();

        // The third item switches to the transfer stage and starts the cutscene; below three, the
        // buttons switch to take-out so the last loaded item can be taken back.
        if (unclearMatNum >= 3)
        {
            Debug.Log($"提纯器核原料填装完成");
            InitiaCanvas();
            UpdatePurifierByState(1);

            //视角拉近，安装电池后UI升级
            StartCoroutine(IEFinishUnMat());

            //门关闭
            RoomSys.instance.doors[0].SetDoorClose();
        }
        else
        {
            btnText.text = "取出核原料";
            btnText2.text = "取出核原料";
            btnOpen.onClick.RemoveAllListeners();
            btnOpen.onClick.AddListener(PickUpUnclearMat);
            btnOpen2.onClick.RemoveAllListeners();
            btnOpen2.onClick.AddListener(PickUpUnclearMat);
        }
    }
    /// <summary>
    /// Moves the camera to preset 3, swaps the pipe strip to the lit material after 0.7 seconds,
    /// returns to preset 1 after 1.5 more, shows the panels and sets task point 6 step 1; dialogue
    /// 13 shows only the first time.
    /// </summary>
    System.Collections.IEnumerator IEFinishUnMat()
    {
        UISys.instance.GameWnd.SetActive(false);

        CameraCtrl.instance.SetCamTranform(3);
        yield return new WaitForSeconds(0.7f);
        screenMesh.material = lightUp;

        yield return new WaitForSeconds(1.5f);
        CameraCtrl.instance.SetCamTranform(1);
        UISys.instance.GameWnd.SetActive(true);
        canvas.SetActive(true);
        canvas2.SetActive(true);

        TaskSys.instance.SetByPoint(6, 1);

        if (firstDigPipe)
        {
            DigSys.instance.ShowDig(13);
            firstDigPipe = false;
        }


        Player.instance.Idle();
        if (!DigSys.instance.digPanel.activeSelf)
            Player.instance.canMove = true;
    }

    /// <summary>
    /// 取下原料
    /// </summary>
    private void PickUpUnclearMat()
    {
        // Taking material back needs empty hands; otherwise the panels are reset and nothing
        // changes.
        if (Player.instance.holdItem)
        {
            Debug.Log("已持有物品");
            Player.instance.ShowTip("已持有物品");
            AudioManager.Instance.PlayAudio("失败");
            InitiaCanvas();
            return;
        }

        // Material cannot be taken out of a full machine.
        if (unclearMatNum >= 3)
        {
            Debug.Log("原料已经足够了");
            Player.instance.ShowTip("原料已经足够了");
            AudioManager.Instance.PlayAudio("失败");
            InitiaCanvas();
            return;
        }


        // The trigger offers take-out only with empty hands and a count of 1 or 2, so this leaves
        // 0 or 1 and gives the item back to the player.
        unclearMatNum -= 1;
        string unClearNumtext = "提纯（" + unclearMatNum + "/3）";
        TaskSys.instance.SetTaskText2(unClearNumtext);
        Player.instance.AddItemUnclearMat();
        AudioManager.Instance.PlayAudio("成功");

        btnText.text = "安装核原料";
        btnText2.text = "安装核原料";
        btnOpen.onClick.RemoveAllListeners();
        btnOpen.onClick.AddListener(PutDownUnclearMat);
        btnOpen2.onClick.RemoveAllListeners();
        btnOpen2.onClick.AddListener(PutDownUnclearMat);
    }

    private void StartTransferUnclear()
    {
        // The transfer needs the charger's pipe connected; otherwise the panels are reset and
        // nothing changes.
        if (!charger.isPipeConnect)
        {
            Debug.Log("管道还未连接，无法传输原料");
            Player.instance.ShowTip("管道未连接，无法传输");
            AudioManager.Instance.PlayAudio("失败");
            InitiaCanvas();
            return;
        }
        charger.StartTransEnergyFromPurifier();
        Debug.Log("开始连接管道");
        interactable = false;
        InitiaCanvas();
    }

    /// <summary>
    /// Only states 0 and 1 are handled; any other value leaves pState and the buttons as they were.
    /// </summary>
    private void UpdatePurifierByState(int _state)
    {
        if (_state == 0)
        {
            pState = 0;
            btnText.text = "安装核原料";
            btnText2.text = "安装核原料";
            btnOpen.onClick.RemoveAllListeners();
            btnOpen.onClick.AddListener(PutDownUnclearMat);
            btnOpen2.onClick.RemoveAllListeners();
            btnOpen2.onClick.AddListener(PutDownUnclearMat);

            // The (n/3) task text is restored only while task 52 is current.
            if (TaskSys.instance.curTask == 52)
            {
                string unClearNumtext = "提纯（" + unclearMatNum + "/3）";
                TaskSys.instance.SetTaskText2(unClearNumtext);
            }

        }
        else if (_state == 1)
        {
            pState = 1;
            btnText.text = "开始传输";
            btnText2.text = "开始传输";
            btnOpen.onClick.RemoveAllListeners();
            btnOpen.onClick.AddListener(StartTransferUnclear);
            btnOpen2.onClick.RemoveAllListeners();
            btnOpen2.onClick.AddListener(StartTransferUnclear);
        }
    }

    /// <summary>
    /// SaveSaveRoom初始化
    /// </summary>
    /// <param name="_pState"></param>
    /// <param name="_unclearNum"></param>
    public void ResetDevice( int _pState, int _unclearNum)
    {
        // Set first so stage 0 can show the restored count.
        unclearMatNum = _unclearNum;
        UpdatePurifierByState(_pState);
    }

    public string PlayerRespondStr()
    {
        return null;
    }
}
