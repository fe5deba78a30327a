/*
 * Lets the player search a box by standing still while a progress bar fills for about totalTime
 * seconds, then awards one part if existItem is set. state drives Update: 2 advances timer and the
 * bar, 1 means searched, and 0 is idle. Entering the trigger shows both button canvases, leaving
 * resets an unfinished search, and FinishProgress hides the UI, disables the box and updates the
 * task count. The UI is built from RoomSys prefabs in Start, which must run before any trigger or
 * button call.
 */
using UnityEngine;
using UnityEngine.UI;

public class StorageBox : MonoBehaviour, IDevice
{
    public float totalTime = 3f;
    public bool interactable = true; // 是否可交互

    private GameObject interactCanvas;
    public Vector3 uiOffset;
    //UI
    public GameObject canvas;
    public Button btnOpen; // 打开箱子
    public Image progressBar; // 进度条
    public GameObject canvas2;
    public Button btnOpen2;
    public Text btnText2;

    public int state = 0; // 设备状态，0=关闭，1=开启，2=检查中
    public float timer = 0;
    public bool existItem = true; // 箱子是否有东西

    void Start()
    {
        GetUIelement();
        btnOpen.onClick.AddListener(StartProgress); 
        btnOpen2.onClick.AddListener(StartProgress);
        InitiaBox();
    }

    private void GetUIelement()
    {
        // The prefab's child 0 is the button and child 1 the progress Image.
        interactCanvas = Instantiate(RoomSys.instance.interactCanvasPrefab, RoomSys.instance.uiRoot2);
        canvas = interactCanvas;
        btnOpen = interactCanvas.transform.GetChild(0).GetComponent<Button>();
        progressBar = interactCanvas.transform.GetChild(1).GetComponent<Image>();
        canvas2 = Instantiate(RoomSys.instance.PEbtnPrefab, RoomSys.instance.uiPEbtnRoot);
        btnOpen2 = canvas2.transform.GetChild(0).GetComponent<Button>();
        btnText2 = canvas2.transform.GetChild(0).GetChild(0).GetComponent<Text>();
        btnText2.text = "检查";
    }

    public void InitiaBox()
    {
        InitiaCanvas();
        timer = 0;
        state = 0;
    }

    private void InitiaCanvas()
    {
        canvas.SetActive(false);
        canvas2.SetActive(false);
        btnOpen.gameObject.SetActive(true);
        btnOpen2.gameObject.SetActive(true);
        progressBar.fillAmount = 0;
        progressBar.gameObject.SetActive(false);
    }
    public void ResetDevice()
    {
    }

    private void Update()
    {
        // 按钮跟随
        canvas.transform.position = Camera.main.WorldToScreenPoint(transform.position + uiOffset);
        if (state == 2)
        {
            timer += Time.deltaTime;
            // The search finishes 0.2 s early: with totalTime 3 it ends when timer reaches 2.8, so
            // the bar last shows about 0.93 of full.
            if (timer + 0.2 >= totalTime)
            {
                FinishProgress();
                return;
            }
            progressBar.fillAmount = timer / totalTime;
        }
    }

    private void OnTriggerEnter(Collider collider)
    {
        // interactable is cleared in FinishProgress, so a searched box no longer shows its
        // buttons.
        if(collider.tag == "Player" && interactable)
        {
            // 显示UI
            InitiaCanvas();
            canvas.SetActive(true);
            canvas2.SetActive(true);
        }
    }
    private void OnTriggerExit(Collider collider)
    {
        // Leaving mid-search (state 2) resets timer and state, so the search restarts from zero. A
        // searched box keeps state 1.
        if (collider.tag == "Player" && state!=1)
        {
            // 隐藏UI
            InitiaBox();
        }
    }

    public void StartProgress()
    {
        state = 2;
        btnOpen.gameObject.SetActive(false);
        btnOpen2.gameObject.SetActive(false);
        progressBar.gameObject.SetActive(true);
        // Movement stays locked until FinishProgress.
        Player.instance.Using();
        Player.instance.canMove = false;
        AudioManager.Instance.PlayAudio("成功", false);
    }

    private void FinishProgress()
    {
        state = 1;
        //全部操作完成后
        if (existItem)
        {
            Player.instance.s1_num++;
            Player.instance.ShowTip("零件+1");
        }
        else
        {
            Player.instance.ShowTip("没找到零件");
        }
        interactable = false;
        canvas.SetActive(false);
        canvas2.SetActive(false);
        Player.instance.Idle();
        // If a dialogue opened meanwhile, movement is left to DigSys, which restores it when the
        // panel closes.
        if (!DigSys.instance.digPanel.activeSelf)
        {
            Player.instance.canMove = true;
        }

        // Shows the part count out of 3.
        TaskSys.instance.SetTaskText2("（" + Player.instance.s1_num + "/3）");
    }

    public string PlayerRespondStr()
    {
        return null;
    }
}
