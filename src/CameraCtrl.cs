/*
 * Places the camera at one of five stored viewpoints and, only in the game viewpoint, eases it
 * after the player every frame. Start caches cam and the player-to-viewpoint offset, so
 * SetCamTranform must not run before Start. SetCamTranform sets field of view, position and
 * rotation. Only index 1 clears camAnimating, which lets Update call CameraMove, and startFollow
 * can still keep following off.
 */
using UnityEngine;



public class CameraCtrl : MonoBehaviour
{
    /// <summary>
    /// The first instance to wake is kept; later ones leave it in place.
    /// </summary>
    public static CameraCtrl instance;
    //各个场景下的相机位置和旋转
    public Vector3 camPos_game;
    public Vector3 camRot_game;

    public Vector3 camPos_pc;
    public Vector3 camRot_pc;

    public Vector3 camPos_puri;
    public Vector3 camRot_puri;

    public Vector3 camPos_ship;
    public Vector3 camRot_ship;

    public Vector3 camPos_wel;
    public Vector3 camRot_wel;

    //角色位置
    public Transform player;

    private Camera cam;
    private float playerFOV = 40;

    //使相机随角色移动过程中不能改变镜头
    public bool camAnimating = true; // 相机正在执行动画
    public bool startFollow = true;
    public float moveSpeed = 2f;
    public float scaleSpeed = 2f;
    /// <summary>
    /// Taken once in Start from camPos_game rather than from the camera's current spot, so
    /// following keeps the game viewpoint's distance from the player.
    /// </summary>
    Vector3 offset;
    public float MaxFieldOfView = 80f; // 最大视野角度
    public float MinFieldOfView = 20f; // 最小视野角度

    private void Awake()
    {
        if(instance == null)
        {
            instance = this;
        }

    }
    // Start is called before the first frame update
    void Start()
    {
        cam = gameObject.GetComponent<Camera>();
        offset = camPos_game - player.position;
    }

    // Update is called once per frame
    void Update()
    {
        if (!camAnimating)
        {
            CameraMove();
        }
    }

    //相机跟随
    void CameraMove()
    {
        if (startFollow)
        {
            Vector3 targetPosition = player.position + offset;
            // Lerp moves a fixed fraction of the remaining gap each frame. With moveSpeed 2 at 60
            // fps that is about 3.3%, so the camera eases in and only approaches the target, never
            // landing on it exactly.
            transform.position = Vector3.Lerp(transform.position, targetPosition, moveSpeed * Time.deltaTime);
        }
    }

    // 场景中切换相机为相应坐标和旋转
    public void SetCamTranform(int camIndex)
    {
        //设置相机动画状态为true，防止闪动
        camAnimating = true;
        // Indices 2 to 5 leave camAnimating true, so the camera stays fixed at that viewpoint. Any
        // other index changes nothing here but also stops following.
        switch (camIndex)
        {
            case 1:
                cam.fieldOfView = playerFOV;
                cam.transform.position = camPos_game;
                cam.transform.rotation = Quaternion.Euler(camRot_game);
                //设置相机动画状态为false
                camAnimating = false;
                break;
            case 2:
                cam.fieldOfView = 60;
                cam.transform.position = camPos_pc;
                cam.transform.rotation = Quaternion.Euler(camRot_pc);
                break;
            case 3:
                cam.fieldOfView = 60;
                cam.transform.position = camPos_puri;
                cam.transform.rotation = Quaternion.Euler(camRot_puri);
                break;
            case 4:
                cam.fieldOfView = 60;
                cam.transform.position = camPos_ship;
                cam.transform.rotation = Quaternion.Euler(camRot_ship);
                break;
            case 5:
                cam.fieldOfView = 44;
                cam.transform.position = camPos_wel;
                cam.transform.rotation = Quaternion.Euler(camRot_wel);
                break;
            default:
                break;
        }
    }
}
