/*
 * Switches between the welcome, home and game windows, and tracks the current one in the string
 * cur. Update moves from welcome to home on any key, and in game, Escape toggles the menu panel.
 * ClickGame fades a mask in over ten steps, moves the camera, hides the player body, shows the
 * game window and fades the mask out. StartOver hides the game window, then after six seconds
 * starts the camera's Passthough effect and the mask animation, and five seconds later reloads
 * scene 0.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

using ralnoTo.UI;
using ralnoTo.Example;

public class UISys : MonoBehaviour
{
    public static UISys instance;

    public GameObject WelWnd;
    public GameObject HomeWnd;
    public GameObject GameWnd;

    public GameObject btn_play;
    public GameObject btn_quit;

    public GameObject mask;

    /// <summary>
    /// Update compares against the literal values "Wel", "Home" and "Game" set by the Enter
    /// methods, so the spellings must match.
    /// </summary>
    public string cur="Wel";

    public GameObject EnumPanel;

    public GameObject[] unitdigs;

    public GameObject WarnPanel;

    void Start()
    {
        EnterWel();
    }
    void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
    }

    public void EnterWel()
    {
        WelWnd.SetActive(true);
        HomeWnd.SetActive(false);
        GameWnd.SetActive(false);

        cur = "Wel";
    }

    public void EnterHome()
    {
        WelWnd.SetActive(false);
        HomeWnd.SetActive(true);
        GameWnd.SetActive(false);

        cur = "Home";
    }

    public void ClickGame()
    {
        StartCoroutine(EnterGame());
    }

    public void OverBtn(bool b)
    {
        if(b)
        {
            TurnBtnSel(btn_play, true);
            TurnBtnSel(btn_quit, false);
        }
        else
        {
            TurnBtnSel(btn_play, false);
            TurnBtnSel(btn_quit, true);
        }
    }

    /// <summary>
    /// Selected buttons show their first child and use font size 65, and unselected ones hide it
    /// and use 60.
    /// </summary>
    void TurnBtnSel(GameObject go,bool b)
    {
        if(b)
        {
            go.transform.GetChild(0).gameObject.SetActive(true);
            go.GetComponent<Text>().fontSize = 65;
        }
        else
        {
            go.transform.GetChild(0).gameObject.SetActive(false);
            go.GetComponent<Text>().fontSize = 60;
        }
    }

    public void ClickQuit()
    {
        Application.Quit();
    }

    public void ClickToWel()
    {
        SceneManager.LoadScene(0);
    }

    /// <summary>
    /// Opening the menu panel always hides the warning panel, while closing it leaves the warning
    /// panel unchanged.
    /// </summary>
    public void SetEnum(bool b)
    {
        if(b)
        {
            WarnPanel.SetActive(false);
        }
        EnumPanel.SetActive(b);
    }

    public void SetWarn(bool b)
    {
        WarnPanel.SetActive(b);
    }

    /// <summary>
    /// n counts from 1, so Showdig(1) shows unitdigs[0].
    /// </summary>
    public void Showdig(int n)
    {
        unitdigs[n - 1].SetActive(true);
    }

    void Update()
    {
        if (Input.anyKeyDown && cur=="Wel")
        {
            EnterHome();
        }
        if(Input.GetKeyDown(KeyCode.Escape) && cur=="Game")
        {
            SetEnum(!EnumPanel.activeSelf);
        }

    }
    IEnumerator EnterGame()
    {
        btn_play.SetActive(false);
        btn_play.SetActive(true);
        for (int i = 0; i < 10; i++)
        {
            // Ten steps of 0.1 every 0.05 seconds take about half a second. Setting alpha to
            // exactly 1 afterwards covers any float drift.
            mask.GetComponent<CanvasGroup>().alpha += 0.1f;
            yield return new WaitForSeconds(0.05f);
        }
        mask.GetComponent<CanvasGroup>().alpha = 1;
        // The window swap happens while the mask fully covers the screen, and cur becomes "Game"
        // so Escape starts working.
        CameraCtrl.instance.SetCamTranform(1);
        playerbody.SetActive(false);
        WelWnd.SetActive(false);
        HomeWnd.SetActive(false);
        GameWnd.SetActive(true);
        cur = "Game";
        yield return new WaitForSeconds(1);
        for (int i = 0; i < 10; i++)
        {
            mask.GetComponent<CanvasGroup>().alpha -= 0.1f;
            yield return new WaitForSeconds(0.05f);
        }
        mask.GetComponent<CanvasGroup>().alpha = 0;
    }

    public GameObject playerbody;

    [ContextMenu("Play")]
    public void StartOver()
    {
        GameWnd.SetActive(false);
        StartCoroutine(IEOver());
    }

    IEnumerator IEOver()
    {
        yield return new WaitForSeconds(6);
        // Requires a Passthough component on the main camera.
        Camera.main.GetComponent<Passthough>().StartPassThough();
        mask.GetComponent<Animation>().Play();
        yield return new WaitForSeconds(5);
        SceneManager.LoadScene(0);
    }
}
