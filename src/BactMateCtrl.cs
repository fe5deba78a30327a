/*
 * Drives a brief distortion pulse on one of five materials, each paired with an effect object in
 * effs. On Start, every effect object is hidden and every material's _DistortStrength is set to 0.
 * StartBackEF picks a material by number and runs a coroutine that shows the matching effect and
 * steps the strength up and back down over about a quarter second.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BactMateCtrl : MonoBehaviour
{
    /// <summary>
    /// Only the first instance to wake is stored here; later instances leave it unchanged.
    /// </summary>
    public static BactMateCtrl instance;
    public Material m1;
    public Material m2;
    public Material m3;
    public Material m4;
    public Material m5;

    /// <summary>
    /// Index n-1 belongs to material mn, so effs needs at least five entries for StartBackEF(5) to
    /// work.
    /// </summary>
    public GameObject[] effs;
    private void Awake()
    {
        if (instance==null)
        {
            instance = this;
        }
    }

    void Start()
    {
        for(int i=0;i<effs.Length;i++)
        {
            effs[i].SetActive(false);
        }
        m1.SetFloat("_DistortStrength", 0);
        m2.SetFloat("_DistortStrength", 0);
        m3.SetFloat("_DistortStrength", 0);
        m4.SetFloat("_DistortStrength", 0);
        m5.SetFloat("_DistortStrength", 0);
    }

    public void StartBackEF(int n)
    {
        // Values outside 1 to 5 start nothing.
        switch (n)
        {
            case 1:
                StartCoroutine(change(m1,1));
                break;
            case 2:
                StartCoroutine(change(m2,2));
                break;
            case 3:
                StartCoroutine(change(m3,3));
                break;
            case 4:
                StartCoroutine(change(m4,4));
                break;
            case 5:
                StartCoroutine(change(m5,5));
                break;
        }
    }

    /// <summary>
    /// Strength goes 0.1, 0.2, 0.4, 0.2, 0 with waits of 0.05, 0.1, 0.05 and 0.05 seconds, for 0.25
    /// seconds in all. Two overlapping calls on the same material interleave their writes.
    /// </summary>
    IEnumerator change(Material m,int n)
    {
        effs[n - 1].SetActive(true);
        m.SetFloat("_DistortStrength", 0.1f);
        yield return new WaitForSeconds(0.05f);
        m.SetFloat("_DistortStrength", 0.2f);
        yield return new WaitForSeconds(0.1f);
        m.SetFloat("_DistortStrength", 0.4f);
        yield return new WaitForSeconds(0.05f);
        m.SetFloat("_DistortStrength", 0.2f);
        yield return new WaitForSeconds(0.05f);
        m.SetFloat("_DistortStrength", 0f);
        effs[n - 1].SetActive(false);
    }
}
