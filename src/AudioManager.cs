/*
 * Awake maps each clip's name to a SingleClip, and PlayAudio plays a named clip on bgSource with
 * looping when loop is true, or else on effectSource without looping. Unknown names only log an
 * error.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 声音管理：按名字播放音频，循环播放的是背景音乐
/// </summary>
public class AudioManager : MonoBehaviour
{
    public static AudioManager Instance;

    public AudioClip[] clips;
    public AudioSource bgSource; // 背景音乐
    public AudioSource effectSource; // 音效

    private Dictionary<string, SingleClip> clipDic = new Dictionary<string, SingleClip>();

    void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
        foreach (var clip in clips)
        {
            // Clips that share a name overwrite each other, so the later one in the array wins.
            clipDic[clip.name] = new SingleClip(clip);
        }
    }

    public void PlayAudio(string clipName, bool loop = false)
    {
        if (!clipDic.ContainsKey(clipName))
        {
            Debug.LogError("没有音频：" + clipName);
            return;
        }
        AudioSource source = loop ? bgSource : effectSource;
        source.loop = loop;
        clipDic[clipName].Play(source);
    }
}
