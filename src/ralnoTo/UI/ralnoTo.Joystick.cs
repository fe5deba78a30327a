/*
 * Turns pointer input into a stick value no longer than one. Pointer down and drag set the value
 * to the pointer's offset from this object's position divided by maxRadius. Drag fires no event;
 * Update reports the value every frame while the stick is pressed. Pointer up, or disabling while
 * pressed, goes through Release, which reports the last value and then zero.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace ralnoTo.UI
{
    /// <summary>
    /// 虚拟摇杆：按下、拖动、抬起驱动，值在单位圆内，抬起后归零
    /// </summary>
    public class Joystick : MonoBehaviour, IPointerDownHandler, IDragHandler, IPointerUpHandler
    {
        [System.Serializable]
        public class VirtualJoystickEvent : UnityEvent<Vector2> { }

        /// <summary>
        /// 摇杆可拖动的半径（屏幕像素）
        /// </summary>
        public float maxRadius = 100;

        /// <summary>
        /// 按住期间每帧发出当前值，抬起时发出零
        /// </summary>
        public VirtualJoystickEvent OnValueChanged = new VirtualJoystickEvent();
        public VirtualJoystickEvent OnPointerDown = new VirtualJoystickEvent();
        /// <summary>
        /// 抬起时带着抬起前的值
        /// </summary>
        public VirtualJoystickEvent OnPointerUp = new VirtualJoystickEvent();

        private bool isPressed;
        private Vector2 value;

        void IPointerDownHandler.OnPointerDown(PointerEventData eventData)
        {
            isPressed = true;
            value = GetValue(eventData.position);
            OnPointerDown.Invoke(value);
        }

        void IDragHandler.OnDrag(PointerEventData eventData)
        {
            value = GetValue(eventData.position);
        }

        void IPointerUpHandler.OnPointerUp(PointerEventData eventData)
        {
            Release();
        }

        private void Update()
        {
            if (isPressed)
            {
                OnValueChanged.Invoke(value);
            }
        }

        // 摇杆被隐藏时等同于松开
        private void OnDisable()
        {
            if (isPressed)
            {
                Release();
            }
        }

        private void Release()
        {
            isPressed = false;
            OnPointerUp.Invoke(value);
            value = Vector2.zero;
            OnValueChanged.Invoke(value);
        }

        private Vector2 GetValue(Vector2 pointer)
        {
            // With maxRadius 100, an offset of (60, 80) gives (0.6, 0.8), whose length is 1, so it
            // is kept. An offset of (120, 160) gives (1.2, 1.6), length 2, which is normalized
            // back to (0.6, 0.8).
            Vector2 offset = (pointer - (Vector2)transform.position) / maxRadius;
            return offset.magnitude > 1 ? offset.normalized : offset;
        }
    }
}
