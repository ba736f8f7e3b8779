using UnityEngine;

/// <summary>
/// One line of a scenario script. Lines sharing a SenarioCd are played in the order the query
/// returns them.
/// </summary>
public class RSENARIO
{
    [EasySQLiteManager.PrimaryKey]
    public int SenarioCd { get; set; } //シナリオCD

    public int SeqNo { get; set; } //シナリオ順番

    public int SenarioKbn { get; set; } //シナリオ区分 -> 1 : ナレーション 2 : モノローグ 3 : 会話 4 : システム

    public int StoryNo { get; set; } //ストーリーNo

    public int CharaCd { get; set; } //キャラクターCD

    /// <summary>
    /// May contain the #NAME placeholder, which the ending replaces with the player's character
    /// name.
    /// </summary>
    public string Naiyo { get; set; } //内容

    public int BackKbn { get; set; } //背景区分

    public int ActionKbn { get; set; } //アクション区分
}
