/*
 * Row type for EasySQLiteManager, keyed on AcceptCd with a string AcceptNo.
 */
using UnityEngine;

public class EACCEPT {


	[EasySQLiteManager.PrimaryKey]
	public int  AcceptCd { get; set; }

	public string AcceptNo { get; set; }
}
