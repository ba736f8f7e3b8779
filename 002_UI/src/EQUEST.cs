/*
 * Row type for EasySQLiteManager holding only the QuestCd key.
 */
using UnityEngine;

public class EQUEST {
	//=================================================================================================
	// プロパティ

	[EasySQLiteManager.PrimaryKey]
	public int  QuestCd { get; set; }
}
