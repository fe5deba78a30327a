/*
 * Rotates a direction arrow that must sit under a Joystick to match the stick direction, and hides
 * it when the stick is released. Start finds the parent joystick, subscribes to its value and
 * release events, and hides the arrow. The arrow becomes visible again on the first nonzero value,
 * and OnDestroy removes both listeners.
 */
using System;
using UnityEngine;

//设置摇杆情况下的箭头方向

namespace ralnoTo.UI
{
    /// <summary>
    /// Carries no data; it only serves as a marker attribute.
    /// </summary>
    public class EnumFlagsAttribute : PropertyAttribute
    {
        public EnumFlagsAttribute()
        {
        }
    }
    /// <summary>
    /// 摇杆指示器，方向箭头
    /// </summary>
    public class DirectionArrow : MonoBehaviour
    {
        /// <summary>
        /// 操作和显示的摇杆实例
        /// </summary>
        private Joystick joystick;
        private void Start()
        {
            // Searches this object and its parents, and throws if no joystick is found.
            joystick = GetComponentInParent<Joystick>();
            if (null == joystick)
            {
                throw new InvalidOperationException("The directional arrow is an optional part of the joystick and it relies on the instance of the joystick!");
            }
            joystick.OnPointerUp.AddListener(OnPointerUp);
            joystick.OnValueChanged.AddListener(UpdateDirectionArrow);
            // Start still runs before the object hides itself, so the listeners stay registered
            // while it is inactive.
            gameObject.SetActive(false);
        }

        private void OnDestroy()
        {
            joystick.OnValueChanged.RemoveListener(UpdateDirectionArrow);
            joystick.OnPointerUp.RemoveListener(OnPointerUp);
        }

        /// <summary>
        /// 更新方向显示
        /// </summary>
        /// <param name="position"></param>
        private void UpdateDirectionArrow(Vector2 position)
        {
            if (position.magnitude != 0)
            {
                // A zero position neither shows nor rotates the arrow.
                if (!gameObject.activeSelf) gameObject.SetActive(true);

                // Vector2.Angle gives 0 to 180 degrees, so the sign of y chooses the side.
                // Example: (0, -1) gives 90, times -1, for -90, and (-1, 0) gives 180, times -1,
                // for -180, which is the same facing as 180.
                transform.localEulerAngles = new Vector3(0, 0, Vector2.Angle(Vector2.right, position) * (position.y > 0 ? 1 : -1));
            }
        }

        /// <summary>
        /// 关闭事件
        /// </summary>
        /// <param name="pos"></param>
        private void OnPointerUp(Vector2 pos)
        {
            gameObject.SetActive(false);
        }
    }
}
