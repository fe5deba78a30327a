/*
 * A box where the player first inspects, then installs parts through a timed progress bar, which
 * ends the loop of rooms[0]. Start builds the UI and sets CheckBox as the click handler. CheckBox
 * relabels the buttons and hands clicks to StartProgress. StartProgress needs at least 3 parts and
 * moves to state 2. Update then fills the bar until FinishProgress sets state 1 and turns the box
 * off for good.
 */
using UnityEngine;
using UnityEngine.UI;

public class LoopBreakBox : MonoBehaviour,IDevice
{
    public bool interactable = true;
    private GameObject interactCanvas;
    public Vector3 uiOffset;
    public GameObject canvas;
    public Button btnOpen;
    public Text btnText;
    public Image progressBar;
    public Material mat_lightDown;
    public Material mat_lightUp;
    public MeshRenderer targerLight;
    public ParticleSystem ef_break;

    public GameObject canvas2;
    public Button btnOpen2;
    public Text btnText2;
    /// <summary>
    /// 0 idle, 2 installing, 1 finished.
    /// </summary>
    public int state = 0;
    public float totalTime = 3f;
    public float timer = 0f;

    #region "基础"
    private void Start()
    {
        GetUIelement();
        InitiaBox();
        // Added without clearing first; CheckBox later replaces these with StartProgress.
        btnOpen.onClick.AddListener(CheckBox);
        btnOpen2.onClick.AddListener(CheckBox);
    }

    private void GetUIelement()
    {
        interactCanvas = Instantiate(RoomSys.instance.interactCanvasPrefab, RoomSys.instance.uiRoot2);
        canvas = interactCanvas;
        btnOpen = interactCanvas.transform.GetChild(0).GetComponent<Button>();
        btnText = interactCanvas.transform.GetChild(0).GetChild(0).GetComponent<Text>();
        progressBar = interactCanvas.transform.GetChild(1).GetComponent<Image>();

        canvas2 = Instantiate(RoomSys.instance.PEbtnPrefab, RoomSys.instance.uiPEbtnRoot);
        btnOpen2 = canvas2.transform.GetChild(0).GetComponent<Button>();
        btnText2 = btnOpen2.transform.GetChild(0).GetComponent<Text>();
    }
    public void InitiaBox()
    {
        InitiaCanvas();
        timer = 0f;
        state = 0;
        targerLight.material = mat_lightDown;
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
    private void Update()
    {
        canvas.transform.position = Camera.main.WorldToScreenPoint(transform.position + uiOffset);//Ui更新:根据世界坐标设置ui屏幕坐标
        if (state == 2)
        {
            timer += Time.deltaTime;
            // Finishes 0.2 s early: with totalTime 3, FinishProgress runs once timer reaches 2.8,
            // so the bar shows at most about 0.93 full before it is hidden.
            if((timer + 0.2) >= totalTime)
            {
                FinishProgress();
            }
            else
            {
                progressBar.fillAmount = timer / totalTime;
            }
        }
    }
    #endregion

    #region "返回触发器时"
    private void OnTriggerEnter(Collider collider)
    {
        if (collider.CompareTag("Player") && interactable)
        {
            // Resets the bar and shows the buttons before the canvases appear, so a re-entry after
            // an abort starts clean.
            InitiaCanvas();
            canvas.SetActive(true);
            canvas2.SetActive(true);
        }
    }
    private void OnTriggerExit(Collider collider)
    {
        // Leaving while installing sets state and timer back to 0, aborting the progress.
        // InitiaBox does not restore CheckBox, so the buttons stay on StartProgress.
        if (collider.CompareTag("Player") && state!=1)
        {
            InitiaBox();
        }
    }
    #endregion

    #region "盒子交互"
    public void CheckBox()
    {
        btnOpen.onClick.RemoveAllListeners();
        btnOpen.onClick.AddListener(StartProgress);
        btnOpen2.onClick.RemoveAllListeners();
        btnOpen2.onClick.AddListener(StartProgress);
        btnText.text = "安装零件";
        btnText2.text = "安装零件";

        InitiaCanvas();
        canvas.SetActive(true);
        canvas2.SetActive(true);
        TaskSys.instance.SetByPoint(1, 2);
        DigSys.instance.ShowDig(3);
        AudioManager.Instance.PlayAudio("成功");
    }
    public void StartProgress()
    {
        // With fewer than 3 parts, a tip and the fail sound play and both canvases close; entering
        // the trigger again reopens them.
        if(Player.instance.s1_num<3)
        {
            Debug.Log("s1_num零件不足，缺少：" + (3-Player.instance.s1_num) + "个");
            Player.instance.ShowTip("零件不足");
            AudioManager.Instance.PlayAudio("失败");
            canvas.SetActive(false);
            canvas2.SetActive(false);
        }
        else
        {
            state = 2;
            btnOpen.gameObject.SetActive(false);
            btnOpen2.gameObject.SetActive(false);
            progressBar.gameObject.SetActive(true);
            Player.instance.Using();
            // The player cannot move while installing; FinishProgress gives movement back only if
            // no dialog panel is open.
            Player.instance.canMove = false;
            AudioManager.Instance.PlayAudio("成功");
        }
    }
    private void FinishProgress()
    {
        Debug.Log("A Room 循环解除");
        state = 1;
        // Marks rooms[0] as no longer looping.
        RoomSys.instance.rooms[0].isLoop = false;
        
        DigSys.instance.ShowDig(4);

        ef_break.gameObject.SetActive(true);
        ef_break.Play();

        interactable = false;
        canvas.SetActive(false);
        canvas2.SetActive(false);
        targerLight.material = mat_lightUp;
        TaskSys.instance.SetByPoint(2, 1);
        Player.instance.Idle();
        if (!DigSys.instance.digPanel.activeSelf)
        {
            Player.instance.canMove = true;
        }
    }
    #endregion

    #region "信息"
    public void ResetDevice()
    {

    }
    public string PlayerRespondStr()
    {
        return null;
    }
    #endregion
}
