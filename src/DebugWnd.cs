/*
 * Builds an in-game log window. Awake subscribes to Unity's log event and starts with the window
 * closed. Each log message becomes an instance of a text prefab under root: the error prefab for
 * LogType.Error and the plain prefab for every other type. The one button toggles the window by
 * swapping its own listener between OpenWnd and CloseWnd.
 */
using UnityEngine;
using UnityEngine.UI;

public class DebugWnd : MonoBehaviour
{
    
    public Button btnOpen;
    public GameObject logText;

    public GameObject errText;
    public Transform root;

    public GameObject debugWnd;


    public GameObject[] lights;

    public void Awake()
    {
        Application.logMessageReceived += LogCallBack;
        CloseWnd();
    }

    private void OnDestroy()
    {
        // Unsubscribing here keeps the static log event from calling back into a destroyed object.
        Application.logMessageReceived -= LogCallBack;
    }

    public void OpenWnd()
    {
        debugWnd.SetActive(true);
        // The old listener is removed first so that each click runs exactly one handler.
        btnOpen.onClick.RemoveAllListeners();
        btnOpen.onClick.AddListener(CloseWnd);

    }
    public void CloseWnd()
    {
        debugWnd.SetActive(false);
        btnOpen.onClick.RemoveAllListeners();
        btnOpen.onClick.AddListener(OpenWnd);
    }

    void LogCallBack(string condition, string stackTrace, LogType type)
    {
        // The stamp holds only minutes and seconds, so it wraps every hour.
        var n = System.DateTime.Now.ToString("mm:ss");
        if(type == LogType.Error)
        {
            GameObject go = Instantiate(errText, root);
            go.GetComponent<Text>().text = n +" " + condition;
        }
        else
        {
            GameObject go = Instantiate(logText, root);
            go.GetComponent<Text>().text = n + " " + condition;
        }
    }


    public void ClickLigth()
    {
        // The first light's state decides the action for the whole group, so all lights end up
        // matching after one click.
        if (lights[0].activeSelf)
        {
            for(int i=0;i<lights.Length;i++)
            {
                lights[i].SetActive(false);
            }
        }
        else
        {
            for (int i = 0; i < lights.Length; i++)
            {
                lights[i].SetActive(true);
            }
        }
    }
}
