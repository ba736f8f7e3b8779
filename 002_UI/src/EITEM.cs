/*
 * Row type for EasySQLiteManager with ItemCd as its key and SeqNo tagged as a second key. It also
 * holds an int RareKbn and three ability slots, each a long value with an int kind, plus sale and
 * time fields.
 */
using UnityEngine;

public class EITEM {
	//=================================================================================================
	// プロパティ

	[EasySQLiteManager.PrimaryKey]
	public int  ItemCd { get; set; }

	[EasySQLiteManager.PrimaryKey2]
	public long  SeqNo { get; set; }

	public int  RareKbn { get; set; }

	/// <summary>
	/// Each AbilityN value pairs with the AbilityKbnN after it, and the three pairs have the same
	/// shape.
	/// </summary>
	public long  Ability1 { get; set; }

	public int  AbilityKbn1 { get; set; }

	public long  Ability2 { get; set; }

	public int  AbilityKbn2 { get; set; }

	public long  Ability3 { get; set; }

	public int  AbilityKbn3 { get; set; }

	public int  SaleKbn { get; set; }

	public int KasekiKbn { get; set; }

	/// <summary>
	/// Stored as a long, not as a DateTime.
	/// </summary>
	public long GetDateTime { get; set; }
}
