/*
 * Renders a full-screen distortion and noise effect through a material and animates it over time.
 * On every rendered frame, OnRenderImage copies the current field values into the material and
 * blits through it, or blits unchanged when there is no material. StartPassThough restarts a
 * coroutine that drives distortFactor and noiseFactor from an AnimationCurve sampled across
 * totalTime seconds. When the timer reaches totalTime, both factors are left at 0.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class Passthough : PostEffectsBase
{

    [Range(0.0f, 0.1f)]
    public float distortFactor = 0.05f;
    public Vector2 center = new Vector2(0.5f, 0.5f);

    [Range(0.0f, 2.0f)]
    public float noiseFactor = 1f;

    public float totalTime = 4;
    /// <summary>
    /// Scales the curve output, and noise gets four times this scale. Example: a curve value of 0.5
    /// gives distortion 0.1 and noise 0.4.
    /// </summary>
    public float curveFactor = 0.2f;

    public Texture NoiseTexture;

    public Material _Material;

    public float timer;
    public AnimationCurve curve;
    /// <summary>
    /// Holds the running coroutine so that a restart can stop it.
    /// </summary>
    private Coroutine passthough;

    private void OnRenderImage(RenderTexture source, RenderTexture destination)
    {
        if (_Material != null)
        {
            _Material.SetFloat("_DistortFactor", distortFactor);
            _Material.SetVector("_DistortCenter", center);
            _Material.SetFloat("_NoiseFactor", noiseFactor);
            _Material.SetTexture("_NoiseTexture", NoiseTexture);

            Graphics.Blit(source, destination, _Material);
        }
        else
        {
            Graphics.Blit(source, destination);
        }
    }

    [ContextMenu("Play")]
    public void StartPassThough()
    {
        // Calling this again stops the running effect and restarts the progress.
        timer = 0;
        if (passthough != null)
        {
            StopCoroutine(passthough);
        }
        passthough = StartCoroutine(UpdatePassthough());
    }

    IEnumerator UpdatePassthough()
    {
        while (timer < totalTime)
        {
            timer += Time.deltaTime;
            // timer/totalTime goes from 0 to just past 1, so the curve is read over its 0 to 1
            // span. A totalTime of 0 ends the loop at once.
            distortFactor = curve.Evaluate(timer / totalTime) * curveFactor;
            noiseFactor = curve.Evaluate(timer / totalTime) * curveFactor * 4;
            yield return null;
            distortFactor = 0;
            noiseFactor = 0;
        }
    }
}
