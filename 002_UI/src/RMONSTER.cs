/*
 * Row type for EasySQLiteManager describing a monster. It holds its code, number and name, four
 * floor numbers, HP, a float scale and Y offset, coin and experience rewards, an item code and
 * Def.
 */
using UnityEngine;

public class RMONSTER {
	//=================================================================================================
	// プロパティ

	[EasySQLiteManager.PrimaryKey]
	public int  MonsterCd { get; set; }

	public int  MonsterNo { get; set; }

	public string MonsterNm { get; set; }

	public int  MonsterKbn { get; set; }

	public int  FloorNo1 { get; set; }
	
	public int FloorNo2 { get; set; }

	public int FloorNo3 { get; set; }

	public int FloorNo4 { get; set; }

	public long  HP { get; set; }

	/// <summary>
	/// Scale and YDelta are the only float columns in this row.
	/// </summary>
	public float  Scale { get; set; }

	public float YDelta { get; set; }

	public long Coin { get; set; }

	public long Exp { get; set; }

	public int  ItemCd { get; set; }

	public int  Def { get; set; }
}
