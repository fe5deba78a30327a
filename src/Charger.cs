/*
 * Runs a timed energy transfer into an energy box that, if left running, ends by destroying the
 * ship. cState runs 0 idle, 1 pipe connected, 2 transferring, 3 box ready to take, 4 exploded.
 * AniPipeUp raises the pipe and its coroutine moves from 0 to 1. StartTransEnergyFromPurifier
 * starts state 2. Update then advances timer and picks the state from the elapsed time.
 * UpdateByState applies the flags, effects and animations for a state only when it differs from
 * the current one. ResetDevice restores timer, state and box presence from saved values.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class Charger : MonoBehaviour,IDevice
{

    public int cState = 0;
    public bool interactable = true;
    private GameObject interactCanvas;
    public Vector3 uiOffset;
    public GameObject canvas;
    public Button btnOpen;
    public Text btnText;
    public GameObject canvas2;
    public Button btnOpen2;
    public Text btnText2;

    public bool timerPause;
    public float timer = 0;
    public bool isStartTrans = false;
    [Header("管道")]
    public Animator aniPipe;
    public bool isPipeConnect;
    public ParticleSystem ef_EnergyTransfer;
    public ParticleSystem ef_work;
    public GameObject startLight;
    /// <summary>
    /// Makes dialog 14 show only the first time the pipe connects on this instance.
    /// </summary>
    private bool firstDigStartTrans = true;

    [Header("能量箱")]
    public GameObject EnergyBoxGo;
    public Animator aniBox;
    public bool isEBReady = false;
    public bool isEBExist = true;

    public Ship ship;
    public GameObject ef_emp;

    #region "基础"
    private void Start()
    {
        GetUIelement();
        InitiaCharger();
    }
    private void GetUIelement()
    {
        interactCanvas = Instantiate(RoomSys.instance.interactCanvasPrefab, RoomSys.instance.uiRoot2);
        canvas = interactCanvas;
        btnOpen = interactCanvas.transform.GetChild(0).GetComponent<Button>();
        btnText = interactCanvas.transform.GetChild(0).GetChild(0).GetComponent<Text>();

        canvas2 = Instantiate(RoomSys.instance.PEbtnPrefab, RoomSys.instance.uiPEbtnRoot);
        btnOpen2 = canvas2.transform.GetChild(0).GetComponent<Button>();
        btnText2 = canvas2.transform.GetChild(0).GetChild(0).GetComponent<Text>();
    }
    public void InitiaCharger()
    {
        InitiaCanvas();

        isEBExist = true;
        EnergyBoxGo.SetActive(true);
        btnOpen.onClick.RemoveAllListeners();
        btnOpen.onClick.AddListener(PickUpBox);
        btnOpen2.onClick.RemoveAllListeners();
        btnOpen2.onClick.AddListener(PickUpBox);
    }
    private void InitiaCanvas()
    {
        canvas.SetActive(false);
        canvas2.SetActive(false);
        btnOpen.gameObject.SetActive(true);
        btnOpen2.gameObject.SetActive(true);

        btnText.text = "拿起核能箱";
        btnText2.text = "拿起核能箱";
    }
    private void Update()
    {
        canvas.transform.position = Camera.main.WorldToScreenPoint(transform.position + uiOffset);
        // For example, timer 4.9 selects state 2, 5.0 selects 3, and 20 selects 4. Case 4 leaves
        // isStartTrans true, so this keeps running afterwards, but UpdateByState returns at once
        // for the same state.
        if (!timerPause && isStartTrans)
        {
            timer += Time.deltaTime;
            if(timer>=20f)
            {
                UpdateByState(4);
            }
            else if(timer >= 5f)
            {
                UpdateByState(3);
            }
            else 
            {
                UpdateByState(2);
            }
        }
    }

    private void UpdateByState(int _state)
    {
        // Because of this early return, calling every frame applies effects once, and a call with
        // the current state (as from ResetDevice) changes nothing.
        if (cState == _state) { return; }
        switch (_state)
        {
            // Full reset: pipe lowered, transfer stopped, timer cleared, box lowered.
            case 0:
                cState = 0;
                timer = 0;
                interactable = true;

                isPipeConnect = false;
                isStartTrans = false;

                isEBReady = false;
                isEBExist = true;
                ef_work.gameObject.SetActive(false);
                ef_work.Stop();
                startLight.SetActive(false);

                SetPipeDown();
                SetBoxDown();
                break;
            case 1:
                cState = 1;
                interactable = true;

                isPipeConnect = true;
                isStartTrans = false;

                isEBReady = false;
                isEBExist = true;
                ef_EnergyTransfer.gameObject.SetActive(false);
                ef_EnergyTransfer.Stop();
                ef_work.gameObject.SetActive(false);
                ef_work.Stop();
                startLight.SetActive(false);

                SetPipeUp();
                SetBoxDown();
                break;
            case 2:
                cState = 2;
                interactable = true;

                isPipeConnect = true;
                isStartTrans = true;

                isEBReady = false;
                isEBExist = true;
                ef_EnergyTransfer.gameObject.SetActive(true);
                if (!ef_EnergyTransfer.isPlaying) { ef_EnergyTransfer.Play(); }
                ef_work.gameObject.SetActive(true);
                if (!ef_work.isPlaying) { ef_work.Play(); }
                startLight.SetActive(true);

                SetPipeUp();
                SetBoxDown();
                break;
            case 3:
                Player.instance.ShowTip("核能箱已弹出，快送到逃生舱");
                cState = 3;

                isPipeConnect = true;
                isStartTrans = true;

                isEBReady = true;
                SetPipeUp();
                ef_EnergyTransfer.gameObject.SetActive(true);
                if (!ef_EnergyTransfer.isPlaying) { ef_EnergyTransfer.Play(); }
                ef_work.gameObject.SetActive(true);
                if (!ef_work.isPlaying) { ef_work.Play(); }
                // The box animates up only if it is still present and the state is reached within
                // 0.25 s of the 5 s mark, as it is when Update gets there. Otherwise, for example
                // a restore with timer 12, it snaps to the raised pose and counts as present
                // again.
                if (isEBExist && timer <= 5.25f)
                {
                    AniBoxUp();
                    interactable = true;
                }
                else
                {
                    SetBoxUp();
                    isEBExist = true;
                    interactable = true;
                }
                startLight.SetActive(true);
                break;
            case 4:
                cState = 4;

                // Clearing interactable stops the trigger from showing the UI again. The effect
                // instance is parented to this charger.
                interactable = false;
                isPipeConnect = true;
                ef_EnergyTransfer.gameObject.SetActive(false);
                ef_EnergyTransfer.Stop();
                ef_work.gameObject.SetActive(false);
                ef_work.Stop();
                startLight.SetActive(false);

                SetPipeUp();
                SetBoxDown();

                ship.DestroyByCharger();

                Instantiate(ef_emp, transform);
                DigSys.instance.ShowDig(15);
                AudioManager.Instance.PlayAudio("爆炸");
                break;
        }
    }
    #endregion

    #region "充电机触发"
    private void OnTriggerEnter(Collider collider)
    {
        if(collider.CompareTag("Player") && interactable)
        {
            // The button appears only when the box is up and still present; otherwise the canvas
            // opens with its buttons hidden.
            if(isEBReady&&isEBExist)
            {
                canvas.SetActive(true);
                canvas2.SetActive(true);
                btnOpen.gameObject.SetActive(true);
                btnOpen2.gameObject.SetActive(true);
                return;

            }
            canvas.SetActive(true);
            canvas2.SetActive(true);
            btnOpen.gameObject.SetActive(false);
            btnOpen2.gameObject.SetActive(false);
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

    #region "启动管道传送"
    /// <summary>
    /// The timer is not reset here, so Update continues counting from its current value once
    /// isStartTrans is set by state 2.
    /// </summary>
    public void StartTransEnergyFromPurifier()
    {
        AudioManager.Instance.PlayAudio("传输");
        ef_EnergyTransfer.gameObject.SetActive(true);
        ef_EnergyTransfer.Play();
        UpdateByState(2);
    }
    #endregion

    #region "核能箱拿放"
    /// <summary>
    /// If the box is not ready, only a log is written. After a take, SetBoxDown clears isEBReady
    /// and hides the buttons, so the trigger no longer offers the box. The timer keeps running
    /// toward state 4.
    /// </summary>
    void PickUpBox()
    {
        if (Player.instance.holdItem)
        {
            Debug.Log("已持有物品");
            Player.instance.ShowTip("已持有物品");
            AudioManager.Instance.PlayAudio("失败");
            return;
        }
        if(!isEBReady)
        {
            Debug.Log("还在充电");
            return;
        }
        isEBExist = false;
        SetBoxDown();

        Player.instance.AddItemEnergyBox();
        AudioManager.Instance.PlayAudio("成功");
        InitiaCanvas();
    }
    #endregion

    #region "信息"
    /// <summary>
    /// The timer is set first so that case 3 sees it. Example: restoring _timer 8, _cState 3 from
    /// state 2 marks the box ready, snaps it up as present, and then if _isExist is false lowers it
    /// and makes the charger non-interactable.
    /// </summary>
    public void ResetDevice(float _timer,int _cState, bool _isExist)
    {
        timer = _timer;
        if (timer >= 5.25f)
        {
            isEBReady = true;
        }
        UpdateByState(_cState);
        if (isEBExist != _isExist)
        {
            if (_isExist && isEBReady)
            {
                interactable = true;

                isEBExist = true;
                SetBoxUp();
            }
            else
            {
                interactable = false;

                isEBExist = false;
                SetBoxDown();
            }
        }
    }
    public string PlayerRespondStr()
    {
        return null;
    }

    #endregion

    #region "管道"
    public void AniPipeUp()
    {
        aniPipe.Play("pipeUp", 0, 0f);
        StartCoroutine(IEPipeUp());
    }
    /// <summary>
    /// Waits 0.4 s for the pipe animation, then moves to state 1 only if the charger is still idle
    /// with no pipe connected and doors[3] is open; otherwise cState stays 0.
    /// </summary>
    IEnumerator IEPipeUp()
    {
        yield return new WaitForSeconds(0.4f);
        if (cState == 0 && !isPipeConnect && RoomSys.instance.doors[3].isOpen)
        {
            SetPipeUp();
            cState = 1;
            if(firstDigStartTrans)
            {
                DigSys.instance.ShowDig(14);
                firstDigStartTrans = false;
            }
        }

    }
    public void SetPipeUp()
    {
        // Normalized time 1 jumps to the last frame, while the animated versions start at 0.
        aniPipe.Play("pipeUp", 0, 1f);
        isPipeConnect = true;
    }
    public void SetPipeDown()
    {
        aniPipe.Play("pipeDown", 0, 0f);
        isPipeConnect = false;
        isStartTrans = false;

        ef_EnergyTransfer.gameObject.SetActive(false);
        ef_EnergyTransfer.Stop();
    }
    #endregion

    #region "核能箱"
    public void AniBoxUp()
    {
        aniBox.Play("EnergyBoxUp", 0, 0f);
        isEBReady = true;
        btnOpen.gameObject.SetActive(true);
        btnOpen2.gameObject.SetActive(true);
    }
    public void SetBoxUp()
    {
        aniBox.Play("EnergyBoxUp", 0, 1f);
        isEBReady = true;
        btnOpen.gameObject.SetActive(true);
        btnOpen2.gameObject.SetActive(true);
    }
    /// <summary>
    /// Also clears isEBReady and hides both buttons, which are tied to the box being up.
    /// </summary>
    public void SetBoxDown()
    {
        aniBox.Play("EnergyBoxDown", 0, 0f);
        isEBReady = false;
        btnOpen.gameObject.SetActive(false);
        btnOpen2.gameObject.SetActive(false);
    }
    #endregion
}
