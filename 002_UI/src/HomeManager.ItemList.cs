/*
 * Builds and fills the home screen's scrolling item list window, which has a different data source
 * for each window mode: held items, alchemy materials, shop purchases, the item and monster
 * libraries, and the six sale spaces. ShowItemListWindow toggles the window, creates the row pool
 * on first use, places the window at an anchor for the mode, turns on the loading overlay and
 * hands off to one ShowItemData_For* method. Each of those starts a coroutine that queries
 * myDBManager, converts the rows into objItemListControls.TItems, filters and annotates them, and
 * ends in ShowItemData_Common. The routines share the isUpdating flag so that only one runs at a
 * time. They also share isFinishedExtractItem, which tells them when an extraction coroutine has
 * finished.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine.UI;

public partial class HomeManager : ManagerBase
{

	/// <summary>
	/// Number of row objects created for the list pool. The rows are created only once, when the
	/// list parent has no children yet, and are reused on every later open.
	/// </summary>
	private const int ItemListMaxCnt = 10;



	/// <summary>
	/// アイテムリストウィンドウ表示
	/// </summary>
	/// <param name="mode"></param>
	private void ShowItemListWindow(CommonFunction.ItemListWindowMode mode)
	{
		// Asking again for the mode that is already showing acts as a toggle: it plays the cancel
		// sound and closes the window instead of reloading.
		if( nowItemListWindowMode == mode)
		{
			PlaySE(CommonFunction.EffectNo.cancel);
			CloseItemListWindow();
			return;
		}

		// The mode is recorded before anything else, so an unhandled mode still leaves
		// nowItemListWindowMode changed even though the default case below returns early.
		// ShowItemData_ForRoten later reads this field to work out its space number and sale
		// category.
		nowItemListWindowMode = mode;

		//アイテムリスト個数生成
		if ( objItemListControls.objListParent.transform.childCount <= 0 )
		{
			// Only prefab instances that carry a HomeItemObject are added to objItems. An instance
			// without one is still parented under the list, but it is never given sprites or
			// tracked.
			objItemListControls.objItems = new List<HomeItemObject>();
			for( int i = 0; i < ItemListMaxCnt; i++ )
			{
				GameObject obj = Instantiate(objItemListControls.objPrefab);
				obj.transform.SetParent(objItemListControls.objListParent.transform, false);

				HomeItemObject homeItem = obj.GetComponent<HomeItemObject>();
				if( homeItem != null)
				{
					homeItem.SetInitialData(this, objItemListControls.sprBg, objItemListControls.sprIconBase, objItemListControls.sprSoldOut);
					objItemListControls.objItems.Add(homeItem);
				}
			}
		}

		// The old contents are cleared and the tap window is closed and hidden before the layout
		// switch, so even the early return in the default case leaves no stale rows or popup
		// behind.
		ClearItemListWindow();

		CloseTapWindow();
		objSubWindow_TapWindow.SetActive(false);

		GameObject posObj = null;

		switch ( mode)
		{
			case CommonFunction.ItemListWindowMode.HoldItems:
			case CommonFunction.ItemListWindowMode.Renkin:
			case CommonFunction.ItemListWindowMode.BuyByOr:
			case CommonFunction.ItemListWindowMode.BuyByApple:
			case CommonFunction.ItemListWindowMode.BuyApple:
			case CommonFunction.ItemListWindowMode.ItemLibrary:
			case CommonFunction.ItemListWindowMode.MonsterLibrary:
			case CommonFunction.ItemListWindowMode.Kaseki_1:
			case CommonFunction.ItemListWindowMode.Kaseki_2:
			case CommonFunction.ItemListWindowMode.Kaseki_3:
			case CommonFunction.ItemListWindowMode.Kaseki_4:
			case CommonFunction.ItemListWindowMode.Kaseki_5:
			case CommonFunction.ItemListWindowMode.SenarioLibrary:
				// Every mode except the six sale-space modes shares the normal anchor. The Roten
				// modes use their own anchor, which the Roten routine also activates so that the
				// selected slot is shown.
				posObj = objItemListControls.objPos_Normal;
				break;

			case CommonFunction.ItemListWindowMode.Roten_1:
			case CommonFunction.ItemListWindowMode.Roten_2:
			case CommonFunction.ItemListWindowMode.Roten_3:
			case CommonFunction.ItemListWindowMode.Roten_4:
			case CommonFunction.ItemListWindowMode.Roten_5:
			case CommonFunction.ItemListWindowMode.Roten_6:
				posObj = objItemListControls.objPos_Roten;
				break;

			default:
				// A mode with no layout anchor stops here, before the loading overlay is shown and
				// before any data routine starts.
				return;
		}

		if (posObj != null)
		{
			RectTransform posRec = posObj.GetComponent<RectTransform>();
			// The chosen anchor's RectTransform and the list window are passed to
			// CommonFunction.CopySize, so the window's placement depends only on which of the two
			// anchors the mode picked.
			CommonFunction.CopySize(posRec, objItemListControls.objWindow, null);
		}


		//通信中表示

		objCommonControls.objDataLoading.SetActive(true);
		// The overlay is turned on here, ahead of the data routines. Each routine's early-exit
		// path is responsible for turning it off again when no data is found.
		objCommonControls.txtLoading.text = "データを読み込んでいます。";
		objCommonControls.imgLoading.fillAmount = 0.0f;


		// The button sound plays only after the mode has been accepted. A mode that falls to the
		// default case above returns silently.
		PlaySE(CommonFunction.EffectNo.button);

		//モード別：表示処理
		switch ( mode)
		{
			case CommonFunction.ItemListWindowMode.HoldItems:
				// Held items and the Kaseki modes start out sorted by acquisition date. All other
				// modes start in number order with the All display filter.
				ShowItemData_ForHoldItems(CommonFunction.SortKbnEnum.GetDateTime, CommonFunction.DisplayKbnEnum.All);
				break;
			case CommonFunction.ItemListWindowMode.Renkin:
				ShowItemData_ForRenkin(CommonFunction.SortKbnEnum.No, CommonFunction.DisplayKbnEnum.All);
				break;
			case CommonFunction.ItemListWindowMode.BuyByOr:
				ShowItemData_ForBuyByOr(CommonFunction.SortKbnEnum.No, CommonFunction.DisplayKbnEnum.All);
				break;
			case CommonFunction.ItemListWindowMode.BuyByApple:
				ShowItemData_ForBuyByApple(CommonFunction.SortKbnEnum.No, CommonFunction.DisplayKbnEnum.All);
				break;
			case CommonFunction.ItemListWindowMode.BuyApple:
				ShowItemData_ForBuyApple(CommonFunction.SortKbnEnum.No, CommonFunction.DisplayKbnEnum.All);
				break;
				
			case CommonFunction.ItemListWindowMode.ItemLibrary:
				ShowItemData_ForItemLibrary(CommonFunction.SortKbnEnum.No, CommonFunction.DisplayKbnEnum.All);
				break;

			case CommonFunction.ItemListWindowMode.MonsterLibrary:
				ShowItemData_ForMonsterLibrary(CommonFunction.SortKbnEnum.No, CommonFunction.DisplayKbnEnum.All);
				break;

			case CommonFunction.ItemListWindowMode.Roten_1:
			case CommonFunction.ItemListWindowMode.Roten_2:
			case CommonFunction.ItemListWindowMode.Roten_3:
			case CommonFunction.ItemListWindowMode.Roten_4:
			case CommonFunction.ItemListWindowMode.Roten_5:
			case CommonFunction.ItemListWindowMode.Roten_6:
				ShowItemData_ForRoten(CommonFunction.SortKbnEnum.No, CommonFunction.DisplayKbnEnum.All);
				break;



			case CommonFunction.ItemListWindowMode.Kaseki_1:
			case CommonFunction.ItemListWindowMode.Kaseki_2:
			case CommonFunction.ItemListWindowMode.Kaseki_3:
			case CommonFunction.ItemListWindowMode.Kaseki_4:
			case CommonFunction.ItemListWindowMode.Kaseki_5:
				// All five Kaseki slots share the same equipment list call. The slot number is not
				// passed on here; it remains available in nowItemListWindowMode.
				ShowItemData_ForEquip(CommonFunction.SortKbnEnum.GetDateTime, CommonFunction.DisplayKbnEnum.Kaseki);
				break;


			case CommonFunction.ItemListWindowMode.SenarioLibrary:
				ShowItemData_ForSenarioLibrary(CommonFunction.SortKbnEnum.No, CommonFunction.DisplayKbnEnum.All);
				break;

		}
	}



	/// <summary>
	///  ロード進捗表示
	/// </summary>
	/// <param name="nowCnt">現在数</param>
	/// <param name="maxCnt">最大数</param>
	private void SetLoadingAmount(int nowCnt ,int maxCnt)
	{
		// A zero maximum means the total is not yet known. This shows the plain loading text with
		// an empty bar and avoids dividing by zero, which in float arithmetic would give NaN or
		// infinity for the fill amount.
		if( maxCnt == 0)
		{
			objCommonControls.txtLoading.text = "データを読み込んでいます。";
			objCommonControls.imgLoading.fillAmount = 0.0f;
		}
		else
		{
			// The cast to float makes the division fractional. For example, 3 of 8 gives 0.375, so
			// the label reads "37.50％" and the bar is 37.5% full. 1 of 20 gives 0.05, which the
			// "#00.00" format pads to "05.00％".
			float val = (float)nowCnt / maxCnt;
			objCommonControls.txtLoading.text = ( val * 100 ).ToString("#00.00") + "％";
			objCommonControls.imgLoading.fillAmount = val;
		}
	}







	/// <summary>
	/// アイテムリストウィンドウ表示：所持アイテム
	/// </summary>
	private void ShowItemData_ForHoldItems(CommonFunction.SortKbnEnum sortKbn, CommonFunction.DisplayKbnEnum displayKbn)
	{
		// Returns at once. The real work runs in the coroutine over later frames, so the caller
		// cannot rely on TItems being filled when this returns.
		StartCoroutine(ShowItemData_ForHoldItems_Routine(sortKbn, displayKbn));
	}
	private IEnumerator ShowItemData_ForHoldItems_Routine(CommonFunction.SortKbnEnum sortKbn, CommonFunction.DisplayKbnEnum displayKbn)
	{

		// Yields one frame before the guard. A routine started in the same frame that another one
		// clears isUpdating therefore checks the flag only on the following frame.
		yield return null;

		//多重実行防止処理
		while (isUpdating)
		{
			yield return null;
		}
		// Claims the shared update lock. Every early-exit path below sets it back to false before
		// yield break.
		isUpdating = true;


		//初回：TITEM用変数の初期化・表示
		ClearItems();

		//ソートの設定

		objItemListControls.SortMode = sortKbn;
		objItemListControls.DisplayMode = displayKbn;
		SetSortModeText(sortKbn);
		SetDispModeText(displayKbn);


		//ウィンドウ：初回表示調整

		//ソートボタン
		objItemListControls.objButton_Order.SetActive(true);
		//表示切り替えボタン
		objItemListControls.objButton_Display.SetActive(true);

		objItemListControls.txtTitle.text = "所持アイテム";

		//通信中表示
		SetLoadingAmount(0, 0);

		// An empty filter selects every held-item row. Item code 2000 is then handled separately:
		// all of its rows are fetched again with the full query, ordered by ItemCd and SeqNo, and
		// they replace the rows from the simple list.
		List<EITEM> getItems = myDBManager.SelectEItemSimpleList(string.Empty);

		List<EITEM> kasekis = myDBManager.SelectEItemList(" where ItemCd = 2000", "ItemCd,SeqNo");
        if (kasekis != null && kasekis.Count > 0)
        {
			// The simple-list entries for code 2000 are dropped before the full rows are appended,
			// so the code is not listed twice.
			getItems.RemoveAll(val => val.ItemCd == 2000);
			getItems.AddRange(kasekis);
        }



		if (getItems == null
			|| getItems.Count == 0 )
		{
			// No held items: the lock is released, the window is shown empty and the overlay is
			// hidden.
			isUpdating = false;
			objSubWindow_ItemList.SetActive(true);
			objCommonControls.objDataLoading.SetActive(false);
			yield break;
		}

		//EITEM,TITEMに格納変換する

		ExtractToTItems(getItems);

		// Items that are currently on sale are removed first. Afterwards, any entry whose HoldNum
		// has dropped to zero or below is also removed, so only items the player can actually use
		// are listed.
		RemoveSalingItems();

		objItemListControls.TItems.RemoveAll(val => val.HoldNum <= 0);

		//item,TITEMの表示
		ShowItemData_Common(10);

		objCommonControls.objDataLoading.SetActive(false);
	}





	/// <summary>
	/// アイテムリストウィンドウ表示：オルでリンゴ
	/// </summary>
	private void ShowItemData_ForBuyByOr(CommonFunction.SortKbnEnum sortKbn, CommonFunction.DisplayKbnEnum displayKbn)
	{
		// Starts the coroutine that lists the items sold for currency, which are the catalog rows
		// with ShopKbn 1, in ItemNo order.
		StartCoroutine(ShowItemData_ForBuyByOr_Routine(sortKbn, displayKbn));
	}
	private IEnumerator ShowItemData_ForBuyByOr_Routine(CommonFunction.SortKbnEnum sortKbn, CommonFunction.DisplayKbnEnum displayKbn)
	{

		yield return null;

		//多重実行防止処理
		while (isUpdating)
		{
			yield return null;
		}
		isUpdating = true;


		//初回：TITEM用変数の初期化・表示
		ClearItems();

		//ソートの設定
		objItemListControls.SortMode = sortKbn;
		objItemListControls.DisplayMode = displayKbn;
		SetSortModeText(sortKbn);
		SetDispModeText(displayKbn);


		//ウィンドウ：初回表示調整

		objItemListControls.objDetail_Description.SetActive(true);

		// Purchase modes show the description panel but do not turn on the sort or display-filter
		// buttons, which the held-item, alchemy and sale-space modes do.
		objItemListControls.txtTitle.text = "オルでアイテムをかう";


		//オルで買う対象アイテムを抽出

		List<RITEM> getItems = myDBManager.SelectRItemList(" Where ShopKbn = 1 ", "ItemNo");

		//対象外
		if (getItems == null
			|| getItems.Count == 0)
		{
			isUpdating = false;
			objSubWindow_ItemList.SetActive(true);
			objCommonControls.objDataLoading.SetActive(false);
			yield break;
		}

		//EITEM,TITEMに格納変換する

		isFinishedExtractItem = false;
		// The flag must be reset before the extraction starts. Otherwise a true value left over
		// from an earlier extraction would end the wait loop immediately, before TItems is filled.
		StartCoroutine( ExtractToTItems(getItems, true, true));

		//抽出できるまで待機
		while(!isFinishedExtractItem)
		{
			// Polls every 0.05 s until the extraction coroutine sets isFinishedExtractItem.
			yield return new WaitForSeconds(0.05f);
		}

		//item,TITEMの表示
		ShowItemData_Common(8);
	}

	/// <summary>
	/// アイテムリストウィンドウ表示：魔法リンゴでリンゴ
	/// </summary>
	private void ShowItemData_ForBuyByApple(CommonFunction.SortKbnEnum sortKbn, CommonFunction.DisplayKbnEnum displayKbn)
	{
		// Starts the coroutine that lists the catalog items whose codes are in the fixed set built
		// inside it.
		StartCoroutine(ShowItemData_ForBuyByApple_Routine(sortKbn, displayKbn));
	}
	private IEnumerator ShowItemData_ForBuyByApple_Routine(CommonFunction.SortKbnEnum sortKbn, CommonFunction.DisplayKbnEnum displayKbn)
	{

		yield return null;

		//多重実行防止処理
		while (isUpdating)
		{
			yield return null;
		}
		isUpdating = true;


		//初回：TITEM用変数の初期化・表示
		ClearItems();


		//ソートの設定
		objItemListControls.SortMode = sortKbn;
		objItemListControls.DisplayMode = displayKbn;
		SetSortModeText(sortKbn);
		SetDispModeText(displayKbn);


		//ウィンドウ：初回表示調整
		objItemListControls.objDetail_Description.SetActive(true);

		objItemListControls.txtTitle.text = "魔法のリンゴでアイテムをかう";

		//魔法のリンゴ対象アイテムを抽出

		List<int> cdList = new List<int>();
		// These thirteen consecutive codes are passed to CommonFunction.CreateSql_Where with the
		// column name ItemCd. The resulting filter limits the catalog query to exactly these
		// codes. The item library excludes the same codes, or hides them when none are held.
		cdList.Add(10000);
		cdList.Add(10001);
		cdList.Add(10002);
		cdList.Add(10003);
		cdList.Add(10004);
		cdList.Add(10005);
		cdList.Add(10006);
		cdList.Add(10007);
		cdList.Add(10008);
		cdList.Add(10009);
		cdList.Add(10010);
		cdList.Add(10011);
		cdList.Add(10012);

		var sql = CommonFunction.CreateSql_Where(cdList, "ItemCd");

		List<RITEM> getItems = myDBManager.SelectRItemList(sql , "ItemNo");

		//対象外
		if (getItems == null
			|| getItems.Count == 0)
		{
			isUpdating = false;
			objSubWindow_ItemList.SetActive(true);
			objCommonControls.objDataLoading.SetActive(false);
			yield break;
		}

		//EITEM,TITEMに格納変換する

		isFinishedExtractItem = false;
		// Uses the same extraction overload and flags as the currency shop, so both purchase lists
		// are built the same way apart from their filters.
		StartCoroutine(ExtractToTItems(getItems, true, true));

		//抽出できるまで待機
		while (!isFinishedExtractItem)
		{
			yield return new WaitForSeconds(0.05f);
		}

		//item,TITEMの表示
		ShowItemData_Common(8);
	}




	/// <summary>
	/// アイテムリストウィンドウ表示：魔法リンゴをリンゴ
	/// </summary>
	private void ShowItemData_ForBuyApple(CommonFunction.SortKbnEnum sortKbn, CommonFunction.DisplayKbnEnum displayKbn)
	{
		// Starts the coroutine that lists the fixed set of five codes built inside it.
		StartCoroutine(ShowItemData_ForBuyApple_Routine(sortKbn, displayKbn));
	}
	private IEnumerator ShowItemData_ForBuyApple_Routine(CommonFunction.SortKbnEnum sortKbn, CommonFunction.DisplayKbnEnum displayKbn)
	{

		yield return null;

		//多重実行防止処理
		while (isUpdating)
		{
			yield return null;
		}
		isUpdating = true;


		//初回：TITEM用変数の初期化・表示
		ClearItems();


		//ソートの設定
		objItemListControls.SortMode = sortKbn;
		objItemListControls.DisplayMode = displayKbn;
		SetSortModeText(sortKbn);
		SetDispModeText(displayKbn);


		//ウィンドウ：初回表示調整
		objItemListControls.objDetail_Description.SetActive(true);

		objItemListControls.txtTitle.text = "魔法のリンゴをかう";


		//魔法のリンゴ対象アイテムを抽出

		List<int> cdList = new List<int>();
		// The codes 20000 to 20004 also appear in the item library's exclusion list, so these
		// items can be bought here but never appear in the library.
		cdList.Add(20000);
		cdList.Add(20001);
		cdList.Add(20002);
		cdList.Add(20003);
		cdList.Add(20004);


		var sql = CommonFunction.CreateSql_Where(cdList, "ItemCd");

		List<RITEM> getItems = myDBManager.SelectRItemList(sql , "ItemNo");

		//対象外
		if (getItems == null
			|| getItems.Count == 0)
		{
			isUpdating = false;
			objSubWindow_ItemList.SetActive(true);
			objCommonControls.objDataLoading.SetActive(false);
			yield break;
		}

		//EITEM,TITEMに格納変換する

		isFinishedExtractItem = false;
		StartCoroutine(ExtractToTItems(getItems, true, true));

		//抽出できるまで待機
		while (!isFinishedExtractItem)
		{
			yield return new WaitForSeconds(0.05f);
		}

		//item,TITEMの表示
		ShowItemData_Common(8);
	}

	/// <summary>
	/// アイテムリストウィンドウ表示：アイテムずかん
	/// </summary>
	private void ShowItemData_ForItemLibrary(CommonFunction.SortKbnEnum sortKbn, CommonFunction.DisplayKbnEnum displayKbn)
	{
		// Starts the library coroutine, which covers every catalog item, joins monster and
		// acquisition-history data, and masks entries the player has not yet registered.
		StartCoroutine(ShowItemData_ForItemLibrary_Routine(sortKbn, displayKbn));
	}
	private IEnumerator ShowItemData_ForItemLibrary_Routine(CommonFunction.SortKbnEnum sortKbn, CommonFunction.DisplayKbnEnum displayKbn)
	{

		yield return null;

		//多重実行防止処理
		while (isUpdating)
		{
			yield return null;
		}
		isUpdating = true;

		//初回：TITEM用変数の初期化・表示
		ClearItems();

		//ソートの設定
		objItemListControls.SortMode = sortKbn;
		objItemListControls.DisplayMode = displayKbn;
		SetSortModeText(sortKbn);
		SetDispModeText(displayKbn);

		//ウィンドウ：初回表示調整
		objItemListControls.objDetail_Description.SetActive(true);

		objItemListControls.txtTitle.text = "アイテムずかん";


		// An empty filter loads the whole catalog, ordered by ItemNo and then ItemCd.
		List<RITEM> getItems = myDBManager.SelectRItemList(string.Empty , "ItemNo,ItemCd");

		//対象外
		if (getItems == null
			|| getItems.Count == 0)
		{
			isUpdating = false;
			objSubWindow_ItemList.SetActive(true);
			objCommonControls.objDataLoading.SetActive(false);
			yield break;
		}

		//表示処理
		isFinishedExtractItem = false;
		// Both flags are false here, unlike the purchase modes, so the extraction builds library
		// entries rather than purchase entries.
		StartCoroutine(ExtractToTItems( getItems, false, false));

		//抽出できるまで待機
		while (!isFinishedExtractItem)
		{
			yield return new WaitForSeconds(0.05f);
		}


		// This second empty check covers the case where the catalog had rows but the extraction
		// produced no TItem entries.
		if( objItemListControls.TItems == null
			|| objItemListControls.TItems.Count == 0 )
		{
			isUpdating = false;
			objSubWindow_ItemList.SetActive(true);
			objCommonControls.objDataLoading.SetActive(false);
			yield break;
		}


		//かせきのレアリティを変更しておく

		TITEM kasekiItem = objItemListControls.TItems.Find(val => val.RItem.ItemKbn == (int)CommonFunction.ItemKbnEnum.Kaseki);
		// Only the first TItem whose catalog category is Kaseki is found. Every held row under it
		// is set to the Rare rarity before display.
		if( kasekiItem != null && kasekiItem.ItemList != null && kasekiItem.ItemList.Count > 0)
        {
			foreach( var rec in kasekiItem.ItemList)
            {
				//レアリティを変更する
				rec.RareKbn = (int)CommonFunction.RareKbnEnum.Rare;
            }
        }

		//ずかん登録されているかを判断するために、
		//モンスター情報ととの連結を行う

		List<RMONSTER> monsterList = myDBManager.SelectRMonsterList();
		if( monsterList != null
			&& monsterList.Count > 0 )
		{
			foreach( var rec in monsterList)
			{
				// Monsters are matched to items by ItemCd. When several monsters drop the same
				// item, each later match overwrites the earlier one, so the last monster in the
				// query result wins.
				TITEM tItem = objItemListControls.TItems.Find(val => val.ItemCd == rec.ItemCd);
				if (tItem != null)
				{
					tItem.RMonster = rec;
				}
			}
		}


		//ずかん登録されているかを判断するために、
		//入手履歴との連結を行う

		List<EITEM_HISTORY> historyList = myDBManager.SelectEItemHistoryList(string.Empty);
		if (historyList != null
			&& historyList.Count > 0)
		{
			foreach (var rec in historyList)
			{
				// A history row marks the item as registered. The text pass below treats a missing
				// history row, or one with ItemCd 0, as unregistered.
				TITEM tItem = objItemListControls.TItems.Find(val => val.ItemCd == rec.ItemCd);
				if (tItem != null)
				{
					tItem.EItem_History = rec;
				}
			}
		}


		// Sorting happens before numbering, so ItemSeq follows the sorted order, not the database
		// order.
		SortItems();


		// Kept entries are numbered from 1 in order, and dropped entries get -1. For example, if
		// the sorted list is A, then code 10000, then C, the results are 1, -1 and 2. The
		// RemoveAll after the loop uses the -1 marker to remove the dropped entries.
		int seqNo = 1;

		foreach ( var tItem in objItemListControls.TItems)
		{
			bool isDrop = false;

			//表示しない
			if ( tItem.ItemCd == 10000) { isDrop = true; }
			//現状何も入らないので、非表示
			if (tItem.ItemCd == 10001 && tItem.HoldNum == 0) { isDrop = true; }
			if (tItem.ItemCd == 10002 && tItem.HoldNum == 0) { isDrop = true; }
			if (tItem.ItemCd == 10003 && tItem.HoldNum == 0) { isDrop = true; }
			if (tItem.ItemCd == 10004 && tItem.HoldNum == 0) { isDrop = true; }
			if (tItem.ItemCd == 10005 && tItem.HoldNum == 0) { isDrop = true; }
			if (tItem.ItemCd == 10006 && tItem.HoldNum == 0) { isDrop = true; }
			if (tItem.ItemCd == 10007 && tItem.HoldNum == 0) { isDrop = true; }
			if (tItem.ItemCd == 10008 && tItem.HoldNum == 0) { isDrop = true; }
			if (tItem.ItemCd == 10009 && tItem.HoldNum == 0) { isDrop = true; }
			if (tItem.ItemCd == 10010 && tItem.HoldNum == 0) { isDrop = true; }
			if (tItem.ItemCd == 10011 && tItem.HoldNum == 0) { isDrop = true; }
			if (tItem.ItemCd == 10012 && tItem.HoldNum == 0) { isDrop = true; }
			//リンゴは表示しない
			if (tItem.ItemCd == 20000 ) { isDrop = true; }
			if (tItem.ItemCd == 20001 ) { isDrop = true; }
			if (tItem.ItemCd == 20002 ) { isDrop = true; }
			if (tItem.ItemCd == 20003 ) { isDrop = true; }
			if (tItem.ItemCd == 20004 ) { isDrop = true; }

			if (isDrop)
			{
				tItem.ItemSeq = -1;
				continue;
			}

			tItem.ItemSeq = seqNo;
			seqNo += 1;
		}

		//除外アイテムは削除
		objItemListControls.TItems.RemoveAll(val => val.ItemSeq < 0); ;


		foreach (var tItem in objItemListControls.TItems)
		{
			// Every entry's Tag starts with the acquisition prefix. Categories the switch does not
			// handle, and Material items with no monster record, keep the placeholder location.
			string tagStr = "入手先:";
			string locationStr = "？？？？？";

			switch( tItem.RItem.ItemKbn)
			{
				case (int)CommonFunction.ItemKbnEnum.Material:
					//モンスター出現階、もしくはシュギョーのとう

					if( tItem.RMonster != null)
                    {
						// A Material item that has a monster record but no registered history gets
						// the fixed tower location. Once the item is registered, the location
						// names the dropping monster.
						if(tItem.EItem_History == null || tItem.EItem_History.ItemCd == 0 )
                        {
							locationStr = "シュギョーのとう";
                        }
						else
                        {
							locationStr = tItem.RMonster.MonsterNm + "のドロップ";
						}
					}
					break;

				case (int)CommonFunction.ItemKbnEnum.Kaseki:
					locationStr = "錬金またはクエスト";
					break;

				case (int)CommonFunction.ItemKbnEnum.Syohi:
					locationStr = "アイテムモール";
					break;

				case (int)CommonFunction.ItemKbnEnum.Other:
					//クエスト限定
					if (tItem.ItemCd >= 1506 && tItem.ItemCd <= 1511 
						|| tItem.ItemCd >= 1514 && tItem.ItemCd <= 1515)
					{
						locationStr = "クエスト";
					}
					else
					{
						locationStr = "アイテムモール";
					}
					break;

				default:
					//編集不要
			
					break;
			}

			tItem.Tag = tagStr + locationStr;



			//モンスター登録情報がある場合は、出現情報を加える
			if( tItem.RItem.ItemKbn == (int)CommonFunction.ItemKbnEnum.Material && tItem.RMonster != null)
            {
				List<int> floorNoList = new List<int>();
				floorNoList.Add(tItem.RMonster.FloorNo1);
				floorNoList.Add(tItem.RMonster.FloorNo2);
				floorNoList.Add(tItem.RMonster.FloorNo3);
				floorNoList.Add(tItem.RMonster.FloorNo4);

				// Zero entries in the four floor slots are removed before sorting. For floors 12,
				// 0, 5 and 12 the sorted list is 5, 12, 12, which gives "5～12". A single floor of
				// 7 gives just "7".
				floorNoList.RemoveAll(val => val == 0);
				floorNoList.Sort();

				string floorStr = floorNoList[0].ToString();
				if( floorNoList.Count >1)
                {
					floorStr += "～" + floorNoList[floorNoList.Count-1];

				}

				// This overwrites the catalog description for Material items that have a monster
				// record. The unregistered check just below runs after it, so for an unregistered
				// item the floor text is replaced again.
				tItem.RItem.Description = floorStr + "階に出現する" + tItem.RMonster.MonsterNm + "から入手可能";
			}


			//ずかん未登録は詳細不明
			if (tItem.EItem_History == null || tItem.EItem_History.ItemCd == 0)
			{
				// The name and description are masked last, so an unregistered entry shows nothing
				// from the tag pass except its Tag.
				tItem.RItem.ItemNm = "？？？？？";
				tItem.RItem.Description = "詳細不明";
			}
		}




		//item,TITEMの表示
		ShowItemData_Common(8);
	}

	/// <summary>
	/// アイテムリストウィンドウ表示：モンスターずかん
	/// </summary>
	private void ShowItemData_ForMonsterLibrary(CommonFunction.SortKbnEnum sortKbn, CommonFunction.DisplayKbnEnum displayKbn)
	{
		// Starts the monster library coroutine, which lists every monster. It masks the dropped
		// item's name until the item is in the history, and masks the whole monster until the
		// player's highest floor reaches the monster's lowest floor.
		StartCoroutine(ShowItemData_ForMonsterLibrary_Routine(sortKbn, displayKbn));
	}
	private IEnumerator ShowItemData_ForMonsterLibrary_Routine(CommonFunction.SortKbnEnum sortKbn, CommonFunction.DisplayKbnEnum displayKbn)
	{

		yield return null;

		//多重実行防止処理
		while (isUpdating)
		{
			yield return null;
		}
		isUpdating = true;


		//初回：TITEM用変数の初期化・表示
		ClearItems();

		//ソートの設定
		objItemListControls.SortMode = sortKbn;
		objItemListControls.DisplayMode = displayKbn;
		SetSortModeText(sortKbn);
		SetDispModeText(displayKbn);

		//ウィンドウ：初回表示調整
		objItemListControls.objDetail_Description.SetActive(true);

		//ウィンドウ：表示タイトルの変更
		objItemListControls.txtTitle.text = "モンスターずかん";


		List<RMONSTER> getItems = myDBManager.SelectRMonsterList();

		//対象外
		if (getItems == null
			|| getItems.Count == 0)
		{
			isUpdating = false;
			objSubWindow_ItemList.SetActive(true);
			objCommonControls.objDataLoading.SetActive(false);
			yield break;
		}

		//EITEM,TITEMに格納変換する

		ExtractToTItems(getItems);


		if( objItemListControls.TItems == null
			|| objItemListControls.TItems.Count == 0)
        {
			isUpdating = false;
			objSubWindow_ItemList.SetActive(true);
			objCommonControls.objDataLoading.SetActive(false);
			yield break;
		}

		//到達した階層から、未到達モンスターをマスク

		//モンスターデータをチェック

		List<EITEM_HISTORY> his = myDBManager.SelectEItemHistoryList(string.Empty);
		// A null history is replaced by an empty list, so the Find call below simply returns null
		// for every item.
		if (his == null) { his = new List<EITEM_HISTORY>(); }

		// Every TItem is assumed to carry RMonster from the monster extraction; RItem can be null
		// and is checked separately.
		for ( int i = 0; i < objItemListControls.TItems.Count; i++)
		{
			TITEM tItem = objItemListControls.TItems[i];

			List<int> floorNoList = new List<int>();
			floorNoList.Add(tItem.RMonster.FloorNo1);
			floorNoList.Add(tItem.RMonster.FloorNo2);
			floorNoList.Add(tItem.RMonster.FloorNo3);
			floorNoList.Add(tItem.RMonster.FloorNo4);

			floorNoList.RemoveAll(val => val == 0);
			floorNoList.Sort();

			string floorStr = floorNoList[0].ToString();
			if (floorNoList.Count > 1)
			{
				floorStr += "～" + floorNoList[floorNoList.Count - 1];
			}

			if (tItem.RItem != null)
            {
				//入手履歴に存在していない場合
				EITEM_HISTORY eh = his.Find(val => val.ItemCd == tItem.RItem.ItemCd);
				// When the dropped item has no history entry, its name is masked here. The
				// description and Tag are built after this, so they carry the masked name as well.
				if( eh == null)
                {
					tItem.RItem.ItemNm = "？？？？？";
				}


				tItem.RItem.Description = floorStr + "階に出現";
				tItem.RItem.Description += " / " + tItem.RItem.ItemNm + "をドロップ";

				tItem.Tag = tItem.RItem.ItemNm + "をドロップ";

			}

			//最短出現フロアまで到達していない場合は、全て伏せ字
			int minFloor = floorNoList[0];
			// The monster is hidden when the player's highest floor is lower than the monster's
			// lowest floor. For example, with MaxFloorNo 4 and floors 5 to 12 the monster is
			// hidden; with MaxFloorNo 5 it is shown. A hidden monster has its name and Tag masked,
			// and its ItemSeq is set to -1.
			if( myStatus.MaxFloorNo < minFloor)
            {
				tItem.RMonster.MonsterNm = "？？？？？";
				tItem.Tag = "ー";

				tItem.ItemSeq = -1;

				if (tItem.RItem != null)
				{
					tItem.RItem.Description = "詳細不明";
				}
			}
		}


		//item,TITEMの表示
		ShowItemData_Common(8);
	}





	/// <summary>
	/// アイテムリストウィンドウ表示：売店
	/// </summary>
	private void ShowItemData_ForRoten(CommonFunction.SortKbnEnum sortKbn, CommonFunction.DisplayKbnEnum displayKbn)
	{
		// Starts the sale-space routine, which lists sellable Material and Kaseki items for the
		// space selected by the current Roten mode.
		StartCoroutine(ShowItemData_ForRoten_Routine(sortKbn, displayKbn));
	}
	private IEnumerator ShowItemData_ForRoten_Routine(CommonFunction.SortKbnEnum sortKbn, CommonFunction.DisplayKbnEnum displayKbn)
	{

		yield return null;

		//多重実行防止処理
		while (isUpdating)
		{
			yield return null;
		}
		isUpdating = true;


		//初回：TITEM用変数の初期化・表示
		ClearItems();


		//販売可能なスペース番号か調べる
		int saleKbn = CommonFunction.GetSaleKbn(nowItemListWindowMode);
		// A sale category of 0 means the current mode maps to no sale space. The routine then
		// exits before any sort settings, title or query.
		if(saleKbn == 0)
        {
			isUpdating = false;
			objSubWindow_ItemList.SetActive(true);
			objCommonControls.objDataLoading.SetActive(false);
			yield break;
		}
		
		//ソートの設定
		objItemListControls.SortMode = sortKbn;
		objItemListControls.DisplayMode = displayKbn;
		SetSortModeText(sortKbn);
		SetDispModeText(displayKbn);

		//ウィンドウ：初回表示調整
		objItemListControls.objDetail_Description.SetActive(true);

		//ソートボタン
		objItemListControls.objButton_Order.SetActive(true);
		//表示切り替えボタン
		objItemListControls.objButton_Display.SetActive(true);

		//スロット選択状態の表示
		objItemListControls.objPos_Roten.SetActive(true);

		int spaceNo = 0;
		// Maps Roten_1 to Roten_6 to space numbers 1 to 6 for the title. Any other mode would
		// leave the number at 0, but the saleKbn check above has already filtered such modes out.
		if( nowItemListWindowMode == CommonFunction.ItemListWindowMode.Roten_1)
        {
			spaceNo = 1;
        }
		if(nowItemListWindowMode == CommonFunction.ItemListWindowMode.Roten_2)
        {
			spaceNo = 2;
        }
		if (nowItemListWindowMode == CommonFunction.ItemListWindowMode.Roten_3)
		{
			spaceNo = 3;
		}
		if (nowItemListWindowMode == CommonFunction.ItemListWindowMode.Roten_4)
		{
			spaceNo = 4;
		}
		if (nowItemListWindowMode == CommonFunction.ItemListWindowMode.Roten_5)
		{
			spaceNo = 5;
		}
		if (nowItemListWindowMode == CommonFunction.ItemListWindowMode.Roten_6)
		{
			spaceNo = 6;
		}
		objItemListControls.txtTitle.text = "販売スペース" + spaceNo.ToString() + "\r\n商品選択";


		//素材＋装備アイテムを対象とする

		List<RITEM> getItems = myDBManager.SelectRItemList(
			" where ItemKbn = " + ((int)CommonFunction.ItemKbnEnum.Material).ToString() 
			+ " or ItemKbn = " + ((int)CommonFunction.ItemKbnEnum.Kaseki).ToString() + " "
			, "ItemNo,ItemKbn");

		//対象外
		if (getItems == null
			|| getItems.Count == 0)
		{
			isUpdating = false;
			objSubWindow_ItemList.SetActive(true);
			objCommonControls.objDataLoading.SetActive(false);
			yield break;
		}


		//販売価格は溢れた分を変換する

		for( int i =0; i < getItems.Count; i++)
        {
			// Each catalog price is rewritten through CommonFunction.GetPrice with the player's
			// price rate before extraction. The sale text below therefore reads the adjusted
			// RItem.Price.
			getItems[i].Price = CommonFunction.GetPrice(getItems[i].Price, myTStatus.PriceRate);
		}



		//EITEM,TITEMに格納変換する

		isFinishedExtractItem = false;
		StartCoroutine( ExtractToTItems(getItems));

		//抽出できるまで待機
		while (!isFinishedExtractItem)
		{
			yield return new WaitForSeconds(0.05f);
		}


		//他の販売スペースに登録済みのアイテムを除外する

		List<EITEM> saleList = myDBManager.SelectEItemSimpleList(" where SaleKbn <> 0 and SaleKbn <> " + saleKbn.ToString() + " ");

		if( saleList == null)
        {
			saleList = new List<EITEM>();
        }

		for ( int i= 0; i < objItemListControls.TItems.Count; i++)
        {
			if(objItemListControls.TItems[i].ItemList != null
				&& objItemListControls.TItems[i].ItemList.Count > 0
				&& objItemListControls.TItems[i].RItem != null )
            {
				// For an entry that is not selected and has exactly one held row, that row's SeqNo
				// is reduced by the SeqNo of the first matching row in another space. For example,
				// 5 held minus 2 elsewhere leaves 3. In every other case, each row with a nonzero
				// SaleKbn is removed, including rows listed in this space.
				if( !objItemListControls.TItems[i].IsSelectedItem
					&& objItemListControls.TItems[i].ItemList.Count == 1)
                {
					//選択状態ではなく、要素が１つの場合
					EITEM saleItem = saleList.Find(val => val.ItemCd == objItemListControls.TItems[i].RItem.ItemCd);
					if (saleItem != null)
					{
						objItemListControls.TItems[i].ItemList[0].SeqNo -= saleItem.SeqNo;
					}
				}
				else
                {
					objItemListControls.TItems[i].ItemList.RemoveAll(val => val.SaleKbn != 0);
				}
			}
        }

		//所持個数がなくなったデータを除外する

		objItemListControls.TItems.RemoveAll(val => val.HoldNum == 0);

		//売却価格テキストの修飾

		for( int i = 0; i < objItemListControls.TItems.Count; i++)
        {
			TITEM tItem = objItemListControls.TItems[i];

			switch( tItem.RItem.ItemKbn)
            {
				case (int)CommonFunction.ItemKbnEnum.Material:
					// "##,##0" adds thousands separators and always prints at least one digit. For
					// example, 12345 becomes "12,345" and 0 becomes "0". Categories other than
					// Material and Kaseki keep their catalog description.
					tItem.RItem.Description = "素材アイテム / " + tItem.RItem.Price.ToString("##,##0") + "オルで売れる";
					break;

				case (int)CommonFunction.ItemKbnEnum.Kaseki:
					tItem.RItem.Description = "装備アイテム / " + tItem.RItem.Price.ToString("##,##0") + "オルで売れる";
					break;
            }
        }


		//item,TITEMの表示
		ShowItemData_Common(6);
	}







	/// <summary>
	/// アイテムリストウィンドウ表示：錬金
	/// </summary>
	private void ShowItemData_ForRenkin(CommonFunction.SortKbnEnum sortKbn, CommonFunction.DisplayKbnEnum displayKbn)
	{
		// Starts the alchemy routine, which lists held Material, Syohi and Kaseki items as
		// candidate materials.
		StartCoroutine(ShowItemData_ForRenkin_Routine(sortKbn, displayKbn));
	}
	private IEnumerator ShowItemData_ForRenkin_Routine(CommonFunction.SortKbnEnum sortKbn, CommonFunction.DisplayKbnEnum displayKbn)
	{

		yield return null;

		//多重実行防止処理
		while (isUpdating)
		{
			yield return null;
		}
		isUpdating = true;


		//初回：TITEM用変数の初期化・表示
		ClearItems();

		//ソートの設定
		objItemListControls.SortMode = sortKbn;
		objItemListControls.DisplayMode = displayKbn;
		SetSortModeText(sortKbn);
		SetDispModeText(displayKbn);

		//ウィンドウ：初回表示調整

		//ソートボタン
		objItemListControls.objButton_Order.SetActive(true);
		//表示切り替えボタン
		objItemListControls.objButton_Display.SetActive(true);

		//ウィンドウ：初回表示調整
		objItemListControls.objDetail_Renkin.SetActive(true);

		objItemListControls.txtTitle.text = "錬金素材選択";

		//錬金情報ウィンドウ
		objItemListControls.txtRenkin_Title.text = "素材アイテムを選択してください";
		// The alchemy panel starts from fixed placeholder values. The decide button is shown but
		// cannot be pressed until UpdateRenkinWindow runs at the end of the routine, after the
		// list has been built.
		objItemListControls.txtRenkin_BaseCost.text = "0";
		objItemListControls.txtRenkin_Cost.text = "10";
		objItemListControls.txtRenkin_Result.text = "？？？？？";
		objItemListControls.txtRenkin_Rate.text = "0.0％";
		objItemListControls.btnRenkin_Decide.gameObject.SetActive(true);
		objItemListControls.btnRenkin_Decide.interactable = false;


		//素材＋錬金アイテムを対象とする

		List<RITEM> getItems = myDBManager.SelectRItemList(
			" where ItemKbn = " + ((int)CommonFunction.ItemKbnEnum.Material).ToString() 
			+ " or ItemKbn = " + ((int)CommonFunction.ItemKbnEnum.Syohi).ToString()
			+ " or ItemKbn = " + ((int)CommonFunction.ItemKbnEnum.Kaseki).ToString()
			, "ItemCd");

		//対象外
		if (getItems == null
			|| getItems.Count == 0)
		{
			isUpdating = false;
			objSubWindow_ItemList.SetActive(true);
			objCommonControls.objDataLoading.SetActive(false);
			yield break;
		}

		//EITEM,TITEMに格納変換する

		isFinishedExtractItem = false;
		StartCoroutine( ExtractToTItems( getItems));

		//抽出できるまで待機
		while (!isFinishedExtractItem)
		{
			yield return new WaitForSeconds(0.05f);
		}


		//販売しているアイテムを外す
		RemoveSalingItems();


		//所持個数がなくなったデータを除外する
		objItemListControls.TItems.RemoveAll(val => val.HoldNum <= 0);


		//item,TITEMの表示
		ShowItemData_Common(6);

		//錬金ウィンドウを更新する
		UpdateRenkinWindow();
	}



	/// <summary>
	/// アイテムリストウィンドウ表示：装備品
	/// </summary>
	private void ShowItemData_ForEquip(CommonFunction.SortKbnEnum sortKbn, CommonFunction.DisplayKbnEnum displayKbn)
	{
		// Reached only by the five Kaseki modes, which ShowItemListWindow sends here with date
		// sorting and the Kaseki display filter.
		StartCoroutine(ShowItemData_ForEquip_Routine(sortKbn, displayKbn));
	}




}
