/*
 * Row type for EasySQLiteManager describing an item by its ItemCd key. It holds a number, name,
 * kind, CharaCd, one ability value with its kind, price, description, icon number and several int
 * kind fields.
 */
using UnityEngine;

public class RITEM {
	//=================================================================================================
	// プロパティ

	[EasySQLiteManager.PrimaryKey]
	public int  ItemCd { get; set; }

	public int  ItemNo { get; set; }

	public string ItemNm { get; set; }

	public int  ItemKbn { get; set; }

	public int  CharaCd { get; set; }

	public long  Ability { get; set; }

	public int  AbilityKbn { get; set; }

	public long  Price { get; set; }

	public string Description { get; set; }

	public int  IconNo { get; set; }

	public int  ShopKbn { get; set; }

	public int  SellKbn { get; set; }

	/// <summary>
	/// The pair and result kinds come in two numbered sets, each ResultKbnN following its PairKbnN.
	/// </summary>
	public int  PairKbn1 { get; set; }

	public int  ResultKbn1 { get; set; }

	public int  PairKbn2 { get; set; }

	public int  ResultKbn2 { get; set; }

}
