/*
 * Test harness for an Animator. U replays the "tmp" state from the start, and D plays "idle" from
 * halfway. Every frame it logs while "tmp" is current, with a second log after its first full
 * cycle.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Tmp : MonoBehaviour
{
    public Animator ani;

    void Update()
    {
        if(Input.GetKeyDown(KeyCode.U))
        {
            ani.Play("tmp",0,0);
        }
        if (Input.GetKeyDown(KeyCode.D))
        {
            StartCoroutine(Setidle2());
        }
        AnimatorStateInfo asi= ani.GetCurrentAnimatorStateInfo(0);
        // normalizedTime passes 1 once the state has played past one full length.
        if(asi.normalizedTime>1 && asi.IsName("tmp"))
        {
            Debug.Log("111");
        }
        
        if(asi.IsName("tmp")) 
        {
            Debug.Log("000");
        }
    }

    IEnumerator Setidle2()
    {
        Debug.Log("Setidle2");
        ani.Play("idle",0,0.5f);
        // The logged state can still be the old one, since Play takes effect on the Animator's
        // next update.
        Debug.Log(ani.GetCurrentAnimatorStateInfo(0).IsName("idle"));
        yield return null;
    }
    public void Setidle()
    {
        Debug.Log("Setidle");
        ani.Play("idle", 0, 0.5f);
        Debug.Log(ani.GetCurrentAnimatorStateInfo(0).IsName("idle"));
    }
}
