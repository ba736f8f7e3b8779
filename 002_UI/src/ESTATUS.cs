/*
 * Status row for EasySQLiteManager holding money, apples, floor progress, a character name, volume
 * levels and several int flags. SetInitialValue resets only part of these fields.
 */
using UnityEngine;

public class ESTATUS {
	//=================================================================================================
	// プロパティ

	[EasySQLiteManager.PrimaryKey]
	public int  StatusCd { get; set; }

	public long  Money { get; set; }

	public long Apple { get; set; }

	public int MaxFloorNo { get; set; }

	public int NowFloorNo { get; set; }

	public int StoryNo { get; set; }	

	public string CharaName { get; set; }

	public float BgmVolume { get; set; }

	public float SeVolume { get; set; }

	/// <summary>
	/// Flags such as IsSkipAd are ints rather than bools; SetInitialValue sets this one to 0.
	/// </summary>
	public int IsSkipAd { get; set; }

	public int KasekiKbn { get; set; }

	public int SalesKbn { get; set; }

	public int IsCleared { get; set; }

	/// <summary>
	/// 初期値の設定
	/// </summary>
	public void SetInitialValue() {
		// StoryNo, CharaName, KasekiKbn, SalesKbn and IsCleared are not assigned here, so they
		// keep whatever values they already held.
		StatusCd = 0;
		Money = 1000; 
		Apple = 0;
		NowFloorNo = 0;
		MaxFloorNo = 0;
		// BGM starts at full volume 1.0 and sound effects at 0.6.
		BgmVolume = 1.0f;
		SeVolume = 0.6f;
		IsSkipAd = 0;
	}
}
