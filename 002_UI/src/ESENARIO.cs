/*
 * Row type for EasySQLiteManager holding only the SenarioCd key.
 */
using UnityEngine;

public class ESENARIO {
	//=================================================================================================
	// プロパティ

	[EasySQLiteManager.PrimaryKey]
	public int  SenarioCd { get; set; }
}
