/*
 * Per-character row for EasySQLiteManager, keyed by CharaCd, holding a level, three long stats, an
 * experience total and an int count.
 */
using UnityEngine;

public class ECHARA {
	//=================================================================================================
	// プロパティ

	[EasySQLiteManager.PrimaryKey]
	public int  CharaCd { get; set; }

	public int  Level { get; set; }

	public long  Atk { get; set; }

	public long  Spd { get; set; }

	public long  Rate { get; set; }

	public long  Exp { get; set; }

	public int TenseiCnt { get; set; }
}
