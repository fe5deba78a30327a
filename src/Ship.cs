/*
 * Runs the final ship stage. The first button press only registers the check and rebinds both
 * buttons to loading energy boxes; each later press uses one box from the player, and the second
 * box ends the game. boxNum counts loaded boxes, and ShowBox mirrors it by activating that many
 * children of boxRoot. FinishShip hides the player, starts the ejecting animation, shows the
 * ending UI, pauses all room timers and moves the camera. ResetDevice and DestroyByCharger set the
 * count from outside.
 */
using UnityEngine;
using UnityEngine.UI;

public class Ship : MonoBehaviour, IDevice
{
    GameObject interactCanvas;
    [Space]
    public Vector3 uiOffset;
    public GameObject canvas;
    public Button btnOpen;		//交互按键（UI）
    public Text btnText; 		//按键上的文本
    public GameObject canvas2;
    public Button btnOpen2;
    public Text btnText2;
    /// <summary>
    /// 是否能交互
    /// </summary>
    public bool interactable = true;
    public Transform boxRoot;
    public int boxNum;

    public Animator animtor;

    #region foldFun
    void Start()
    {
        GetUIelement();
        InitiaShip();

        // The buttons are bound to CheckShip only here; InitiaShip does not rebind them, so after
        // the check they stay on PutDownBox.
        btnOpen.onClick.RemoveAllListeners();
        btnOpen.onClick.AddListener(CheckShip);
        btnOpen2.onClick.RemoveAllListeners();
        btnOpen2.onClick.AddListener(CheckShip);
    }

    void GetUIelement()
    {
        interactCanvas = Instantiate(RoomSys.instance.interactCanvasPrefab, RoomSys.instance.uiRoot2);
        canvas = interactCanvas;
        btnOpen = interactCanvas.transform.GetChild(0).GetComponent<Button>();
        btnText = interactCanvas.transform.GetChild(0).GetChild(0).GetComponent<Text>();

        canvas2 = Instantiate(RoomSys.instance.PEbtnPrefab, RoomSys.instance.uiPEbtnRoot);
        btnOpen2 = canvas2.transform.GetChild(0).GetComponent<Button>();
        btnText2 = canvas2.transform.GetChild(0).GetChild(0).GetComponent<Text>();
    }

    /// <summary>
    /// SaveSaveRoom初始化
    /// </summary>
    public void InitiaShip()
    {
        InitiaCanvas();
        ShowBox(0);
    }

    public void InitiaCanvas()
    {
        canvas.SetActive(false);
        canvas2.SetActive(false);
        btnOpen.gameObject.SetActive(true);
        btnOpen2.gameObject.SetActive(true);
    }

    void Update()
    {
        canvas.transform.position = Camera.main.WorldToScreenPoint(transform.position + uiOffset);
    }

    //当角色进入检查装置触发区域
    private void OnTriggerEnter(Collider collider)
    {
        if (collider.CompareTag("Player") && interactable)
        {
            InitiaCanvas();
            canvas.SetActive(true);
            canvas2.SetActive(true);
        }
    }

    private void OnTriggerExit(Collider collider)
    {
        if (collider.CompareTag("Player"))
        {

            canvas.SetActive(false);
            canvas2.SetActive(false);
            btnOpen.gameObject.SetActive(false);
            btnOpen2.gameObject.SetActive(false);
        }
    }
    #endregion
    public void CheckShip()
    {
        // Switching the action here means the check, with its task point and dialogue 11, runs
        // once per component life.
        btnOpen.onClick.RemoveAllListeners(); 
        btnOpen.onClick.AddListener(PutDownBox);
        btnOpen2.onClick.RemoveAllListeners();
        btnOpen2.onClick.AddListener(PutDownBox);
        btnText.text = "放核能箱";
        btnText2.text = "放核能箱";
         
        InitiaCanvas();

        TaskSys.instance.SetByPoint(5, 2);
        DigSys.instance.ShowDig(11);
        AudioManager.Instance.PlayAudio("成功");
    }

    private void PutDownBox()
    {
        // Needs at least one energy box on the player; otherwise the panels hide and the count is
        // unchanged.
        if (Player.instance.s6_EnergyBoxNum == 0)
        {
            Debug.Log("缺少箱子");
            Player.instance.ShowTip("缺少核能箱");
            AudioManager.Instance.PlayAudio("失败");
            InitiaCanvas();
            return;
        }


        boxNum += 1;
        ShowBox(boxNum);
        Debug.Log($"飞船已填装" + boxNum);
        AudioManager.Instance.PlayAudio("成功");
        InitiaCanvas();

        Player.instance.DelItemEnergyBox();

        // Two boxes finish the ship: after the second press boxNum is 2, both box models show and
        // FinishShip runs.
        if (boxNum >= 2)
        {
            Debug.Log($"飞船能量箱填装完成");
            InitiaCanvas();
            canvas.SetActive(false);
            canvas2.SetActive(false);

            FinishShip();
        }
    }

    /// <summary>
    /// Can also be run from the inspector context menu.
    /// </summary>
    [ContextMenu("Play")]
    void FinishShip()
    {
        Player.instance.body.SetActive(false);
        animtor.SetBool("isEjecting", true);

        UISys.instance.StartOver();
        RoomSys.instance.AllRoomTimerPause();
        CameraCtrl.instance.SetCamTranform(4);
    }

    /// <summary>
    /// SaveSaveRoom初始化
    /// </summary>
    /// <param name="_boxNum"></param>
    public void ResetDevice(int _boxNum)
    {
        boxNum = _boxNum;
        ShowBox(boxNum);
    }

    public void ShowBox(int _boxNum)
    {
        // The (n/2) task text is written only while task 61 is current.
        if(TaskSys.instance.curTask == 61)
        {
            string boxNumText = "（" + _boxNum + "/2）";
            TaskSys.instance.SetTaskText2(boxNumText);
        }

        // Hides every child, then shows the first _boxNum of them, so _boxNum must not exceed
        // boxRoot.childCount, since GetChild is indexed up to _boxNum minus 1.
        for (int i = 0; i < boxRoot.childCount; i++)
            boxRoot.GetChild(i).gameObject.SetActive(false);

        for (int i = 0; i < _boxNum; i++)
            boxRoot.GetChild(i).gameObject.SetActive(true);
    }

    public void DestroyByCharger()
    {
        // Empties the ship, clearing both the count and the shown box models.
        boxNum = 0;
        ShowBox(0);
    }

    public string PlayerRespondStr()
    {
        return null;
    }
}
