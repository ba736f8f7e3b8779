/*
 * Plays sound effects from an indexed clip array, either overlapping on the object's own
 * AudioSource or on one of five channel sources added in Awake, all sharing one volume.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// SEを扱うクラス
/// 参考記事 https://answers.unity.com/questions/399405/playing-it-one-at-a-time-with-a-low-volume-unless.html
/// </summary>
public class EffectManager : MonoBehaviour
{
    private static EffectManager main;
    private AudioSource defaultSource;
    private List<AudioSource> sourceList;

    private const int Channel_Num = 5;

    public AudioClip[] effectFiles;

    private void Awake()
    {
        // Awake creates the channel sources, so other objects can call Play and SetVolume from
        // their Start.
        main = this;

        this.defaultSource = GetComponent<AudioSource>();
        this.sourceList = new List<AudioSource>();

        for (int loop = 0; loop < Channel_Num; loop++) this.sourceList.Add(this.gameObject.AddComponent<AudioSource>());
    }

    void Start()
    {
        // Sets the volume to 0.5, replacing any volume set before this Start runs.
        this.SetVolume(0.5f);
    }

    public static EffectManager GetInstance()
    {
        return main;
    }

    public void SetVolume(float value)
    {
        this.defaultSource.volume = value;

        if (this.sourceList != null && this.sourceList.Count > 0)
        {
            foreach (var s in this.sourceList)
            {
                s.volume = value;
            }
        }
    }

    /// <summary>
    /// 引数で指定した番号のエフェクトを再生する
    /// </summary>
    ///
    /// effectNo CommonFunction.EffectNo	再生するエフェクトファイルの番号
    /// channel  int	                        0未満 : 単一再生、0以上 : チャンネル番号
    ///
    public void Play(CommonFunction.EffectNo effectNo, int channel = -1)
    {
        int index = (int)effectNo;

        // SEがなければ終了
        if (this.effectFiles == null || this.effectFiles.Length == 0 || index >= this.effectFiles.Length) return;

        // A negative channel overlaps clips with PlayOneShot on the default source; 0 to 4 selects
        // a channel, and a channel beyond that is ignored.
        if (channel < 0)
        {
            // 重ねて再生できるようにPlayOneShotで再生させる
            this.defaultSource.PlayOneShot(this.effectFiles[index]);
        }
        else
        {
            // 0スタート
            if (channel < this.sourceList.Count)
            {
                // Play なので、再生中に呼ばれると同じチャンネルの再生は最初からやり直しになる
                this.sourceList[channel].clip = this.effectFiles[index];
                this.sourceList[channel].Play();
            }
        }
    }

    /// <summary>
    /// 全てのオーディオソースを停止させる
    /// </summary>
    public void Stop()
    {
        // SE再生用オーディオソースを停止
        this.defaultSource.Stop();

        // SE再生用チャンネルがあれば、再生停止
        if (this.sourceList != null && this.sourceList.Count > 0)
        {
            foreach (var s in this.sourceList)
            {
                s.Stop();
            }
        }
    }
}
