/*
 * Runs the home screen's tower battle: it builds a floor's monster list, runs each encounter's
 * approach, resolves tap and automatic attacks into damage, experience, coins and item drops, and
 * sets up the door (barrier or final boss) fight. ChangeFloor rebuilds monsterList and ends in
 * BattleReset, which stops running coroutines, hides the monster and starts DoRunning. When
 * DoRunning finishes it sets BattleMode to NormalBattle or Door. After that, DoAttack starts
 * DoAttackRoutine, which lowers targetMonster.Hp and, on a kill, updates status and records
 * through UpdateData. SimulationAutoBattle replays the same damage rules offline with
 * deterministic counters, and isSimulationing keeps live attacks from applying a kill while a
 * simulation runs.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Advertisements;

/// <summary>
/// ホーム画面 画面遷移管理クラス
/// </summary>
public partial class HomeManager : ManagerBase
{
	#region 画面初期化

	#region オートバトルのシュミレート処理

	/// <summary>
	/// 応急値を集計する
	/// </summary>
	/// <param name="minute">集計する時間 (ただし今の撃破AT値 + 出現モンスター数の範囲で集計される)</param>
	/// <returns>撃破出来た各モンスターの数</returns>
	private List<TMONSTER> SimulationAutoBattle(int minute)
	{
		// 
		List<TMONSTER> retList = new List<TMONSTER>();

		// 指定時間
		float aimSec = float.MaxValue;
		try
		{
			// Converts the requested minutes into the virtual-time budget; a minute of 5 gives 300
			// seconds, and the loop below stops as soon as accumulated time reaches that value.
			aimSec = minute * 60f;
		}
		catch
		{
			aimSec = float.MaxValue;
		}

		// モンスターリストがからの場合は空のリストを返却する
		List<TMONSTER> validMonsterList = monsterList.FindAll((TMONSTER val) => { return !val.IsDoor; });
		// Door monsters are filtered out so the simulation only cycles the floor's regular
		// monsters; with none left the caller gets an empty list.
		if (validMonsterList == null || validMonsterList.Count == 0)
		{
			return retList;
		}

		// ループ用変数
		int monsterIndex = 0;
		// Loop state: a null targetMonster means the next monster must be taken from the list, hp
		// is its remaining health, and the three counters step 0 to 99 so each rate fires for a
		// fixed share of attacks instead of by random rolls.
		TMONSTER targetMonster = null;
		long hp = 0;
		float nowSec = 0f;
		float criticalCnt = 0;
		float autoDblAttackCnt = 0;
		float deathAttackCnt = 0;

		// Each new monster costs AimRunningTime plus a 0.25 s pause and each attack costs
		// AttackTime. For example, with AimRunningTime 2, AttackTime 0.5 and monsters that die in
		// 3 hits, one kill takes 3.75 s. A 60 s budget then gives 15 kills, because the attack
		// that would finish the 16th lands at exactly 60 s and the loop stops before it is
		// applied.
		while (nowSec >= 0 && nowSec < aimSec && nowSec < float.MaxValue)
		{
			// モンスターデータが無い場合は取得する
			if (targetMonster == null)
			{
				// 突入時間分時間秒数を追加
				nowSec += myTChara.AimRunningTime;

				// 指定された時間が指定時間を超えた場合は終了
				if (nowSec < 0 || nowSec >= aimSec || nowSec >= float.MaxValue)
				{
					break;
				}

				// 出現しているモンスターリストの総数を越えていたら頭に戻る
				if (monsterIndex < 0 || monsterIndex >= validMonsterList.Count)
				{
					// Monsters are fought in list order and the index wraps back to the start, so
					// the result repeats the cycle of regular monsters.
					monsterIndex = 0;
				}

				// モンスターの取得
				targetMonster = validMonsterList[monsterIndex];
				// HP comes from the master record rather than TMONSTER.Hp, so the live battle's
				// current target is not touched by the simulation.
				hp = targetMonster.recRMONSTER.HP;
				monsterIndex++;

				// 仮想時間を加算
				nowSec += 0.25f;		// 次モンスターへの休憩時間
			}

			// 仮想時間を加算
			nowSec += myTChara.AttackTime;

			// 指定された時間が指定時間を超えた場合は終了
			if (nowSec < 0 || nowSec >= aimSec || nowSec >= float.MaxValue)
			{
				break;
			}

			//----------------------------------------------------------------------------------------------------
			// ダメージ計算
			//----------------------------------------------------------------------------------------------------
			long dmg = 0;

			// 確率判定用のカウンタは100で一巡させる
			if (deathAttackCnt >= 100)
			{
				deathAttackCnt = 0;
			}

			// The death hit fires while the counter is between 0 and the rate inclusive. With
			// DeathAttackRate 10 that is counter values 0 to 10, which is 11 of every 100 attacks.
			// Setting damage to the record's full HP makes that hit always a kill.
			if (myTChara.DeathAttackRate != 0 && deathAttackCnt >= 0 && deathAttackCnt <= myTChara.DeathAttackRate)
			{
				// デス攻撃
				dmg = targetMonster.recRMONSTER.HP;
			}
			else
			{
				// 通常攻撃
				dmg = myTChara.Atk;

				// The critical and double-attack counters only advance on non-death attacks, so
				// their cycles drift relative to the death counter.
				if (criticalCnt >= 100)
				{
					criticalCnt = 0;
				}

				if (myTChara.CriRate != 0 && criticalCnt >= 0 && criticalCnt <= myTChara.CriRate)
				{
					// クリティカル攻撃
					dmg = myTChara.CriAtk;
				}

				if (autoDblAttackCnt >= 100)
				{
					autoDblAttackCnt = 0;
				}

				// Doubling is applied after the critical swap, so a critical of 500 becomes 1000
				// before defense.
				if (myTChara.DoubleAttackRate != 0 && autoDblAttackCnt >= 0 && autoDblAttackCnt <= myTChara.DoubleAttackRate)
				{
					// 2回攻撃
					dmg = (long)Mathf.Round(dmg * 2f);
				}

				// 防御計算
				if (targetMonster.recRMONSTER.Def > 0)
				{
					// Defense is a tenth of the monster's Def read as a percentage, minus the
					// character's DeffenceRate percentage. For example, Def 300 gives 0.3, a
					// DeffenceRate of 10 lowers it to 0.2, and 1000 damage becomes 800. A result
					// of zero or less leaves damage unchanged.
					float monDef = (targetMonster.recRMONSTER.Def / 10f) / 100f;
					monDef -= myTChara.DeffenceRate / 100f;
					if (monDef > 0)
					{
						dmg -= (long)Mathf.Round(dmg * monDef);
					}
				}

				criticalCnt++;
				autoDblAttackCnt++;
			}

			// The death counter advances on every simulated attack, whichever branch was taken.
			deathAttackCnt++;

			// HPを減らす
			hp -= dmg;
			// A killed monster is appended once per kill, so the same TMONSTER can appear many
			// times and the list length is the total kill count.
			if (hp <= 0)
			{
				// モンスターを撃破した
				retList.Add(targetMonster);
				targetMonster = null;					// 次のモンスター取得
			}
		}

		return retList;
	}

	#endregion オートバトルのシュミレート処理

	/// <summary>
	/// -
	/// </summary>
	public void ClearAllData()
	{
		// すべてのデータを初期化する
		DBChecker.DeleteAll(myDBManager.GetDynamicManager());
		// Clears the dynamic database tables and every PlayerPrefs key, including the tutorial
		// history that ShowTutorial reads, then switches the common action mode to
		// ApplicationQuit.
		PlayerPrefs.DeleteAll();
		CommonManager.NowActionMode = CommonFunction.ActionMode.ApplicationQuit;
	}

	/// <summary>
	/// 
	/// </summary>
	/// <returns></returns>
	public DBManager GetDBManager()
	{
		return this.myDBManager;
	}

	/// <summary>
	/// 
	/// </summary>
	/// <returns></returns>
	public EffectManager GetEffectManager()
	{
		return this.myEffectManager;
	}

	/// <summary>
	/// 
	/// </summary>
	/// <returns></returns>
	public ESTATUS GetStatus()
	{
		return this.myStatus;
	}

	/// <summary>
	/// チュートリアルのウィンドウを表示する
	/// </summary>
	private void ShowTutorial(CommonFunction.HelpKbn kbn)
	{
		// チュートリアルを見た履歴を取得する
		int historyValue = PlayerPrefs.GetInt(CommonFunction.C_SaveKey_Tutorial);

		// 指定された内容をチュートリアル見た判定とする
		int judgeValue = (int)kbn;

		// Tutorial history is a bit set with one help kind per bit. If the history is 0b0101 and
		// kbn is 0b0010, the AND is zero, so the help is shown and 0b0111 is stored.
		if ((historyValue & judgeValue) != 0)
		{
			// 見たことがある
			return;
		}

		// The tutorial flag is raised before the help window opens, so other code checking
		// CommonManager.isTutorialing sees it for the window's whole lifetime.
		CommonManager.isTutorialing = true;

		// ヘルプ画面を表示する
		ShowHelpWindow(kbn);

		// 見たフラグを更新して戻す
		PlayerPrefs.SetInt(CommonFunction.C_SaveKey_Tutorial, historyValue | judgeValue);
		// Saving at once keeps the seen flag even if the app is closed before PlayerPrefs would
		// otherwise flush.
		PlayerPrefs.Save();
	}

	/// <summary>
	/// ポップアップウィンドウを閉じる
	/// </summary>
	private void ClosePopupWindow()
	{
		// Hides both battle popups, the auto-battle summary and the floor picker; the door button
		// calls this before its confirmation window.
		this.objSubWindow_AutoBattle.SetActive(false);
		this.objSubWindow_Floor.SetActive(false);
	}

	#endregion 画面初期化

	#region ボタンイベント

	/// <summary>
	/// マイホームボタンクリック時
	/// </summary>
	public void OnMyHomeButton_Clicked()
	{
		// Every menu button below ignores taps while CommonManager.IsBusy is set, so a screen
		// change cannot start on top of another.
		if (CommonManager.IsBusy)
		{
			return;
		}

		// マイホーム画面を表示する
		ShowMyHomeWindow();
	}

	/// <summary>
	/// バンジィボタンクリック時
	/// </summary>
	public void OnVanJiiButton_Clicked()
	{
		if (CommonManager.IsBusy)
		{
			return;
		}

		ShowVanjiiWindow();
	}

	/// <summary>
	/// 購買所ボタンクリック時
	/// </summary>
	public void OnItemShopButton_Clicked()
	{
		if (CommonManager.IsBusy)
		{
			return;
		}

		ShowItemShopWindow();
	}

	/// <summary>
	/// 漂泊ボタンクリック時
	/// </summary>
	public void OnRotenButton_Clicked()
	{
		if (CommonManager.IsBusy)
		{
			return;
		}

		ShowRotenWindow();
	}

	/// <summary>
	/// 図鑑ボタンクリック時
	/// </summary>
	public void OnLibraryButton_Clicked()
	{
		if (CommonManager.IsBusy)
		{
			return;
		}

		ShowLibraryWindow();
	}

	/// <summary>
	/// バトルボタンクリック時
	/// </summary>
	public void OnBattleButton_Clicked()
	{
		if (CommonManager.IsBusy)
		{
			return;
		}

		// Opening from the menu passes true so the window-open sound is played.
		ShowBattleWindow(true);
	}

	/// <summary>
	/// オプションボタンクリック時
	/// </summary>
	public void OnOptionButton_Clicked()
	{
		if (CommonManager.IsBusy)
		{
			return;
		}

		ShowOptionWindow();
	}

	/// <summary>
	/// フレームの閉じるボタンクリック時
	/// </summary>
	public void OnFrameCloseButton_Clicked()
	{
		// The cancel sound is played here, and ShowBattleWindow is then called with false so the
		// shared window routine does not add a second sound.
		PlaySE(CommonFunction.EffectNo.cancel);

		// タップ画面を閉じる
		CloseTapWindow();

		// バトル画面を閉じる
		ShowBattleWindow(false);
	}

	#endregion ボタンイベント

	#region フロア遷移

	/// <summary>
	/// バトル画面を表示する
	/// </summary>
	private void ShowBattleWindow(bool isPlaySe)
	{
		// ウィンドウを表示する
		if (!ShowSubWindow_Common(objSubWindow_Battle, CommonFunction.ActionMode.Home, isPlaySe))
		{
			// If the shared sub-window routine returns false, none of the battle setup below runs.
			return;
		}

		// バトルコントロールが未作成の場合は先に作る
		if (!objBattleControls.IsInitialized)
		{
			// BasePos is captured from the monster's placed position before ChangeFloor runs.
			// ChangeFloor ends in BattleReset, which moves the monster to the hide position, and
			// DoRunning later uses BasePos as the point the monster stops at.
			objBattleControls.BasePos = new Vector3(
				objBattleControls.objMonster.transform.position.x,
				objBattleControls.objMonster.transform.position.y,
				objBattleControls.objMonster.transform.position.z);
			ChangeFloor(myStatus.NowFloorNo);
			objBattleControls.IsInitialized = true;
		}

		// バトル画面を更新する
		this.objSubWindow_Battle.SetActive(true);

		// キャラ画面もターゲット距離に現状セットする
		this.objSubWindow_BattleMonster.SetActive(true);

		// ドア階に行く前はランニング画面のまま
		if (BattleMode == CommonFunction.BattleMode.Run)
		{
			// Re-entering the screen during an approach restores the running animation that the
			// window change may have left in another state.
			SetCharaActionKbn(CommonFunction.ActionKbn.Run);
		}
	}

	/// <summary>
	/// 指定された階にフロアを変更する
	/// </summary>
	/// <param name="floorNo"></param>
	private void ChangeFloor(int floorNo)
	{
		// 階情報をセットする
		myStatus.NowFloorNo = floorNo;

		// モンスターリストが存在している場合は初期化する
		if (monsterList != null)
		{
			// References from the previous floor's list are dropped first so that
			// Resources.UnloadUnusedAssets can free their sprites.
			foreach (TMONSTER work in monsterList)
			{
				work.recRMONSTER	= null;
				work.recRITEM		= null;
				work.sprMonster		= null;
			}

			Resources.UnloadUnusedAssets();
		}

		// リストを作る
		monsterList = new List<TMONSTER>();

		// データベースから指定された階に出現するモンスターを抽出する
		List<RMONSTER> recList = myDBManager.SelectRMonsterList(myStatus.NowFloorNo);
		if (recList == null)
		{
			// A failed monster query switches the app to quit mode instead of continuing with an
			// empty floor.
			CommonManager.NowActionMode = CommonFunction.ActionMode.ApplicationQuit;
			return;
		}

		// バトル用にリストを作る
		for (int idx = 0; idx < recList.Count; idx++)
		{
			TMONSTER monster	= new TMONSTER();
			monster.Index		= idx;
			monster.recRMONSTER	= recList[idx];
			monster.recRITEM	= myDBManager.SelectRItem(monster.recRMONSTER.ItemCd);
			// Sprites are loaded by monster number from the Resources monster folder; regular
			// monsters are always built with IsDoor false, and DoorBattleReady adds the door
			// monster later.
			monster.sprMonster	= Resources.Load<Sprite>("monster/img_monster_" + monster.recRMONSTER.MonsterNo.ToString() + "_x16");
			monster.IsDoor		= false;

			monsterList.Add(monster);
		}

		// 各ボタンの状態を制御する
		this.objBattleControls.imgDoorClear.gameObject.SetActive(false);
		this.objBattleControls.btnEscape.interactable	= false;
		this.objBattleControls.btnSkip.interactable		= true;
		this.objBattleControls.btnFloor.interactable	= false;
		// The floor-change button is only enabled once more than the first floor is unlocked.
		if (myStatus.MaxFloorNo != 1)
		{
			this.objBattleControls.btnFloor.interactable	= true;
		}

		this.objBattleControls.btnDoor.interactable	= false;
		// The door button requires standing on the highest unlocked floor, and the IsCleared check
		// below turns it back off once the game is cleared.
		if (myStatus.MaxFloorNo == myStatus.NowFloorNo)
		{
			this.objBattleControls.btnDoor.interactable	= true;
		}

		if (myStatus.IsCleared != 0)
		{
			this.objBattleControls.btnDoor.interactable	= false;
		}

		// 結果はクリアしておく
		this.objBattleControls.txtResult.text = string.Empty;

		//===========================
		// フロア情報を変更する
		//===========================
		txtSubWindow_Title.text = "シュギョーのとう " + myStatus.NowFloorNo.ToString() + "F";

		// オートバトル集計を再計算する
		RecalcAutoInfo();

		// ステータスをクリアする
		UpdateData(myStatus);

		// 画面状態を戻す
		BattleReset(false);
	}

	#endregion フロア遷移

	#region バトル処理

	#region バトルリセット
	/// <summary>
	/// バトル状態をリセットする
	/// </summary>
	private void BattleReset(bool isDoorBattle)
	{
		// 攻撃エフェクトをクリアする
		DestroyHitRoutines();

		// ルーチンを作り直す
		if (objBattleControls.runRoutine != null)
		{
			// Any approach or pending next-battle coroutine is stopped so two approaches never
			// move the monster at once.
			StopCoroutine(objBattleControls.runRoutine);
		}

		if (objBattleControls.nextBattleRoutine != null)
		{
			StopCoroutine(objBattleControls.nextBattleRoutine);
		}

		// モンスター画像初期化
		Vector3 startPos = new Vector3(objBattleControls.objMonsterHidePos.transform.position.x,
			objBattleControls.objMonsterHidePos.transform.position.y,
			objBattleControls.objMonsterHidePos.transform.position.z);
		// The monster starts at the hide position fully transparent with a full but invisible HP
		// bar; DoRunning fades it in and measures its travel distance from here.
		objBattleControls.objMonster.transform.position = new Vector3(startPos.x, startPos.y, startPos.z);
		objBattleControls.objMonster.SetActive(true);
		objBattleControls.imgMonster.color = Color.clear;
		objBattleControls.imgHpBarBase.color = Color.clear;
		objBattleControls.imgHpBar.color = new Color(1f, 1f, 1f, 0f);
		objBattleControls.imgHpBar.fillAmount = 1f;
		objBattleControls.txtTarget.text = string.Empty;

		if (isManualKilled == false)
		{
			// attackTimer is reset unless a manual kill led to this reset, in which case the
			// cooldown value carries into the next encounter.
			attackTimer = 0f;
		}

		// スタート地点から出現ポイントに移動させるサブルーチンを呼ぶ
		StartRunning(isDoorBattle);
	}

	#endregion バトルリセット

	#region Cahra Action

	/// <summary>
	/// キャラクターアクションを指定する
	/// </summary>
	/// <param name="actionKbn"></param>
	public void SetCharaActionKbn(CommonFunction.ActionKbn actionKbn)
	{
		// Runs through a coroutine so the animator change can wait for the character animation to
		// finish initializing.
		StartCoroutine(SetCharaActionKbnRoutine(actionKbn));
	}

	/// <summary>
	/// アニメ準備完了したタイミングでアクションを指定する
	/// </summary>
	/// <param name="actionKbn"></param>
	/// <returns></returns>
	private IEnumerator SetCharaActionKbnRoutine(CommonFunction.ActionKbn actionKbn)
	{
		// アニメ準備完了まで待機する
		if (!objBattleControls.animeChara.isInitialized)
		{
			// Only one frame is waited here, then the animator is set regardless of whether
			// initialization has finished.
			yield return null;
		}

		// The parameter is written only when it changes. Wait and Run reset speed to 1 because
		// DoAttackRoutine raises it to 6 for tap attacks.
		if (objBattleControls.animeChara.GetInteger("ActionKbn") != (int)actionKbn)
		{
			if (actionKbn == CommonFunction.ActionKbn.Wait)
			{
				objBattleControls.animeChara.speed = 1;
			}

			if (actionKbn == CommonFunction.ActionKbn.Run)
			{
				objBattleControls.animeChara.speed = 1;
			}

			objBattleControls.animeChara.SetInteger("ActionKbn", (int)actionKbn);
		}
	}

	#endregion Cahra Action

	#region バトル本体処理

	#region ランニング処理

	/// <summary>
	/// ランニング処理を開始する
	/// </summary>
	private void StartRunning(bool isDoorBattle)
	{
		// The handle is stored so BattleReset, DoorBattleReady and FinishedDoorBattle can stop the
		// approach.
		objBattleControls.runRoutine = StartCoroutine(DoRunning(isDoorBattle));
	}

	/// <summary>
	/// ランニング処理
	/// </summary>
	/// <returns></returns>
	private IEnumerator DoRunning(bool isDoorBattle)
	{
		// 一時変数
		float nowTime		= 0f;
		// alphaTimer only counts time spent inside the fade-in window, while nowTime counts the
		// whole approach.
		float alphaTimer	= 0f;

		// 戦闘中状態に移行
		BattleMode = CommonFunction.BattleMode.Run;

		// 攻撃アクションは停止しておく
		objBattleControls.objMonsterItem.StopMotion();

		//-----------------------------------------------------------------------------------------
		// モンスターを決定して、画像・サイズを更新する
		//-----------------------------------------------------------------------------------------
		targetMonster = GetMonster(isDoorBattle);
		// Picking the target also resets its Hp from the record, so a monster met again starts at
		// full health.
		objBattleControls.imgMonster.sprite = targetMonster.sprMonster;
		Vector3 defaultScale = new Vector3(targetMonster.recRMONSTER.Scale, targetMonster.recRMONSTER.Scale, 1f);
		objBattleControls.objMonster_PivotParent.transform.localScale = defaultScale;
		objBattleControls.imgMonster.color = Color.clear;
		// The HP bar base is scaled against the monster's scale so the bar keeps roughly the same
		// screen height. For example, Scale 1.7 gives 0.5 / 1.7 × 0.9, about 0.265.
		float hScale = (0.5f / targetMonster.recRMONSTER.Scale) * 0.9f;
		this.objBattleControls.imgHpBar.gameObject.transform.localScale = Vector3.one;
		this.objBattleControls.imgHpBarBase.gameObject.transform.localScale = new Vector3(1f, hScale, 1f);

		// X軸だけを利用して時間内に着ければよし
		float dis = Mathf.Abs(objBattleControls.BasePos.x - objBattleControls.objMonster.transform.position.x);		// absはマイナスを外した絶対値を取る
		SetCharaActionKbn(CommonFunction.ActionKbn.Run);

		// 速度上げて再開する
		objBattleControls.objScroller.speed = 2;
		// The background scrolls at double speed while the character runs.
		objBattleControls.objScroller.ValidScroll = true;

		//-----------------------------------------------------------------------------------------
		// ルーチン処理
		//-----------------------------------------------------------------------------------------
		yield return null;

		// Counts down in real frame time until AimRunningTime has passed, showing the remaining
		// seconds with two decimals.
		while (nowTime < myTChara.AimRunningTime)
		{
			// 時間経過
			nowTime += Time.deltaTime;
			float oddTime = myTChara.AimRunningTime - nowTime;
			if (oddTime < 0f)
			{
				oddTime = 0f;
			}

			if (isDoorBattle)
			{
				objBattleControls.txtTarget.text = myStatus.NowFloorNo.ToString() + "Fのドアまで\r\nあと " + oddTime.ToString("0.00") + "sec";
			}
			else
			{
				objBattleControls.txtTarget.text = "バトルスタートまで\r\nあと " + oddTime.ToString("0.00") + "sec";
			}

			// フェードイン
			if (nowTime >= (myTChara.AimRunningTime / 1.5f))
			{
				// アルファ加算する
				alphaTimer += Time.deltaTime;
				// Fading starts after two thirds of the approach and runs at a rate that would
				// reach full opacity after another two thirds. With AimRunningTime 3 it starts at
				// 2 s, but only 1 s remains, so alpha reaches about half before the loop ends and
				// the lines after the loop set it to opaque.
				float alpha = (alphaTimer * 255) / (myTChara.AimRunningTime / 1.5f);
				if (alpha >= 255)
				{
					alpha = 255;
				}

				objBattleControls.imgMonster.color = new Color(0f, 0f, 0f, alpha / 255);
				objBattleControls.imgHpBar.color = new Color(1f, 1f, 1f, alpha / 255);
				objBattleControls.imgHpBarBase.color = new Color(0f, 0f, 0f, alpha / 255);
			}

			// 背景を動かす
			float setX = objBattleControls.BasePos.x + dis - (dis * nowTime / myTChara.AimRunningTime);
			// The monster slides linearly from BasePos.x + dis to BasePos.x over AimRunningTime;
			// the scale is reapplied every frame.
			objBattleControls.objMonster.transform.position = new Vector3(setX, objBattleControls.BasePos.y, objBattleControls.BasePos.z);
			objBattleControls.objMonster_PivotParent.transform.localScale = defaultScale;

			// 設定値になったら戦闘開始
			if (setX <= objBattleControls.BasePos.x)
			{
				// 走りをやめる
				// バトルアニメを再開するが遅くして白兵戦っぽくする
				SetCharaActionKbn(CommonFunction.ActionKbn.Wait);

				// 移動を止める
				objBattleControls.objMonster.transform.position = new Vector3(objBattleControls.BasePos.x, objBattleControls.BasePos.y, objBattleControls.BasePos.z);
				// Once the monster reaches its base point the character switches to the waiting
				// stance and scrolling stops.
				objBattleControls.objScroller.ValidScroll = false;
			}

			// 次の処理
			yield return null;
		}

		// 数値を確定
		objBattleControls.imgMonster.color = Color.black;
		objBattleControls.imgHpBar.color = Color.white;
		objBattleControls.imgHpBarBase.color = Color.black;
		objBattleControls.objMonster_PivotParent.transform.localScale = defaultScale;
		objBattleControls.objMonster.transform.position = new Vector3(objBattleControls.BasePos.x, objBattleControls.BasePos.y, objBattleControls.BasePos.z);
		// After the loop every visual is snapped to its final value, so short frames or a rough
		// fade still end in the same state.
		objBattleControls.txtTarget.text = "バトル中！\r\n" + "vs " + targetMonster.recRMONSTER.MonsterNm;

		// タップを止める
		if (!isDoorBattle)
		{
			// Tap attacks are only enabled for regular monsters.
			objBattleControls.IsManualBattle = true;
		}

		//-------------------------------------------
		// ステートを戻す
		//-------------------------------------------
		SetCharaActionKbn(CommonFunction.ActionKbn.Wait);

		objBattleControls.objScroller.ValidScroll = false;

		if (isDoorBattle)
		{

			objBattleControls.objBossTimer.SetActive(true);
			objBattleControls.txtBossTimer.text = "30";
			// A door fight starts a 30-second boss timer and an auto-recover coroutine, and only
			// then switches BattleMode to Door.
			objBattleControls.bossRoutine = StartCoroutine(BossTimerRoutine());

			// ドア処理に移行
			BattleMode = CommonFunction.BattleMode.Door;

			// 回復も行う
			StartCoroutine(AutoRecoverRoutine(0.0773f));
		}
		else
		{
			// BattleMode is changed only after all setup, because OnAttackPanel_Clicked rejects
			// taps while the mode is still Run.
			BattleMode = CommonFunction.BattleMode.NormalBattle;
		}

		// モーションを始める
		objBattleControls.objMonsterItem.IsMotion = true;
	}

	/// <summary>
	/// モンスターデータをリストにロード
	/// </summary>
	/// <returns></returns>
	private TMONSTER GetMonster(bool isDoorBattle)
	{
		// 利用可能なタイプの画像のみにで絞込んでから戦闘させる
		List<TMONSTER> targetList = null;

		if (isDoorBattle)
		{
			// The filtered list must not be empty, since an empty list makes the random index
			// point past its end. For door battles DoorBattleReady adds the door monster to
			// monsterList before the approach starts.
			targetList = monsterList.FindAll((TMONSTER val) => { return val.IsDoor; });
		}
		else
		{
			targetList = monsterList.FindAll((TMONSTER val) => { return !val.IsDoor; });
		}

		// ランダムに抽出する
		int rndIndex = UnityEngine.Random.Range(0, targetList.Count);
		// The integer Random.Range excludes its upper bound, so every index in the filtered list
		// can be drawn.
		TMONSTER retMonster = targetList[rndIndex];
		retMonster.Hp = retMonster.recRMONSTER.HP;
		return retMonster;
	}

	#endregion ランニング処理

	#region 攻撃処理

	///--------------------------------------------------------
	/// 攻撃
	///--------------------------------------------------------

	/// <summary>
	/// バトルウィンドウボタンクリック
	/// </summary>
	public void OnBattleWindowButton_Clicked()
	{
		// アクティブ状態
		if (objBattleControls.objBattleWindow.activeSelf)
		{
			// Toggles the tap panel by its current active state, using the cancel sound when
			// closing and the button sound when opening.
			PlaySE(CommonFunction.EffectNo.cancel, 2);

			// ウィンドウを閉じる
			CloseTapWindow();
		}
		else
		{
			// 非アクティブ状態

			PlaySE(CommonFunction.EffectNo.button, 2);

			// ウィンドウを開く
			OpenTapWindow();
		}
	}

	/// <summary>
	/// タップウィンドウを開く
	/// </summary>
	private void OpenTapWindow()
	{
		// フレームの状態を開いた状態にする
		this.objBattleControls.objBattleWindow.SetActive(true);
		this.objBattleControls.txtBattleWindow.text = "タップパネルをとじる";
	}

	/// <summary>
	/// タップウィンドウを閉じる
	/// </summary>
	private void CloseTapWindow()
	{
		// フレームの状態を閉じた状態にする
		this.objBattleControls.objBattleWindow.SetActive(false);
		this.objBattleControls.txtBattleWindow.text = "タップパネルをひらく";
	}

	/// <summary>
	/// アタックポイントクリック時
	/// </summary>
	public void OnAttackPanel_Clicked()
	{
		// A pending burst is armed on every tap, even during the approach or when tap attacks are
		// disabled, because this check comes before those early returns.
		if (myTStatus.IsBurst && !isBursting)
		{
			isBurstReady = true;
			isBursting = false;
		}

		if (BattleMode == CommonFunction.BattleMode.Run)
		{
			return;
		}

		if (objBattleControls.IsManualBattle == false)
		{
			// マニュアル戦闘ではない
			return;
		}

		// いきなり2回攻撃された場合はクールダウンGoを出す
		if (attackTimer < 2)
		{
			// attackTimer is raised to at least 2 on every accepted tap.
			attackTimer = 2;
		}

		DoAttack(false);
	}

	/// <summary>
	/// 攻撃処理
	/// </summary>
	/// <param name="isAutoAttack"></param>
	private void DoAttack(bool isAutoAttack)
	{
		// シュミレート中は処理を受け付けない
		if (isSimulationing)
		{
			// No attack starts while a simulation runs; a kill that lands during one waits inside
			// DoAttackRoutine instead.
			return;
		}

		// Automatic attacks are delayed by 0.05 s, while taps resolve in the same frame.
		if (isAutoAttack)
		{
			// 自動攻撃
			StartCoroutine(DoAttackRoutine(0.05f, isAutoAttack));
		}
		else
		{
			// クリック攻撃
			StartCoroutine(DoAttackRoutine(0f, isAutoAttack));
		}
	}

	/// <summary>
	/// 攻撃処理
	/// </summary>
	/// <param name="isAutoAttack"></param>
	/// <returns></returns>
	private IEnumerator DoAttackRoutine(float delayTime, bool isAutoAttack)
	{
		// 撃破済みの場合は処理を行わない
		if (targetMonster.Hp <= 0)
		{
			// HP is checked again after the delay because another attack coroutine may have killed
			// the target in the meantime.
			yield break;
		}

		//----------------------------------------------------------------
		// 攻撃時間調整
		//----------------------------------------------------------------
		if (delayTime > 0)
		{
			yield return new WaitForSeconds(delayTime);
		}

		// 撃破済みの場合は終了
		if (targetMonster.Hp <= 0)
		{
			yield break;
		}

		//----------------------------------------------------------------
		// AT処理
		//	ランダム(突き・スイング・切り上げ・タオル振り回し
		//----------------------------------------------------------------
		int idx = UnityEngine.Random.Range(0, 3);

		float speed = 1.0f;
		CommonFunction.ActionKbn actionKbn = CommonFunction.ActionKbn.Wait;
		switch (idx)
		{
			case 0:
				actionKbn = CommonFunction.ActionKbn.Stab;
				break;
			case 1:
				actionKbn = CommonFunction.ActionKbn.Swing;
				break;
			case 2:
				actionKbn = CommonFunction.ActionKbn.Skill;
				break;
		}

		if (isAutoAttack == false)
		{
			// Tap attacks play their animation six times faster than automatic ones.
			speed = 1 * 6;
		}

		objBattleControls.animeChara.speed = speed;

		if (CommonManager.NowActionMode == CommonFunction.ActionMode.Home)
		{
			SetCharaActionKbn(actionKbn);
		}

		// アニメ
		AnimatorStateInfo info = objBattleControls.animeChara.GetCurrentAnimatorStateInfo(0);
		objBattleControls.animeChara.Play(info.fullPathHash, 0, 0f);

		long dmg = 0;
		bool isDeathAttack = false;
		// Door monsters are immune to the death attack; otherwise a roll from 0 to 100 at or below
		// DeathAttackRate sets an overwhelming damage value.
		if (targetMonster.IsDoor == false && myTChara.DeathAttackRate > 0)
		{
			//---------------------------------------------------
			// 死ねや攻撃
			//---------------------------------------------------
			float deathRate = UnityEngine.Random.Range(0f, 100f);
			if (deathRate >= 0f && deathRate <= myTChara.DeathAttackRate)
			{
				dmg = 9999999999999L;
				isDeathAttack = true;
			}
		}

		bool isCritical = false;
		bool isDoubleAttack = false;

		if (isDeathAttack == false)
		{
			//---------------------------------------------------
			// ダメージ
			//---------------------------------------------------
			dmg = GetDamage(false);

			//---------------------------------------------------
			// クリティカル攻撃
			//---------------------------------------------------
			if (myTChara.CriRate > 0)
			{
				float criticalRate = UnityEngine.Random.Range(0f, 100f);
				if (criticalRate >= 0f && criticalRate <= myTChara.CriRate)
				{
					// A critical replaces the normal damage with a fresh critical roll from
					// GetDamage rather than scaling the earlier value.
					dmg = GetDamage(true);
					isCritical = true;
				}
				else
				{
					isCritical = false;
				}
			}

			//---------------------------------------------------
			// 2回攻撃
			//---------------------------------------------------
			if (myTChara.DoubleAttackRate > 0)
			{
				float doubleRate = UnityEngine.Random.Range(0f, 100f);
				if (doubleRate >= 0f && doubleRate <= myTChara.DoubleAttackRate)
				{
					// Doubling is applied after the critical choice, so a critical hit can also be
					// doubled.
					dmg = dmg * 2;

					isDoubleAttack = true;
				}
			}
		}

		// 0ダメはない
		if (dmg == 0)
		{
			// If damage comes out as zero, it is replaced with a critical damage roll.
			dmg = GetDamage(true);
		}

		if (dmg < 0 || dmg >= long.MaxValue)
		{
			// A product that wrapped below zero is clamped to long.MaxValue so it still reduces
			// HP.
			dmg = long.MaxValue;
		}

		//---------------------------------------------------
		// HP計算
		//---------------------------------------------------
		targetMonster.Hp -= dmg;

		long exp = 0;			// モンスターを倒したときのすべての経験値合計
		long coin = 0;			// モンスターを倒したときのすべてのコイン合計
		bool isKilled = false;	// モンスターを撃破した
		bool isLevelUp = false;	// 所有キャラクターがレベルアップした
		string itemName = "-";
		if (targetMonster.Hp <= 0)
		{
			while (isSimulationing)
			{
				// シュミレーション中は待つ
				yield return null;
			}

			// This flag is held while experience, coins and items are written, and lowered once
			// all of them are done.
			isMonsterKilledUpdating = true;

			// 撃破状態
			targetMonster.Hp = 0;

			//---------------------------------------------------
			// Exp計算
			//---------------------------------------------------
			exp = GetExp(isAutoAttack);

			// 最後に撃破した分Status更新
			myTChara.recECHARA.Exp += exp;
			if (myTChara.recECHARA.Exp < 0 || myTChara.recECHARA.Exp > long.MaxValue)
			{
				// An experience total that wrapped negative is clamped to long.MaxValue.
				myTChara.recECHARA.Exp = long.MaxValue;
			}

			// 最後に撃破した分でレベルアップの場合は、レベルマックス指定が無ければ次を取得する
			if (myTChara.recECHARA.Exp >= myTChara.recREXP.Exp)
			{
				// A level-up zeroes experience, discarding any surplus, and adds the current table
				// row's stat gains. Only one level can be gained per kill.
				myTChara.recECHARA.Exp = 0;
				myTChara.recECHARA.Level++;
				myTChara.recECHARA.Atk += myTChara.recREXP.ATK;
				myTChara.recECHARA.Spd += myTChara.recREXP.SPD;
				myTChara.recECHARA.Rate += myTChara.recREXP.RATE;

				// 経験値テーブルをレベルから再度取得する
				myTChara.recREXP = myDBManager.SelectRExp(myTChara.recECHARA.Level);

				// パラメータを再計算する
				RecalcStatus();

				// レベルアップフラグは最後に倒した奴の計算だけで良い
				isLevelUp = true;
			}

			// DBの情報を変更する
			if (!targetMonster.IsDoor)
			{
				// Character and status records are not written for door kills; their in-memory
				// changes stay until a later write.
				UpdateData(myTChara.recECHARA);
			}

			// パラメータを再セットする
			ChangedStatus();

			//---------------------------------------------------
			// Coin関連
			//---------------------------------------------------
			coin = GetCoin(isAutoAttack);

			myStatus.Money += coin;

			// UIを変更する
			ChangedMoney();

			if (!targetMonster.IsDoor)
			{
				// 変更情報を更新する
				UpdateData(myStatus);
			}

			// アイテムドロップ
			float itemRate = UnityEngine.Random.Range(0f, 100f);
			// Drop chance is three times the status drop rate for automatic kills and seventeen
			// times for taps. A rate of 2 gives a 6% or a 34% chance, and monsters without an item
			// record never drop.
			float aimItemRate = myTStatus.ItemDropRate * 3;
			if (isAutoAttack == false)
			{
				aimItemRate = myTStatus.ItemDropRate * 17;
			}
			if (targetMonster.recRITEM != null && itemRate >= 0f && itemRate <= aimItemRate)
			{
				EITEM part = CommonFunction.CreateInitializedEITEM();
				part.ItemCd = targetMonster.recRMONSTER.ItemCd;

				// アイテム確定
				UpdateData_EITEM(part, myTStatus.ItemDropCnt);

				// アイテム情報をセット
				ChangedItem();
				// itemName stays as "-" unless an item dropped, and it is passed on to the hit
				// coroutine for display.
				itemName = targetMonster.recRITEM.ItemNm;
			}

			isMonsterKilledUpdating = false;

			isKilled = true;
		}

		//--------------------------------------------------------------
		// バトル用データ再セット
		//--------------------------------------------------------------
		if (objBattleControls.hitRoutines == null)
		{
			// Hit coroutines are tracked so DestroyHitRoutines can stop every pending hit effect
			// when the encounter resets.
			objBattleControls.hitRoutines = new List<Coroutine>();
		}

		// アタッチするルーチンはほぼ処理終わってる想定で0.25sにしておく
		if (isAutoAttack)
		{
			// Automatic hits start their effects 0.25 s late, tap hits at once.
			objBattleControls.hitRoutines.Add(StartCoroutine(DelayRunAttackMotionRoutine(0.25f, actionKbn, 0f, isDeathAttack, dmg, isDoubleAttack, isCritical, isKilled, exp, coin, itemName, isAutoAttack, isLevelUp)));
		}
		else
		{
			objBattleControls.hitRoutines.Add(StartCoroutine(DelayRunAttackMotionRoutine(0f, actionKbn, 0f, isDeathAttack, dmg, isDoubleAttack, isCritical, isKilled, exp, coin, itemName, isAutoAttack, isLevelUp)));
		}
	}

	/// <summary>
	/// 経験値を取得する
	/// </summary>
	/// <param name="isAutoAttack"></param>
	/// <returns></returns>
	private long GetExp(bool isAutoAttack)
	{
		// Experience is the record value times the status multiplier, then ×3 for automatic or
		// door kills and ×10 for taps. For example, Exp 10 with rate 1.5 gives 45 or 150,
		// truncated to a whole number.
		float baseExp = targetMonster.recRMONSTER.Exp * myTStatus.ExpRate;
		if (isAutoAttack || targetMonster.IsDoor)
		{
			return (long)(baseExp * 3);
		}
		else
		{
			return (long)(baseExp * 10);
		}
	}

	/// <summary>
	/// Coinを取得する
	/// </summary>
	/// <param name="isAutoAttack"></param>
	/// <returns></returns>
	private long GetCoin(bool isAutoAttack)
	{
		//----------------------------------------
		// Coin計算
		//----------------------------------------
		float baseCoin = targetMonster.recRMONSTER.Coin * myTStatus.OrRate;
		// Coins follow the same ×3 or ×10 rule with OrRate as the multiplier. Door monsters built
		// by DoorBattleReady carry zero coins and zero experience.
		if (isAutoAttack || targetMonster.IsDoor)
		{
			return (long)(baseCoin * 3);
		}
		else
		{
			return (long)(baseCoin * 10);
		}
	}

	/// <summary>
	/// ダメージ数値を返す
	/// </summary>
	/// <param name="isCritical"></param>
	/// <returns></returns>
	private long GetDamage(bool isCritical)
	{
		float size = 0f;
		// The random variation narrows as attack grows: ±5% up to 100, ±1% below 20000, ±0.7% from
		// 20000 to under 50000, and ±0.5% from 50000 up.
		if (myTChara.Atk <= 100)
		{
			size = UnityEngine.Random.Range(0.95f, 1.05f);
		}
		else if (myTChara.Atk >= 50000)
		{
			size = UnityEngine.Random.Range(0.995f, 1.005f);
		}
		else if (myTChara.Atk >= 20000 && myTChara.Atk < 50000)
		{
			size = UnityEngine.Random.Range(0.993f, 1.007f);
		}
		else
		{
			size = UnityEngine.Random.Range(0.99f, 1.01f);
		}

		// ランダムの誤差を掛ける
		float baseAtk = 0f;
		if (isCritical)
		{
			baseAtk = myTChara.CriAtk * size;
		}
		else
		{
			baseAtk = myTChara.Atk * size;
		}

		// ターゲットモンスターが無い時は半減ダメージ
		if (targetMonster == null)
		{
			// With no target the damage is halved and the defense step below is skipped.
			baseAtk = baseAtk / 2;
		}

		// 防御計算

		// モンスターが存在する場合
		if (targetMonster != null)
		{
			// モンスターの防御力(1割、あとキャラの防御率で割り引く)
			float monDef = (targetMonster.recRMONSTER.Def / 10f) / 100f;
			// Defense uses the same rule as the simulation. Def 300 against a DeffenceRate of 10
			// removes 20%, and a negative result removes nothing.
			monDef -= myTChara.DeffenceRate / 100f;
			if (monDef > 0)
			{
				// ダメージ
				baseAtk -= (long)Mathf.Round(baseAtk * monDef);
			}
		}

		// The fractional part is truncated by the cast.
		return (long)baseAtk;
	}

	/// <summary>
	/// パーティクルを指定時間再生する
	/// </summary>
	/// <param name="pcl"></param>
	private void PlayParticle(ParticleSystem pcl)
	{
		// The particle is always stopped, but it only restarts when the floor picker is closed.
		pcl.Stop();

		// フロア選択中は演出をキャンセルする
		if (objSubWindow_Floor.activeSelf)
		{
			return;
		}

		pcl.gameObject.SetActive(true);
		pcl.Play();
	}

	/// <summary>
	/// 次のバトルを準備するルーチン
	/// </summary>
	/// <param name="waitTime"></param>
	/// <param name="isDoorBattle"></param>
	/// <returns></returns>
	private IEnumerator NextBattleRoutine(float waitTime, bool isDoorBattle)
	{
		// Pending hit effects and the boss timer are cleared before the wait, so nothing from the
		// finished encounter is left on screen during it.
		DestroyHitRoutines();

		// 次のエネミーを考える時間
		if (waitTime > 0.0f)
		{
			yield return new WaitForSeconds(waitTime);
		}

		// 画面をリセットする
		BattleReset(isDoorBattle);
	}

	/// <summary>
	/// 攻撃エフェクトを消す
	/// </summary>
	private void DestroyHitRoutines()
	{
		// クールタイムをリセットする
		if (objBattleControls.hitRoutines != null)
		{
			// Every tracked hit coroutine is stopped and the list is replaced, so stale handles
			// are never stopped twice.
			for (int idx = 0; idx < objBattleControls.hitRoutines.Count; idx++)
			{
				if (objBattleControls.hitRoutines[idx] != null)
				{
					StopCoroutine(objBattleControls.hitRoutines[idx]);
				}
			}
		}
		objBattleControls.hitRoutines = new List<Coroutine>();

		objBattleControls.objBossTimer.SetActive(false);
		this.objBattleControls.imgHpBar.gameObject.transform.localScale = Vector3.one;
		if (objBattleControls.bossRoutine != null)
		{
			// The boss timer coroutine is stopped here too, which means any encounter reset also
			// ends a running door countdown.
			StopCoroutine(objBattleControls.bossRoutine);
		}
	}

	/// <summary>
	/// ダメージ表示の次の処理
	/// </summary>
	/// <returns></returns>
	private BattleDamagePopupper GetNextPopupper()
	{
		// Returns null when no popup objects are assigned, so callers must handle having no popup.
		if (objBattleControls.objDamages == null || objBattleControls.objDamages.Length == 0)
		{
			return null;
		}

		// 空いているオブジェクトを優先的に利用する
		foreach (BattleDamagePopupper work in objBattleControls.objDamages)
		{
			if (!work.IsUsing())
			{
				// An idle popup is preferred. When all are busy, the counter advances before use,
				// so with four popups and a counter of 3 it wraps to 0, and that popup is cut off
				// mid-animation.
				return work;
			}
		}

		// なければ頭から割り当てる
		damagePopupperCnt++;
		if (damagePopupperCnt >= objBattleControls.objDamages.Length)
		{
			damagePopupperCnt = 0;
		}

		// 強制的に止める
		objBattleControls.objDamages[damagePopupperCnt].Stop();

		return objBattleControls.objDamages[damagePopupperCnt];
	}

	#region Drドアバトル処理

	/// <summary>
	/// ドアに移動ボタンクリック
	/// </summary>
	public void OnBattle_DoorButton_Clicked()
	{
		// シュミレーション中は操作不可
		if (isSimulationing)
		{
			// The door confirmation is refused during a simulation; popups are closed first so the
			// confirm window is not drawn under them.
			return;
		}

		ClosePopupWindow();

		PlaySE(CommonFunction.EffectNo.button, 0);

		ShowConfirmWindow(CommonFunction.ConfirmMode.Door);
	}

	/// <summary>
	/// ドアバトル準備
	/// </summary>
	private void DoorBattleReady()
	{
		// Any running encounter is torn down the same way as in BattleReset before the door fight
		// is prepared.
		DestroyHitRoutines();

		// ルーチンを作り直す
		if (objBattleControls.runRoutine != null)
		{
			StopCoroutine(objBattleControls.runRoutine);
		}

		if (objBattleControls.nextBattleRoutine != null)
		{
			StopCoroutine(objBattleControls.nextBattleRoutine);
		}

		//-------------------------------------------
		// ドアの場合はモンスターを用意する
		//-------------------------------------------
		TMONSTER doorMonster = monsterList.Find((TMONSTER val) => { return val.IsDoor; });

		// モンスターレコードが無いので手動で突っ込む
		if (doorMonster == null)
		{
			// The door monster is built only once per floor list, since ChangeFloor rebuilds
			// monsterList. Its record is filled in here with fixed codes and the current floor.
			RMONSTER recRMONSTER = new RMONSTER();
			recRMONSTER.MonsterCd = 999;
			recRMONSTER.MonsterKbn = 2;
			recRMONSTER.ItemCd = 0;
			recRMONSTER.MonsterNo = 999;
			recRMONSTER.YDelta = 0;
			recRMONSTER.FloorNo1 = myStatus.NowFloorNo;
			recRMONSTER.FloorNo2 = myStatus.NowFloorNo;
			recRMONSTER.FloorNo3 = myStatus.NowFloorNo;
			recRMONSTER.FloorNo4 = myStatus.NowFloorNo;
			recRMONSTER.Coin = 0;
			recRMONSTER.Exp = 0;

			// ボスのHPを計算する
			recRMONSTER.HP = 5000 * (myStatus.NowFloorNo);
			float damageValue = 0f;
			List<TMONSTER> doLessList = monsterList.FindAll((TMONSTER val) => { return !val.IsDoor; });
			if (doLessList != null && doLessList.Count > 0)
			{
				// The base HP is the sum of all regular monsters' HP on the floor. Their Def is
				// also summed, but it is set to zero further down.
				recRMONSTER.HP = 0;
				for (int idx = 0; idx < doLessList.Count; idx++)
				{
					recRMONSTER.HP += doLessList[idx].recRMONSTER.HP;
					recRMONSTER.Def += doLessList[idx].recRMONSTER.Def;
				}

				damageValue = recRMONSTER.HP;
			}

			// 存在しないときは、空のリストにする
			if (doLessList == null || doLessList.Count == 0)
			{
				doLessList = new List<TMONSTER>();
			}

			doorMonster = new TMONSTER();

			doorMonster.Index = monsterList.Count;
			doorMonster.recRMONSTER = recRMONSTER;
			doorMonster.recRITEM = null;
			doorMonster.IsDoor = true;

			///--------------------------------
			/// 扉専用モンスターの作成分岐
			///--------------------------------
			if (myStatus.NowFloorNo == 99)
			{
				//---------------------------
				// 最終ボスのパラメータをセットする
				//---------------------------
				recRMONSTER.Scale = 1.5f;
				recRMONSTER.MonsterNm = "セカイノコトワリ";
				doorMonster.sprMonster = Resources.Load<Sprite>("monster/img_monster_1000_x16");
				// On floor 99 the summed HP is multiplied by 36 for the final boss.
				damageValue = damageValue * 36;
				recRMONSTER.HP = (long)Mathf.Round(damageValue);
				recRMONSTER.Def = 0;
			}
			else
			{
				//---------------------------
				// 通常フロアバトル
				//---------------------------
				recRMONSTER.Scale = 1.7f;
				recRMONSTER.MonsterNm = myStatus.NowFloorNo.ToString() + "Fを護るバリア";
				doorMonster.sprMonster = Resources.Load<Sprite>("monster/img_monster_999_x16");
				// On other floors the multiplier is 9 plus 0.136 per unlocked floor. Regular HPs
				// of 100, 200 and 300 with MaxFloorNo 10 give 600 × 10.36, which rounds to 6216.
				float value = 9 + (myStatus.MaxFloorNo * 0.136f);
				damageValue = damageValue * value;
				recRMONSTER.HP = (long)Mathf.Round(damageValue);
				recRMONSTER.Def = 0;
			}

			if (recRMONSTER.HP < 0 || recRMONSTER.HP >= long.MaxValue)
			{
				// A wrapped negative HP is clamped to long.MaxValue.
				recRMONSTER.HP = long.MaxValue;
			}

			// 足した分のHP値を元に計算されているのでDefも0にし、HPをセットする
			doorMonster.Hp = recRMONSTER.HP;

			// 自動回復量を確定する
			doorMonster.AutoRecoverValue = (long)Mathf.Round(doorMonster.Hp * 0.003f);

			monsterList.Add(doorMonster);
		}

		//---------------------------------------
		// ドア関連の初期化
		//---------------------------------------
		objBattleControls.doorTimer = 0f;

		if (myStatus.NowFloorNo == 99)
		{
			// Floor 99 uses the second boss track; every other floor uses the regular boss track.
			PlayBGM(CommonFunction.BgmNo.boss2);
		}
		else
		{
			PlayBGM(CommonFunction.BgmNo.boss);
		}

		// 逃げるボタンを有効にする
		objBattleControls.btnEscape.interactable	= true;

		// 制御無効
		objBattleControls.btnSkip.interactable		= false;
		// Only escape stays usable during the door fight; skip, floor and door buttons are
		// disabled.
		objBattleControls.btnFloor.interactable		= false;
		objBattleControls.btnDoor.interactable		= false;

		// The door approach starts at once with isDoorBattle true, so GetMonster picks the door
		// monster just added.
		objBattleControls.nextBattleRoutine = StartCoroutine(NextBattleRoutine(0f, true));
	}

	/// <summary>
	/// ドアを開く処理
	/// </summary>
	private void FinishedDoorBattle()
	{
		//-------------------------------------------
		// ドアを開く処理に移行
		//-------------------------------------------
		BattleMode		= CommonFunction.BattleMode.Wait;

		// BGMを止める
		myBgmManager.Stop();

		// Battle mode is set to Wait and the music stops before the encounter coroutines are torn
		// down, so the tap check sees a non-Run mode with nothing left to attack.
		DestroyHitRoutines();

		// ルーチンを作り直す
		if (objBattleControls.runRoutine != null)
		{
			StopCoroutine(objBattleControls.runRoutine);
		}

		if (objBattleControls.nextBattleRoutine != null)
		{
			StopCoroutine(objBattleControls.nextBattleRoutine);
		}

		HideControls();
		myEffectManager.Stop();
		PlaySE(CommonFunction.EffectNo.ko, 4);

		// Controls and effects are hidden and the knockout sound plays; the door-opening sequence
		// then continues in FinishedDoorBattleRoutine.
		StartCoroutine(FinishedDoorBattleRoutine());
	}

	#endregion Drドアバトル処理

	#endregion 攻撃処理

	#endregion バトル本体処理

	#endregion バトル処理
}
