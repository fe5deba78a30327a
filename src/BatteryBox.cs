/*
 * Lets the player take a battery out of this box and put it back, using two buttons that do the
 * same thing: one on a canvas that follows the box on screen, and one placed under a separate
 * button root. Start builds both buttons from RoomSys prefabs, then InitiaBox sets the "battery in
 * box" state. The trigger handlers show or hide the buttons. PickUpBattery and PutDownBattery each
 * make the other the click handler and flip isExist and the battery model. ResetDevice restores
 * either state from a saved flag. SingleClip keeps one clip and plays it on whatever AudioSource
 * it is given.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class SingleClip
{
    private AudioClip myClip;
    public SingleClip(AudioClip tmpClip)
    {
        myClip = tmpClip;
    }
    public void Play(AudioSource tmpSource)
    {
        tmpSource.clip = myClip;
        // The given source is switched to this clip and restarted, so whatever it was playing is
        // cut off.
        tmpSource.Play();
    }
}

public class BatteryBox : MonoBehaviour, IDevice
{
    public bool interactable = true;
    private GameObject interactCanvas;
    public Vector3 uiOffset;
    public GameObject canvas;
    public Button btnOpen;
    public Text btnText;
    public GameObject canvas2;
    public Button btnOpen2;
    public Text btnText2;

    public GameObject batteryGo;
    public bool isExist = true;

    #region "基础"
    private void Start()
    {
        GetUIelement();
        InitiaBox();
    }
    /// <summary>
    /// Both prefabs must have the button as child 0 and its label as that button's child 0, or
    /// GetComponent returns null here.
    /// </summary>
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
    /// <summary>
    /// Clearing listeners before adding keeps exactly one handler on each button, so a click never
    /// runs both pick-up and put-down.
    /// </summary>
    public void InitiaBox()
    {
        InitiaCanvas();
        isExist = true;
        batteryGo.SetActive(true);
        btnOpen.onClick.RemoveAllListeners();
        btnOpen.onClick.AddListener(PickUpBattery);
        btnOpen2.onClick.RemoveAllListeners();
        btnOpen2.onClick.AddListener(PickUpBattery);
    }
    private void InitiaCanvas()
    {
        canvas.SetActive(false);
        canvas2.SetActive(false);
        btnOpen.gameObject.SetActive(true);
        btnOpen2.gameObject.SetActive(true);

        btnText.text = "拿起";
        btnText2.text = "拿起";
    }
    private void Update()
    {
        // Only the first canvas tracks the box; canvas2 stays wherever its root lays it out.
        canvas.transform.position = Camera.main.WorldToScreenPoint(transform.position + uiOffset);
        
    }
    #endregion

    #region "能量机触发"
    private void OnTriggerEnter(Collider collider)
    {
        if(collider.CompareTag("Player")&&interactable)
        {
            // The buttons show when the battery is still in the box or the player holds an item
            // tagged s2_battery, the case for putting it back; otherwise nothing appears.
            if (isExist||Player.instance.CompareHoldItemTag("s2_battery"))
            {
                canvas.SetActive(true);
                canvas2.SetActive(true);
                btnOpen.gameObject.SetActive(true);
                btnOpen2.gameObject.SetActive(true);
            }

        }
    }
    private void OnTriggerExit(Collider collider)
    {
        if(collider.CompareTag("Player"))
        {
            // Hiding ignores interactable, so the buttons always close when the player leaves.
            canvas.SetActive(false);
            canvas2.SetActive(false);
            btnOpen.gameObject.SetActive(false);
            btnOpen2.gameObject.SetActive(false);
        }
    }
    #endregion

    #region "拿放电池"
    /// <summary>
    /// Takes the battery unless the player already holds something, or the main PC of rooms[0]
    /// already has 3 or more batteries. For example, batteryNum 3 gives a tip and the fail sound
    /// and leaves the box unchanged.
    /// </summary>
    void PickUpBattery()
    {
        if (Player.instance.holdItem)
        {
            Debug.Log("已持有物品");
            Player.instance.ShowTip("已持有物品");
            AudioManager.Instance.PlayAudio("失败");
            return;
        }
        if (((RoomA)RoomSys.instance.rooms[0]).mainPC.batteryNum >= 3)
        {
            Debug.Log("不用再拿电池了");
            Player.instance.ShowTip("不用再拿电池了");
            AudioManager.Instance.PlayAudio("失败");
            return;
        }

        isExist = false;
        Player.instance.AddItemBattery();
        AudioManager.Instance.PlayAudio("成功");
        btnText.text = "放下";
        btnText2.text = "放下";
        batteryGo.SetActive(false);
        btnOpen.onClick.RemoveAllListeners();
        btnOpen.onClick.AddListener(PutDownBattery);
        btnOpen2.onClick.RemoveAllListeners();
        btnOpen2.onClick.AddListener(PutDownBattery);
    }
    /// <summary>
    /// Reverses PickUpBattery: the item is removed from the player, the model shown again, and
    /// pick-up becomes the click handler.
    /// </summary>
    void PutDownBattery()
    {
        isExist = true;
        
        Player.instance.DelItemBattery();
        AudioManager.Instance.PlayAudio("成功");
        btnText.text = "拿起";
        btnText2.text = "拿起";
        batteryGo.SetActive(true);
        btnOpen.onClick.RemoveAllListeners();
        btnOpen.onClick.AddListener(PickUpBattery);
        btnOpen2.onClick.RemoveAllListeners();
        btnOpen2.onClick.AddListener(PickUpBattery);
    }
    #endregion

    #region "信息"
    /// <summary>
    /// Does nothing when the flag already matches. True goes through InitiaBox. False sets the same
    /// end state as PickUpBattery but does not touch the player's items or play a sound, and leaves
    /// both canvases hidden.
    /// </summary>
    public void ResetDevice(bool _isExist)
    {
        if(isExist!=_isExist)
        {
            if(_isExist)
            {
                InitiaBox();
            }
            else
            {
                isExist = false;
                canvas.SetActive(false);
                canvas2.SetActive(false);
                btnOpen.gameObject.SetActive(true);
                btnOpen2.gameObject.SetActive(true);

                btnText.text = "放下";
                btnText2.text = "放下";
                batteryGo.SetActive(false);
                btnOpen.onClick.RemoveAllListeners();
                btnOpen.onClick.AddListener(PutDownBattery);
                btnOpen2.onClick.RemoveAllListeners();
                btnOpen2.onClick.AddListener(PutDownBattery);
            }
        }
    }
    public string PlayerRespondStr()
    {
        return null;
    }
    #endregion
}
