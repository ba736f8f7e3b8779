/*
 * Runs the home screen: it loads the player's status and character from the database, sets up the
 * sub-windows and settles offline "auto battle" earnings. Pausing the app stores a leave time in
 * PlayerPrefs. On resume, OnApplicationBegin waits until play is ready, turns the time away into
 * minutes capped at five hours, and starts SaveAutoBattleResult. That coroutine sells street-stall
 * items, simulates kills, grants money, items and levels, and writes everything back. The shared
 * flags isUpdating, CommonManager.IsBusy and isSimulationing make these coroutines and the
 * sold-out check run one at a time. Sub-windows open through ShowSubWindow_Common, which first
 * hides all the others.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Advertisements;
using UnityEngine.Purchasing;
using System.Linq;

public partial class HomeManager : ManagerBase {
	/// <summary>
	/// Set in Awake, so GetInstance returns null until this component has woken.
	/// </summary>
	private static HomeManager main = null;
	public static HomeManager GetInstance() {
		return main;
	}
	DateTime adsDt = DateTime.MinValue;
	/// <summary>
	/// Loaded in InitializeData; many methods below use it without a null check, so InitializeData
	/// must succeed before they run.
	/// </summary>
	private ESTATUS myStatus = null;
	private List<GameObject> objSubWindows = null;
	private bool isOptionDataSetting = false;
	public static CommonFunction.BattleMode BattleMode = CommonFunction.BattleMode.None;
	private List<TMONSTER> monsterList = null;
	private TMONSTER targetMonster = null;
	private TSTATUS myTStatus = null;
	private TCHARA myTChara = null;
	private float resultTimer = 0.0f;
	private List<string> resultList = null;
	int damagePopupperCnt = -1;

	public Text txtSubWindow_Title = null;

	public GameObject objSubWindow_Battle = null;
	public GameObject objSubWindow_BattleMonster = null;
	public GameObject objSubWindow_Option = null;
	public GameObject objSubWindow_MyHome = null;
	public GameObject objSubWindow_VanJii = null;
	public GameObject objSubWindow_ItemShop = null;
	public GameObject objSubWindow_Roten = null;
	public GameObject objSubWindow_Library = null;
	public GameObject objSubWindow_Close = null;
	public GameObject objSubWindow_Talk = null;
	public GameObject objSubWindow_ItemList = null;
	public GameObject objSubWindow_Floor = null;
	public GameObject objSubWindow_AutoBattle = null;
	public GameObject objSubWindow_TapWindow = null;

	public CommonControls objCommonControls = null;
	public MyHomeControls objMyHomeControls = null;
	public RotenControls objRotenControls = null;
	public ItemListControls objItemListControls = null;
	public BattleControls objBattleControls = null;
	public QuestControls objQuestControls = null;
	public OptionControls objOptionControls = null;
	public ConfirmControls objConfirmControls = null;
	public TalkControls objTalkControls = null;
	public HelpControls objHelpControls = null;
	public HomeChibiCharaManager[] chibiCharas = null;

	/// <summary>
	/// While this is non-null, resuming the app returns early without setting IsBeginAutoSum again;
	/// the summary paths reset it to null when they end or give up.
	/// </summary>
	private Coroutine crtnAutoSum = null;
	/// <summary>
	/// True from the start of the stall sale until the results are saved; automatic summaries wait
	/// while it is set.
	/// </summary>
	private bool isSimulationing = false;
	private bool isBurstReady = false;
	private bool isBursting = false;
	private bool isManualKilled = false;
	private bool isMonsterKilledUpdating = false;
	private bool isSalingItem = false;

	private CommonFunction.ConfirmMode tmpConfirmMode = CommonFunction.ConfirmMode.None;

	private bool isTalkStepping = false;
	private bool isTalkSkip = false;
	private List<RSENARIO> senarioList = null;
	private int processSenarioCd = 0;
	private int playingBgmNo = 0;
	private bool isManualTalking = false;
	private Coroutine crnDelayDisplayString = null;

	private CommonFunction.ItemListWindowMode nowItemListWindowMode = CommonFunction.ItemListWindowMode.Renkin;

	[HideInInspector]
	public bool isEndGetHomeItemsData = false;

	private bool isFinishedExtractItem = false;
	private bool isRenkinEmotioning = false;

	private Coroutine crtnAds = null;

	private int autoBattleCounter = 0;
	private int burstCount = 0;
	private float attackTimer = 0f;

	private void Awake() {
		Resources.UnloadUnusedAssets();
		AwakeBase();
		main = this;
	}
		
	private void Start() {
		StartBase();
		// InitializeData sets ApplicationQuit when no status record exists, so the UI setup below
		// is skipped.
		InitializeData();
		if (CommonManager.NowActionMode == CommonFunction.ActionMode.ApplicationQuit) {
			return;
		}
		objConfirmControls.objMain.SetActive(false);
		objCommonControls.objInfo_SoldOut.SetActive(false);
		objCommonControls.objInfo_AutoBattle.SetActive(false);
		objCommonControls.objInfo_Ads.SetActive(false);
		objBattleControls.objBossTimer.SetActive(false);
		objCommonControls.objDataLoading.SetActive(false);
		SetSubWindows();
		ChangedMoney();
		ChangedStatus();
		ChangedItem();
		PlayBGM(CommonFunction.BgmNo.home);

		Resources.UnloadUnusedAssets();

		// StoryNo 0 starts the opening talk, and a failed start switches to quit mode. Any other
		// value shows the battle window and raises IsReadyPlay, which OnApplicationBegin polls
		// for.
		if (myStatus.StoryNo == 0) {
			if (!BeginTalk(1)) {
				CommonManager.NowActionMode = CommonFunction.ActionMode.ApplicationQuit;
				return;
			}
		} else {
			ShowBattleWindow(false);
			CommonManager.IsReadyPlay = true;
			CommonManager.IsBeginAutoSum = true;
		}

		SetHomeEffect();

		Camera.main.backgroundColor = Color.clear;
		CommonManager.IsBusy = false;

		EndLoad();
	}

	private void InitializeData() {
		myStatus = myDBManager.SelectEStatus();
		// A record whose StatusCd is 0 counts as missing.
		if (myStatus == null || myStatus.StatusCd == 0) {
			CommonManager.NowActionMode = CommonFunction.ActionMode.ApplicationQuit;
			return;
		}
		myTChara = CommonFunction.GetTCHARA(myDBManager);
		// The character row is written back at once when the loader flags it as changed after
		// selection.
		if (myTChara.IsUpdateAfterSelect) {
			UpdateData(myTChara.recECHARA);
		}
		myTStatus = CommonFunction.GetTSTATUS(myDBManager, myTChara);
		myTChara.KasekiList = myDBManager.SelectEItemList(" where KasekiKbn <> 0 ", "SeqNo");
		SetStatusItemList();
		// Runs after both item lists are loaded, so the derived TSTATUS and the hourly auto-battle
		// labels use the current character data.
		RecalcStatus();
		objRotenControls.imgVoltage.fillAmount = 0.0f;
		objRotenControls.objSerif_Left.SetActive(false);
		objRotenControls.objSerif_Right.SetActive(false);
		CommonManager.PrevActionMode = CommonFunction.ActionMode.Home;
		CommonManager.NowActionMode = CommonFunction.ActionMode.Home;
	}

	private void SetStatusItemList() {
		// The fixed item codes are turned by CreateSql_Where into an ItemCd filter; the matching
		// EITEM rows, ordered by ItemCd, become the character's ItemList.
		List<int> ItemCdList = new List<int>();
		ItemCdList.Add(1500);
		ItemCdList.Add(1501);
		ItemCdList.Add(1502);
		ItemCdList.Add(1503);
		ItemCdList.Add(1512);
		ItemCdList.Add(1513);
		ItemCdList.Add(1504);
		ItemCdList.Add(1505);
		ItemCdList.Add(1506);
		ItemCdList.Add(1507);
		ItemCdList.Add(1508);
		ItemCdList.Add(1509);
		ItemCdList.Add(1514);
		ItemCdList.Add(1515);
		ItemCdList.Add(1510);
		ItemCdList.Add(1511);
		ItemCdList.Add(10001);
		ItemCdList.Add(10002);
		ItemCdList.Add(10003);
		ItemCdList.Add(10004);
		ItemCdList.Add(10005);
		ItemCdList.Add(10006);
		ItemCdList.Add(10012);

		string orgSql = CommonFunction.CreateSql_Where(ItemCdList, "ItemCd");
		myTChara.ItemList = myDBManager.SelectEItemList(orgSql, "ItemCd");
	}

	private void SetSubWindows() {
		// HideAllSubWindow loops over this list, so the list must exist first. The close button is
		// kept out of it and is switched separately.
		objSubWindows = new List<GameObject>();
		objSubWindows.Add(objSubWindow_Battle);
		objSubWindows.Add(objSubWindow_BattleMonster);
		objSubWindows.Add(objSubWindow_Option);
		objSubWindows.Add(objSubWindow_MyHome);
		objSubWindows.Add(objSubWindow_VanJii);
		objSubWindows.Add(objSubWindow_ItemShop);
		objSubWindows.Add(objSubWindow_Roten);
		objSubWindows.Add(objSubWindow_Library);
		objSubWindows.Add(objSubWindow_Talk);
		objSubWindows.Add(objSubWindow_ItemList);
		objSubWindows.Add(objSubWindow_Floor);
		objSubWindows.Add(objSubWindow_AutoBattle);
		objSubWindows.Add(objSubWindow_TapWindow);
		HideAllSubWindow();
	}

	private void OnApplicationPause(bool pauseStatus) {
		// Burst input is cancelled on both pause and resume, so a held tap cannot carry across a
		// pause.
		isBurstReady = false;
		isBursting = false;
		if (pauseStatus) {
			// The leave time is saved only when a real date is known (year not 1). It is stored as
			// six dash-separated fields, which GetSavedDate splits again.
			if (CommonManager.myRealTime.Year != DateTime.MinValue.Year) {
				string strSDate = GetNowDate().ToString("yyyy-MM-dd-HH-mm-ss");
				PlayerPrefs.SetString(CommonFunction.C_SaveKey_OutDt, strSDate);
				PlayerPrefs.Save();
			}
			CommonManager.IsBeginAutoSum = false;
		} else {
			// A summary is already running, so the resume signal is not raised again.
			if (crtnAutoSum != null) {
				return;
			}
			// The date counts as fetched but is still unset, so the flag is cleared and a new
			// fetch is started.
			if (CommonManager.IsGettedDate) {
				if (CommonManager.myRealTime.Year == DateTime.MinValue.Year) {
					CommonManager.IsGettedDate = false;
					myCommonManager.SetRealDate();
				}
			}
			CommonManager.IsBeginAutoSum = true;
		}
	}

	private IEnumerator OnApplicationBegin() {
		// Polls once per second until play is ready, the floor and story are set, monsters are
		// loaded and the date is fetched.
		while (!CommonManager.IsReadyPlay) {
			yield return new WaitForSeconds(1f);
		}

		while (myStatus == null || myStatus.NowFloorNo == 0 || myStatus.StoryNo == 0) {
			yield return new WaitForSeconds(1f);
		}

		while (monsterList == null || monsterList.Count == 0) {
			yield return new WaitForSeconds(1f);
		}
		while (!CommonManager.IsGettedDate) {
			yield return new WaitForSeconds(1f);
		}

		// 売切情報を設定します
		SetInformation_SoldOut();

		yield return null;

		if (crtnAds != null) {
			StopCoroutine(crtnAds);
			crtnAds = null;
		}

		SetAdsStatus();

		// With no real time, the elapsed time cannot be measured, so the user is told and the
		// summary is abandoned.
		if (CommonManager.myRealTime.Year == DateTime.MinValue.Year) {
			PlaySE(CommonFunction.EffectNo.failed, 1);
			crtnAutoSum = null;
			ShowConfirmWindow("現在の日時を取得できないため、\r\n放置バトルの結果を集計できません。\r\nネットワークへの接続が確認された後に、\r\n再度集計を行います。");
			yield break;
		}

		// 一時保存データを読込みます
		string strSDate = PlayerPrefs.GetString(CommonFunction.C_SaveKey_OutDt);
		// No stored leave time means there is nothing to settle.
		if (string.IsNullOrEmpty(strSDate)) {
			crtnAutoSum = null;
			yield break;
		}

		yield return null;

		DateTime savedDt = GetSavedDate(strSDate);
		// An unreadable stored time is replaced by now, so the next resume measures from here.
		if (savedDt.Year == DateTime.MinValue.Year) {
			string strNDate = GetNowDate().ToString("yyyy-MM-dd-HH-mm-ss");
			PlayerPrefs.SetString(CommonFunction.C_SaveKey_OutDt, strNDate);
			PlayerPrefs.Save();
			crtnAutoSum = null;
			yield break;
		}

		DateTime nowDt = GetNowDate();
		TimeSpan ts = nowDt - savedDt;
		float sec = CommonFunction.ToFloat(ts.TotalSeconds);
		// Under five minutes away gives nothing; longer absences are capped at 18000 s. Example:
		// 1000 s gives 16.67 min, rounded to 17; seven hours gives 25200 s, capped to 18000 s, so
		// 300 minutes.
		if (ts.TotalSeconds < 300d) {
			Debug.Log("auto battle not ready");
			crtnAutoSum = null;
			yield break;
		}
		if (sec > 18000f) {
			sec = 18000f;
		}

		yield return null;

		int minute = (int)Mathf.Round(sec / 60f);

		StartCoroutine(SaveAutoBattleResult(minute, false));
	}

	private IEnumerator SaveAutoBattleResult(int minute, bool isManual) {
		// Labels are cleared first so earlier values never show. A zero-minute call stops here
		// with the labels blank.
		objCommonControls.txtAt_Time.text = string.Empty;
		objCommonControls.txtAt_MonsterCnt.text = string.Empty;
		objCommonControls.txtAt_Exp.text = string.Empty;
		objCommonControls.txtAt_Or.text = string.Empty;
		objCommonControls.txtAt_Roten.text = string.Empty;
		objCommonControls.txtAt_Lv.text = string.Empty;
		objCommonControls.txtAt_Item.text = string.Empty;

		if (minute == 0) {
			yield break;
		}

		// Automatic runs wait for any other update to finish; manual calls skip this wait.
		if (!isManual) {
			while (isUpdating || CommonManager.IsBusy || isSimulationing) {
				yield return null;
			}
		}

		// Claiming both flags blocks the sold-out check and other automatic summaries until the
		// end.
		isUpdating = true;
		CommonManager.IsBusy = true;

		// Results wait until the floor and talk windows are closed and monsters exist. A talk that
		// was open adds a two-second pause, and so does an open confirm box in automatic runs.
		while (objSubWindow_Floor.activeSelf) {
			yield return null;
		}

		while (monsterList == null || monsterList.Count == 0) {
			yield return null;
		}

		bool isTalking = false;
		while (objSubWindow_Talk.activeSelf) {
			isTalking = true;
			yield return null;
		}
		if (isTalking) {
			yield return new WaitForSeconds(2f);
		}

		if (!isManual) {
			bool isConfirming = false;
			while (objConfirmControls.objMain.activeSelf) {
				isConfirming = true;
				yield return null;
			}
			if (isConfirming) {
				yield return new WaitForSeconds(2f);
			}
		}

		isSimulationing = true;

		objCommonControls.txtAt_Roten.text = "0";
		List<EITEM> rotenItems = myDBManager.SelectEItemList(" where SaleKbn <> 0 ", "ItemCd,SeqNo");
		yield return null;
		if (rotenItems != null && rotenItems.Count > 0) {
			// Each 2 s step adds 0.01 × SaleRate until a full unit is reached, so saleTime is the
			// seconds per sale. Example: SaleRate 50 needs 2 steps, so 4 s, and 300 minutes (18000
			// s) allows 4500 sales. The loop relies on SaleRate being positive.
			float maxTime = minute * 60.0f;
			float fAmount = 0.0f;
			float saleTime = 0.0f;
			while (fAmount < 1.0f) {
				fAmount += 0.01f * myTStatus.SaleRate;
				saleTime += 2f;
			}
			int saleCnt = (int)(maxTime / saleTime);
			List<EITEM> saleList = new List<EITEM>();
			// Items are picked at random without replacement, so the count sold never exceeds the
			// items on sale.
			for (int ix = 0; ix < saleCnt; ix++) {
				if (rotenItems == null || rotenItems.Count == 0) {
					break;
				}
				int rndIndex = UnityEngine.Random.Range(0, rotenItems.Count);
				saleList.Add(rotenItems[rndIndex]);
				rotenItems.RemoveAt(rndIndex);
			}

			string sql = CommonFunction.CreateSql_Where(saleList);
			List<RITEM> rList = myDBManager.SelectRItemList(sql, "ItemCd");
			yield return null;
			string strDel = string.Empty;
			long rotenOr = 0;
			// One pass builds an OR-joined delete clause for each sold ItemCd/SeqNo pair and adds
			// up its price. Fossil-type items are priced from their own EITEM row; other items use
			// the master price scaled by PriceRate. Items with no master row are still deleted but
			// earn nothing.
			for (int ix = 0; ix < saleList.Count; ix++) {
				if (ix == 0) {
					strDel += " where ";
				}
				if (ix != 0) {
					strDel += " or ";
				}
				strDel += " (ItemCd = " + saleList[ix].ItemCd.ToString() + " and SeqNo = " + saleList[ix].SeqNo.ToString() + ") ";

				RITEM r = rList.Find(val => val.ItemCd == saleList[ix].ItemCd);
				if (r != null && r.ItemKbn != (int)CommonFunction.ItemKbnEnum.Kaseki) {
					rotenOr += CommonFunction.GetPrice(r.Price, myTStatus.PriceRate);
				}
				if (r != null && r.ItemKbn == (int)CommonFunction.ItemKbnEnum.Kaseki) {
					rotenOr += CommonFunction.GetKasekiPrice(saleList[ix]);
				}
			}
			if (strDel != string.Empty) {
				myDBManager.ExecuteNonQuery(" delete from EITEM " + strDel + " ");
			}
			yield return null;

			objCommonControls.txtAt_Roten.text = rotenOr.ToString("##,##0");
			// Stall earnings are saved before the battle simulation, so they stay even if no
			// monsters are killed.
			myStatus.Money += rotenOr;
			myDBManager.UpdateRecord(myStatus);
			ChangedMoney();
			yield return null;
		}

		// An empty kill list releases every flag and ends the summary, with only the stall sale
		// applied.
		List<TMONSTER> mList = SimulationAutoBattle(minute);
		if (mList == null || mList.Count == 0) {
			CommonManager.IsBusy = false;
			isUpdating = false;
			crtnAutoSum = null;
			isSimulationing = false;
			yield break;
		}

		yield return null;

		long exp = 0;
		long money = 0;
		List<int> itemCdList = new List<int>();

		for (int i = 0; i < mList.Count; i++) {
			TMONSTER rec = mList[i];
			exp += rec.recRMONSTER.Exp;
			money += rec.recRMONSTER.Coin;
			// The roll is a float from 0 to 100, so ItemDropRate works as a percentage: 25 drops
			// on about a quarter of kills. Each drop adds ItemDropCnt copies of the monster's
			// item.
			float itemRate = UnityEngine.Random.Range(0f, 100f);
			float aimItemRate = myTStatus.ItemDropRate * 1f;
			if (rec.recRITEM != null) {
				if (itemRate >= 0f && itemRate <= aimItemRate) {
					for (int j = 0; j < myTStatus.ItemDropCnt; j++) {
						itemCdList.Add(rec.recRITEM.ItemCd);
					}
				}
			}
			// Yields on every 5000th monster (including the first) so long lists do not freeze a
			// frame.
			if (i % 5000 == 0) {
				yield return null;
			}
		}

		// The experience and money rates are applied once to the totals, not per monster.
		exp = (long)Mathf.Round(exp * myTStatus.ExpRate);
		money = (long)Mathf.Round(money * myTStatus.OrRate);
		yield return null;

		// Example: 125 minutes shows as 2時間5分, and 45 shows as 45分.
		int dHour = minute / 60;
		int dMinute = minute % 60;
		if (dHour > 0) {
			objCommonControls.txtAt_Time.text = dHour.ToString() + "時間" + dMinute.ToString() + "分";
		} else {
			objCommonControls.txtAt_Time.text = dMinute.ToString() + "分";
		}
		objCommonControls.txtAt_MonsterCnt.text = mList.Count.ToString() + "匹";
		yield return null;
		objCommonControls.txtAt_Exp.text = exp.ToString("##,##0");
		objCommonControls.txtAt_Or.text = money.ToString("##,##0");
		objCommonControls.txtAt_Item.text = "なし";

		List<EITEM> itemList = new List<EITEM>();
		if (itemCdList.Count > 0) {

			// Duplicate codes are removed so the master query lists each item once; the counts
			// come from itemCdList below.
			List<int> distinctList = new List<int>();
			for (int i = 0; i < itemCdList.Count; i++) {
				if (!distinctList.Contains(itemCdList[i])) {
					distinctList.Add(itemCdList[i]);
				}
			}

			string sql_itemcd = CommonFunction.CreateSql_Where(distinctList, "ItemCd");
			List<RITEM> rList = myDBManager.SelectRItemList(sql_itemcd, "ItemNo,ItemCd");
			yield return null;
			if (rList != null && rList.Count > 0) {
				objCommonControls.txtAt_Item.text = string.Empty;
				foreach (RITEM rItem in rList) {
					if (!string.IsNullOrEmpty(objCommonControls.txtAt_Item.text)) {
						objCommonControls.txtAt_Item.text += "\r\n";
					}
					objCommonControls.txtAt_Item.text += rItem.ItemNm;
					// The count of one code in the drop list is how many copies were won. Copies
					// get consecutive SeqNo values starting at GetNewSeqNo, stamped with the
					// device clock as a yyyyMMddHHmmss number.
					List<int> getCnt = itemCdList.FindAll(val => val == rItem.ItemCd);
					if (getCnt != null && getCnt.Count > 0) {
						objCommonControls.txtAt_Item.text += " × " + getCnt.Count.ToString();
						int seqNo = CommonFunction.GetNewSeqNo(myDBManager, rItem.ItemCd);
						yield return null;
						for (int i = 0; i < getCnt.Count; i++) {
							EITEM e = CommonFunction.CreateInitializedEITEM();
							e.ItemCd = rItem.ItemCd;
							e.SeqNo = seqNo + i;
							e.GetDateTime = CommonFunction.ToLong(DateTime.Now.ToString("yyyyMMddHHmmss"));
							itemList.Add(e);
						}

						// One history row is written for each item code obtained, whatever the
						// quantity.
						EITEM_HISTORY his = new EITEM_HISTORY();
						his.ItemCd = rItem.ItemCd;
						myDBManager.UpdateRecord(his);
						yield return null;
					}
				}
			}
		}

		// Waits for any kill-reward update, so the two money updates do not overlap.
		while (isMonsterKilledUpdating) {
			yield return null;
		}
		
		yield return null;

		myStatus.Money += money;
		if (isManual) {
			// A manual summary costs one apple, saved together with the money.
			myStatus.Apple -= 1;
		}
		myDBManager.UpdateRecord(myStatus);

		yield return null;
		if (itemList != null && itemList.Count > 0) {
			myDBManager.InsertAll(itemList);
			yield return null;
		}

		// Spends experience level by level. Example: the level needs 100, the character has 80,
		// and 50 is gained. It needs 20 and levels up with exp reset to 0, leaving 30. If the next
		// level needs 150, the stored exp becomes 30. Stat gains come from the REXP row of the
		// level just finished, and then the next level's row is loaded.
		long oddExp = exp;
		int lvUp = 0;
		while (oddExp > 0) {
			long needExp = myTChara.recREXP.Exp - myTChara.recECHARA.Exp;
			if (needExp <= oddExp) {
				myTChara.recECHARA.Exp = 0;
				myTChara.recECHARA.Level++;
				myTChara.recECHARA.Atk += myTChara.recREXP.ATK;
				myTChara.recECHARA.Spd += myTChara.recREXP.SPD;
				myTChara.recECHARA.Rate += myTChara.recREXP.RATE;
				myTChara.recREXP = myDBManager.SelectRExp(myTChara.recECHARA.Level);
				oddExp -= needExp;
				lvUp += 1;
				yield return null;
			} else {
				myTChara.recECHARA.Exp += oddExp;
				oddExp = 0;
			}
		}

		objCommonControls.txtAt_Lv.text = "+" + lvUp.ToString();
		myDBManager.UpdateRecord(myTChara.recECHARA);
		yield return null;

		// Status is recalculated after the character is saved, so rates and hourly estimates
		// reflect the new level.
		RecalcStatus();

		yield return null;

		ChangedItem();
		ChangedStatus();
		ChangedMoney();

		yield return null;

		// Automatic runs show the result badge and reset the leave time to now, so the same period
		// is not counted twice.
		if (!isManual) {
			objCommonControls.objInfo_AutoBattle.SetActive(true);
			string strSDate = GetNowDate().ToString("yyyy-MM-dd-HH-mm-ss");
			PlayerPrefs.SetString(CommonFunction.C_SaveKey_OutDt, strSDate);
			PlayerPrefs.Save();
		}

		// Manual runs restore normal time scale, check quest condition 4 and open the result
		// window directly.
		if (isManual) {
			objCommonControls.objInfo_AutoBattle.SetActive(false);
			PlaySE(CommonFunction.EffectNo.dondon, 3);
			objConfirmControls.objMain.SetActive(false);
			Time.timeScale = 1.0f;
			// クエストクリア要件が満たされているか確認します。
			SaveQuestClearState(4);
			objSubWindow_AutoBattle.SetActive(true);
			CommonFunction.DoMotion_ZoomPunch(objSubWindow_AutoBattle, 0.15f, 0.5f);
		}

		// Flags are released last, so waiting coroutines resume only after every write is done.
		isSimulationing = false;

		CommonManager.IsBusy = false;
		isUpdating = false;
		crtnAutoSum = null;
	}

	private DateTime GetNowDate() {
		// Adds seconds since start-up to the fetched time; if that time is unset, the result stays
		// in year 1, which callers check for.
		return CommonManager.myRealTime.AddSeconds(Time.realtimeSinceStartup);
	}

	private DateTime GetSavedDate(string strSDate) {
		// Needs exactly six fields. Out-of-range parts throw, and the catch returns MinValue; a
		// year-1 result also becomes MinValue, the value callers treat as no date.
		string[] strDateElements = strSDate.Split('-');
		if (strDateElements == null || strDateElements.Length != 6) {
			return DateTime.MinValue;
		}

		DateTime dt = DateTime.MinValue;
		try {
			dt = new DateTime(CommonFunction.ToInt(strDateElements[0]), CommonFunction.ToInt(strDateElements[1]), CommonFunction.ToInt(strDateElements[2]), CommonFunction.ToInt(strDateElements[3]), CommonFunction.ToInt(strDateElements[4]), CommonFunction.ToInt(strDateElements[5]));
		} catch (Exception e) {
			Debug.Log("日付キャスト例外#" + e.Message);
			return DateTime.MinValue;
		}

		if (dt.Year == DateTime.MinValue.Year) {
			return DateTime.MinValue;
		} else {
			return dt;
		}
	}

	public void OnInformation_SoldOutButton_Clicked() {
		ClosePopupWindow();
		ShowRotenWindow();
	}

	private void SetInformation_SoldOut() {
		StartCoroutine(SetInformation_SoldOut_Routine());
	}

	private IEnumerator SetInformation_SoldOut_Routine() {
		// Waits its turn on isUpdating, then shows the sold-out badge only when no item is marked
		// for sale.
		while (isUpdating || !CommonManager.IsReadyPlay) {
			yield return null;
		}
		isUpdating = true;

		int cnt = myDBManager.SelectInt(" select count(*) from EITEM where SaleKbn <> 0 ");
		if (cnt == 0) {
			objCommonControls.objInfo_SoldOut.SetActive(true);
		} else {
			objCommonControls.objInfo_SoldOut.SetActive(false);
		}

		isUpdating = false;
	}

	public void OnInformation_AutoBattleButton_Clicked() {
		ClosePopupWindow();
		PlaySE(CommonFunction.EffectNo.button, 1);
		objSubWindow_AutoBattle.SetActive(true);
		SaveQuestClearState(8);
		objCommonControls.objInfo_AutoBattle.SetActive(false);
	}

	public void OnInformation_AtBattleCloseButton_Clicked() {
		PlaySE(CommonFunction.EffectNo.cancel, 1);
		objSubWindow_AutoBattle.SetActive(false);
	}

	private bool ShowSubWindow_Common(GameObject objWindow, CommonFunction.ActionMode aMode) {
		return ShowSubWindow_Common(objWindow, aMode, true);
	}

	/// <summary>
	/// Returns false for a null window or one already shown. Modes not listed in the switch return
	/// false only after the action modes have changed and all windows are hidden.
	/// </summary>
	private bool ShowSubWindow_Common(GameObject objWindow, CommonFunction.ActionMode aMode, bool isPlaySe) {
		if (objWindow == null) {
			return false;
		}
		if (objWindow.activeSelf) {
			return false;
		}
		if (isPlaySe) {
			PlaySE(CommonFunction.EffectNo.button);
		}
		// PrevActionMode is set before hiding, so HideAllSubWindow sees the mode being left and
		// can save options on leaving Option.
		CommonManager.PrevActionMode = CommonManager.NowActionMode;
		CommonManager.NowActionMode = aMode;
		HideAllSubWindow();
		// Every mode except Home and Talk gets the shared close button.
		if (aMode != CommonFunction.ActionMode.Home && aMode != CommonFunction.ActionMode.Talk) {
			objSubWindow_Close.SetActive(true);
		}

		// タップウィンドウ
		bool isTap = false;
		switch (aMode) {
		case CommonFunction.ActionMode.Home:
			txtSubWindow_Title.text = "シュギョーのとう " + myStatus.NowFloorNo.ToString() + "F";
			isTap = true;
			break;
		case CommonFunction.ActionMode.MyHome:
			txtSubWindow_Title.text = "あたしの家";
			break;
		case CommonFunction.ActionMode.VanJii:
			txtSubWindow_Title.text = "バンじいの家";
			break;
		case CommonFunction.ActionMode.ItemShop:
			txtSubWindow_Title.text = "アイテムモール";
			break;
		case CommonFunction.ActionMode.Roten:
			txtSubWindow_Title.text = "ろてん";
			isTap = true;
			break;
		case CommonFunction.ActionMode.Library:
			txtSubWindow_Title.text = "としょかん";
			break;
		case CommonFunction.ActionMode.Option:
			txtSubWindow_Title.text = "オプション";
			break;
		case CommonFunction.ActionMode.Talk:
			txtSubWindow_Title.text = "おはなし中…";
			break;
		default:
			return false;
		}

		// Only Home and Roten put up the tap-capture window, which OnTapWindow_Clicked routes to
		// the stall or to the attack.
		if (isTap) {
			objSubWindow_TapWindow.SetActive(true);
		}

		return true;
	}

	public void OnTapWindow_Clicked() {
		if (objSubWindow_Roten.activeSelf) {
			OnRoten_TapButton_Clicked();
		} else {
			OnAttackPanel_Clicked();
		}
	}

	public void OnTapWindow_PointerUp() {
		// Releasing the pointer ends a burst only when the current status allows bursting.
		if (myTStatus.IsBurst) {
			isBurstReady = false;
			isBursting = false;
		}
	}

	private void HideAllSubWindow() {
		// Leaving the Option screen saves the options before anything is hidden.
		switch (CommonManager.PrevActionMode) {
		case CommonFunction.ActionMode.Option:
			SaveOption();
			break;
		}
		objSubWindow_Close.SetActive(false);
		CloseItemListWindow();
		// The stall speech coroutine is stopped but its field is not cleared.
		if (objRotenControls.serifRoutine != null) {
			StopCoroutine(objRotenControls.serifRoutine);
		}
		objQuestControls.clearedList = null;

		HomeChibiCharaManager homeChibiChara = GetChibiChara(1);
		if (homeChibiChara != null) {
			homeChibiChara.gameObject.SetActive(false);
		}

		objBattleControls.animeChara.speed = 1f;
		for (int i = 0; i < objSubWindows.Count; i++) {
			objSubWindows[i].SetActive(false);
		}
		isBurstReady = false;
		isBursting = false;
	}

	private HomeChibiCharaManager GetChibiChara(int charaCd) {
		// Linear search over the assigned chibi characters; returns null when no CharaCd matches.
		for (int i = 0; i < chibiCharas.Length; i++) {
			if (chibiCharas[i].CharaCd == charaCd) {
				return chibiCharas[i];
			}
		}
		return null;
	}

	public void ChangedMoney() {
		// A negative balance is replaced by long.MaxValue before display.
		if (myStatus.Money < 0 || myStatus.Money > long.MaxValue) {
			myStatus.Money = long.MaxValue;
		}
		objCommonControls.txtMoney.text = myStatus.Money.ToString("##,##0");
		objCommonControls.txtApple.text = myStatus.Apple.ToString("##,##0");
		switch (CommonManager.NowActionMode) {
		case CommonFunction.ActionMode.MyHome:
			// Renkin costs are refreshed only on the MyHome screen while the item list is open in
			// Renkin mode.
			if (nowItemListWindowMode == CommonFunction.ItemListWindowMode.Renkin) {
				if (objSubWindow_ItemList.activeSelf) {
					UpdateRenkinCost();
				}
			}
			break;
		}
	}

	private void ChangedItem() {
		switch (CommonManager.NowActionMode) {
		case CommonFunction.ActionMode.MyHome:
			ShowRates();
			break;
		}
	}

	private void ChangedStatus() {
		switch (CommonManager.NowActionMode) {
		case CommonFunction.ActionMode.MyHome:
			ShowMyHomeStatus();
			break;
		}
	}

	private void RecalcStatus() {
		// Recomputes the character, fetches the derived status again and refreshes the hourly
		// estimate labels that depend on it.
		CommonFunction.ReCalcStatus(myTChara);
		myTStatus = CommonFunction.GetTSTATUS(myDBManager, myTChara);

		RecalcAutoInfo();
	}

	private void RecalcAutoInfo() {
		// Placeholders remain when there are no monsters or the one-hour simulation returns
		// nothing.
		objCommonControls.txtAutoExp.text = "At.Battle Exp ????/h";
		objCommonControls.txtAutoMoney.text = "At.Battle Money ????/h";

		if (monsterList == null || monsterList.Count == 0) {
			return;
		}
		// The estimate simulates 60 minutes and adds only experience and money with the current
		// rates; item drops and stall sales are left out.
		List<TMONSTER> mList = SimulationAutoBattle(60);

		if (mList == null || mList.Count == 0) {
			return;
		}

		long exp = 0;
		long money = 0;
		for (int i = 0; i < mList.Count; i++) {
			exp += mList[i].recRMONSTER.Exp;
			money += mList[i].recRMONSTER.Coin;
		}
		exp = (long)Mathf.Round(exp * myTStatus.ExpRate);
		money = (long)Mathf.Round(money * myTStatus.OrRate);

		objCommonControls.txtAutoExp.text = "At.Battle Exp " + exp.ToString("##,##0") + "/h";
		objCommonControls.txtAutoMoney.text = "At.Battle Money " + money.ToString("##,##0") + "/h";
	}
}
