/*
 * Runs a two-stage console puzzle: the player installs three batteries, then tries a password
 * three times, and each action waits on a timed progress bar that Update fills and completes.
 * pcState selects the stage (0 batteries, 1 password, 2 done) and tState marks a running action;
 * UpdateMainPCByState rewires both buttons and sets the bar duration for each stage. Entering the
 * trigger shows the world and on-screen button panels and leaving hides them. Finishing each stage
 * plays a camera coroutine, updates task text and dialogue and closes door 0. ResetDevice restores
 * a saved stage and battery count.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MainPC : MonoBehaviour, IDevice
{
    GameObject interactCanvas;
    [Space]
    public Vector3 uiOffset;
    public GameObject canvas;
    public Button btnOpen;		//交互按键（UI）
    public Text btnText;    //按键文本
    public float totalTime = 3;
    /// <summary>
    /// 任务1状态
    /// </summary>
    public int pcState;
    /// <summary>
    /// 进度条状态 0空 1完成 2进行中
    /// </summary>
    public int tState;
    public float timer;
    /// <summary>
    /// 进度条
    /// </summary>
    public Image progressBar;
    /// <summary>
    /// 是否能交互
    /// </summary>
    public bool interactable = true;
    /// <summary>
    /// 是否能试密码了
    /// </summary>
    public bool pcLock;
    public int batteryNum;
    /// <summary>
    /// 在桌子上的故障UI
    /// </summary>
    public GameObject canvas2;
    public Button btnOpen2;
    public Text btnText2;
    public int tryPasswordNum;
    public GameObject screenCanvas;
    public Image screenImg;
    public Sprite spTrypw;
    public Sprite spEntry;
    public Sprite spEntry2;
    private bool firstDigpw = true;

    [Header("配置")]
    public float installBatteryTime = 3;
    public float tryPasswordTime = 2;

    void Start()
    {
        // GetUIelement must run before InitiaPC, which touches the canvases, buttons and bar it
        // assigns.
        GetUIelement();
        InitiaPC();
    }

    void GetUIelement()
    {
        // Spawns one panel under uiRoot2 and one button prefab under uiPEbtnRoot, then finds the
        // parts by child index, so the prefabs must keep that order: the button at child 0 with
        // its label as its first child, and the progress bar at child 1.
        interactCanvas = Instantiate(RoomSys.instance.interactCanvasPrefab, RoomSys.instance.uiRoot2);
        canvas = interactCanvas;
        btnOpen = interactCanvas.transform.GetChild(0).GetComponent<Button>();
        btnText = interactCanvas.transform.GetChild(0).GetChild(0).GetComponent<Text>();
        progressBar = interactCanvas.transform.GetChild(1).GetComponent<Image>();

        canvas2 = Instantiate(RoomSys.instance.PEbtnPrefab, RoomSys.instance.uiPEbtnRoot);
        btnOpen2 = canvas2.transform.GetChild(0).GetComponent<Button>();
        btnText2 = canvas2.transform.GetChild(0).GetChild(0).GetComponent<Text>();
    }

    public void InitiaPC()
    {
        InitiaCanvas();

        pcLock = false;
        UpdateMainPCByState(0);
    }

    public void InitiaCanvas()
    {
        // Hides both panels but re-enables the buttons and empties the bar, so the next trigger
        // entry shows a fresh button.
        canvas.SetActive(false);
        canvas2.SetActive(false);
        btnOpen.gameObject.SetActive(true);
        btnOpen2.gameObject.SetActive(true);
        progressBar.fillAmount = 0;
        progressBar.gameObject.SetActive(false);
    }

    void Update()
    {
        // Keeps the panel over the console by projecting the point at uiOffset from it into screen
        // space each frame.
        canvas.transform.position = Camera.main.WorldToScreenPoint(transform.position + uiOffset);

        if (tState == 2)
        {
            timer += Time.deltaTime;
            // Completes 0.2 seconds early: with totalTime 3 the finish runs once timer reaches
            // 2.8, so the bar is drawn at most a little under 0.94 full.
            if (timer + 0.2 >= totalTime)
            {
                switch (pcState)
                {
                    case 0:
                        FinishBatteryProgress();
                        break;
                    case 1:
                        FinishTryPassword();
                        break;
                    case 2:
                        break;
                    default:
                        Debug.LogError($"pcState 不存在");
                        break;
                }
            }
            else
            {
                progressBar.fillAmount = timer / totalTime;
            }
        }
    }

    //当角色进入检查装置触发区域
    private void OnTriggerEnter(Collider collider)
    {
        // Ignored while interactable is false, which a failed password try sets.
        if (collider.CompareTag("Player") && interactable)
        {
            InitiaCanvas();
            canvas.SetActive(true);
            canvas2.SetActive(true);
        }
    }

    //当角色离开检查装置触发区域
    private void OnTriggerExit(Collider collider)
    {
        if (collider.CompareTag("Player"))
        {
            // Leaving during the battery stage resets it through InitiaPC, which sets tState and
            // timer to 0 and so abandons a running bar; in later stages only the panels are reset.
            if (pcState == 0)
            {
                InitiaPC();
            }
            else
            {
                InitiaCanvas();
            }
        }
    }

    /// <summary>
    /// 开始：点击安装电池（播放进度条）
    /// </summary>
    public void StartBatteryProgress()
    {
        //电池
        if (Player.instance.s2_batteryNum < 1)
        {
            // With no battery, both panels are hidden and nothing else changes; the player must
            // re-enter the trigger to see the button again.
            Debug.Log($"s2_batteryNum电池不足");

            Player.instance.ShowTip("缺少电池");
            AudioManager.Instance.PlayAudio("失败");

            canvas.SetActive(false);
            canvas2.SetActive(false);
            return;
        }


        // Marks the action as running so Update fills the bar; the buttons are hidden so it cannot
        // be started twice, and the player stays frozen until a finish path gives movement back.
        tState = 2;
        btnOpen.gameObject.SetActive(false);
        btnOpen2.gameObject.SetActive(false);
        progressBar.gameObject.SetActive(true);

        Player.instance.Using();
        Player.instance.canMove = false;
        Player.instance.playerRb.velocity = Vector3.zero;

        AudioManager.Instance.PlayAudio("成功");
    }

    //【进度条结束】，根据电池数更新状态
    private void FinishBatteryProgress()
    {
        tState = 1;
        // Counts installed batteries; the task text shows the count, for example (2/3), and the
        // third battery completes the stage.
        batteryNum += 1;
        Debug.Log($"MainPC电池已填装" + batteryNum);
        string batteryNumtext = "（" + batteryNum + "/3）";
        TaskSys.instance.SetTaskText2(batteryNumtext);

        // Dialogue 5 shows only for the first battery installed during this component's life;
        // ResetDevice does not clear the flag.
        if (firstDigpw)
        {
            DigSys.instance.ShowDig(5);
            firstDigpw = false;
        }

        Player.instance.DelItemBattery();
        InitiaCanvas();

        if (batteryNum >= 3)
        {
            Debug.Log($"MainPC电池装填完成");
            UpdateMainPCByState(1);

            //视角拉近，安装电池后UI升级
            StartCoroutine(IEFinishBattery());

            //门关闭
            RoomSys.instance.doors[0].SetDoorClose();
            InitiaCanvas();
        }
        else
        {
            Player.instance.Idle();
            // Movement comes back only if no dialogue panel is open, so a dialogue shown by this
            // step keeps the player still.
            if (!DigSys.instance.digPanel.activeSelf)
                Player.instance.canMove = true;
        }
    }
    /// <summary>
    /// End of the battery stage: hides the game window, moves the camera to preset 2, shows the
    /// password screen after 1 second, returns to preset 1 after 2.5 more, then shows the panels
    /// again, sets task point 3 step 1 and shows dialogue 6.
    /// </summary>
    System.Collections.IEnumerator IEFinishBattery()
    {
        UISys.instance.GameWnd.SetActive(false);

        CameraCtrl.instance.SetCamTranform(2);
        yield return new WaitForSeconds(1);
        screenCanvas.SetActive(true);
        screenImg.sprite = spTrypw;

        yield return new WaitForSeconds(2.5f);
        CameraCtrl.instance.SetCamTranform(1);
        UISys.instance.GameWnd.SetActive(true);
        canvas.SetActive(true);
        canvas2.SetActive(true);

        TaskSys.instance.SetByPoint(3, 1);
        DigSys.instance.ShowDig(6);

        Player.instance.Idle();
        if (!DigSys.instance.digPanel.activeSelf)
            Player.instance.canMove = true;
    }

    public void StartTryPassword()
    {
        // A password try needs door 0 open; finishing the battery stage closes it, so until it
        // reopens dialogue 7 is shown instead.
        if (!RoomSys.instance.doors[0].isOpen)
        {
            DigSys.instance.ShowDig(7);
            return;
        }

        tState = 2;
        btnOpen.gameObject.SetActive(false);
        btnOpen2.gameObject.SetActive(false);
        progressBar.gameObject.SetActive(true);
        Player.instance.Using();
        Player.instance.canMove = false;
        Player.instance.playerRb.velocity = Vector3.zero;

        AudioManager.Instance.PlayAudio("成功");
        AudioManager.Instance.PlayAudio("试密码");
    }

    private void FinishTryPassword()
    {
        tState = 1;

        //尝试密码满3次后成功，未满时加锁
        tryPasswordNum++;
        Debug.Log($"尝试密码次数：" + tryPasswordNum);
        InitiaCanvas();

        //修改代办内容为安装进度
        string trywordtext = "（" + tryPasswordNum + "/3）";
        TaskSys.instance.SetTaskText2(trywordtext);

        if (tryPasswordNum >= 3)
        {
            Debug.Log($"MainPC密码正确");
            AudioManager.Instance.PlayAudio("电脑");
            UpdateMainPCByState(2);

            StartCoroutine(IEFinishTryPw());

            RoomSys.instance.doors[0].SetDoorClose();
        }
        else
        {
            Debug.Log($"MainPC密码错误，主机锁死");
            Player.instance.ShowTip("密码错误，主机锁死");
            AudioManager.Instance.PlayAudio("失败");
            // The first two tries lock the console by clearing interactable, so the trigger stops
            // showing the panels; the shown way back is UpdateMainPCByState(1) while task 31 is
            // current.
            pcLock = true;
            interactable = false;

            DigSys.instance.ShowDig(8);

            Player.instance.Idle();
            if (!DigSys.instance.digPanel.activeSelf)
                Player.instance.canMove = true;
        }
    }

    /// <summary>
    /// After the third try: camera preset 2 with two screen images for 2 seconds each, then back to
    /// preset 1 with the panels left hidden because the console is done; sets task point 4 step 1
    /// and shows dialogue 9.
    /// </summary>
    System.Collections.IEnumerator IEFinishTryPw()
    {
        UISys.instance.GameWnd.SetActive(false);

        CameraCtrl.instance.SetCamTranform(2);
        screenCanvas.SetActive(true);
        screenImg.sprite = spEntry;
        yield return new WaitForSeconds(2f);
        screenImg.sprite = spEntry2;
        yield return new WaitForSeconds(2f);

        CameraCtrl.instance.SetCamTranform(1);
        UISys.instance.GameWnd.SetActive(true);
        canvas.SetActive(false);
        canvas2.SetActive(false);

        TaskSys.instance.SetByPoint(4, 1);
        DigSys.instance.ShowDig(9);

        Player.instance.Idle();
        if (!DigSys.instance.digPanel.activeSelf)
            Player.instance.canMove = true;
    }

    /// <summary>
    /// 任务1：实际上是输入正确密码修复
    /// </summary>
    /// <param name="_state"></param>
    private void UpdateMainPCByState(int _state)
    {
        if (_state == 0)
        {
            pcState = 0;
            tState = 0;
            timer = 0;
            // The battery stage uses installBatteryTime as the bar duration, and clearing
            // listeners before binding keeps one click from starting the action twice.
            totalTime = installBatteryTime;


            //初始化状态
            btnText.text = "安装电池";
            btnText2.text = "安装电池";
            btnOpen.onClick.RemoveAllListeners();
            btnOpen.onClick.AddListener(StartBatteryProgress);
            btnOpen2.onClick.RemoveAllListeners();
            btnOpen2.onClick.AddListener(StartBatteryProgress);

            //重置时恢复ui
            if (TaskSys.instance.curTask == 21)
            {
                string batteryNumtext = "（" + batteryNum + "/3）";
                TaskSys.instance.SetTaskText2(batteryNumtext);
            }

        }
        else if (_state == 1)
        {
            pcState = 1;
            tState = 0;
            timer = 0;

            // Unlocks the console only while task 31 is current; otherwise interactable keeps its
            // earlier value.
            if (TaskSys.instance.curTask == 31)
            {
                interactable = true;
            }


            totalTime = tryPasswordTime;
            pcLock = false;


            btnText.text = "试密码";
            btnText2.text = "试密码";

            btnOpen.onClick.RemoveAllListeners();
            btnOpen.onClick.AddListener(StartTryPassword);
            btnOpen2.onClick.RemoveAllListeners();
            btnOpen2.onClick.AddListener(StartTryPassword);
        }
        else if (_state == 2)
        {
            pcState = 2;

            // The buttons stay bound to StartTryPassword, but with interaction off the trigger
            // never shows them again.
            interactable = false;
            InitiaCanvas();
        }
    }

    /// <summary>
    /// SaveSaveRoom初始化
    /// </summary>
    /// <param name="_pcState"></param>
    /// <param name="_batteryNum"></param>
    public void ResetDevice( int _pcState, int _batteryNum)
    {
        // Set before the stage update so stage 0 can show the restored count in the task text.
        batteryNum = _batteryNum;
        UpdateMainPCByState(_pcState);
    }

    public string PlayerRespondStr()
    {
        return null;
    }
}
