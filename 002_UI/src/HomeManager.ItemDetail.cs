/*
 * Runs the home screen's item-list window: it fills the shared list objItemListControls.TItems for
 * the kaseki-slot and scenario-library modes, sorts and pages it into the pooled HomeItemObject
 * slots, fills the detail panel for the chosen entry, and routes the decide button to buying,
 * equipping or scenario playback. The list-building and purchase coroutines take turns through the
 * isUpdating flag: each waits while it is set, sets it, and clears it before returning. A list is
 * built in a fixed order: ClearItems, store the sort and display modes, query the database, fill
 * TItems, then ShowItemData_Common pages and sorts it. Time.timeScale is set to 0 while a decision
 * is handled and set back to 1 where the routines finish.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System;

public partial class HomeManager : ManagerBase
{
	#region "アイテムリスト関連"
	
	/// <summary>
	/// Kaseki
	/// </summary>
	/// <returns></returns>
	IEnumerator ShowItemData_ForEquip_Routine(CommonFunction.SortKbnEnum sortKbn, CommonFunction.DisplayKbnEnum displayKbn)
	{
		// Waits one frame, then keeps yielding while another list routine holds isUpdating, so two
		// routines never rebuild TItems at the same time.
		yield return null;
		
		while(isUpdating){yield return null;}
		isUpdating = true;
		
		// Window初期化
		ClearItems();
		
		// SortMode is read later by SortItems, which copies it onto every TITEM before sorting.
		objItemListControls.SortMode = sortKbn;
		
		SetSortModeText(sortKbn);
		
		objItemListControls.DisplayMode = displayKbn;
		
		SetDispModeText(displayKbn);
		
		// This is the panel that ShowItemDetailData fills with name and description text.
		objItemListControls.objDetail_Description.SetActive(true);
		
		// Turns the window mode into the slot number shown in the title, e.g. Kaseki_3 gives 3;
		// any mode outside Kaseki_1 to Kaseki_5 leaves 0.
		int spaceNo = 0;
		if(nowItemListWindowMode == CommonFunction.ItemListWindowMode.Kaseki_1){spaceNo = 1;}
		if(nowItemListWindowMode == CommonFunction.ItemListWindowMode.Kaseki_2){spaceNo = 2;}
		if(nowItemListWindowMode == CommonFunction.ItemListWindowMode.Kaseki_3){spaceNo = 3;}
		if(nowItemListWindowMode == CommonFunction.ItemListWindowMode.Kaseki_4){spaceNo = 4;}
		if(nowItemListWindowMode == CommonFunction.ItemListWindowMode.Kaseki_5){spaceNo = 5;}
		objItemListControls.txtTitle.text = "歌石スロット" + spaceNo.ToString() + "\r\n歌石選択";
		
		// 歌石一覧の取得
		List<RITEM> getItems = myDBManager.SelectRItemList(" where ItemKbn = " + ((int)CommonFunction.ItemKbnEnum.Kaseki).ToString() + " ", "ItemNo");
		// With no kaseki rows, the routine releases the lock, shows the empty window, hides the
		// loading indicator and stops without calling ShowItemData_Common.
		if(getItems == null || getItems.Count == 0)
		{
			isUpdating = false;
			objSubWindow_ItemList.SetActive(true);
			objCommonControls.objDataLoading.SetActive(false);
			yield break;
		}
		else
		{
			// The flag is reset before extraction starts, so a true value left over from an
			// earlier run cannot end the wait below at once; ExtractToTItems runs as its own
			// coroutine and sets the flag when TItems is filled.
			isFinishedExtractItem = false;
			StartCoroutine(ExtractToTItems(getItems));
			
			while(!isFinishedExtractItem)
			{
				// Polls for the extraction to finish every 0.05 seconds.
				yield return new WaitForSeconds(0.05f);
			}
		}
		
		// 削除対象のアイテムをItemListから削除
		RemoveSalingItems();
		
		// 重複表示を避けるため0のアイテムを削除
		objItemListControls.TItems.RemoveAll(
			delegate(TITEM val)
			{
				// Drops entries with a held count of zero or less, so only kaseki the player owns
				// are listed.
				return (val.HoldNum <= 0);
			}
		);
		
		// Eight entries per page; this call also sorts, shows page 1 and releases isUpdating.
		ShowItemData_Common(8);
	}

	
	/// <summary>
	/// Senario再生
	/// </summary>
	private void ShowItemData_ForSenarioLibrary(CommonFunction.SortKbnEnum sortKbn, CommonFunction.DisplayKbnEnum displayKbn)
	{
		// Plain method wrapper so callers that cannot start a coroutine themselves can open the
		// scenario library.
		StartCoroutine(ShowItemData_ForSenarioLibrary_Routine(sortKbn, displayKbn));
	}
	
	private IEnumerator ShowItemData_ForSenarioLibrary_Routine(CommonFunction.SortKbnEnum sortKbn, CommonFunction.DisplayKbnEnum displayKbn)
	{
		// Same one-frame delay and isUpdating wait as the kaseki list.
		yield return null;
		
		while(isUpdating){yield return null;}
		isUpdating = true;
		
		// Window初期化
		ClearItems();
		
		objItemListControls.SortMode = sortKbn;
		
		SetSortModeText(objItemListControls.SortMode);
		
		objItemListControls.DisplayMode = displayKbn;
		
		SetDispModeText(objItemListControls.DisplayMode);
		
		objItemListControls.objDetail_Description.SetActive(true);
		
		objItemListControls.txtTitle.text = "シナリオずかん";
		
		// シナリオ一覧の取得
		List<RSENARIO_LIST> getItems = myDBManager.SelectRSenario_ListList(" where (SenarioCd <= " + myStatus.MaxFloorNo.ToString() + ") or (" + myStatus.IsCleared + " = 1 and SenarioCd = 100)");
		if(getItems == null || getItems.Count == 0)
		{
			isUpdating = false;
			objSubWindow_ItemList.SetActive(true);
			yield break;
		}
		else
		{
			ExtractToTItems(getItems);
			// TItems is checked after extraction; an empty list ends the routine with the lock
			// released and the window shown empty.
			if(objItemListControls.TItems == null || objItemListControls.TItems.Count == 0)
			{
				isUpdating = false;
				objSubWindow_ItemList.SetActive(true);
				yield break;
			}
			else
			{
				ShowItemData_Common(8);
			}
		}
	}

	/// <summary>
	/// Finishes a list build: works out the page count, sorts, shows the first page, releases
	/// isUpdating and reveals the window with the loading indicator hidden.
	/// </summary>
	private void ShowItemData_Common(int itemCount)
	{
		objItemListControls.ItemCount = itemCount;
		// Page count is the whole part of count/perPage plus one; with 17 entries and 8 per page,
		// 17/8 = 2.125 gives 2, plus 1 is 3.
		objItemListControls.MaxPage = (int)((float)objItemListControls.TItems.Count / objItemListControls.ItemCount) + 1;
		// When the count divides evenly the extra page is taken back: 16 entries give 2+1 = 3,
		// then 2; 0 entries give 1, then 0.
		if((objItemListControls.TItems.Count % objItemListControls.ItemCount) == 0){objItemListControls.MaxPage--;}
		// An empty list skips sorting and paging but still releases the lock and shows the window.
		if(objItemListControls.TItems == null || objItemListControls.TItems.Count == 0)
		{
			isUpdating = false;
			objSubWindow_ItemList.SetActive(true);
			objCommonControls.objDataLoading.SetActive(false);
			return;
		}
		else
		{
			// Sorting comes before paging so page 1 holds the first entries in the chosen order.
			SortItems();
			ShowOnePageItems(1);
			isUpdating = false;
			objSubWindow_ItemList.SetActive(true);
			objCommonControls.objDataLoading.SetActive(false);
		}
	}
	
	/// <summary>
	/// Removes the highlight from every slot, blanks the name and description, then fills them by
	/// window mode; a mode not listed in the switch leaves both texts blank and the decide button
	/// as it was.
	/// </summary>
	public void ShowItemDetailData(TITEM rec)
	{
		UnSelectItems();
		
		objItemListControls.txtDetail_Name.text = string.Empty;
		objItemListControls.txtDetail_Desc.text = string.Empty;
		
		switch (nowItemListWindowMode)
		{
			case CommonFunction.ItemListWindowMode.BuyByOr:
				objItemListControls.txtDetail_Name.text = rec.RItem.ItemNm;
				objItemListControls.txtDetail_Desc.text = rec.RItem.Description;
				if(objItemListControls.btnDetail_Decide.gameObject.activeSelf == false){objItemListControls.btnDetail_Decide.gameObject.SetActive(true);}
				objItemListControls.btnDetail_Decide.interactable = true;
				break;
			case CommonFunction.ItemListWindowMode.BuyByApple:
				objItemListControls.txtDetail_Name.text = rec.RItem.ItemNm;
				objItemListControls.txtDetail_Desc.text = rec.RItem.Description;
				
				// For the ChangeOr item the stored description is a format string whose
				// placeholder receives the amount GetMoney derives from myStatus, written with
				// digit grouping, e.g. 12345 becomes "12,345".
				if(rec.ItemCd == ((int)CommonFunction.ItemCdEnum.ChangeOr))
				{
					long tmp = CommonFunction.GetMoney(myStatus);
					
					objItemListControls.txtDetail_Desc.text = string.Format(objItemListControls.txtDetail_Desc.text, tmp.ToString("##,##0"));
				}
				if(objItemListControls.btnDetail_Decide.gameObject.activeSelf == false){objItemListControls.btnDetail_Decide.gameObject.SetActive(true);}
				objItemListControls.btnDetail_Decide.interactable = true;
				break;
			case CommonFunction.ItemListWindowMode.ItemLibrary:
				objItemListControls.txtDetail_Name.text = rec.RItem.ItemNm;
				objItemListControls.txtDetail_Desc.text = rec.RItem.Description;
				// Library views are read-only, so the decide button is hidden and disabled.
				objItemListControls.btnDetail_Decide.gameObject.SetActive(false);
				objItemListControls.btnDetail_Decide.interactable = false;
				break;
			case CommonFunction.ItemListWindowMode.MonsterLibrary:
				// Monster entries take their name from RMonster; the description is filled only
				// when an RItem is attached and stays empty otherwise.
				objItemListControls.txtDetail_Name.text = rec.RMonster.MonsterNm;
				if(rec.RItem != null)
				{
				objItemListControls.txtDetail_Desc.text = rec.RItem.Description;
				}
				objItemListControls.btnDetail_Decide.gameObject.SetActive(false);
				objItemListControls.btnDetail_Decide.interactable = false;
				break;
			case CommonFunction.ItemListWindowMode.Roten_1:
			case CommonFunction.ItemListWindowMode.Roten_2:
			case CommonFunction.ItemListWindowMode.Roten_3:
			case CommonFunction.ItemListWindowMode.Roten_4:
			case CommonFunction.ItemListWindowMode.Roten_5:
			case CommonFunction.ItemListWindowMode.Roten_6:
				objItemListControls.txtDetail_Name.text = rec.RItem.ItemNm;
				objItemListControls.txtDetail_Desc.text = rec.RItem.Description;
				if(objItemListControls.btnDetail_Decide.gameObject.activeSelf == false){objItemListControls.btnDetail_Decide.gameObject.SetActive(true);}
				objItemListControls.btnDetail_Decide.interactable = true;
				
				// For a kaseki with at least one held instance, the first instance supplies the
				// ability text and rarity added to the name, and the description is replaced by
				// its sale price.
				if((rec.RItem.ItemKbn == ((int)CommonFunction.ItemKbnEnum.Kaseki)) && (rec.ItemList != null && rec.ItemList.Count > 0))
				{
					objItemListControls.txtDetail_Name.text += " (" + CommonFunction.GetAbilityString(rec.ItemList[0].AbilityKbn1, rec.ItemList[0].Ability1) + ")";
					objItemListControls.txtDetail_Name.text += CommonFunction.GetRarelityName(rec.ItemList[0].RareKbn);
					objItemListControls.txtDetail_Desc.text = "装備アイテム / " + CommonFunction.GetKasekiPrice(rec.ItemList[0]).ToString("##,##0") + "オルで売れる";
				}
				break;
			case CommonFunction.ItemListWindowMode.Kaseki_1:
			case CommonFunction.ItemListWindowMode.Kaseki_2:
			case CommonFunction.ItemListWindowMode.Kaseki_3:
			case CommonFunction.ItemListWindowMode.Kaseki_4:
			case CommonFunction.ItemListWindowMode.Kaseki_5:
				objItemListControls.txtDetail_Name.text = rec.RItem.ItemNm;
				objItemListControls.txtDetail_Desc.text = rec.RItem.Description;
				// Kaseki slot modes always activate the button, and both the description
				// replacement and rarity suffix again come from the first held instance.
				objItemListControls.btnDetail_Decide.gameObject.SetActive(true);
				objItemListControls.btnDetail_Decide.interactable = true;
				
				if((rec.RItem.ItemKbn == ((int)CommonFunction.ItemKbnEnum.Kaseki)) && (rec.ItemList != null && rec.ItemList.Count > 0))
				{
					objItemListControls.txtDetail_Name.text += CommonFunction.GetRarelityName(rec.ItemList[0].RareKbn);
					objItemListControls.txtDetail_Desc.text = "せいのう：" + CommonFunction.GetAbilityString(rec.ItemList[0].AbilityKbn1, rec.ItemList[0].Ability1);
				}
				break;
			case CommonFunction.ItemListWindowMode.BuyApple:
				objItemListControls.txtDetail_Name.text = rec.RItem.ItemNm;
				objItemListControls.txtDetail_Desc.text = rec.RItem.Description;
				if(objItemListControls.btnDetail_Decide.gameObject.activeSelf == false){objItemListControls.btnDetail_Decide.gameObject.SetActive(true);}
				objItemListControls.btnDetail_Decide.interactable = true;
				break;
			case CommonFunction.ItemListWindowMode.SenarioLibrary:
				// Scenario code 1 is labelled as the opening; any other code is labelled as the
				// clear scenario of floor code minus one, e.g. code 5 gives floor 4.
				if(rec.RSenario_List.SenarioCd == 1)
				{
					objItemListControls.txtDetail_Name.text = "オープニングシナリオ";
					objItemListControls.txtDetail_Desc.text = "シナリオタイトル：" + rec.RSenario_List.SenarioNm;
				}
				else
				{
					objItemListControls.txtDetail_Name.text = (rec.RSenario_List.SenarioCd - 1).ToString() + "階クリアシナリオ";
					objItemListControls.txtDetail_Desc.text = "シナリオタイトル：" + rec.RSenario_List.SenarioNm;
				}
				if(objItemListControls.btnDetail_Decide.gameObject.activeSelf == false){objItemListControls.btnDetail_Decide.gameObject.SetActive(true);}
				objItemListControls.btnDetail_Decide.interactable = true;
				break;
		}
	}
	
	/// <summary>
	/// Only the apple-purchase mode lets outside code toggle the decide button; calls in any other
	/// mode are ignored.
	/// </summary>
	public void SetDecideButtonEnabled(bool setBool)
	{
		if(nowItemListWindowMode != CommonFunction.ItemListWindowMode.BuyByApple){return;}
		
		objItemListControls.btnDetail_Decide.interactable = setBool;
	}
	
	/// <summary>
	/// Clears the selection state on every pooled slot, whether shown or not.
	/// </summary>
	private void UnSelectItems()
	{
		for(int i = 0; i < objItemListControls.objItems.Count; i++)
		{
			objItemListControls.objItems[i].UnSelect();
		}
	}
	
	/// <summary>
	/// Handles the decide button: pauses game time, then checks the selection and cost for the
	/// current mode and either shows a message, opens a confirmation window, or starts the routine
	/// that does the work.
	/// </summary>
	public void OnItemShop_DescriptionDecideButton_Clicked()
	{
		Time.timeScale = 0.0f;
		
		// Sums selected quantity times price over all TItems with an RItem, e.g. 3 × 100 plus 1 ×
		// 250 gives 550; only the BuyByOr branch uses this total, and BuyByApple replaces it.
		long totalCost = 0;
		for(int i = 0; i < objItemListControls.TItems.Count; i++)
		{
			TITEM temp = objItemListControls.TItems[i];
			if(temp.SelCount > 0 && temp.RItem != null)
			{
				totalCost += temp.SelCount * temp.RItem.Price;
			}
		}
		
		switch (nowItemListWindowMode)
		{
			case CommonFunction.ItemListWindowMode.BuyByOr:
				// A total of zero means no item has a quantity selected.
				if(totalCost <= 0)
				{
					PlaySE(CommonFunction.EffectNo.button, (int)CommonFunction.ItemCategory.NA_0);
					ShowConfirmWindow("アイテムを選択してください。");
					return;
				}
				if(myStatus.Money < totalCost)
				{
					PlaySE(CommonFunction.EffectNo.button, (int)CommonFunction.ItemCategory.NA_0);
					ShowConfirmWindow("オルが足りません。\r\n購入金額:" + totalCost.ToString("##,##0") + "オル");
					return;
				}
				// IsBusy is set before the confirmation opens; the purchase itself is made by
				// BuyOrItems, which works out the total again.
				CommonManager.IsBusy = true;
				PlaySE(CommonFunction.EffectNo.button, (int)CommonFunction.ItemCategory.NA_0);
				ShowConfirmWindow(CommonFunction.ConfirmMode.BuyByOr, totalCost.ToString("##,##0") + "オル");
				break;
			case CommonFunction.ItemListWindowMode.BuyByApple:
				// Takes the active slot's entry; if several slots are active, the last one in the
				// pool wins.
				TITEM recByApple = null;
				for(int i = 0; i < objItemListControls.objItems.Count; i++)
				{
					if(objItemListControls.objItems[i].IsActive){recByApple = objItemListControls.objItems[i].TItem;}
				}
				if(recByApple == null)
				{
					PlaySE(CommonFunction.EffectNo.button, (int)CommonFunction.ItemCategory.NA_0);
					ShowConfirmWindow("アイテムを選択してください。");
					return;
				}
				
				// 合計金額の算出
				totalCost = recByApple.RItem.Price;
				
				if(myStatus.Apple < totalCost)
				{
					PlaySE(CommonFunction.EffectNo.button, (int)CommonFunction.ItemCategory.NA_0);
					ShowConfirmWindow("魔法のリンゴが足りません。\r\n必要個数:" + totalCost.ToString("##,##0") + "コ");
					return;
				}
				CommonManager.IsBusy = true;
				PlaySE(CommonFunction.EffectNo.button, (int)CommonFunction.ItemCategory.NA_0);
				ShowConfirmWindow(CommonFunction.ConfirmMode.BuyByApple, totalCost.ToString("##,##0") + "コ");
				break;
			case CommonFunction.ItemListWindowMode.Roten_1:
			case CommonFunction.ItemListWindowMode.Roten_2:
			case CommonFunction.ItemListWindowMode.Roten_3:
			case CommonFunction.ItemListWindowMode.Roten_4:
			case CommonFunction.ItemListWindowMode.Roten_5:
			case CommonFunction.ItemListWindowMode.Roten_6:
				for(int i = 0; i < objItemListControls.objItems.Count; i++)
				{
					// Any active slot whose entry has no quantity chosen blocks the stall update;
					// otherwise SetRotenItem receives the current mode.
					if(objItemListControls.objItems[i].IsActive && objItemListControls.objItems[i].TItem.SelCount == 0)
					{
						PlaySE(CommonFunction.EffectNo.button, (int)CommonFunction.ItemCategory.NA_0);
						ShowConfirmWindow("アイテムを選択してください。");
						return;
					}
				}
				StartCoroutine(SetRotenItem(nowItemListWindowMode));
				break;
			case CommonFunction.ItemListWindowMode.Kaseki_1:
			case CommonFunction.ItemListWindowMode.Kaseki_2:
			case CommonFunction.ItemListWindowMode.Kaseki_3:
			case CommonFunction.ItemListWindowMode.Kaseki_4:
			case CommonFunction.ItemListWindowMode.Kaseki_5:
				// Kaseki slot modes go straight to EquipKaseki without a confirmation window.
				StartCoroutine(EquipKaseki());
				break;
			case CommonFunction.ItemListWindowMode.BuyApple:
				StartCoroutine(BuyApple());
				break;
			case CommonFunction.ItemListWindowMode.SenarioLibrary:
				PlaySE(CommonFunction.EffectNo.button, (int)CommonFunction.ItemCategory.Zakka);
				// Scenario playback is refused while the current target monster is a door.
				if((targetMonster != null) && (targetMonster.IsDoor == true))
				{
					ShowConfirmWindow("ドアに挑戦中の時は、\r\nシナリオを見れません。");
					return;
				}
				TITEM recSenario = null;
				for(int i = 0; i < objItemListControls.objItems.Count; i++)
				{
					if(objItemListControls.objItems[i].IsActive){recSenario = objItemListControls.objItems[i].TItem;}
				}
				if(recSenario == null)
				{
					PlaySE(CommonFunction.EffectNo.button, (int)CommonFunction.ItemCategory.NA_0);
					ShowConfirmWindow("シナリオを選択してください。");
					return;
				}
				// Game time is set back to normal before BeginTalk plays the chosen scenario.
				Time.timeScale = 1.0f;
				BeginTalk(recSenario.RSenario_List.SenarioCd, true);
				break;
		}
	}
	
	/// <summary>
	/// Buys the selected quantities with money: creates one item record per unit bought, records
	/// one history row per item code bought, resets the quantities, saves everything, deducts the
	/// money and refreshes the views.
	/// </summary>
	IEnumerator BuyOrItems()
	{
		while(isUpdating){yield return null;}
		isUpdating = true;
		
		long totalCost = 0;
		for(int i = 0; i < objItemListControls.TItems.Count; i++)
		{
			TITEM temp = objItemListControls.TItems[i];
			if(temp.SelCount > 0)
			{
				totalCost += temp.SelCount * temp.RItem.Price;
			}
		}
		List<EITEM> recs = new List<EITEM>();
		List<EITEM_HISTORY> his = new List<EITEM_HISTORY>();
		for(int i = 0; i < objItemListControls.TItems.Count; i++)
		{
			TITEM temp = objItemListControls.TItems[i];
			// Item numbers are consecutive from the next free one for that item code, e.g. a base
			// of 40 with quantity 3 gives 40, 41 and 42.
			long newSeqNo = CommonFunction.GetNewSeqNo(myDBManager, temp.RItem.ItemCd);
			for(int j = 0; j < temp.SelCount; j++)
			{
				EITEM rec = CommonFunction.CreateInitializedEITEM();
				rec.ItemCd = temp.RItem.ItemCd;
				rec.SeqNo = newSeqNo + j;
				rec.RareKbn = (int)CommonFunction.RareKbnEnum.Normal;
				rec.AbilityKbn1 = temp.RItem.AbilityKbn;
				rec.Ability1 = temp.RItem.Ability;
				// The acquisition time is stored as a yyyyMMddHHmmss number, a 14-digit value.
				rec.GetDateTime = CommonFunction.ToLong(DateTime.Now.ToString("yyyyMMddHHmmss"));
				recs.Add(rec);
			}
			if(temp.SelCount > 0)
			{
				EITEM_HISTORY eh = new EITEM_HISTORY();
				eh.ItemCd = temp.RItem.ItemCd;
				his.Add(eh);
			}
			// Quantities go back to zero so the next purchase starts from an empty selection.
			temp.SelCount = 0;
		}
		// Database writes and the money deduction happen only when at least one unit was bought;
		// the view refresh and lock release below run either way.
		if(recs.Count > 0)
		{
			myDBManager.InsertAll<EITEM>(recs);
			if(his != null && his.Count > 0)
			{
				foreach(EITEM_HISTORY tempHis in his)
				{
					myDBManager.UpdateRecord(tempHis);
				}
			}
			myStatus.Money -= totalCost;
			myDBManager.UpdateRecord(myStatus);
		}
		UpdateItemListView(recs);
		SetStatusItemList();
		RecalcStatus();
		ChangedMoney();
		objConfirmControls.objMain.SetActive(false);
		CommonManager.IsBusy = false;
		Time.timeScale = 1.0f;
		isUpdating = false;
		PlaySE(CommonFunction.EffectNo.prize, (int)CommonFunction.ItemCategory.NA_0);
	}
	
	/// <summary>
	/// Completes an apple purchase for the active slot: ChangeOr adds money and creates no item
	/// record, DelAd creates the item and turns advert skipping on, any other code just creates the
	/// item; apples equal to the price are then deducted and the status saved.
	/// </summary>
	IEnumerator BuyAppleItems()
	{
		while(isUpdating){yield return null;}
		isUpdating = true;
		
		TITEM rec = null;
		for(int i = 0; i < objItemListControls.objItems.Count; i++)
		{
			if(objItemListControls.objItems[i].IsActive){rec = objItemListControls.objItems[i].TItem;}
		}
		if(rec == null)
		{
			isUpdating = false;
			ShowConfirmWindow("購入に失敗しました。");
		}
		else
		{
			EITEM item = null;
			
			long totalCost = rec.RItem.Price;
			
			switch(rec.ItemCd)
			{
			case (int)CommonFunction.ItemCdEnum.ChangeOr:
				myStatus.Money += CommonFunction.GetMoney(myStatus);
				break;
			case (int)CommonFunction.ItemCdEnum.DelAd:
				item = CommonFunction.CreateInitializedEITEM();
				item.ItemCd = rec.RItem.ItemCd;
				myStatus.IsSkipAd = 1;
				// Sets the shared flag that the banner is to be destroyed, next to storing
				// IsSkipAd in the player's status.
				CommonManager.IsDestroyBanner = true;
				break;
			default:
				item = CommonFunction.CreateInitializedEITEM();
				item.ItemCd = rec.RItem.ItemCd;
				break;
			}

			if(item != null)
			{
				// Each created item gets the next free number for its code, normal rarity, the
				// ability values of its master record and the current time.
				item.SeqNo = CommonFunction.GetNewSeqNo(myDBManager, item.ItemCd);
				item.RareKbn = (int)CommonFunction.RareKbnEnum.Normal;
				item.AbilityKbn1 = rec.RItem.AbilityKbn;
				item.Ability1 = rec.RItem.Ability;
				item.GetDateTime = CommonFunction.ToLong(DateTime.Now.ToString("yyyyMMddHHmmss"));
				myDBManager.UpdateRecord(item);
				UpdateItemListView(item);
			}
			
			if(item != null)
			{
				switch(item.ItemCd)
				{
				case (int)CommonFunction.ItemCdEnum.KasekiSlot1:
					// Slot and stall unlock items OR their bit into KasekiKbn or SalesKbn, so bits
					// already set stay set and a repeat purchase changes nothing.
					myStatus.KasekiKbn = myStatus.KasekiKbn | ((int)CommonFunction.KasekiRoomAny.Top);
					break;
				case (int)CommonFunction.ItemCdEnum.KasekiSlot2:
					myStatus.KasekiKbn = myStatus.KasekiKbn | ((int)CommonFunction.KasekiRoomAny.Center);
					break;
				case (int)CommonFunction.ItemCdEnum.RotenWaku1:
					myStatus.SalesKbn = myStatus.SalesKbn | ((int)CommonFunction.SaleKbn.No05);
					break;
				case (int)CommonFunction.ItemCdEnum.RotenWaku2:
					myStatus.SalesKbn = myStatus.SalesKbn | ((int)CommonFunction.SaleKbn.No06);
					break;
				}
			}
			
			// The apple price is deducted on every branch, ChangeOr included.
			myStatus.Apple -= totalCost;
			myDBManager.UpdateRecord(myStatus);
			SetStatusItemList();
			RecalcStatus();
			ChangedMoney();
			objConfirmControls.objMain.SetActive(false);
			CommonManager.IsBusy = false;
			Time.timeScale = 1.0f;
			isUpdating = false;
			PlaySE(CommonFunction.EffectNo.prize, (int)CommonFunction.ItemCategory.NA_0);
		}
	}

	/// <summary>
	/// Puts the selected kaseki into the slot for the current mode: Kaseki_1 is Left, Kaseki_2
	/// Bottom, Kaseki_3 Right, Kaseki_4 Top and Kaseki_5 Center.
	/// </summary>
	IEnumerator EquipKaseki()
	{
		while(isUpdating){yield return null;}
		isUpdating = true;
		
		CommonManager.IsBusy = true;
		Time.timeScale = 0.0f;

		#region "歌石の位置を設定"
		TITEM rec = null;
		for(int i = 0; i < objItemListControls.objItems.Count; i++)
		{
			if(objItemListControls.objItems[i].IsActive){rec = objItemListControls.objItems[i].TItem;}
		}
		int kasekiKbn = 0;
		switch(nowItemListWindowMode)
		{
			case CommonFunction.ItemListWindowMode.Kaseki_1:
				kasekiKbn = (int)CommonFunction.KasekiRoomAny.Left;
				break;
			case CommonFunction.ItemListWindowMode.Kaseki_2:
				kasekiKbn = (int)CommonFunction.KasekiRoomAny.Bottom;
				break;
			case CommonFunction.ItemListWindowMode.Kaseki_3:
				kasekiKbn = (int)CommonFunction.KasekiRoomAny.Right;
				break;
			case CommonFunction.ItemListWindowMode.Kaseki_4:
				kasekiKbn = (int)CommonFunction.KasekiRoomAny.Top;
				break;
			case CommonFunction.ItemListWindowMode.Kaseki_5:
				kasekiKbn = (int)CommonFunction.KasekiRoomAny.Center;
				break;
		}
		// A slot value of 0 means the mode is not a kaseki slot; with no selection, no slot or no
		// held instance the routine shows a message and releases the lock, busy flag and time
		// scale.
		if(rec == null || kasekiKbn == 0 || rec.ItemList == null || rec.ItemList.Count == 0)
		{
			PlaySE(CommonFunction.EffectNo.button, (int)CommonFunction.ItemCategory.NA_0);
			ShowConfirmWindow("歌石が選択されていません。");
			CommonManager.IsBusy = false;
			Time.timeScale = 1.0f;
			isUpdating = false;
			yield break;
		}
		#endregion
		
		#region "所持している歌石の情報"
		EITEM selItem = rec.ItemList[0];
		// If the first held instance already sits in that slot, the window is simply closed with
		// nothing saved.
		if(selItem.KasekiKbn == kasekiKbn)
		{
			CommonManager.IsBusy = false;
			Time.timeScale = 1.0f;
			isUpdating = false;
			PlaySE(CommonFunction.EffectNo.shop, (int)CommonFunction.ItemCategory.NA_0);
			CloseItemListWindow();
			yield break;
		}
		#endregion
		
		List<EITEM> eqList = myTChara.KasekiList;
		if(eqList == null){eqList = new List<EITEM>();}
		
		// Finds the kaseki now in the target slot; one with item code 0 counts as an empty slot.
		// An occupant is moved out, with KasekiKbn set to 0, before the new one is written, so one
		// slot never holds two kaseki.
		EITEM alItem = eqList.Find(delegate (EITEM val) { return val.KasekiKbn == kasekiKbn; });
		if(alItem == null || alItem.ItemCd == 0){alItem = null;}
		if(alItem != null)
		{
			alItem.KasekiKbn = 0;
			myDBManager.UpdateRecordNaked(alItem);
		}
		selItem.KasekiKbn = kasekiKbn;
		myDBManager.UpdateRecordNaked(selItem);

		// The equipped list is read back from the database: every item with a non-zero slot,
		// ordered by item number.
		myTChara.KasekiList = myDBManager.SelectEItemList(" where KasekiKbn <> 0 ", "SeqNo");
		
		// The home display is rebuilt and the kaseki display refreshed so the new slot shows
		// before the window closes.
		ClearMyHomeData();
		ShowMyHomeData();
		StartCoroutine(ShowKasekiDataRoutine(true));
		
		CommonManager.IsBusy = false;
		Time.timeScale = 1.0f;
		isUpdating = false;
		PlaySE(CommonFunction.EffectNo.shop, (int)CommonFunction.ItemCategory.NA_0);
		
		CloseItemListWindow();
	}

	/// <summary>
	/// Passes a real-money apple purchase to HomePurchaserManager by item code; a code with no
	/// matching case makes no purchase. The lock, busy flag and time scale are released as soon as
	/// the call is made.
	/// </summary>
	IEnumerator BuyApple()
	{
		while(isUpdating){yield return null;}
		isUpdating = true;
		
		CommonManager.IsBusy = true;
		Time.timeScale = 0.0f;
		
		TITEM rec = null;
		for(int i = 0; i < objItemListControls.objItems.Count; i++)
		{
			if(objItemListControls.objItems[i].IsActive){rec = objItemListControls.objItems[i].TItem;}
		}
		if(rec == null || rec.ItemCd == 0)
		{
			isUpdating = false;
			CommonManager.IsBusy = false;
			ShowConfirmWindow("アイテムが選択されていません。");
			yield break;
		}
		else
		{
			HomePurchaserManager pManager = HomePurchaserManager.GetInstance();
			if(pManager == null)
			{
				isUpdating = false;
				CommonManager.IsBusy = false;
				ShowConfirmWindow("購入準備が整っていません。\r\n再度時間置いてお試し下さい。");
				yield break;
			}
			switch(rec.ItemCd)
			{
			case (int)CommonFunction.ItemCdEnum.Apple100:pManager.BuyItem_Apple100();break;
			case (int)CommonFunction.ItemCdEnum.Apple525:pManager.BuyItem_Apple550();break;
			case (int)CommonFunction.ItemCdEnum.Apple1100:pManager.BuyItem_Apple1100();break;
			case (int)CommonFunction.ItemCdEnum.Apple3450:pManager.BuyItem_Apple3300();break;
			case (int)CommonFunction.ItemCdEnum.Apple6000:pManager.BuyItem_Apple5500();break;
			}
		}
		isUpdating = false;
		CommonManager.IsBusy = false;
		Time.timeScale = 1.0f;
	}
	
	/// <summary>
	/// Wraps a single new record in a list for the list overload.
	/// </summary>
	private void UpdateItemListView(EITEM rec)
	{
		List<EITEM> recs = new List<EITEM>();
		recs.Add(rec);
		UpdateItemListView(recs);
	}

	private void UpdateItemListView(List<EITEM> recs)
	{
		// The list is refreshed only in the MyHome and ItemShop action modes, and only when TItems
		// has entries.
		if(CommonManager.NowActionMode != CommonFunction.ActionMode.MyHome && CommonManager.NowActionMode != CommonFunction.ActionMode.ItemShop){return;}
		
		if(objItemListControls.TItems == null || objItemListControls.TItems.Count == 0){return;}
		
		for(int i = 0; i < objItemListControls.TItems.Count; i++)
		{
			TITEM temp = objItemListControls.TItems[i];
			// Each entry receives the new records FindEITEM matches to its item code, and every
			// slot then redraws its data.
			List<EITEM> eis = FindEITEM(temp.ItemCd, recs);
			temp.ItemList.AddRange(eis);
		}
		for(int j = 0; j < objItemListControls.objItems.Count; j++)
		{
			objItemListControls.objItems[j].ReShowData();
		}
	}

	/// <summary>
	/// Copies the window's SortMode onto every entry before List.Sort, which orders them by TITEM's
	/// own comparison.
	/// </summary>
	private void SortItems()
	{
		foreach(TITEM rec in objItemListControls.TItems)
		{
			rec.sortKbn = objItemListControls.SortMode;
		}
		objItemListControls.TItems.Sort();
	}
	/// <summary>
	/// Shows one page: hides every slot, stores the page number, writes the "page/max" label and
	/// places each entry from GetDisplayItem into the first slot whose GameObject is inactive;
	/// entries with no free slot are skipped.
	/// </summary>
	private void ShowOnePageItems(int pageNum)
	{
		ClearItems();
		objItemListControls.NowPage = pageNum;
		if(objItemListControls.NowPage == 0){objItemListControls.NowPage = 0;}
		
		objItemListControls.txtPage.text = string.Format("{0}/{1}",objItemListControls.NowPage,objItemListControls.MaxPage);
		
		List<TITEM> items = GetDisplayItem();
		
		if(items == null || items.Count == 0){return;}
		
		for(int i = 0; i < items.Count; i++)
		{
			HomeItemObject hio = null;
			for(int j = 0; j < objItemListControls.objItems.Count; j++)
			{
				if(!objItemListControls.objItems[j].gameObject.activeSelf)
				{
					hio = objItemListControls.objItems[j];
					break;
				}
			}
			if(hio != null)
			{
				hio.SetMode(nowItemListWindowMode);
				switch(nowItemListWindowMode)
				{
				case CommonFunction.ItemListWindowMode.BuyByOr:
				case CommonFunction.ItemListWindowMode.BuyByApple:
				case CommonFunction.ItemListWindowMode.BuyApple:
					// Shop modes pass 999 as the limit for each slot; all other modes pass the
					// player's SaleCount.
					hio.ShowData(items[i], 999);
					break;
				default:
					hio.ShowData(items[i], myTStatus.SaleCount);
					break;
				}
				
				// Monster library icons come from the monster sprite folder and all other icons
				// from the item folder, loaded asynchronously into the slot's image.
				if(nowItemListWindowMode == CommonFunction.ItemListWindowMode.MonsterLibrary)
				{
					StartCoroutine(CommonFunction.LoadSpriteToImageAsync(hio.imgIcon, "monster/img_monster_" + hio.GetIconNo() + "_x16", null));
				}
				else
				{
					StartCoroutine(CommonFunction.LoadSpriteToImageAsync(hio.imgIcon, "icon/img_item_" + hio.GetIconNo() + "_x16", null));
				}
				
				if(nowItemListWindowMode == CommonFunction.ItemListWindowMode.BuyByOr
					|| nowItemListWindowMode == CommonFunction.ItemListWindowMode.BuyByApple
					|| nowItemListWindowMode == CommonFunction.ItemListWindowMode.ItemLibrary
					|| nowItemListWindowMode == CommonFunction.ItemListWindowMode.MonsterLibrary
					|| nowItemListWindowMode == CommonFunction.ItemListWindowMode.Roten_1
					|| nowItemListWindowMode == CommonFunction.ItemListWindowMode.Roten_2
					|| nowItemListWindowMode == CommonFunction.ItemListWindowMode.Roten_3
					|| nowItemListWindowMode == CommonFunction.ItemListWindowMode.Roten_4
					|| nowItemListWindowMode == CommonFunction.ItemListWindowMode.Roten_5
					|| nowItemListWindowMode == CommonFunction.ItemListWindowMode.Roten_6
					|| nowItemListWindowMode == CommonFunction.ItemListWindowMode.Renkin
					|| nowItemListWindowMode == CommonFunction.ItemListWindowMode.Kaseki_1
					|| nowItemListWindowMode == CommonFunction.ItemListWindowMode.Kaseki_2
					|| nowItemListWindowMode == CommonFunction.ItemListWindowMode.Kaseki_3
					|| nowItemListWindowMode == CommonFunction.ItemListWindowMode.Kaseki_4
					|| nowItemListWindowMode == CommonFunction.ItemListWindowMode.Kaseki_5
					|| nowItemListWindowMode == CommonFunction.ItemListWindowMode.BuyApple
					|| nowItemListWindowMode == CommonFunction.ItemListWindowMode.SenarioLibrary)
				{
					// In the listed modes the first entry on the page is selected automatically.
					if(i == 0)
					{
						hio.Select();
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Resets the whole window to its defaults: hides optional panels and buttons, blanks every
	/// text, zeroes the page counters, sets sort by acquisition time and show-all display, and
	/// starts a new empty TItems list.
	/// </summary>
	private void ClearItemListWindow()
	{
		objItemListControls.objButton_Order.SetActive(false);
		objItemListControls.objButton_Display.SetActive(false);
		objItemListControls.objDetail_Renkin.SetActive(false);
		objItemListControls.objDetail_Description.SetActive(false);
		objItemListControls.txtDetail_Name.text = string.Empty;
		objItemListControls.txtDetail_Desc.text = string.Empty;
		objItemListControls.btnDetail_Decide.gameObject.SetActive(false);
		objItemListControls.objPos_Roten.SetActive(false);
		objItemListControls.txtTitle.text = string.Empty;
		objItemListControls.txtPage.text = string.Empty;
		objItemListControls.NowPage = 0;
		objItemListControls.MaxPage = 0;
		objItemListControls.ItemCount = 0;
		objItemListControls.txtRenkin_BaseCost.text = string.Empty;
		objItemListControls.txtRenkin_Cost.text = string.Empty;
		objItemListControls.txtRenkin_Rate.text = string.Empty;
		objItemListControls.txtRenkin_Result.text = string.Empty;
		objItemListControls.txtRenkin_Title.text = string.Empty;
		objItemListControls.btnRenkin_Decide.gameObject.SetActive(false);
		objItemListControls.SortMode = CommonFunction.SortKbnEnum.GetDateTime;
		objItemListControls.DisplayMode = CommonFunction.DisplayKbnEnum.All;
		objItemListControls.TItems = new List<TITEM>();
		if(objItemListControls.objItems != null)
		{
			for(int i = 0; i < objItemListControls.objItems.Count; i++)
			{
				// Each slot takes on the current window mode before the slots are cleared.
				objItemListControls.objItems[i].SetMode(nowItemListWindowMode);
			}
		}
		ClearItems();
	}
	
	/// <summary>
	/// Clears and hides every pooled slot, then removes any selection, leaving each slot free for
	/// ShowOnePageItems to take.
	/// </summary>
	private void ClearItems()
	{
		if(objItemListControls.objItems != null && objItemListControls.objItems.Count > 0)
		{
			foreach(HomeItemObject hio in objItemListControls.objItems)
			{
				hio.Clear();
				hio.gameObject.SetActive(false);
			}
		}
		UnSelectItems();
	}
	#endregion "アイテムリスト関連"
}
