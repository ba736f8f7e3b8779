using UnityEngine;

/// <summary>
/// Quest master row keyed by QuestCd. QuestNum is a separate count field next to Num; the existing
/// comment on it explains why it was added.
/// </summary>
public class RQUEST
{

    [EasySQLiteManager.PrimaryKey]
    public int QuestCd { get; set; } //クエストCD

    public int QuestNo { get; set; } //クエスト順番

    public int PrevCd { get; set; } //前クエストCD

    public string QuestName { get; set; } //クエスト名

    public string Description { get; set; } //説明（未使用）

    public string Person { get; set; } //達成者（未使用）

    public int ItemCd { get; set; } //クエストアイテムCD

    public int Num { get; set; } //クエスト数

    public long Money { get; set; } //所持金

    public int PrizeCd { get; set; } //報酬CD

    public int PrizeCnt { get; set; } //報酬数
    public int AbilityKbn { get; set; } //能力区分
    public long Ability { get; set; } //能力数値

    public int QuestKbn { get; set; } //クエスト区分 ：0 ： 発見, 1 ： 発掘セット, 2 ： 装備

    /// <summary>
    /// Keep Num and QuestNum apart; they are separate columns and code reading one does not see the
    /// other.
    /// </summary>
    public int QuestNum { get; set; } //クエスト数 Num → クエストアイテムの名前やアイテムのカテゴリを間違えたため、新たに、QuestNumを設定

    public int KasekiKbn { get; set; } //化石区分 ： 0  未使用, 1 ： 1文明セット, 2 ： 1時代セット, 3 ： コンプリート

    public int SaleKbn { get; set; } //売却可能区分 : 0 不可, 1 可能
}
