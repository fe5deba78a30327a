/*
 * Third-person control with two joysticks driving a CharacterController. Moving the first stick
 * moves the character on the XZ plane and faces it along the stick, unless aiming is active.
 * Pressing the second stick with a nonzero value turns on aiming, and while aiming, its value sets
 * the facing. Releasing it with a nonzero value turns aiming off.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace ralnoTo.Example
{
    /// <summary>
    /// 第三人称摇杆控制方案实现，在当前示例扮演角色控制器，移动方式为CharacterController类型，实现摇杆方式控制角色方向和朝向
    /// </summary>
    public class ThirdPersonSolution : MonoBehaviour
    {
        /// <summary>
        /// 角色移动和选择摇杆
        /// </summary>
        [SerializeField]
        private ralnoTo.UI.Joystick joystick1;

        /// <summary>
        /// 角色瞄准摇杆
        /// </summary>
        [SerializeField]
        private ralnoTo.UI.Joystick joystick2;

        /// <summary>
        /// 角色移速
        /// </summary>
        public float speed = 5f;

        /// <summary>
        /// 是否射击标记
        /// </summary>
        private bool isShoot;
        /// <summary>
        /// Fetched in Start, so the object must carry a CharacterController.
        /// </summary>
        private CharacterController controller;
        private void Start()
        {
            controller = GetComponent<CharacterController>();
            // The move runs once per OnValueChanged call, scaled by Time.deltaTime. A stick value
            // of (0, 1) moves 5 units per second along +Z.
            joystick1.OnValueChanged.AddListener(v1 =>
            {
                if (v1.magnitude != 0)
                {
                    //移动
                    Vector3 dir = new Vector3(v1.x, 0, v1.y);
                    controller.Move(dir * speed * Time.deltaTime);
                    //朝向
                    if (!isShoot) transform.rotation = Quaternion.LookRotation(new Vector3(v1.x, 0, v1.y));
                }
            });

            joystick2.OnValueChanged.AddListener(v2 =>
            {
                // A zero vector is skipped because LookRotation needs a nonzero direction.
                if (v2.magnitude != 0 && isShoot)
                {
                    //瞄准
                    transform.rotation = Quaternion.LookRotation(new Vector3(v2.x, 0, v2.y));
                }
            });

            // Aiming starts only if the press reports a nonzero position.
            joystick2.OnPointerDown.AddListener(v2 =>
            {
                if (v2.magnitude != 0)
                {
                    isShoot = true;
                }
            });

            joystick2.OnPointerUp.AddListener(v2 =>
            {
                // A release reporting zero leaves isShoot true.
                if (v2.magnitude != 0)
                {
                    isShoot = false;
                }
            });
        }
    }
}
