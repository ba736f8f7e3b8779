/*
 * A settings row keyed by SettingCd that holds two URL strings.
 */
using UnityEngine;

public class RSETTING
{
    [EasySQLiteManager.PrimaryKey]
    public int SettingCd { get; set; }

    public string CompanyUrl { get; set; }

    public string HelpUrl { get; set; }
}
