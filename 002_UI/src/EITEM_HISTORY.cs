/*
 * Row type for EasySQLiteManager holding only the ItemCd key.
 */
using UnityEngine;

public class EITEM_HISTORY
{
	//=================================================================================================
	// プロパティ

	[EasySQLiteManager.PrimaryKey]
	public int  ItemCd { get; set; }
}
