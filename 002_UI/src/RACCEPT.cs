/*
 * Row type for EasySQLiteManager with the same two columns as EACCEPT: the AcceptCd key and a
 * string AcceptNo.
 */
using UnityEngine;

public class RACCEPT {
	//=================================================================================================
	// プロパティ

	[EasySQLiteManager.PrimaryKey]
	public int  AcceptCd { get; set; }

	public string AcceptNo { get; set; }
}
