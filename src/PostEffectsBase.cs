using UnityEngine;

/// <summary>
/// 屏幕后处理特效的基类，挂在相机上
/// </summary>
public class PostEffectsBase : MonoBehaviour
{
}
