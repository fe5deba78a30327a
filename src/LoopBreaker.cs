/*
 * Drives one light on a repeating timer. In each cycle of loopGap seconds the light stays dark,
 * lights for lightUpLife seconds centred in the cycle, then goes dark again, and the renderer's
 * material is swapped only when the state changes. Update advances the timer only while the
 * breaker loops and is not paused. BreakLoop stops the cycle and leaves the light on, and
 * ResetDevice restores a saved state.
 */
using UnityEngine;
using UnityEngine.Rendering;

public class LoopBreaker : MonoBehaviour, IDevice
{
    public bool timerPause;
    public float loopGap;
    public float timer;

    /// <summary>
    /// 开始的时间偏差：让两个破坏循环错开亮起时间
    /// </summary>
    public float startOffest;
    /// <summary>
    /// 亮起持续时间
    /// </summary>
    public float lightUpLife;
    /// <summary>
	/// 有没有亮起
	/// </summary>
	public bool isLight;
    /// <summary>
    /// 没有亮起的图案
    /// </summary>
    public Material mat_lightDown;
    /// <summary>
    /// 亮起的图案
    /// </summary>
    public Material mat_lightUp;
    /// <summary>
    /// 需要修改图案的对象
    /// </summary>
    public MeshRenderer targerLight;

    public float lightStart;
    public float lightEnd;

    void Start()
    {
        timer += startOffest;
        // Centres the lit window in the cycle: with loopGap 4 and lightUpLife 1, lightStart is 1.5
        // and lightEnd is 2.5.
        lightStart = (loopGap - lightUpLife) * 0.5f;
        lightEnd = lightStart + lightUpLife;
    }

    protected void Update()
    {
        if (timerPause || !isLoop)
            return;

        // The light is evaluated before the timer advances, so each frame shows the state for the
        // previous frame's time.
        UpdateLightByTimer();
        timer += Time.deltaTime;
    }

    public void UpdateLightByTimer()
    {
        //重置时间
        if(timer>= loopGap)
        {
            // The wrap frame only sets timer to 0 and leaves the light as it was, which is dark
            // because the time was already past lightEnd.
            timer = 0;
            return;
        }

        //熄灭
        if(timer>= lightEnd)
        {
            LightDown();
            return;
        }

        //亮起
        if(timer >= lightStart)
        {
            LightUp();
            return;
        }

        //熄灭
        LightDown();
    }

    /// <summary>
	/// 正常状态的灯
	/// </summary>
	public void LightUp()
    {
        if (isLight)
            return;
        isLight = true;
        targerLight.material = mat_lightUp;
    }


    /// <summary>
	/// 破坏状态的灯
	/// </summary>
	public void LightDown()
    {
        if (!isLight)
            return;
        isLight = false;
        targerLight.material = mat_lightDown;
    }

    /// <summary>
	/// SaveSaveRoom初始化
	/// </summary>
	public void ResetDevice(bool _isLoop, bool _timerPause, float _timer)
    {
        isLoop = _isLoop;
        timerPause = _timerPause;
        timer = _timer;
        if (isLoop)
            UpdateLightByTimer();
        else
            BreakLoop();
    }

    public void BreakLoop()
    {
        isLoop = false;
        LightUp();
    }

    public string PlayerRespondStr()
    {
        return null;
    }

    /// <summary>
	/// 是否在循环该房间---外部使用
	/// </summary>
	public bool isLoop = true;
}
