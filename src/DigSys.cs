/*
 * Plays numbered dialogue from a text asset one line at a time with a typing effect, freezing the
 * player and pausing all room timers while the panel is shown. ShowDig fills dlist with the lines
 * under the given id, shows the first and starts SetTextUI. Each OnClickDig then either cuts the
 * typing short or moves to the next line. When the list runs out, the panel closes, timers and
 * movement resume, and TaskSys gets the id. textFinished and cancelTyping are shared between the
 * click handler and the coroutine.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class DigSys : MonoBehaviour
{
    public float talkSpeed = 0.03f; // 打字速度
    private bool textFinished = true; // 判断当前文字是否打字完成
    private bool cancelTyping; // 判断文字接收到输入马上停止显示，显示当前文字的全部
    private string curdilog = "";
    public List<string> dlist = new List<string>();

    public static DigSys instance; // 单例模式

    /// <summary>
    /// Passed to TaskSys when the panel closes, so the task update matches the dialogue just read.
    /// </summary>
    public int lastDigid = -1;
    public TextAsset digtxt; // 剧情内容文本

    public Text txt_dig; // 剧情UI
    private int tmpidx = 1;
    public GameObject digPanel;
    void Awake()
    {
        if(instance == null)
        {
            instance = this;
        }
    }
    void Start()
    {
        digPanel.SetActive(false);
    }

    // 显示剧情
    public void ShowDig(int id)
    {
        // 除了远程交互的剧情外，需要显示任务，点击剧情后再更新任务
        if(id != 7 && id != 8)
        {
            UISys.instance.Showdig(id);
        }
        lastDigid = id;
        dlist.Clear();
        ReadTxtFile(id);
        // A section with no lines after its header leaves dlist empty, and this index throws.
        curdilog = dlist[0];
        dlist.RemoveAt(0);
        digPanel.SetActive(true);
        StartCoroutine(SetTextUI());

        //禁止角色移动和环境开始倒计时
        Player.instance.canMove = false;
        Player.instance.Idle();
        RoomSys.instance.AllRoomTimerPause();
    }

    //点击剧情面板进行打字
    public void OnClickDig()
    {
        // 如果还没打字完则立马全部显示
        if (!textFinished)
        {
            cancelTyping = true;
            return;
        }

        // 如果打字完毕且不再有更多剧情则关闭剧情面板
        if ((dlist == null) || (dlist.Count == 1) || (dlist.Count == 0))
        {
            // The panel closes once one entry or none is left, so the last piece split from a
            // section is never typed out.
            digPanel.SetActive(false);
            txt_dig.text = "";
            RoomSys.instance.AllRoomTimerContinue();
            Player.instance.canMove = true;
            TaskSys.instance.UpdateTaskInfo(lastDigid);
            return;
        }

        // 显示下一段剧情
        curdilog = dlist[0];
        dlist.RemoveAt(0);
        StartCoroutine(SetTextUI());
    }

    // 打字协程
    IEnumerator SetTextUI()
    {
        textFinished = false;
        txt_dig.text = "";
        int letter = 0;
        // Each step appends one character and waits talkSpeed seconds, so 20 characters at 0.03
        // take about 0.6 s. A click sets cancelTyping and the loop stops early.
        while (!cancelTyping && letter < curdilog.Length)
        {
            txt_dig.text += curdilog[letter];
            ++letter;
            yield return new WaitForSeconds(talkSpeed);
        }
        // Writing the whole line here covers both a finished loop and one cut short.
        txt_dig.text = curdilog;
        cancelTyping = false;
        textFinished = true;
    }

    // 解析文本文件
    private void ReadTxtFile(int index)
    {
        string[] dataLine = digtxt.text.Split('$'); // 按$分割成不同段剧情
        foreach (string line in dataLine)
        {
            // This is a prefix match: id 1 also matches a section headed 12, and the first
            // matching section in the file wins.
            if (line.StartsWith(index.ToString())) // 找到对应剧情id
            {
                string[] digcontent = line.Split('\n'); // 按换行分割
                // Starts at 1 to skip the header line that carries the id.
                for (int j = 1; j < digcontent.Length; j++)
                {
                    dlist.Add(digcontent[j]); // 保存成剧情列表
                }
                return;
            }
        }
    }
}
