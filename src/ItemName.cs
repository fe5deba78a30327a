/*
 * Shows a floating name label for an object, fading it in and out when colliders enter or leave
 * its trigger. Start creates the label under RoomSys.uiRoot2, and Update keeps it on screen above
 * the object. Each fade coroutine first stops the other's last run, so an exit cuts an ongoing
 * fade-in short.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ItemName : MonoBehaviour
{
    public string iname = "";
    public Vector3 uiOffset;

    GameObject txtpre;
    private GameObject mytxt;

    private Transform root;
    private Coroutine fadeIn;
    private Coroutine fadeOut;

    void Start()
    {
        root = RoomSys.instance.uiRoot2;
        mytxt = Instantiate(RoomSys.instance.txtPrefab, root);
        mytxt.GetComponent<Text>().text = iname;
    }

    void Update()
    {
        // The label sits a fixed 3 units above the object plus uiOffset, converted to screen space
        // each frame.
        mytxt.transform.position = Camera.main.WorldToScreenPoint(transform.position + new Vector3(0, 3, 0) + uiOffset);
    }

    private void OnTriggerEnter(Collider other)
    {
        // There is no tag check, so any collider entering or leaving starts a fade.
        fadeIn = StartCoroutine(FadeIn());

    }

    private void OnTriggerExit(Collider other)
    {
        fadeOut = StartCoroutine(FadeOut());
    }

    IEnumerator FadeIn()
    {
        if (fadeOut != null)
        {
            StopCoroutine(fadeOut);
        }
        // Ten steps of 0.1, 0.02 s apart, take about 0.2 s. The label then holds for 1 s and fades
        // out on its own even if the collider stays.
        for (int i = 0; i < 10; ++i)
        {
            mytxt.GetComponent<CanvasGroup>().alpha += 0.1f;
            yield return new WaitForSeconds(0.02f);
        }
        mytxt.GetComponent<CanvasGroup>().alpha = 1f;
        yield return new WaitForSeconds(1f);
        for (int i = 0; i < 10; ++i)
        {
            mytxt.GetComponent<CanvasGroup>().alpha -= 0.1f;
            yield return new WaitForSeconds(0.02f);
        }
        mytxt.GetComponent<CanvasGroup>().alpha = 0f;
    }

    IEnumerator FadeOut()
    {
        if (fadeIn != null)
        {
            StopCoroutine(fadeIn);
        }
        for (int i = 0; i < 10; ++i)
        {
            mytxt.GetComponent<CanvasGroup>().alpha -= 0.1f;
            yield return new WaitForSeconds(0.02f);
        }
        mytxt.GetComponent<CanvasGroup>().alpha = 0f;
    }
}
