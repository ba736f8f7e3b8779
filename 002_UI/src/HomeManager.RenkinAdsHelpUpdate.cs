/*
 * Runs the home screen's Renkin crafting, its rewarded-ad bonus, the help window, monster HP
 * regeneration and the per-frame battle and roulette loop. Crafting picks the selected EITEM
 * records and their RITEM definitions, derives the resulting ability kind and a success
 * percentage, and rolls once. DoRenkinRoutine then plays an animation while it updates or deletes
 * the records, charges the costs and refreshes the screen. DoRenkinRoutine and GetAdsBonus share
 * the isUpdating flag, so only one of them changes the status record at a time. Update does
 * nothing while CommonManager.IsBusy is set.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Purchasing;
using UnityEngine.Advertisements;
using UnityEngine.Purchasing.Extension;

public partial class HomeManager : ManagerBase 
{
	#region クラス

	/// <summary>
	/// Serializable so Unity can keep these references on the component and show them in the
	/// inspector.
	/// </summary>
	[Serializable]
	public class CommonControls
	{
		public Text txtMoney;
		public Text txtApple;
		public Text txtAutoExp;
		public Text txtAutoMoney;

		/// <summary>
		/// Indicator objects that the screen switches on and off; SetAdsStatus and GetAdsBonus
		/// toggle objInfo_Ads.
		/// </summary>
		public GameObject objInfo_SoldOut;
		public GameObject objInfo_AutoBattle;
		public GameObject objInfo_Ads;

		public Text txtAt_Time;
		public Text txtAt_MonsterCnt;
		public Text txtAt_Exp;
		public Text txtAt_Or;
		public Text txtAt_Roten;
		public Text txtAt_Lv;
		public Text txtAt_Item;

		public GameObject pclCloud;

		public GameObject objDataLoading;
		public Text txtLoading;
		public Image imgLoading;
	}

	#endregion


	#region メンバー変数


	#endregion


	#region 錬金


	/// <summary>
	/// 錬金で得られる錬金能力の種別を特定
	/// </summary>
	/// <returns>能力種別</returns>
	/// <param name="eList">次つぎと選択した素材</param>
	private int GetRenkinAbilityKbn(
		List<RITEM> rItem, List<EITEM> eList)
	{
		// With no definitions or no selected records, 0 is returned, and callers read 0 as no
		// ability.
		if (rItem == null || rItem.Count == 0 ||
			eList == null || eList.Count == 0)
			return 0;

		// Each entry groups the collected ability values under one ability kind. The Kaseki path
		// fills it first, and the material path rebuilds it from empty.
		List<RenkinInfo> tempList = new List<RenkinInfo>();
		// Whenever a Kaseki definition is among the selection and matching records exist, the
		// Kaseki path decides the result and the material path is skipped.
		RITEM kItem = rItem.Find(rItem1 => rItem1.ItemKbn == (int)CommonFunction.ItemKbnEnum.Kaseki);	//魔晶石の配合は例外的
		if (kItem != null)
		{
			List<EITEM> temp = eList.FindAll(val => val.ItemCd == kItem.ItemCd);
			if (temp != null && temp.Count > 0)
			{
				for (int i = 0; i < temp.Count; i++)
				{
					EITEM rec = temp[i];
	
					RenkinInfo rInfo = tempList.Find(val => val.AbilityKbn == rec.AbilityKbn1);
					// An entry whose kind is 0 is never reused, so each record with AbilityKbn1 of
					// 0 gets an entry of its own.
					if (rInfo == null || rInfo.AbilityKbn == 0)
					{
						rInfo = new RenkinInfo();
						rInfo.AbilityKbn = rec.AbilityKbn1;
						rInfo.AbilityList = new List<long>();
						tempList.Add(rInfo);
					}
	
					rInfo.AbilityList.Add(rec.Ability1);
				}
	
				//ランクアップスキル処理
				RankupSkill(1, 2, 200L, tempList); 	//短斬撃強化→長斬撃強化（魔力200以上）
				// The order matters: 5 is promoted to 8 before 8 is checked against 16. Two kind-5
				// records that meet the threshold can therefore end up as kind 16 in one pass.
				RankupSkill(3, 4, 130L, tempList);	//回復魔術強化→蘇生魔術強化（魔力130以上）
				RankupSkill(6, 7, 200L, tempList);	//盾の極み→障壁の極み（魔力200以上）
				RankupSkill(5, 8, 500L, tempList);	//利子率向上→利子支払い軽減（魔力500以上）
				RankupSkill(8, 16, 500L, tempList);	//利子支払い軽減→買収無効化（魔力500以上）
	
				//結果を戻り値とする
				if (tempList.Count == 1)	//錬金素材中に魔晶石以外の能力がない場合（この条件はもしかすると発生し得ないが・・・）
					return tempList[0].AbilityKbn;
	
				// This point is reached only with a non-empty list, because promotion removes a
				// base entry only after its target entry exists. The first entry with the highest
				// Ability wins, since the comparison is strict.
				RenkinInfo rInfo1 = null;	//魔晶石以外の素材の中で、魔晶石能に最も影響を与えた能力
				for (int i = 0; i < tempList.Count; i++)
				{
					if (rInfo1 == null || 
						(rInfo1 != null && rInfo1.Ability < tempList[i].Ability))
						rInfo1 = tempList[i];
				}
	
				if (rInfo1 != null)
					return rInfo1.AbilityKbn;
			}
		}

		// Material path, used when there is no Kaseki definition or no selected record matches it.
		tempList = new List<RenkinInfo>();
		List<RITEM> mItems = rItem.FindAll(val => val.ItemKbn == (int)CommonFunction.ItemKbnEnum.Material);	//剣，盾，杖の配合
		if (mItems != null && mItems.Count > 0)
		{
			// Walking backwards means the last material definition gets the first entry. With the
			// strict comparison below, that entry wins ties on the value count.
			for (int i = mItems.Count - 1; i >= 0; i--)
			{
				RITEM rRec = mItems[i];
				RenkinInfo rInfo = tempList.Find(val => val.AbilityKbn == rRec.AbilityKbn);
				if (rInfo == null || rInfo.AbilityKbn == 0)
				{
					rInfo = new RenkinInfo();
					rInfo.AbilityKbn = rRec.AbilityKbn;
					rInfo.AbilityList = new List<long>();
					tempList.Add(rInfo);
				}

				// Every selected record with this ItemCd adds its Ability1, so the count of values
				// is the number of records used for that kind.
				List<EITEM> temp = eList.FindAll(val => val.ItemCd == rRec.ItemCd);
				if (temp != null && temp.Count > 0)
				{
					for (int j = 0; j < temp.Count; j++)
					{
						rInfo.AbilityList.Add(temp[j].Ability1);
					}
				}

			}

			//まずは「ペア」レシピを探す
			int pairAbilityKbn = GetPairAbilityKbn(mItems);
			// A matching pair recipe takes precedence over the count-based choice.
			if (pairAbilityKbn != 0)
			{
				return pairAbilityKbn;
			}

			// Picks the kind with the most collected values. For example, kinds 3 (two values) and
			// 6 (three values) give 6.
			RenkinInfo rInfo2 = null;	//素材の中で、マイナス効果も含め最も影響を与えた能力
			for (int i = 0; i < tempList.Count; i++)
			{
				if (rInfo2 == null || 
					(rInfo2 != null && rInfo2.AbilityList.Count < tempList[i].AbilityList.Count))
					rInfo2 = tempList[i];
			}

			if (rInfo2 != null)
				return rInfo2.AbilityKbn;
		}

		return 0;
	}

	/// <summary>
	/// 現ランク能力が基準を満たしていたら、次のランクの能力を設定
	/// </summary>
	/// <param name="baseKbn">現ランク指定分類</param>
	/// <param name="newKbn">次ランク指定分類</param>
	/// <param name="baseAbility">現ランク基準能力値</param>
	/// <param name="list">能力リスト</param>
	private void RankupSkill(
		int baseKbn, int newKbn, long baseAbility, List<RenkinInfo> list)
	{
		// When the target kind already has a positive Ability, promotion is skipped and the base
		// entry stays as it is.
		RenkinInfo newInfo = list.Find(val => val.AbilityKbn == newKbn);
		if (newInfo != null && newInfo.Ability > 0)	//次ランクの能力が設定済みならば、以下の通常ルールは行わない
			return;

		RenkinInfo baseInfo = list.Find(val => val.AbilityKbn == baseKbn);
		// Promotion needs at least two values in the base kind and an Ability of at least the
		// threshold. For example, two kind-1 values whose Ability reaches 200 move into kind 2.
		if (baseInfo == null || baseInfo.AbilityList.Count < 2 || 
			baseInfo.Ability < baseAbility)
			return;

		if (newInfo == null)
		{
			newInfo = new RenkinInfo();
			newInfo.AbilityKbn = newKbn;
			newInfo.AbilityList = new List<long>();
			list.Add(newInfo);
		}

		// The values are added to the target entry, so any values already there are kept. The base
		// entry is then dropped.
		newInfo.AbilityList.AddRange(baseInfo.AbilityList);
		
		list.RemoveAll(val => val.AbilityKbn == baseKbn);
	}


	/// <summary>
	/// 錬金アイテムペアで得られるアビリティ分類コードを取得
	/// </summary>
	/// <returns>能力種別</returns>
	/// <param name="rItems">錬金アイテムリスト</param>
	private int GetPairAbilityKbn(List<RITEM> rItems)
	{
		if (rItems == null || rItems.Count == 0)
			return 0;

		// Definitions are checked in list order, and the first pair that matches decides the
		// result.
		foreach (RITEM rItem in rItems)
		{
			if (rItem.PairKbn1 == 0 && rItem.PairKbn2 == 0)	//ペアレシピがなければ次項目
				continue;
		
			//１つ目のチェック
			if (rItem.PairKbn1 != 0)
			{
				// The code is padded to three digits: the first two give the group and the last
				// gives the required count. For example, 52 becomes "052", which is group 5 and
				// count 2.
				int kind = CommonFunction.ToInt(rItem.PairKbn1.ToString("000").Substring(0, 2));
				int num = CommonFunction.ToInt(rItem.PairKbn1.ToString("000").Substring(2, 1));
				if (IsExistRenkinPairItems(kind, num, 1, rItems))
				{
					return rItem.ResultKbn1;
				}
			}

			//２つ目のチェック
			if (rItem.PairKbn2 != 0)
			{
				int kind = CommonFunction.ToInt(rItem.PairKbn2.ToString("000").Substring(0, 2));
				int num = CommonFunction.ToInt(rItem.PairKbn2.ToString("000").Substring(2, 1));
				if (IsExistRenkinPairItems(kind, num, 2, rItems))
				{
					return rItem.ResultKbn2;
				}
			}
		}

		return 0;
	}


	/// <summary>
	/// 対象RITEMペアが存在するかどうかチェック
	/// </summary>
	/// <returns><c>true</c>, if 有, <c>false</c> otherwise.</returns>
	/// <param name="pairKbn">ペア分類</param>
	/// <param name="num">個数</param>
	/// <param name="type">他データ分類</param>
	/// <param name="allRecs">全データ</param>
	private bool IsExistRenkinPairItems(
		int pairKbn, int num, int type, List<RITEM> allRecs)
	{
		// With a count of 0 the check always fails.
		if (allRecs == null || allRecs.Count == 0 || num == 0)
			return false;

		List<RITEM> targetRecs =  new List<RITEM>();
		if (type == 1)
		{
			foreach (RITEM rec in allRecs)
			{
				// Codes of 0 pad to "000" and fall in group 0. A pair code below 10 therefore also
				// counts definitions that have no pair code.
				int kind = CommonFunction.ToInt(rec.PairKbn1.ToString("000").Substring(0, 2));
				if (pairKbn == kind)
				{
					targetRecs.Add(rec);

				}
			}

			// The count must match exactly, so extra definitions in the same group make the pair
			// fail.
			if (targetRecs.Count == num)
				return true;
		}

		targetRecs =  new List<RITEM>();
		if (type == 2)
		{
			foreach (RITEM rec in allRecs)
			{
				int kind = CommonFunction.ToInt(rec.PairKbn2.ToString("000").Substring(0, 2));
				if (pairKbn == kind)
					targetRecs.Add(rec);
			}
			
			if (targetRecs.Count == num)
				return true;
		}

		return false;
	}


	/// <summary>
	/// 錬金に成功する確率を求める
	/// </summary>
	/// <returns>成功確率（％）</returns>
	/// <param name="rItem">システムの錬金データリスト</param>
	/// <param name="eList">錬金に使う装備データリスト</param>
	private float GetRenkinSuccessRate(List<RITEM> rItem, List<EITEM> eList)
	{
		//基本設定
		float success = 0f;
		// This is the combined price of everything used. It later becomes the denominator for the
		// paid cost, so a total of 0 returns a rate of 0.
		long sumPrice = 0;

		//魔晶石の成功率
		RITEM kItem = rItem.Find(rItem1 => rItem1.ItemKbn == (int)CommonFunction.ItemKbnEnum.Kaseki);	//魔晶石の配合は例外的
		if (kItem != null)
		{
			List<EITEM> temp = eList.FindAll(val => val.ItemCd == kItem.ItemCd);
			if (temp != null && temp.Count > 0)
			{
				// Every Kaseki record adds a fixed amount by rarity, and a rarity outside these
				// five adds nothing. The total is later subtracted from 100, so higher amounts
				// here lower the final rate.
				foreach (EITEM rec in temp)
				{
					switch (rec.RareKbn)
					{
					case (int)CommonFunction.RareKbnEnum.Normal:
						success += 15f;
						break;
					case (int)CommonFunction.RareKbnEnum.Rare:
						success += 35f;
						break;
					case (int)CommonFunction.RareKbnEnum.HyperRare:
						success += 50f;
						break;
					case (int)CommonFunction.RareKbnEnum.Special:
						success += 70f;
						break;
					case (int)CommonFunction.RareKbnEnum.Legend:
						success += 95f;
						break;
					}
					
					sumPrice += CommonFunction.GetKasekiPrice(rec);
				}
			}
		}

		//錬金用装備の成功率
		List<RITEM> mItems = rItem.FindAll(val => val.ItemKbn == (int)CommonFunction.ItemKbnEnum.Material);	//剣，盾，杖の配合
		if (mItems != null && mItems.Count > 0)
		{
			foreach (RITEM rItem1 in mItems)
			{
				List<EITEM> temp = eList.FindAll(val => val.ItemCd == rItem1.ItemCd);
				if (temp != null && temp.Count > 0)
				{
					// Material contributions scale with the record count and the definition's
					// Ability. They also end up subtracted from 100.
					success += (float)temp.Count * rItem1.Ability * 0.9162f;
				
					sumPrice += rItem1.Price * temp.Count;
				}
			}
		}
		if (sumPrice == 0)
			return 0f;

		//初めに算出するのは、他の要素のマイナス影響
		success = 100f - success;
		success -= success * 0.0764f;

		//値段から試算，浪費率も加算
		sumPrice *= 11;
		// The chosen extra cost is read back from the UI text, so the rate follows what is on
		// screen.
		long cost = CommonFunction.ToLong(objItemListControls.txtRenkin_Cost.text);
		// Paying more than the price raises the rate. For example, a price of 100 becomes 1100
		// after the multiply, and a cost of 110 adds 110·100/1100 = 10 percent.
		float baseRate = ((float)cost * 100) / sumPrice;	//割合算出（％）
		success += baseRate;

		//絆（ステータス）を加算
		success += (myTStatus.SuccessRate * 100f);

		//包容力（キャラ）と魔道センスを加算（同じ項目なので合算）
		success += (myTChara.Rate / 10f);

		//魔晶石配合（共通部分に加算）
		List<RITEM> rItems = rItem.FindAll(val => 
			val.ItemCd >= 1001 && val.ItemCd <= 1003);
		// Definitions with ItemCd from 1001 to 1003 add a bonus. Before each bonus a negative
		// total is lifted to 0 so the bonus is not lost against it.
		if (rItems != null && rItems.Count > 0)
		{
			foreach (RITEM rItem1 in rItems)
			{
				List<EITEM> temp = eList.FindAll(val => 
					val.ItemCd == rItem1.ItemCd);
				if (temp != null && temp.Count > 0)
				{
					if (success < 0)
						success = 0;

					// For example, two records with Ability 30 add 2·30/10 = 6.
					success += ((float)temp.Count * rItem1.Ability / 10); 
				}
			}
		}

		//第３位を四捨五入
		success = Mathf.Round(success * 10f) / 10f;

		//ここで数値の補正
		if (success < 0f)
			success = 0f;
		if (success > 100f)
			success = 100f;

		return success;
	}


	/// <summary>
	/// 錬金コストの表示制御
	/// </summary>
	private void UpdateRenkinCost()
	{
		//必要所持金チェック
		long wCost = CommonFunction.ToLong(objItemListControls.txtRenkin_BaseCost.text);
		// Both the base cost and the chosen extra cost come from the UI text, and their sum is
		// what the money must cover.
		long wCost1 = CommonFunction.ToLong(objItemListControls.txtRenkin_Cost.text);
		Color colorNormal = new Color(1f, 244f / 255f, 156f / 255f, 1);
		Color colorRed = new Color(1f, 92f / 255f, 92f / 255f);
		// Money covering the total turns the prices to the normal colour and enables the button.
		// The checks below can still disable it again.
		if (myStatus.Money >= (wCost + wCost1))
		{
			objItemListControls.txtRenkin_BaseCost.color = colorNormal;
			objItemListControls.txtRenkin_Cost.color = colorNormal;
			objItemListControls.btnRenkin_Decide.interactable = true;
		}
		else if (myStatus.Money < (wCost + wCost1))
		{
			objItemListControls.txtRenkin_BaseCost.color = colorRed;
			objItemListControls.txtRenkin_Cost.color = colorRed;
			objItemListControls.btnRenkin_Decide.interactable = false;
			return;
		}


		//錬金対象が選択されていなければＮＧメッセージ
		List<TITEM> tItem = objItemListControls.TItems.FindAll(val => val.SelCount > 0);
		if (tItem == null || tItem.Count == 0)
		{
			objItemListControls.txtRenkin_BaseCost.color = colorNormal;
			objItemListControls.txtRenkin_Cost.color = colorNormal;
			objItemListControls.btnRenkin_Decide.interactable =false;
			return;
		}

		//対象に錬金具か文字列属以外が含まれていないかチェック
		List<TITEM> temp = tItem.FindAll(val => 
			val.RItem != null && (val.RItem.ItemKbn == (int)CommonFunction.ItemKbnEnum.Material || val.RItem.ItemKbn == (int)CommonFunction.ItemKbnEnum.Kaseki) && 
			val.SelCount > 0);
		if (temp == null || temp.Count == 0)
		{
			objItemListControls.txtRenkin_BaseCost.color = colorNormal;
			objItemListControls.txtRenkin_Cost.color = colorNormal;
			objItemListControls.btnRenkin_Decide.interactable =false;
			return;
		}

	}


	/// <summary>
	/// 錬金を実行
	/// </summary>
	private void DoRenkin()
	{
		// This flag is cleared before the routine starts. The routine sets it again just before
		// starting the animation it waits on.
		isRenkinEmotioning = false;
		
		//成否判定
		List<EITEM> eList = GetRenkin_SelectedEITEMList();	//選択した素材
		List<RITEM> rItem = GetRenkin_SelectedRITEMList();	//選択した素材に対応する装備アイテム
		bool isSuccess = false;	//成功かどうか

		// With no result record or no ability on it, the roll is skipped and the attempt counts as
		// a failure.
		if (eList.Count > 0)
		{
			EITEM rEItem = GetRenkinEITEM(rItem, eList);	//錬金結果装備を取得
			if (rEItem != null && rEItem.AbilityKbn1 != 0)
			{
				//成功率算出
				float per = GetRenkinSuccessRate(rItem, eList);
				// A rate of 60 succeeds when the float roll lands between 0 and 60.
				float rnd = UnityEngine.Random.Range(0f, 100f);
				if (rnd >= 0 && rnd <= per)
					isSuccess = true;
			}
		}

		StartCoroutine(DoRenkinRoutine(isSuccess));
	}

	IEnumerator DoRenkinRoutine(bool isSuccess)
	{
		// Waits for any other status update, such as an ad bonus, to finish before taking the
		// flag.
		while (isUpdating)
			yield return null;
		isUpdating = true;

		//指示要素の表示制御
		CommonManager.IsBusy = true;
		// The time scale is reset so the WaitForSeconds steps of the animation advance.
		Time.timeScale = 1;

		bool isS = isSuccess;

		//しばらくモーション
		isRenkinEmotioning = true;
		// The animation runs alongside this routine, and the wait near the end holds the result
		// until the animation clears the flag.
		StartCoroutine(ShowRenkinMotion());

		yield return null;

		//選択している装備情報を取得
		List<EITEM> eList = GetRenkin_SelectedEITEMList();	//選択した素材
		// The selection is read again here, because a frame has passed since DoRenkin.
		List<RITEM> rItem = GetRenkin_SelectedRITEMList();	//選択した素材に対応する装備アイテム

		//以下の判定は、上記必須チェックルーチンでも行っているが、念のためチェック
		if (eList.Count == 0)
		{
			isS = false;
		}
		EITEM rEItem = GetRenkinEITEM(rItem, eList);	//錬金結果装備を取得
		if (rEItem == null)
		{
			isS = false;
		}
		if (rEItem != null && rEItem.AbilityKbn1 == 0)
		{
			isS = false;
		}

		if (isS)	//成功
		{
			// On success the result gets a new SeqNo for its ItemCd before it is saved.
			rEItem.SeqNo = CommonFunction.GetNewSeqNo(myDBManager, rEItem.ItemCd);
			myDBManager.UpdateRecord(rEItem);	//錬金結果の装備アイテムｾｰﾌﾞ
		}

		//素材で使う塑は、各アイテムのLvを下げてまたは消滅させる
		//ここから魔晶石配合（魔晶石の配合は例外処理）
		RITEM kRItem = rItem.Find(rItem1 => rItem1.ItemKbn == (int)CommonFunction.ItemKbnEnum.Kaseki);	//魔晶石の配合は例外的
		if (kRItem != null && eList != null && eList.Count > 0)
		{
			List<EITEM> ltemp = eList.FindAll(val => val.ItemCd == kRItem.ItemCd);
			if (ltemp != null && ltemp.Count > 0)
			{
				for (int i = 0; i < ltemp.Count; i++)
				{
					if (isS)
					{
						//成功の場合は消去
						myDBManager.DeleteRecord(ltemp[i]);
					}
					else
					{
						//失敗の場合は、該当能力を３～１８％引き下げ
						float down = UnityEngine.Random.Range(0.03f, 0.19f);	//３％～最大１８％でランダムに
						// On failure each Kaseki loses a random 3 to 19 percent of Ability1. For
						// example, 200 at 0.10 loses 20 and becomes 180.
						ltemp[i].Ability1 -= (long)Mathf.Round(ltemp[i].Ability1 * down);
						if (ltemp[i].Ability1 < 0)
							ltemp[i].Ability1 = 1;	//装備不可になるのを避けるため、最低値１
						myDBManager.UpdateRecordNaked(ltemp[i]);	//ゲームデータ更新
					}
				}
			}
		}

		yield return null;

		//錬金素材分類の処理（魔晶石の配合は含まない）
		int cnt = 0;
		// Material and Syohi records are deleted whether the attempt succeeds or fails.
		List<RITEM> delItems = rItem.FindAll(val => val.ItemKbn == (int)CommonFunction.ItemKbnEnum.Material || val.ItemKbn == (int)CommonFunction.ItemKbnEnum.Syohi);
		if (delItems != null && delItems.Count > 0)
		{
			foreach (RITEM rRec in delItems)
			{
				List<EITEM> ltemp = eList.FindAll(val => val.ItemCd == rRec.ItemCd);
				if (ltemp != null && ltemp.Count > 0)
				{
					foreach (EITEM rec in ltemp)
					{
						// Yields one frame after every two deletions, which spreads the database
						// work over several frames.
						if (cnt == 2)
						{
							cnt = 0;
							yield return null;		
						}
	
						myDBManager.DeleteRecord(rec);	//選択されていたレコードはすべて削除
						cnt++;
					}
				}
			}
		}

		//コスト清算ルーチン
		long baseCost = CommonFunction.ToLong(objItemListControls.txtRenkin_BaseCost.text);
		long cost = CommonFunction.ToLong(objItemListControls.txtRenkin_Cost.text);
		// Both costs are charged on failure too, and the money is floored at 0 before it is saved.
		myStatus.Money -= baseCost;
		myStatus.Money -= cost;

		//０以下にはならないように制御
		if (myStatus.Money < 0)
			myStatus.Money = 0;

		myDBManager.UpdateRecord(myStatus);	//ゲームデータ更新

		// Holds the result until the animation finishes, which takes about 2.4 seconds.
		while (isRenkinEmotioning)
		    yield return null;
		
		objConfirmControls.objRenkinWindow.SetActive(false);

		//ステータス変更
		ChangedMoney();
		// The lock is released before the item list closes and the home data is reloaded.
		isUpdating = false;

		CloseItemListWindow();

		//かせき再読込
		myTChara.KasekiList = myDBManager.SelectEItemList(" where KasekiKbn <> 0 ", "SeqNo");

		RecalcAutoInfo();
		yield return null;

		ClearMyHomeData();
		ShowMyHomeData();
		StartCoroutine(ShowKasekiDataRoutine(true));

		SaveQuestClearState(1);

		if (isS)
		{
			PlaySE(CommonFunction.EffectNo.skill, 0);
			ShowConfirmWindow("錬金に成功しました！\r\n(" + 
				CommonFunction.GetAbilityString(rEItem.AbilityKbn1, rEItem.Ability1) + ")", true);
		}
		else
		{
			PlaySE(CommonFunction.EffectNo.failed, 0);
			ShowConfirmWindow("錬金に失敗しました…");
		}
	}


	IEnumerator ShowRenkinMotion()
	{
		// Sets the flag itself as well, so a direct start still blocks DoRenkinRoutine's final
		// wait.
		isRenkinEmotioning = true;

		HideConfirmWindows();
		objConfirmControls.objRenkinWindow.SetActive(true);
		objConfirmControls.objMain.SetActive(true);

		// Three sound stages 0.8 seconds apart, with the pot shaken in the first and third.
		iTween.Init(objConfirmControls.objRenkinTubo);

		//錬金アニメ１
		PlaySE(CommonFunction.EffectNo.renkin, 1);
		CommonFunction.DoMotion_ShakeScale(objConfirmControls.objRenkinTubo, 50, 50, 1f);
		yield return new WaitForSeconds(0.8f);

		//錬金アニメ２
		PlaySE(CommonFunction.EffectNo.renkin, 2);
		yield return new WaitForSeconds(0.8f);

		//錬金アニメ３
		PlaySE(CommonFunction.EffectNo.renkin, 3);
		CommonFunction.DoMotion_ShakeScale(objConfirmControls.objRenkinTubo, 50, 50, 0.8f);
		yield return new WaitForSeconds(0.8f);

		iTween.Stop(objConfirmControls.objRenkinTubo);

		isRenkinEmotioning = false;
	}

	#region 選択した要素のリストを取得

	List<EITEM> GetRenkin_SelectedEITEMList()
	{
		List<EITEM> eList = new List<EITEM>();
		for (int i = 0; i < objItemListControls.TItems.Count; i++)
		{
			if (objItemListControls.TItems[i].SelCount <= 0)
				continue;

			List<EITEM> temp = new List<EITEM>();
			// Takes SelCount records from the end of the item list. For example, with 5 records
			// and SelCount 2, indices 4 and 3 are taken. A SelCount larger than the list takes
			// every record.
			for (int j = objItemListControls.TItems[i].ItemList.Count - 1; j >= 0; j--)
			{
				temp.Add(objItemListControls.TItems[i].ItemList[j]);

				if (objItemListControls.TItems[i].SelCount == temp.Count)
					break;
			}

			eList.AddRange(temp);
		}
		return eList;
	}

	List<RITEM> GetRenkin_SelectedRITEMList()
	{
		List<RITEM> rList = new List<RITEM>();
		for (int i = 0; i < objItemListControls.TItems.Count; i++)
		{
			if (objItemListControls.TItems[i].SelCount <= 0)
				continue;

			RITEM rRec = objItemListControls.TItems[i].RItem;
			// Each ItemCd appears once, in the order of TItems, even when several rows share a
			// definition.
			RITEM er = rList.Find(val => val.ItemCd == rRec.ItemCd);
			if (er == null)
				rList.Add(rRec);
		}
		return rList;
	}

	#endregion

	#endregion


	#region 広告関係

	void SetAdsStatus()
	{
		// The saved value is the time of the last ad reward. With nothing saved, the ad indicator
		// is shown at once.
		string strData = PlayerPrefs.GetString(CommonFunction.C_SaveKey_AdsDt);
		if (string.IsNullOrEmpty(strData))
		{
			objCommonControls.objInfo_Ads.SetActive(true);
			return;
		}

		DateTime Data = GetSavedDate(strData);
		// A date whose year equals DateTime.MinValue's year is replaced by the current time, which
		// starts a fresh waiting period.
		if (Data.Year == DateTime.MinValue.Year)
		{
			string strDate;
			DateTime now = DateTime.Now;
			strDate = now.ToString("yyyy-MM-dd-HH-mm-ss");
			PlayerPrefs.SetString(CommonFunction.C_SaveKey_AdsDt, strDate);
			PlayerPrefs.Save();
			crtnAds = StartCoroutine(SetAdsStatusRoutine());
			return;
		}

		TimeSpan ts = DateTime.Now - Data;

		float nSec = CommonFunction.ToFloat(ts.TotalSeconds);
		
		// Once the configured number of seconds has passed, the indicator is shown. Until then the
		// check runs again every 60 seconds.
		if (nSec >= CommonFunction.C_Ads_CheckSecond)
		{
			objCommonControls.objInfo_Ads.SetActive(true);
		}
		else
		{
			crtnAds = StartCoroutine(SetAdsStatusRoutine());
		}
	}

	/// <summary>
	/// The routine calls SetAdsStatus again, which starts another round of this routine until the
	/// wait is over. crtnAds keeps the latest handle.
	/// </summary>
	IEnumerator SetAdsStatusRoutine()
	{
		yield return new WaitForSeconds(60f);
		SetAdsStatus();
	}

	public void ReadyAds()
	{
		ClosePopupWindow();

		// Players with IsSkipAd set get the bonus directly, without watching an ad.
		if (myStatus.IsSkipAd != 0)
		{
			StartCoroutine(GetAdsBonus(true));
		}
		else
		{
			PlaySE(CommonFunction.EffectNo.button, 2);
			ShowConfirmWindow(CommonFunction.ConfirmMode.ShowAds);
		}
	}

	void ShowAds()
    {
        ShowOptions options = new ShowOptions();
        options.resultCallback = HandleShowResult;

        //リワード広告
        Advertisement.Show(CommonFunction.PlacementId, options);
    }

    /// <summary>
    /// Restores the UI and the time scale first, whatever the outcome. Only a finished ad grants
    /// the bonus. The waiting timer restarts in every case.
    /// </summary>
    void HandleShowResult(ShowResult result)
    {
		objConfirmControls.objMain.SetActive(false);
		CommonManager.IsBusy = false;
		UnityEngine.Time.timeScale = 1;

        if (result == ShowResult.Finished)
        {
            StartCoroutine(GetAdsBonus(false));
        }
        else if (result == ShowResult.Skipped)
        {
			ShowConfirmWindow("動画広告はスキップされました。");
        }
        else if(result == ShowResult.Failed)
        {
			ShowConfirmWindow("動画広告の再生に失敗しました。\r\nお使いの端末が非対応か、\r\nネットワークが切断されました。");
        }

		crtnAds = StartCoroutine(SetAdsStatusRoutine());
    }

	/// <summary>
	/// Adds one Apple and saves the status under the isUpdating lock. It then stamps the current
	/// time, which restarts the waiting period, and hides the indicator.
	/// </summary>
	IEnumerator GetAdsBonus(bool isSpecialMode)
	{
		while (isUpdating)
			yield return null;
		isUpdating = true;

		//リンゴ入手
		myStatus.Apple++;
		myDBManager.UpdateRecord(myStatus);

		//ステータス変更
		ChangedMoney();

			string strNowTime = DateTime.Now.ToString("yyyy-MM-dd-HH-mm-ss");
			PlayerPrefs.SetString(CommonFunction.C_SaveKey_AdsDt, strNowTime);
			PlayerPrefs.Save();

		objCommonControls.objInfo_Ads.SetActive(false);
		isUpdating = false;

		PlaySE(CommonFunction.EffectNo.prize, 2);
		ShowConfirmWindow("魔法のリンゴ１個を入手しました。");
	}

	#endregion


	#region ヘルプウィンドウ関係


	/// <summary>
	/// The help window is created from its prefab on first use and reused until CloseHelpMenu
	/// destroys it.
	/// </summary>
	void ShowHelpWindow(CommonFunction.HelpKbn kbn)
	{
		//ウィンドウオブジェクト化
		if (objHelpControls.myManager == null)
		{
			GameObject objObject = Instantiate(objHelpControls.objPrefab, 
				objHelpControls.objHelpParent.transform);
			if (objObject == null)
				return;

			objHelpControls.myManager = objObject.GetComponent<HomeTutorialManager>();
		}

		//ヘルプメニュー起動
		if (objHelpControls.myManager == null)
			return;
		objHelpControls.myManager.ShowMenu(kbn, this);
	}

	public void CloseHelpMenu()
	{
		// Destroying the instance and setting the reference to null lets the next ShowHelpWindow
		// create it again. FixedUpdate's automatic attacks also resume once the reference is null.
		objHelpControls.myManager.CloseMenu();
		Destroy(objHelpControls.myManager.gameObject);
		objHelpControls.myManager = null;

		Resources.UnloadUnusedAssets();

		// After the first help window of a first play, play becomes ready and automatic summing
		// starts. The flag is then cleared.
		if (CommonManager.isFirstPlaying)
		{
			CommonManager.IsReadyPlay = true;	//経緯は不明なのですが、ここで初めてReadyPlayがtrueになってました。
			CommonManager.IsBeginAutoSum = true;
			CommonManager.isFirstPlaying = false;
			
			ShowConfirmWindow("今の説明画面は、\r\n[オプション]メニュー内の\r\n[ヘルプ]ボタンより、\r\nもう一度ご覧いただけます。");
		}

		if (CommonManager.isTutorialing)
		{
			CommonManager.isTutorialing = false;

			ShowConfirmWindow("今の説明画面は、\r\n[オプション]メニュー内の\r\n[ヘルプ]ボタンより、\r\nもう一度ご覧いただけます。");
		}
	}

	#endregion


	#region 自動回復

	IEnumerator AutoRecoverRoutine(float waitTime)
	{
		yield return new WaitForSeconds(waitTime);

		// Healing stops when the mode is no longer Door or the monster is gone or dead. The same
		// check after healing ends the repetition.
		if (BattleMode != CommonFunction.BattleMode.Door || 
			targetMonster == null || targetMonster.Hp <= 0)
			yield break;

		targetMonster.Hp += targetMonster.AutoRecoverValue;
		// Capped at the maximum. For example, Hp 90 plus 20 with a maximum of 100 gives 100, which
		// sets the bar fill to 1.0.
		if (targetMonster.Hp > targetMonster.recRMONSTER.HP)
			targetMonster.Hp = targetMonster.recRMONSTER.HP;

		float rate = (float)targetMonster.Hp / targetMonster.recRMONSTER.HP;
		objBattleControls.imgHpBar.fillAmount = rate;

		if (BattleMode != CommonFunction.BattleMode.Door || 
			targetMonster == null || targetMonster.Hp <= 0)
			yield break;

		// Schedules itself again with the same delay, which gives repeated healing until a stop
		// condition holds.
		StartCoroutine(AutoRecoverRoutine(waitTime));
	}

	#endregion




	#region アプリ共通イベント処理


	#region OnFixedUpdate

	void FixedUpdate()
	{
		if (BattleMode == CommonFunction.BattleMode.Door)
		{
			// In Door mode without manual control, and while no help window is open, an attack
			// fires every third fixed step.
			if (!objBattleControls.IsManualBattle && objHelpControls.myManager == null)	//戦闘オート
			{
				autoBattleCounter++;
				if (autoBattleCounter >= 3)
				{
					autoBattleCounter = 0;
					if (targetMonster == null)
						return;
					if (targetMonster.Hp <= 0)
						return;
					DoAttack(false);
				}
			}
		}

		//バースト
		if (isBurstReady)
		{
			if (!objSubWindow_Roten.activeSelf	//ルーレットメニューが閉じている時
				
				&& (BattleMode == CommonFunction.BattleMode.NormalBattle || 
					BattleMode == CommonFunction.BattleMode.Door))
			{
				// In manual battle, burst mode starts after 20 fixed steps and then attacks every
				// fourth step. The return skips the roulette branch in the same step.
				if (objBattleControls.IsManualBattle && objHelpControls.myManager == null)	//戦闘マニュアル
				{
					burstCount++;
					if (isBursting)
					{
						if (burstCount >= 4)
						{
							burstCount = 0;
							if (targetMonster == null)
								return;
							if (targetMonster.Hp <= 0)
								return;

							// Setting attackTimer to 2 also delays Update's own attack countdown
							// in NormalBattle.
							attackTimer = 2f;
							DoAttack(false);
						}
					}
					else
					{
						if (burstCount >= 20)
						{
							burstCount = 0;
							isBursting = true;
						}
					}
					return;
				}
			}
			
			
			//ルーレットが開き中ならば、ルーレットボタンを常時クリックし続ける事をして、「遠心力ルーレット」を連続利用可能にする。
			if (objSubWindow_Roten.activeSelf && objHelpControls.myManager == null)
			{
				burstCount++;
				if (isBursting)
				{
					if (burstCount >= 4)
					{
						burstCount = 0;
						OnRoten_TapButton_Clicked();
					}
				}
				else
				{
					if (burstCount >= 20)
					{
						burstCount = 0;
						isBursting = true;
					}
				}
				return;
			}

		}//isBurstReady
	}

	#endregion


	#region OnUpdate

	void Update()
	{
		UpdateBase();
		// Nothing below runs while another flow, such as crafting or an ad, has marked the manager
		// busy.
		if (CommonManager.IsBusy)
			return;

		// This is a one-shot request: the flag is cleared as the coroutine starts.
		if (CommonManager.IsBeginAutoSum)
		{
			CommonManager.IsBeginAutoSum = false;
			crtnAutoSum = StartCoroutine(OnApplicationBegin());
		}


			switch(BattleMode)
			{
				case CommonFunction.BattleMode.NormalBattle:

					//単独モードの時の攻撃
					if (attackTimer <= 0f)
					{
						attackTimer = myTChara.AttackTime;
						// The return skips the rest of this frame, including the voltage, message
						// and Escape handling.
						DoAttack(true);
						return;
					}
					else
					{
						attackTimer -= Time.deltaTime;
					}
					break;
			}

		//ルーレットフィーバー演出の制御
		objRotenControls.SaleTimer += Time.deltaTime;
		// The roulette voltage rises once every 0.4 seconds of unblocked frames.
		if (objRotenControls.SaleTimer >= 0.4f)
		{
			objRotenControls.SaleTimer = 0;
			IncreaseVoltage(false);
		}

		resultTimer += Time.deltaTime;
		// Every 3.5 seconds one queued message is shown and removed, oldest first. When the queue
		// is empty the text is cleared.
		if (resultTimer >= 3.5f)
		{
			resultTimer = 0;
			if (resultList == null || resultList.Count == 0)
			{
				if (!string.IsNullOrEmpty(objBattleControls.txtResult.text))
					objBattleControls.txtResult.text = string.Empty;
			}
			else
			{
				objBattleControls.txtResult.text = resultList[0];
				resultList.RemoveAt(0);

				if (CommonManager.NowActionMode == CommonFunction.ActionMode.Home)
				{
					CommonFunction.DoMotion_ShakeScale(objBattleControls.txtResult.gameObject, 2, 2, 0.3f);
				}
			}
		}

		//アプリ終了：Android用
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			// The Escape key, which is Android's back button, asks for confirmation before the app
			// quits.
			ShowConfirmWindow(CommonFunction.ConfirmMode.AppilicationQuit);
			return;
		}
	}

	#endregion


	#endregion


}
