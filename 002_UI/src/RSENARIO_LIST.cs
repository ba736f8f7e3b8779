/*
 * A scenario list row keyed by SenarioCd, with a name and a number. TITEM sorts by that number.
 */
using UnityEngine;

public class RSENARIO_LIST
{
    [EasySQLiteManager.PrimaryKey]
    public int SenarioCd { get; set; }      //シナリオCD

    public string SenarioNm { get; set; }   //シナリオ名

    public int SenarioNo { get; set; }      //シナリオ番号
}
