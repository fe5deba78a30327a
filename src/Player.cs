/*
 * Moves one player body from joystick input, drives its run, use and idle animator flags, and
 * carries at most one pickup model under itemRoot. The joystick listener registered in Start sets
 * the rigidbody velocity and calls Run, Using or Idle, which track curState. GetPlayerArg
 * snapshots position, rotation and the carried counters, and ResetPlayer writes such a snapshot
 * back, clearing held models before re-adding one item. A tip text follows the player on screen
 * and fades in through a coroutine that each new tip restarts.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using ralnoTo.UI;

/// <summary>
/// 玩家控制
/// <para>摇杆控制玩家移动</para>
/// <para>动画播放</para>
/// </summary>
[RequireComponent(typeof(Rigidbody))]
public class Player : MonoBehaviour
{

    private Vector2 targetPos = Vector2.zero;

    #region 初始化
    /// <summary>
    /// Set by the first Awake; any later copy destroys its own GameObject, so other code reaches
    /// the player only through this field.
    /// </summary>
    public static Player instance;
    /// <summary>
    /// 道具位置
    /// </summary>
    public Transform itemRoot;
    public GameObject body;
    //是否持有道具
    public bool holdItem;
    [SerializeField]
    private Joystick joystick1;
    public float speed;
    public Rigidbody playerRb;
    public UnityEngine.AI.NavMeshAgent nav;
    public Animator anim;
    /// <summary>
    /// Gates the joystick listener and, through Update, the joystick's visibility; ResetPlayer sets
    /// it back to true.
    /// </summary>
    public bool canMove;

    public GameObject tipTextPrefab;
    private GameObject tipText;
    Coroutine coroutine;

    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        else if (instance != null)
        {
            Destroy(gameObject);
        }
    }

    // Start is called before the first frame update
    void Start()
    {
        // Needs RoomSys to have run its Awake already; the tip is parented under that UI root, not
        // under the player.
        tipText = Instantiate(tipTextPrefab, RoomSys.instance.uiRoot1);
        DigSys.instance.ShowDig(1);
        AddJoystickListener();
        playerRb = GetComponent<Rigidbody>();
    }

    // Update is called once per frame
    void Update()
    {
        // While the game window is hidden the tip does not follow and the joystick visibility is
        // left unchanged.
        if (!UISys.instance.GameWnd.activeSelf)
        {
            return;
        }
        tipText.transform.position = Camera.main.WorldToScreenPoint(transform.position + new Vector3(0, 3, 0));
        joystick1.gameObject.SetActive(canMove);
    }
    #endregion
    #region 动画状态机
    /// <summary>
    /// One of run, use or idle; Using and Idle compare against it to skip repeated animator writes.
    /// </summary>
    public string curState = "idle";
    public void Run()
    {
        anim.SetBool("isRunning", true);
        anim.SetBool("inUsing", false);
        curState = "run";
    }
    public void Using()
    {
        playerRb.velocity = Vector3.zero;
        if (curState != "use")
        {
            anim.SetBool("inUsing", true);
            anim.SetBool("isRunning", false);
            curState = "use";
        }
    }
    public void Idle()
    {
        if (curState != "idle")
        {
            anim.SetBool("inUsing", false);
            anim.SetBool("isRunning", false);
            curState = "idle";
        }
    }
    #endregion
    #region IEnumerator

    //逐渐显示提示文字
    public void ShowTip(string tip)
    {
        tipText.GetComponent<Text>().text = tip;
        if (coroutine != null)
        {
            StopCoroutine(coroutine);
        }
        // Stopping the old fade first means a new tip starts again from zero alpha instead of
        // mixing with the previous fade.
        coroutine = StartCoroutine(FadeIn());
    }
    //由透明逐渐显示
    private IEnumerator FadeIn()
    {
        tipText.GetComponent<CanvasGroup>().alpha = 0;
        // Ten steps of 0.1 with 0.02 s waits, roughly 0.2 s to full opacity.
        for (int i = 0; i < 10; i++)
        {
            tipText.GetComponent<CanvasGroup>().alpha += 0.1f;
            yield return new WaitForSeconds(0.02f);
        }
        // Snaps to exactly 1 because ten float additions of 0.1 need not sum to 1; the tip then
        // stays two seconds and is hidden.
        tipText.GetComponent<CanvasGroup>().alpha = 1;
        yield return new WaitForSeconds(2.0f);
        tipText.GetComponent<CanvasGroup>().alpha = 0;
    }
    #endregion

    #region 移动

    public bool firstLoop = true;
    #endregion
    private Vector2 GetTarget()
    {
        //如果是鼠标点击
        Ray cameraRay = Camera.main.ScreenPointToRay(Input.mousePosition);
        Plane groundPlane = new Plane(Vector3.up, Vector3.zero);
        float rayLength;
        if (groundPlane.Raycast(cameraRay, out rayLength))
        {
            Vector3 pointToLook = cameraRay.GetPoint(rayLength);
            return new Vector2(pointToLook.x, pointToLook.z);
        }
        // Returned when the ray misses the plane, which cannot be told apart from a hit at the
        // origin.
        return Vector2.zero;
    }
    void AddJoystickListener()
    {
        joystick1.OnValueChanged.AddListener((Vector2 v1) =>
        {
            if (!canMove)
            {
                // Also clears velocity, so a lock set mid-move stops the body at once.
                playerRb.velocity = Vector3.zero;
                return;
            }
            if (v1.magnitude != 0)
            {
                Vector3 direction1 = new Vector3(v1.x, 0, v1.y);
                // Example: stick (0.6, 0.8) with speed 5 gives velocity (3, 0, 4), so speed scales
                // with how far the stick is pushed.
                playerRb.velocity = direction1 * speed;

                Vector3 target = transform.position + direction1;
                transform.LookAt(target);

                Run();
            }//悬置不动
            else
            {
                // A released stick keeps the use pose if one is playing, instead of dropping to
                // idle.
                if (curState == "use")
                {
                    playerRb.velocity = Vector3.zero;
                    Using();
                    return;
                }
                playerRb.velocity = Vector3.zero;
                Idle();
            }
        });
    }

    public PlayerArg GetPlayerArg()
    {
        return new PlayerArg
        {
            playerPos = transform.position, playerRot = transform.rotation, holdItem = holdItem,
            s1_num = s1_num,s2_batteryNum = s2_batteryNum,s5_unclearMatNum = s5_unclearMatNum,
            s6_EnergyBoxNum = s6_EnergyBoxNum,
        };
    }
    /// <summary>
    /// Velocity, pose and lock are reset first, then the three Del calls clear the held model and
    /// counters before at most one item is re-added.
    /// </summary>
    public void ResetPlayer(PlayerArg arg)
    {
        playerRb.velocity = Vector3.zero;
        transform.position = arg.playerPos;
        transform.rotation = arg.playerRot;
        canMove = true;
        Idle();
        holdItem = arg.holdItem;
        s1_num = arg.s1_num;
        DelItemBattery();
        DelItemUnclearMat();
        DelItemEnergyBox();
        // Only one carried item is restored, checked battery first, then unclearMat, then energy
        // box.
        if (arg.s2_batteryNum == 1)
        {
            AddItemBattery();
        }
        else if(arg.s5_unclearMatNum == 1) {
            AddItemUnclearMat();
        }
        else if(arg.s6_EnergyBoxNum == 1)
        {
            AddItemEnergyBox();
        }

        if (TaskSys.instance.curTask == 12)
        {
            TaskSys.instance.SetTaskText2("（0/3）");
        }

    }
    //存档参数
    [Header("存档参数")]
    //已获取零件数量
    public int s1_num = 0;
    //节点
    //2 已获取电池数量
    public int s2_batteryNum = 0;
    public GameObject pf_battery;
    //添加电池
    public void AddItemBattery()
    {
        holdItem = true;
        s2_batteryNum = 1;
        // Spawns the model only into an empty itemRoot, so the counter can be 1 while another
        // item's model is still shown.
        if (itemRoot.childCount == 0)
        {
            Instantiate(pf_battery, itemRoot);
        }
    }
    //移除电池
    public void DelItemBattery()
    {
        // Clears holdItem and this counter, and destroys children of itemRoot whatever item they
        // belong to.
        holdItem = false;
        s2_batteryNum = 0;
        for (int i = 0; i < itemRoot.childCount; i++)
        {
            DestroyImmediate(itemRoot.GetChild(i).gameObject);
        }
    }
    //5 已获取未提纯物数量
    public int s5_unclearMatNum = 0;
    public GameObject pf_unclearMat;
    //添加未提纯物
    public void AddItemUnclearMat()
    {
        holdItem = true;
        s5_unclearMatNum = 1;
        if (itemRoot.childCount == 0)
        {
            Instantiate(pf_unclearMat, itemRoot);
        }
    }
    //移除未提纯物
    public void DelItemUnclearMat()
    {
        holdItem = false;
        s5_unclearMatNum = 0;
        for (int i = 0; i < itemRoot.childCount; i++)
        {
            DestroyImmediate(itemRoot.GetChild(i).gameObject);
        }
    }

    //6 已获取能量盒数量
    public int s6_EnergyBoxNum = 0;
    public GameObject pf_EnergyBox;
    //添加能量盒
    public void AddItemEnergyBox()
    {
        holdItem = true;
        s6_EnergyBoxNum = 1;
        if (itemRoot.childCount == 0)
        {
            Instantiate(pf_EnergyBox, itemRoot);
        }
    }
    //移除能量盒
    public void DelItemEnergyBox()
    {
        holdItem = false;
        s6_EnergyBoxNum = 0;
        for (int i = 0; i < itemRoot.childCount; i++)
        {
            DestroyImmediate(itemRoot.GetChild(i).gameObject);
        }
    }
    /// <summary>
    /// Only the last child of itemRoot is tested; an empty root gives false.
    /// </summary>
    public bool CompareHoldItemTag(string _tag)
    {
        int itemNumInRoot = itemRoot.childCount;
        if (itemNumInRoot > 0) {
            if (itemRoot.GetChild(itemNumInRoot - 1).gameObject.CompareTag(_tag))
            {
                return true;
            }
        }

        return false;
    }
}
