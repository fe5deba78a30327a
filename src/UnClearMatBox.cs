/*
 * Holds one piece of material that the player can take and put back through two buttons sharing
 * one handler. PickUpUnclearMat and PutDownUnclearMat each flip isExist, the button labels, the
 * visible model unclearMatGo and the buttons' single listener to the opposite action, and they
 * update the player's held item. Taking is refused if the player already holds something or the
 * first room's purifier has 3 units. ResetDevice forces the box into either mode without touching
 * the player's item.
 */
using UnityEngine;
using UnityEngine.UI;

public class UnClearMatBox : MonoBehaviour, IDevice
{
    public bool interactable = true; // 是否可交互
    public bool isExist = true; // 箱子是否有核原料

    private GameObject interactCanvas;
    public Vector3 uiOffset;
    //UI
    public GameObject canvas;
    public Button btnOpen; // 打开箱子的按钮
    public Text btnText;
    public GameObject canvas2;
    public Button btnOpen2;
    public Text btnText2;

    public GameObject unclearMatGo;

    void Start()
    {
        GetUIelement();
        // InitiaBox sets listeners on the buttons from GetUIelement, so it must come after it.
        InitiaBox();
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

    public void InitiaBox()
    {
        InitiaCanvas();
        isExist = true;
        unclearMatGo.SetActive(true);
        // Clearing first leaves each button with exactly one runtime handler after every mode
        // switch.
        btnOpen.onClick.RemoveAllListeners();
        btnOpen.onClick.AddListener(PickUpUnclearMat);
        btnOpen2.onClick.RemoveAllListeners();
        btnOpen2.onClick.AddListener(PickUpUnclearMat);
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
        //按钮跟随
        canvas.transform.position = Camera.main.WorldToScreenPoint(transform.position + uiOffset);
    }

    private void OnTriggerEnter(Collider collider)
    {
        if (collider.tag == "Player" && interactable)
        {
            // 显示UI
            if (isExist || Player.instance.CompareHoldItemTag("s5_unclearMat"))
            {
                // The buttons show only when an action fits: the box holds the material to pick
                // up, or the player holds one that can be put back.
                canvas.SetActive(true);
                canvas2.SetActive(true);
                btnOpen.gameObject.SetActive(true);
                btnOpen2.gameObject.SetActive(true);
            }
        }
    }
    private void OnTriggerExit(Collider collider)
    {
        if (collider.tag == "Player")
        {
            // 隐藏UI
            canvas.SetActive(false);
            canvas2.SetActive(false);
            // The buttons are hidden too; InitiaCanvas, the enter handler and ResetDevice turn
            // them back on.
            btnOpen.gameObject.SetActive(false);
            btnOpen2.gameObject.SetActive(false);
        }
    }

    private void PickUpUnclearMat()
    {
        //判断是否能拿
        if (Player.instance.holdItem)
        {
            Debug.Log("已持有物品");
            Player.instance.ShowTip("已持有物品");
            AudioManager.Instance.PlayAudio("失败", false);
            return;
        }
        // rooms[0] must be a RoomA. Once its purifier holds 3 units, no more can be taken.
        if(((RoomA)RoomSys.instance.rooms[0]).purifier.unclearMatNum >= 3)
        {
            Debug.Log("不用再拿核原料了");
            Player.instance.ShowTip("不用再拿核原料了");
            AudioManager.Instance.PlayAudio("失败", false);
            return;
        }
            

        // State changes only after both checks pass, so a refused click leaves the box in pick-up
        // mode.
        isExist = false;
        Player.instance.AddItemUnclearMat();
        AudioManager.Instance.PlayAudio("成功", false);
        
        btnText.text = "放下";
        btnText2.text = "放下";
        unclearMatGo.SetActive(false);
        btnOpen.onClick.RemoveAllListeners();
        btnOpen.onClick.AddListener(PutDownUnclearMat);
        btnOpen2.onClick.RemoveAllListeners();
        btnOpen2.onClick.AddListener(PutDownUnclearMat);
    }

    private void PutDownUnclearMat()
    {
        // There is no check on what the player holds; the button appears only under the enter
        // conditions.
        isExist = true;
        Player.instance.DelItemUnclearMat();
        AudioManager.Instance.PlayAudio("成功", false);
        btnText.text = "拿起";
        btnText2.text = "拿起";
        unclearMatGo.SetActive(true);
        btnOpen.onClick.RemoveAllListeners();
        btnOpen.onClick.AddListener(PickUpUnclearMat);
        btnOpen2.onClick.RemoveAllListeners();
        btnOpen2.onClick.AddListener(PickUpUnclearMat);
    }
    public void ResetDevice(bool _isExist)
    {
        // Does nothing when the box already matches _isExist; the player's held item is never
        // touched here.
        if(isExist != _isExist)
        {
            if (_isExist)
            {
                // InitiaBox also hides both canvases and returns the box to pick-up mode.
                InitiaBox();
            }
            else
            {
                isExist = false;
                canvas.SetActive(false);
                canvas2.SetActive(false);
                // The buttons are enabled but their canvases are hidden, so they show in put-down
                // mode on the next trigger enter.
                btnOpen.gameObject.SetActive(true);
                btnOpen2.gameObject.SetActive(true);
                btnText.text = "放下";
                btnText2.text = "放下";
                unclearMatGo.SetActive(false);
                btnOpen.onClick.RemoveAllListeners();
                btnOpen.onClick.AddListener(PutDownUnclearMat);
                btnOpen2.onClick.RemoveAllListeners();
                btnOpen2.onClick.AddListener(PutDownUnclearMat);
            }
        }



    }

    public string PlayerRespondStr()
    {
        return null;
    }
}
