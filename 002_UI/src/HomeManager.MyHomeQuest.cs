/*
 * Drives the home scene's battle side menu and the player's home screen: the floor picker, the
 * boss countdown, the skip and escape buttons, the stats and rate panel, the equipment slots,
 * rebirth (tensei) and the quest board. Coroutines here take turns through the instance flag
 * isUpdating and the shared CommonManager.IsBusy flag. Each one waits while a flag is set, sets
 * it, does its work and clears it again. Some of them also set Time.timeScale to 0 while they run.
 * Quest progress is read from the database records and from PlayerPrefs counters keyed "K_QUEST_"
 * plus a number, and SaveQuestClearState increments one of those counters.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// ホームシーンを管理するクラス。
/// </summary>
public partial class HomeManager : ManagerBase
{
    /// <summary>
    /// 魔王の扉バトルがクリア済みの場合にコールするメソッド（コルーチン）
    /// </summary>
    /// <returns>IEnumerator</returns>
    IEnumerator FinishedDoorBattleRoutine()
    {
        // 更新中、作業中ではない（排他的処理用）
        while (CommonManager.IsBusy == true || this.isUpdating == true)
        {
            // Yields one frame at a time until neither CommonManager.IsBusy nor isUpdating is set.
            // This keeps the door-clear sequence from running in the middle of a floor change,
            // rebirth or list rebuild that holds those flags.
            yield return null;
        }

        // バトルウィンドウをクリア
        this.ShowBattleWindow(false);

        // ポップアップウィンドウを終了
        this.ClosePopupWindow();

        // コルーチン処理が連発しないようにフラグをクリア
        this.isBurstReady = false;
        // Clearing both burst flags stops any pending burst attack from firing once the battle
        // window is hidden.
        this.isBursting = false;

        // 魔王の扉クリア！表示
        this.objBattleControls.imgDoorClear.gameObject.SetActive(true);
        // Shows the "door cleared" image with a zoom punch (the arguments 2.0f and 2.0f are passed
        // as given), then hides it again after the pause below.
        CommonFunction.DoMotion_ZoomPunch(this.objBattleControls.imgDoorClear.gameObject.gameObject, 2.0f, 2.0f);

        // WaitForSeconds counts scaled time, so this pause only runs down while Time.timeScale is
        // above zero. The routines here that set it to 0 set it back to 1 before they release
        // their flags.
        yield return new WaitForSeconds(3.5f);

        // 魔王の扉クリア！非表示
        this.objBattleControls.imgDoorClear.gameObject.SetActive(false);

        /*-------------------------------------------
         * 一生の思い出
         *-------------------------------------------*/
        BeginTalk(this.myStatus.NowFloorNo + 1);
    }

    /// <summary>
    /// にげるボタン、クリック時の処理
    /// </summary>
    public void OnBattle_EscapeButton_Clicked()
    {
        // ポップアップウィンドウを終了
        this.ClosePopupWindow();

        // The escape button does not leave the battle itself. It closes any popup, plays a sound
        // and opens the DoorCancel confirm window, which decides what happens next.
        PlaySE(CommonFunction.EffectNo.button);

        this.ShowConfirmWindow(CommonFunction.ConfirmMode.DoorCancel);
    }

    /// <summary>
    /// ダンジョンの階層移動ボタン、クリック時の処理
    /// </summary>
    public void OnBattle_ChangeFloorButton_Clicked()
    {
        //
        // シミュレーション中は無効
        //
        if (this.isSimulationing == true)
        {
            // While a simulation runs, the floor picker is not opened at all, so no floor change
            // can start from here.
            return;
        }

        // ポップアップウィンドウを終了
        this.ClosePopupWindow();

        // The picker text is reset to the current floor (for example "12F") each time it opens, so
        // ◀ and ▶ always start from where the player is.
        PlaySE(CommonFunction.EffectNo.button);

        // 階層選択入力欄をリセット
        this.objBattleControls.txtFloor.text = myStatus.NowFloorNo.ToString() + "F";

        // 階層選択用サブウィンドウを表示
        this.objSubWindow_Floor.SetActive(true);
    }


    /// <summary>
    /// 階層移動画面のＯＫボタン、クリック時の処理
    /// </summary>
    public void OnBattle_ChangeFloorDecideButton_Clicked()
    {
        // Reads the floor back from the picker text. An entry that parses to zero or less falls
        // back to the current floor, which the check below then treats as "no change".
        int nextFloor = this.GetNowSelectingFloor();

        // 現在の階層と移動先の階層が同じなら何もしない
        if (this.myStatus.NowFloorNo == nextFloor)
        {
            // Choosing the floor the player is already on only plays the cancel sound and closes
            // the picker, so no reset coroutine is started.
            PlaySE(CommonFunction.EffectNo.cancel);

            this.objSubWindow_Floor.SetActive(false);
            return;
        }

        // The actual move runs in ChangeFloorNoRoutine so that it can wait for other updates to
        // finish first.
        PlaySE(CommonFunction.EffectNo.dash);

        // 階層を変更
        StartCoroutine(this.ChangeFloorNoRoutine(nextFloor));
    }

    /// <summary>
    /// 階層移動画面のＯＫボタン時、階層変更処理（コルーチン）
    /// </summary>
    /// <param name="nextNo">移動先の階層</param>
    /// <returns>IEnumerator</returns>
    private IEnumerator ChangeFloorNoRoutine(int nextNo)
    {
        // 多重起動防止用ループ
        while (this.isUpdating == true)
        {
            // Waits for any running update. The flag is then set straight away without another
            // yield, so two queued floor changes cannot both pass this loop in the same frame.
            yield return null;
        }

        // 短文ルーチンで変数に対する多重アクセスを防ぐために変数にフラグをセットする
        this.isUpdating = true;     // 実行中フラグ
        // Setting CommonManager.IsBusy also holds FinishedDoorBattleRoutine in its wait loop and
        // makes the equipment-slot clicks return early while the floor is rebuilt.
        CommonManager.IsBusy = true;     // 排他的処理

        // ゲーム進行一次停止用
        Time.timeScale = 0;

        // 敵へのダメージ表示ルーチンを中断
        this.DestroyHitRoutines();

        /*-------------------------------------------------
         * 戦闘状態初期化
         *-------------------------------------------------*/
        this.BattleReset(false);

        // 階層移動処理
        this.ChangeFloor(nextNo);

        // There is no yield between setting the locks and clearing them here, so the hit-routine
        // teardown, the battle reset and the floor change all finish inside this one frame before
        // time resumes.
        CommonManager.IsBusy = false;     // 排他的処理
        Time.timeScale = 1;

        this.isUpdating = false;

        this.objSubWindow_Floor.SetActive(false);

        // The arrival message reads NowFloorNo after ChangeFloor has run, so it names the floor
        // that is now in effect.
        this.ShowConfirmWindow(myStatus.NowFloorNo.ToString() + "Fにとうちゃくしました！");
    }

    /// <summary>
    /// 階層移動画面の閉じるボタン、クリック時の処理
    /// </summary>
    public void OnBattle_ChangeFloorCloseButton_Clicked()
    {
        PlaySE(CommonFunction.EffectNo.cancel);

        this.objSubWindow_Floor.SetActive(false);
    }

    /// <summary>
    /// 階層選択欄の▶ボタン、クリック時の処理
    /// </summary>
    public void OnBattle_ChangeFloorNextButton_Clicked()
    {
        // Moves the picker one floor up, wrapping past MaxFloorNo back to 1.
        this.ChangedSelectingFloor(1);
    }

    /// <summary>
    /// 階層選択欄の◀ボタン、クリック時の処理
    /// </summary>
    public void OnBattle_ChangeFloorPrevButton_Clicked()
    {
        // Moves the picker one floor down, wrapping below 1 to MaxFloorNo.
        this.ChangedSelectingFloor(-1);
    }

    /// <summary>
    /// 階層選択状態を更新する
    /// </summary>
    /// <param name="offset">加算値</param>
    private void ChangedSelectingFloor(int offset)
    {
        PlaySE(CommonFunction.EffectNo.button);

        // Steps from the floor currently shown in the picker, not from the floor the player is on.
        int selectNo = this.GetNowSelectingFloor();

        selectNo += offset;
        // Wraps around at both ends. With MaxFloorNo 10, "1F" minus 1 gives 0 and becomes 10, and
        // "10F" plus 1 gives 11 and becomes 1.
        if (selectNo < 1)
        {
            selectNo = this.myStatus.MaxFloorNo;
        }

        if (selectNo > this.myStatus.MaxFloorNo)
        {
            selectNo = 1;
        }

        this.objBattleControls.txtFloor.text = selectNo.ToString() + "F";
    }

    /// <summary>
    /// 階層画面で現在選択されている階層を取得する
    /// </summary>
    /// <returns>階層：入力された値が０以下であれば現在の値</returns>
    private int GetNowSelectingFloor()
    {
        // The text is always written as a number followed by "F". Stripping the "F" leaves only
        // the digits to parse, so "25F" becomes 25.
        string txtNowFloor = this.objBattleControls.txtFloor.text;

        txtNowFloor = txtNowFloor.Replace("F", string.Empty);

        int nextFloor = CommonFunction.ToInt(txtNowFloor);

        // A parse result of zero or less, such as for empty text, gives back the current floor
        // rather than an invalid target.
        if (nextFloor <= 0)
        {
            return this.myStatus.NowFloorNo;
        }
        else
        {
            return nextFloor;
        }
    }

    /// <summary>
    /// ボス戦用制限時間計測ルーチン
    /// </summary>
    /// <returns>IEnumerator</returns>
    private IEnumerator BossTimerRoutine()
    {
        // The countdown is 30 seconds, or 60 seconds when MaxFloorNo is exactly 99.
        float aimTime = 30.0f;

        if (this.myStatus.MaxFloorNo == 99)
        {
            aimTime = 60.0f;
        }

        // "#0.#" shows the starting value with no trailing decimal, so 30 appears as "30". The
        // loop below then switches to one fixed decimal.
        this.objBattleControls.txtBossTimer.text = aimTime.ToString("#0.#");
        this.objBattleControls.objBossTimer.SetActive(true);

        float timer = 0.0f;
        // Time.deltaTime is scaled time, so the countdown stops while Time.timeScale is 0. With 30
        // seconds and 12.34 seconds elapsed, the label reads "17.7".
        while (timer < aimTime)
        {
            yield return null;

            timer += Time.deltaTime;

            this.objBattleControls.txtBossTimer.text = (aimTime - timer).ToString("#0.0");
        }

        //
        // タイムアップ時、ＨＰを復元しての再バトル
        //
        this.PlaySE(CommonFunction.EffectNo.dash, 2);

        // ＨＰ復元処理
        this.targetMonster.Hp = this.targetMonster.recRMONSTER.HP;

        // ビジュアル更新
        this.objBattleControls.imgHpBar.fillAmount = 1.0f;
        // The HP bar is forced back to full fill and normal scale before the punch effect, so the
        // effect always starts from the same state.
        this.objBattleControls.imgHpBar.gameObject.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
        // After the target's HP is restored to its master value, the routine starts a fresh copy
        // of itself. It stores the new handle in bossRoutine, so the timer keeps repeating until
        // that handle is stopped.
        CommonFunction.DoMotion_ZoomPunch(this.objBattleControls.imgHpBar.gameObject, 5.0f, 0.5f);

        // ルーチン再始動
        this.objBattleControls.bossRoutine = StartCoroutine(this.BossTimerRoutine());
    }

    /// <summary>
    /// 時短ボタン、クリック時の処理
    /// </summary>
    public void OnBattle_SkipButton_Clicked()
    {
        // 選択時のエフェクトを前のデータから残さない
        this.ClosePopupWindow();

        // エフェクト
        PlaySE(CommonFunction.EffectNo.button);

        //
        // １個消費で３時間分のスキップ
        //
        if (this.myStatus.Apple <= 0)
        {
            // With no apples left, only an information message is shown and no skip confirmation
            // is offered. Any positive apple count opens the SkipMode confirm window instead.
            this.ShowConfirmWindow("魔法のリンゴを１個消費して、\r\n３時間分のバトルをスキップします。\r\n※魔法のリンゴが足りません。");
        }
        else
        {
            this.ShowConfirmWindow(CommonFunction.ConfirmMode.SkipMode);
        }
    }

    /// <summary>
    /// マイホーム用サブウィンドウを表示する
    /// </summary>
    private void ShowMyHomeWindow()
    {
        // 表示、ボタンクリックなど各モード共通の準備処理
        if (this.ShowSubWindow_Common(this.objSubWindow_MyHome, CommonFunction.ActionMode.MyHome) == false)
        {
            // ShowSubWindow_Common returning false means the shared preparation refused this mode,
            // so nothing on the home window is cleared or filled.
            return;
        }

        // 表示検査
        this.ClearMyHomeData();

        // 表示検査
        this.ShowMyHomeData();

        // The slot routine waits for isUpdating on its own. Because it runs as a coroutine, the
        // window appears straight away, and the slot contents may be filled in on a later frame.
        StartCoroutine(this.ShowKasekiDataRoutine(false));

        // 表示チェック用
        this.objSubWindow_MyHome.SetActive(true);

        // チュートリアル表示用
        this.ShowTutorial(CommonFunction.HelpKbn.MyHome);

    }

    /// <summary>
    /// マイホームのデータをクリアする
    /// </summary>
    private void ClearMyHomeData()
    {
        // The slot array may be unassigned, so it is guarded here. ShowKasekiDataRoutine does not
        // guard it the same way.
        if (this.objMyHomeControls.objKasekis != null)
        {
            for (int i = 0; i < this.objMyHomeControls.objKasekis.Length; i++)
            {
                // Each slot object is reset before new data is shown, so a slot that is now empty
                // does not keep the previous icon.
                this.objMyHomeControls.objKasekis[i].Initialize();
            }
        }

        // プロフィール
        this.objMyHomeControls.txtName.text = string.Empty;
        this.objMyHomeControls.txtLv.text = string.Empty;
        this.objMyHomeControls.txtExp.text = string.Empty;
        this.objMyHomeControls.imgExp.fillAmount = 0.0f;

        this.objMyHomeControls.txtAtk.text = string.Empty;
        this.objMyHomeControls.txtSpd.text = string.Empty;

        // ステータス倍率
        this.objMyHomeControls.txtRate_Exp.text = string.Empty;
        this.objMyHomeControls.txtRate_Drop.text = string.Empty;
        this.objMyHomeControls.txtRate_Or.text = string.Empty;
        this.objMyHomeControls.txtRate_Renkin.text = string.Empty;
        this.objMyHomeControls.txtRate_SaleSpd.text = string.Empty;
        this.objMyHomeControls.txtRate_SalePrice.text = string.Empty;
    }

    /// <summary>
    /// マイホームのデータを表示する
    /// </summary>
    private void ShowMyHomeData()
    {
        // プレイヤー名
        this.objMyHomeControls.txtName.text = this.myStatus.CharaName;

        // Lv, Exp, 攻撃力、素早さ、ボーナス倍率
        ShowMyHomeStatus();
    }


    /// <summary>
    /// Lv, Exp, 攻撃力、素早さ、ボーナス倍率を表示する
    /// </summary>
    private void ShowMyHomeStatus()
    {
        // ステータス再計算
        this.RecalcStatus();

        // Lv
        this.objMyHomeControls.txtLv.text = "Lv. " + this.myTChara.recECHARA.Level.ToString();

        // Exp
        long expMax = this.myTChara.recREXP.Exp;
        // expMax comes from the experience table row held in recREXP, and exp is the character's
        // current experience.
        long exp = this.myTChara.recECHARA.Exp;
        // The cast to float before dividing keeps the fill fractional. With expMax 200 and exp 50,
        // the bar fills to 0.25 and the text reads "あと 150".
        float expValue = (float)exp / expMax;

        this.objMyHomeControls.txtExp.text = "あと " + (expMax - exp).ToString();
        this.objMyHomeControls.imgExp.fillAmount = expValue;

        // 攻撃力、素早さ
        this.objMyHomeControls.txtAtk.text = myTChara.Atk.ToString();
        this.objMyHomeControls.txtSpd.text = myTChara.Spd.ToString();

        // ステータス倍率
        this.ShowRates();
    }

    /// <summary>
    /// ステータス倍率を表示する
    /// </summary>
    private void ShowRates()
    {
        // Rates stored as fractions are multiplied by 100 for display: an ExpRate of 1.25 shows as
        // "125%". The multiplier rates use one decimal, so an ItemDropRate of 1.5 shows "1.5倍",
        // and a SuccessRate of 0.05 shows "+5.0％".
        this.objMyHomeControls.txtRate_Exp.text = "経験値 " + (100f * this.myTStatus.ExpRate).ToString("G7") + "%";
        this.objMyHomeControls.txtRate_Drop.text = "ドロップ " + this.myTStatus.ItemDropRate.ToString("#0.0") + "倍";
        this.objMyHomeControls.txtRate_Or.text = "入手オル " + (100f * this.myTStatus.OrRate).ToString("G7") + "%";
        this.objMyHomeControls.txtRate_Renkin.text = "錬金成功率+" + (this.myTStatus.SuccessRate * 100.0f).ToString("#0.0") + "％";
        this.objMyHomeControls.txtRate_SaleSpd.text = "販売速度 " + this.myTStatus.SaleRate.ToString("#0.0") + "倍";
        this.objMyHomeControls.txtRate_SalePrice.text = "販売価格 " + (100f * this.myTStatus.PriceRate).ToString("G7") + "%";
    }

    /// <summary>
    /// 歌石データの表示を行う
    /// </summary>
    /// <param name="isExceptUpdating">更新中フラグを変更しない場合はTrue</param>
    /// <returns>IEnumerator</returns>
    private IEnumerator ShowKasekiDataRoutine(bool isExceptUpdating)
    {
        // 
        // 歌石スロットの状態更新処理後、歌石データ取得
        //
        if (isExceptUpdating == false)
        {
            // 排他的処理
            while (this.isUpdating == true)
            {
                // The lock is skipped when isExceptUpdating is true. That is for callers that
                // already hold isUpdating and would otherwise wait on themselves forever.
                yield return null;
            }

            // メニューボタンロック処理
            this.isUpdating = true;
        }

        // 歌石スロットを解放できる場合
        if ((this.myStatus.KasekiKbn & 0x01) == 0)
        {
            // The first slot bit is set and saved the first time this runs with it clear, so slot
            // 1 is always unlocked from then on.
            this.myStatus.KasekiKbn |= 1;
            // Writing the status record makes the unlocked slot-1 bit persist across sessions.
            this.myDBManager.UpdateRecord(this.myStatus);
        }

        // 歌石アイテムを取得する
        this.myTChara.KasekiList = this.myDBManager.SelectEItemList(" where KasekiKbn <> 0 ", "SeqNo");

        // ステータス再計算
        this.RecalcStatus();

        // 歌石スロットに歌石取り付けデータを表示
        for (int i = 0; i < this.objMyHomeControls.objKasekis.Length; i++)
        {
            var item = this.objMyHomeControls.objKasekis[i];

            // 歌石が使用できる場合
            bool isUnlocked = false;
            // KasekiKbn on the status record is a bit set with one bit per slot (0x01 to 0x10). A
            // slot is unlocked when its bit is set there.
            if ((this.myStatus.KasekiKbn & item.KasekiKbn) != 0)
            {
                isUnlocked = true;
            }

            // 歌石を取り付けている場合
            EITEM kasekiEitem = null;
            if (this.myTChara.KasekiList != null)
            {
                // Equipped items carry the bit of their slot in their own KasekiKbn, so the first
                // item with a matching value is the one shown in this slot.
                kasekiEitem = this.myTChara.KasekiList.Find(val => val.KasekiKbn == item.KasekiKbn);
            }

            Sprite spr = null;
            // Unlocked slots always get the stone sprite. The switch below only chooses a sprite
            // while spr is still null, which means the slot is locked.
            if (isUnlocked == true)
            {
                // 使用可能アイコン表示
                spr = this.objMyHomeControls.sprStone;
            }

            // Locked slots 2 and 3 (0x02, 0x04) show a key and locked slots 4 and 5 (0x08, 0x10)
            // show an apple. This matches the unlock messages in OnMyHome_Kaseki_Clicked.
            switch (item.KasekiKbn)
            {
                case 0x01:
                    // Slot 1's bit was set just above, so it is always unlocked here and its spr
                    // is also the stone sprite.
                    item.ShowKasekiData(kasekiEitem, isUnlocked, this.objMyHomeControls.sprStone);
                    break;
                case 0x02:
                    if (spr == null)
                    {
                        spr = this.objMyHomeControls.sprKey;
                    }

                    break;
                case 0x04:
                    if (spr == null)
                    {
                        spr = this.objMyHomeControls.sprKey;
                    }

                    break;
                case 0x08:
                    if (spr == null)
                    {
                        spr = this.objMyHomeControls.sprApple;
                    }

                    break;
                case 0x10:
                    if (spr == null)
                    {
                        spr = this.objMyHomeControls.sprApple;
                    }

                    break;
            }

            // Every slot is drawn with its equipped item (or null), its unlock state and the
            // chosen sprite.
            item.ShowKasekiData(kasekiEitem, isUnlocked, spr);

            // アイコン画像の読み込み
            if (kasekiEitem != null)
            {
                // The icon path is built from the item's icon number, for example "icon/img_item_"
                // + 37 + "_x16". It is loaded asynchronously, so icons may appear a few frames
                // after the slots.
                StartCoroutine(CommonFunction.LoadSpriteToImageAsync(item.imgIcon, "icon/img_item_" + item.GetIconNo().ToString() + "_x16"));
            }
        }

        // The flag is released only if this routine set it, mirroring the check at the start.
        if (isExceptUpdating == false)
        {
            // メニューボタンロック処理
            this.isUpdating = false;
        }
    }

    /// <summary>
    /// とうじょうアイテム、クリック時の処理
    /// </summary>
    public void OnMyHome_Item_Clicked()
    {
        // 出陣中は無効
        if (CommonManager.NowActionMode != CommonFunction.ActionMode.MyHome)
        {
            // Held-item and alchemy lists only open while the current action mode is MyHome.
            return;
        }

        this.ShowItemListWindow(CommonFunction.ItemListWindowMode.HoldItems);
    }

    /// <summary>
    /// 錬金ボタン、クリック時の処理
    /// </summary>
    public void OnMyHome_Renkin_Clicked()
    {
        // 出陣中は無効
        if (CommonManager.NowActionMode != CommonFunction.ActionMode.MyHome)
        {
            return;
        }

        this.ShowItemListWindow(CommonFunction.ItemListWindowMode.Renkin);
    }

    /// <summary>
    /// 転生ボタン、クリック時の処理
    /// </summary>
    public void OnMyHome_Tensei_Clicked()
    {
        PlaySE(CommonFunction.EffectNo.button);

        // The confirm window shows the rebirth count before this rebirth.
        this.objConfirmControls.txtTensei_Cnt.text = (this.myTChara.recECHARA.TenseiCnt).ToString() + "回";

        // リンゴ計算式
        // ６回毎なら１個、６回オーバーで２個
        int syo = (int)(this.myTChara.recECHARA.TenseiCnt / 6.0f);
        // Apple cost from the current count: the whole number of sixes, plus one. A count of 0
        // gives 0 + 1 = 1, a count of 6 gives 1 + 1 = 2, and a count of 7 gives 1 + 1 = 2.
        int mod = this.myTChara.recECHARA.TenseiCnt % 6;
        if (mod > 0)
        {
            syo++;
        }

        if (mod <= 0)
        {
            syo++;
        }

        this.objConfirmControls.txtTensei_Apple.text = syo.ToString() + "コ";

        // ベースレベルは８０、転生回数毎に３レベル加算
        int needLevel = 80 + (this.myTChara.recECHARA.TenseiCnt * 3);
        // Required level is 80 plus 3 per rebirth. From the second rebirth on it is also scaled up
        // by 10% per rebirth beyond the first. A count of 1 needs 83, 2 needs round(86 × 1.1) =
        // 95, and 3 needs round(89 × 1.2) = 107.
        if (this.myTChara.recECHARA.TenseiCnt > 1)
        {
            // ２回目以降は転生回数毎に１０％ずつ追加
            needLevel = Mathf.RoundToInt(needLevel * (1 + ((this.myTChara.recECHARA.TenseiCnt - 1) / 10f)));
        }

        // The shown level is the same needLevel value used for the button check below.
        this.objConfirmControls.txtTensei_Lv.text = needLevel.ToString();

        // ステータス
        this.objConfirmControls.txtTensei_Atk.text = this.GetTenseiStatus(this.myTChara.recECHARA.TenseiCnt, 20) + " → " + this.GetTenseiStatus(this.myTChara.recECHARA.TenseiCnt + 1, 20);
        this.objConfirmControls.txtTensei_Spd.text = this.GetTenseiStatus(this.myTChara.recECHARA.TenseiCnt, 10) + " → " + this.GetTenseiStatus(this.myTChara.recECHARA.TenseiCnt + 1, 10);

        // 転生ボタン
        this.objConfirmControls.btnTensei_Decide.interactable = true;

        // リンゴが足りない or Lvが足りない時はボタンを押せなくする
        if ((syo > this.myStatus.Apple) || (this.myTChara.recECHARA.Level < needLevel))
        {
            // The decide button is disabled when the player has fewer apples than the cost or a
            // lower level than required. The window still opens so the player can see what is
            // missing.
            this.objConfirmControls.btnTensei_Decide.interactable = false;
        }

        // ステータス画面の他のウィンドウを閉じる
        this.HideConfirmWindows();

        // The other confirm windows are hidden first, so only the rebirth panel shows inside
        // objMain.
        this.objConfirmControls.objTenseiWindow.SetActive(true);
        this.objConfirmControls.objMain.SetActive(true);
    }

    /// <summary>
    /// 転生した時のステータスを返す
    /// </summary>
    /// <param name="tenseiCnt">転生回数</param>
    /// <param name="baseVal">基本値</param>
    /// <returns>計算結果</returns>
    private long GetTenseiStatus(int tenseiCnt, long baseVal)
    {
        // 指数関数の乱暴な計算をしています
        float rateVal = baseVal;
        // Compounds the base once per rebirth: attack (base 20) by 1.49 each time, speed (base 10)
        // by 1.17 each time. Any other base value comes back unchanged. For attack, 1 rebirth
        // gives 29.8 → 30 and 2 rebirths give 44.402 → 44. For speed, 1 rebirth gives 11.7 → 12.
        for (int i = 0; i < tenseiCnt; i++)
        {
            // 攻撃力
            if (baseVal == 20)
            {
                rateVal = rateVal * 1.49f;
            }

            // 素早さ
            if (baseVal == 10)
            {
                rateVal = rateVal * 1.17f;
            }
        }

        long roundVal = ((long)Mathf.Round(rateVal));
        // A float too large for long can turn negative when cast. Negative results and results at
        // the maximum are both pinned to long.MaxValue, so stats never wrap to a negative value.
        if (roundVal < 0 || roundVal >= long.MaxValue)
        {
            roundVal = long.MaxValue;
        }

        return roundVal;
    }

    /// <summary>
    /// 転生確認用ウィンドウの転生ボタン、クリック時の処理
    /// </summary>
    public void OnMyHome_DoTenseiButton_Clicked()
    {
        // The rebirth runs as a coroutine so it can wait for isUpdating to be free first.
        this.PlaySE(CommonFunction.EffectNo.button, 2);
        StartCoroutine(this.DoTensei());
    }

    /// <summary>
    /// 転生確認用ウィンドウのキャンセルボタン、クリック時の処理
    /// </summary>
    public void OnMyHome_CancelTenseiButton_Clicked()
    {
        this.PlaySE(CommonFunction.EffectNo.cancel, 2);
        // Cancel only closes the confirm panel and changes no data.
        this.objConfirmControls.objMain.SetActive(false);
    }

    /// <summary>
    /// 転生処理（コルーチン）
    /// </summary>
    /// <returns>IEnumerator</returns>
    private IEnumerator DoTensei()
    {
        // 排他的処理
        while (this.isUpdating == true)
        {
            yield return null;
        }

        // Only isUpdating is taken here. The IsBusy and timeScale lines near the end write their
        // normal values back.
        this.isUpdating = true;     // 実行中フラグ

        this.myTChara.recECHARA.Exp = 0;
        this.myTChara.recECHARA.Level = 1;
        // The new attack and speed use the count plus one, so they match the right-hand values
        // shown in the confirm window.
        this.myTChara.recECHARA.Atk = this.GetTenseiStatus(this.myTChara.recECHARA.TenseiCnt + 1, 20);
        this.myTChara.recECHARA.Spd = this.GetTenseiStatus(this.myTChara.recECHARA.TenseiCnt + 1, 10);
        // Rate is set to the count after this rebirth, before the count itself is incremented on
        // the next line.
        this.myTChara.recECHARA.Rate = this.myTChara.recECHARA.TenseiCnt + 1;
        this.myTChara.recECHARA.TenseiCnt++;

        // The experience table row is re-read for level 1, so the experience bar uses the level-1
        // requirement from now on.
        this.myTChara.recREXP = this.myDBManager.SelectRExp(this.myTChara.recECHARA.Level);

        // The character record is saved before the apples are deducted from the status record.
        this.myDBManager.UpdateRecord(this.myTChara.recECHARA);


        // リンゴ計算式
        // ６回毎なら１個、６回オーバーで２個
        int syo = (int)(this.myTChara.recECHARA.TenseiCnt / 6.0f);
        // This cost is computed from the count that has already been incremented. After a first
        // rebirth the count is 1, giving 0 + 1 = 1 apple.
        int mod = this.myTChara.recECHARA.TenseiCnt % 6;
        if (mod > 0)
        {
            syo++;
        }

        if (mod < 0)
        {
            syo++;
        }


        //
        // リンゴを消費
        //
        this.myStatus.Apple -= syo;

        // 更新
        this.myDBManager.UpdateRecord(this.myStatus);

        // ステータス更新
        this.RecalcStatus();

        // お金表示更新
        this.ChangedMoney();

        this.ChangedStatus();

        this.objConfirmControls.objMain.SetActive(false);

        // CommonManager.IsBusy is written false and time is set to run at normal speed before the
        // lock is released.
        CommonManager.IsBusy = false;     // 排他的処理
        Time.timeScale = 1;

        this.isUpdating = false;

        /*-------------------------------------------
         * クエストクリア情報更新
         *-------------------------------------------*/
        this.SaveQuestClearState(9);

        // Before the sound plays, SaveQuestClearState(9) has increased the "K_QUEST_9" counter by
        // one. That is the PlayerPrefs counter SetQuestClearState reads for quests whose QuestKbn
        // is 9.
        this.PlaySE(CommonFunction.EffectNo.ko, 2);
        this.ShowConfirmWindow("転生が完了しました！", true);
    }

    /// <summary>
    /// 歌石スロット１、クリック時の処理
    /// </summary>
    public void OnMyHome_Kaseki1_Clicked()
    {
        // Each slot handler passes its own bit from the slot bit set: 0x01, 0x02, 0x04, 0x08 and
        // 0x10 for slots 1 to 5.
        this.OnMyHome_Kaseki_Clicked(0x01);
    }

    /// <summary>
    /// 歌石スロット２、クリック時の処理
    /// </summary>
    public void OnMyHome_Kaseki2_Clicked()
    {
        this.OnMyHome_Kaseki_Clicked(0x02);
    }

    /// <summary>
    /// 歌石スロット３、クリック時の処理
    /// </summary>
    public void OnMyHome_Kaseki3_Clicked()
    {
        this.OnMyHome_Kaseki_Clicked(0x04);
    }

    /// <summary>
    /// 歌石スロット４、クリック時の処理
    /// </summary>
    public void OnMyHome_Kaseki4_Clicked()
    {
        this.OnMyHome_Kaseki_Clicked(0x08);
    }

    /// <summary>
    /// 歌石スロット５、クリック時の処理
    /// </summary>
    public void OnMyHome_Kaseki5_Clicked()
    {
        this.OnMyHome_Kaseki_Clicked(0x10);
    }

    /// <summary>
    /// 歌石スロット、クリック時の処理
    /// </summary>
    /// <param name="kasekiKbn"></param>
    private void OnMyHome_Kaseki_Clicked(int kasekiKbn)
    {
        // Clicks are ignored while CommonManager.IsBusy is set, for example during a floor change.
        if (CommonManager.IsBusy == true)
        {
            return;     // 排他的処理
        }

        // 解放済の時
        if ((this.myStatus.KasekiKbn & kasekiKbn) != 0)
        {
            // An unlocked slot opens the item list in the mode for that slot, so equipping happens
            // there. Bits outside the five known values do nothing.
            switch (kasekiKbn)
            {
                case 0x01:
                    this.ShowItemListWindow(CommonFunction.ItemListWindowMode.Kaseki_1);
                    break;
                case 0x02:
                    this.ShowItemListWindow(CommonFunction.ItemListWindowMode.Kaseki_2);
                    break;
                case 0x04:
                    this.ShowItemListWindow(CommonFunction.ItemListWindowMode.Kaseki_3);
                    break;
                case 0x08:
                    this.ShowItemListWindow(CommonFunction.ItemListWindowMode.Kaseki_4);
                    break;
                case 0x10:
                    this.ShowItemListWindow(CommonFunction.ItemListWindowMode.Kaseki_5);
                    break;
                default:
                    break;
            }

            return;
        }

        // エフェクト
        this.PlaySE(CommonFunction.EffectNo.button, 0);


        // 未解放の時
        if ((kasekiKbn == 0x02) || (kasekiKbn == 0x04))
        {
            // Locked slots only explain how they are unlocked. Slots 2 and 3 share one message
            // that differs only in the slot number.
            string no = "２";
            if (kasekiKbn == 0x04)
            {
                no = "３";
            }

            this.ShowConfirmWindow("[歌石スロット" + no + "]\r\n" + "バンじいの家で発生するクエストを\r\nクリアして解放できるスロットです。");
        }
        else if ((kasekiKbn == 0x08) || (kasekiKbn == 0x10))
        {
            // Slots 4 and 5 show separate messages with different apple costs.
            if (kasekiKbn == 0x08)
            {
                this.ShowConfirmWindow("[歌石スロット４]\r\n" + "アイテムモールで魔法のリンゴ100コを\r\n消費して解放できるスペースです。");
            }
            else
            {
                this.ShowConfirmWindow("[歌石スロット５]\r\n" + "アイテムモールで魔法のリンゴ150コを\r\n消費して解放できるスペースです。");
            }
        }
    }



    /// <summary>
    /// バンじいサブウィンドウを表示する
    /// </summary>
    private void ShowVanjiiWindow()
    {
        // 表示、ボタンクリックなど各モード共通の準備処理
        if (this.ShowSubWindow_Common(this.objSubWindow_VanJii, CommonFunction.ActionMode.VanJii) == false)
        {
            // As with the home window, nothing is cleared or shown when the shared preparation
            // returns false.
            return;
        }

        // 表示検査
        this.ClearQuestWindow();

        //  表示検査
        StartCoroutine(this.ShowQuestWindow(false));

        // 表示チェック用
        this.objSubWindow_VanJii.SetActive(true);

        // チュートリアル！
        this.ShowTutorial(CommonFunction.HelpKbn.Quest);
    }

    /// <summary>
    /// クエストウィンドウをクリアする
    /// </summary>
    private void ClearQuestWindow()
    {
        this.objQuestControls.txtDetail_Naiyo.text = string.Empty;
        this.objQuestControls.txtDetail_Prize.text = string.Empty;
        this.objQuestControls.txtDetail_Title.text = string.Empty;

        // Every quest slot is cleared and deactivated. ShowQuestWindow fills the first inactive
        // slot for each quest, so starting with all slots inactive makes quests take slots 0, 1, 2
        // in order.
        for (int i = 0; i < this.objQuestControls.objItems.Length; i++)
        {
            this.objQuestControls.objItems[i].Clear();

            this.objQuestControls.objItems[i].gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// クエストウィンドウを表示する（コルーチン）
    /// </summary>
    /// <param name="isExceptUpdating">更新中状態を考慮しない場合True</param>
    /// <returns></returns>
    private IEnumerator ShowQuestWindow(bool isExceptUpdating)
    {
        // 画面再描画時は無効
        if (isExceptUpdating == false)
        {
            // With isExceptUpdating true, the caller is treated as holding the lock already. This
            // routine then neither waits, nor pauses time, nor releases the lock.
            while (this.isUpdating == true)
            {
                yield return null;
            }

            // メニューボタンロック処理
            this.isUpdating = true;

            // Time is paused while the board is rebuilt. Each early exit below must restore it and
            // release isUpdating, as the empty-list branch does.
            Time.timeScale = 0;
        }

        /*-----------------------------------------------
         * クエストデータを取得（全量）
         *-----------------------------------------------*/
        List<RQUEST> questList = this.myDBManager.SelectRQuestList(string.Empty);
        // With no quest records at all, the routine stops and leaves the slots cleared, so the
        // window stays empty.
        if (questList == null || questList.Count == 0)
        {
            if (isExceptUpdating == false)
            {
                Time.timeScale = 1;

                // メニューボタンロック処理
                this.isUpdating = false;
            }

            yield break;
        }

        /*-----------------------------------------------
         * クエストクリア状態取得
         *-----------------------------------------------*/
        this.objQuestControls.clearedList = this.myDBManager.SelectEQuestList(string.Empty);
        // A missing clear list is replaced by an empty one, so the Find calls below never run on
        // null.
        if (this.objQuestControls.clearedList == null)
        {
            this.objQuestControls.clearedList = new List<EQUEST>();
        }

        /*-----------------------------------------------
         * プレイヤーがクリア済みのものを除外
         *-----------------------------------------------*/
        for (int i = questList.Count - 1; i >= 0; i--)
        {
            // Iterating from the end lets RemoveAt work without skipping entries. A quest counts
            // as cleared when a clear record with its code exists and that code is not 0.
            EQUEST lastClear = this.objQuestControls.clearedList.Find(val => val.QuestCd == questList[i].QuestCd);
            if (lastClear != null)
            {
                if (lastClear.QuestCd != 0)
                {
                    // クリア済みはリストから削除
                    questList.RemoveAt(i);
                }
            }
        }

        /*-----------------------------------------------
         * 前提クエストクリアのレコードのみ表示にする
         *-----------------------------------------------*/
        for (int i = questList.Count - 1; i >= 0; i--)
        {
            // Any quest whose prerequisite (PrevCd) has no nonzero clear record is dropped. Quests
            // with PrevCd 0 always stay.
            var questDat = questList[i];

            // 前提条件なしの時は無条件にリストに残す
            if (questDat.PrevCd == 0)
            {
                continue;
            }

            EQUEST prevEQUEST = this.objQuestControls.clearedList.Find(val => val.QuestCd == questDat.PrevCd);

            // 前提条件を満たしていない時はリストから削除
            if (prevEQUEST == null || prevEQUEST.QuestCd == 0)
            {
                questList.RemoveAt(i);
            }
        }

        /*-----------------------------------------------
         * 前提条件を満たしたクエストマスタ
         * 表示上限は４つ
         * 魔王の扉は要注意！
         *-----------------------------------------------*/
        List<RQUEST> doorList = questList.FindAll(val => val.QuestCd >= 10000);
        // Codes of 10000 and above are the demon-door quests. They are split off so at most one of
        // them is shown, placed first.
        List<RQUEST> normalList = questList.FindAll(val => val.QuestCd < 10000);

        // 一旦リスト表示用のリストにクリア処理を行う
        questList = new List<RQUEST>();

        // 先頭に魔王の扉専用ウィンドウを置く
        if (doorList != null && doorList.Count > 0)
        {
            // Only the first remaining door quest is used, in the order the records came back.
            questList.Add(doorList[0]);
        }

        // とりあえず先頭４つをリストに置く
        if (normalList != null && normalList.Count > 0)
        {
            for (int i = 0; i < normalList.Count; i++)
            {
                // The limit counts the door quest too. One door quest and five normal quests give
                // the door quest plus three normal ones. With no door quest, up to four normal
                // quests are shown.
                if (questList.Count >= 4)
                {
                    break;
                }

                // とりあえず先頭のやつを入れていく
                questList.Add(normalList[i]);
            }
        }

        // When nothing is left, a single placeholder with QuestCd int.MaxValue is shown.
        // ShowQuestDetailInfo recognises that code and shows a fixed reward text for it.
        if (questList == null || questList.Count == 0)
        {
            RQUEST complete = new RQUEST();

            complete.QuestCd = int.MaxValue;
            complete.QuestNo = 0;
            complete.QuestName = "おめでとう！全ての依頼を達成しました！";
            complete.Description = "よくやったのう、" + this.myStatus.CharaName + "！";
            complete.Person = "バンじい";
            questList.Add(complete);
        }


        /*-----------------------------------------------
         * アイテム一覧取得
         *-----------------------------------------------*/
        List<RITEM> rList = myDBManager.SelectRItemList(" where ItemCd > 0 and ItemCd < 2001 ");
        // The item master list is fetched once and reused for all quests, to fill item names into
        // descriptions and to attach reward item data.
        if (rList == null)
        {
            rList = new List<RITEM>();
        }

        //
        // クエストウィンドウ表示
        //
        bool isSelected = false;
        // Each quest goes into the first slot that is still inactive. The break after filling a
        // slot moves on to the next quest.
        foreach (var dat in questList)
        {
            /*-------------------------------------------
             * 説明文等の準備
             *-------------------------------------------*/
            if (dat.ItemCd > 0)
            {
                // 説明文にアイテム名を代入する
                var itemData = rList.Find(val => val.ItemCd == dat.ItemCd);
                if (itemData != null)
                {
                    // For item-collection quests, the Description on the record is overwritten
                    // with the item name and count, for example "薬草を5コあつめる".
                    dat.Description = string.Format("{0}を{1}コあつめる", itemData.ItemNm, dat.Num.ToString());
                }
            }

            /*-------------------------------------------
             * 画面上に反映
             *-------------------------------------------*/
            for (int i = 0; i < this.objQuestControls.objItems.Length; i++)
            {
                // 表示されていないものを探す
                if (this.objQuestControls.objItems[i].gameObject.activeSelf == false)
                {
                    // 画面上に反映
                    this.objQuestControls.objItems[i].HoldData = dat;

                    if (dat.PrizeCd > 0)
                    {
                        // 報酬がアイテムの場合はアイテム情報を画面に保持させる
                        this.objQuestControls.objItems[i].ItemData = rList.Find(val=> val.ItemCd == dat.PrizeCd);
                    }

                    // クリア判定
                    this.SetQuestClearState(this.objQuestControls.objItems[i]);

                    // 画面上に反映
                    this.objQuestControls.objItems[i].ShowData(dat, this, this.objQuestControls.sprBg);

                    // Only the first quest placed is selected, so the detail panel starts on it.
                    if (isSelected == false)
                    {
                        this.objQuestControls.objItems[i].Select();

                        isSelected = true;
                    }

                    // ブレークして非表示のオブジェクトを探しに行く
                    break;
                }
            }
        }

        // The lock and the time pause are released only if this routine took them, mirroring the
        // check at the start.
        if (isExceptUpdating == false)
        {
            Time.timeScale = 1;

            // メニューボタンロック処理
            this.isUpdating = false;
        }
    }

    /// <summary>
    /// クエスト画面で選択されているクエストの詳細情報を表示する
    /// </summary>
    /// <param name="obj">選択されたクエスト</param>
    public void ShowQuestDetailInfo(HomeQuestObject obj)
    {
        // すでに選択しているものは解除する
        this.UnSelectQuestItems();

        // The detail texts are cleared before the null checks, so choosing an empty slot leaves
        // the panel blank.
        this.objQuestControls.txtDetail_Title.text = string.Empty;
        this.objQuestControls.txtDetail_Naiyo.text = string.Empty;
        this.objQuestControls.txtDetail_Prize.text = string.Empty;

        // The report button keeps its previous interactable state when this early return is taken.
        if (obj == null || obj.HoldData == null || obj.HoldData.QuestCd == 0)
        {
            return;
        }

        var dat = obj.HoldData;

        this.objQuestControls.txtDetail_Title.text = string.Format("№{0}. {1}", dat.QuestNo.ToString(), dat.QuestName);
        this.objQuestControls.txtDetail_Naiyo.text = string.Format("{0}\r\n依頼人：{1}", dat.Description, dat.Person);

        // 達成率を表示する
        int hold = 0;
        int num = 0;
        // Kinds 6 and 7 are left out here. Kind 6 is a money goal with no progress line, and kind
        // 7 is counted from item history further below. Every other positive kind reads its
        // "K_QUEST_" counter from PlayerPrefs, which returns 0 when the key has never been saved.
        if (dat.QuestKbn > 0 && dat.QuestKbn != 6 && dat.QuestKbn != 7)
        {
            try
            {
                hold = PlayerPrefs.GetInt("K_QUEST_" + dat.QuestKbn.ToString());
                num = dat.QuestNum;
            }
            catch (System.Exception ex)
            {
                Debug.Log(ex.Message);
            }
        }
        else if (dat.ItemCd > 0)
        {
            // Item quests count matching owned items that are not for sale (SaleKbn = 0), the same
            // rule SetQuestClearState uses for clearing.
            var itemList = myDBManager.SelectEItemList(" where ItemCd = " + dat.ItemCd.ToString() + " and SaleKbn = 0 ", "SeqNo");
            if (itemList == null)
            {
                itemList = new List<EITEM>();
            }

            hold = itemList.Count;
            num = dat.Num;
        }
        else if (dat.QuestKbn == 7)
        {
            // とうじょうアイテム
            var itemList = myDBManager.SelectEItemHistoryList(" where ItemCd >= 1 and ItemCd < 20000 ");
            // A null history result counts as zero items obtained.
            if (itemList == null)
            {
                itemList = new List<EITEM_HISTORY>();
            }

            hold = itemList.Count;
            num = dat.QuestNum;
        }

        if (num > 0)
        {
            // The cyan color is used once the count held reaches the target.
            if (hold >= num)
            {
                this.objQuestControls.txtDetail_Naiyo.text += string.Format("\u3000達成率：<color=cyan>{0}</color>/{1}", hold.ToString(), num.ToString());
            }
            else
            {
                this.objQuestControls.txtDetail_Naiyo.text += string.Format("\u3000達成率：{0}/{1}", hold.ToString(), num.ToString());
            }
        }

        string prize = "ー";
        // A negative Money value is the number of magic apples given as the reward, so -10 shows
        // "魔法のリンゴ 10コ". A positive value is currency formatted with separators, so 12345 shows
        // "12,345オル".
        if (dat.Money < 0)
        {
            int numQuest = CommonFunction.ToInt(Mathf.Abs(dat.Money));

            prize = "魔法のリンゴ " + numQuest.ToString() + "コ";
        }
        else if (dat.Money > 0)
        {
            prize = dat.Money.ToString("##,##0") + "オル";
        }
        else if (dat.PrizeCd > 0 && obj.ItemData != null)
        {
            // Item rewards that carry an ability show the ability text instead of a count.
            if (dat.AbilityKbn != 0)
            {
                prize = obj.ItemData.ItemNm + " … " + CommonFunction.GetAbilityString(dat.AbilityKbn, dat.Ability);
            }
            else
            {
                prize = obj.ItemData.ItemNm + " " + dat.PrizeCnt.ToString() + "コ";
            }
        }
        else if (dat.KasekiKbn > 0)
        {
            string strKase = "２";
            // Slot 3 is named when KasekiKbn equals KasekiRoomAny.Right, and slot 2 otherwise.
            if (dat.KasekiKbn == (int)CommonFunction.KasekiRoomAny.Right)
            {
                strKase = "３";
            }

            prize = "歌石の装備スロット" + strKase + "を解放";
        }
        else if (dat.SaleKbn > 0)
        {
            string strSale = "３";
            // Sale space 4 is named when SaleKbn equals SaleKbn.No04, and space 3 otherwise.
            if (dat.SaleKbn == (int)CommonFunction.SaleKbn.No04)
            {
                strSale = "４";
            }

            prize = "商品販売スペース" + strSale + "を解放";
        }

        // The all-cleared placeholder overrides any reward text worked out above.
        if (dat.QuestCd == int.MaxValue)
        {
            prize = "町の人々の笑顔";
        }

        // 報酬
        this.objQuestControls.txtDetail_Prize.text = "報酬：" + prize;

        // The report button can only be pressed when SetQuestClearState marked this slot as
        // cleared.
        this.objQuestControls.btnReport.interactable = obj.IsCleared;
    }

    /// <summary>
    /// 選択されているクエストを全て解除する
    /// </summary>
    private void UnSelectQuestItems()
    {
        // Every quest slot is unselected before the new one is shown, so at most one looks
        // selected.
        foreach (var item in this.objQuestControls.objItems)
        {
            item.UnSelect();
        }
    }

    /// <summary>
    /// クエストのクリア状態を反映する
    /// </summary>
    /// <param name="obj"></param>
    private void SetQuestClearState(HomeQuestObject obj)
    {
        // Empty slots and quests with code 0 are never marked cleared.
        if (obj == null || obj.HoldData == null || obj.HoldData.QuestCd == 0)
        {
            return;
        }

        var dat = obj.HoldData;

        // For door quests the floor is the code minus 10000. The quest is cleared once the highest
        // reached floor is beyond it: code 10010 with MaxFloorNo 11 is cleared, and with
        // MaxFloorNo 10 it is not.
        if (dat.QuestCd > 10000)
        {
            int fNo = dat.QuestCd - 10000;
            if (fNo < this.myStatus.MaxFloorNo)
            {
                // クリア
                obj.IsCleared = true;
            }

            return;
        }

        // 数えるものが設定されていれば
        if (dat.ItemCd > 0)
        {
            // The count of owned, not-for-sale items is also stored in HoldNum on the slot. The
            // quest clears when that count reaches Num.
            obj.HoldNum = this.myDBManager.SelectInt(" select count(*) from EITEM where ItemCd = " + dat.ItemCd.ToString() + " and SaleKbn = 0 ");
            if (obj.HoldNum >= dat.Num)
            {
                // クリア
                obj.IsCleared = true;
            }

            return;
        }
        else if (dat.QuestKbn > 0)
        {
            switch (dat.QuestKbn)
            {
                // Kind 6 clears when the current money reaches QuestNum.
                case 6:
                    if (this.myStatus.Money >= dat.QuestNum)
                    {
                        obj.IsCleared = true;
                    }

                    break;
                // Kind 7 clears when the number of item history entries with codes from 1 to 19999
                // reaches QuestNum.
                case 7:
                    // とうじょうアイテム
                    var itemList = myDBManager.SelectEItemHistoryList(" where ItemCd >= 1 and ItemCd < 20000 ");
                    if (itemList == null)
                    {
                        itemList = new List<EITEM_HISTORY>();
                    }

                    if (itemList.Count >= dat.QuestNum)
                    {
                        obj.IsCleared = true;
                    }

                    break;
                default:
                    // 上記以外はプレイヤーセーブデータを使用する判定
                    int hold = PlayerPrefs.GetInt("K_QUEST_" + dat.QuestKbn.ToString());
                    // PlayerPrefs.GetInt gives 0 for a key that was never saved, so such quests
                    // stay uncleared until SaveQuestClearState has raised their counter enough.
                    if (hold >= dat.QuestNum)
                    {
                        obj.IsCleared = true;
                    }

                    break;
            }

            return;
        }
    }

    /// <summary>
    /// クエスト用のセーブデータを保存する
    /// </summary>
    /// <param name="questCd"></param>
    private void SaveQuestClearState(int questCd)
    {
        // The key has the same "K_QUEST_" plus number form that SetQuestClearState and
        // ShowQuestDetailInfo read.
        string key = "K_QUEST_" + questCd.ToString();

        try
        {
            // A missing key reads as 0, so the first call stores 1 and each later call adds one.
            int num = PlayerPrefs.GetInt(key);
            PlayerPrefs.SetInt(key, num + 1);
        }
        catch (System.Exception ex)
        {
            // If reading or writing throws, the counter is reset to 1 and the message is logged.
            PlayerPrefs.SetInt(key, 1);
            Debug.Log(ex.Message);
        }

        // セーブ！
        PlayerPrefs.Save();
    }

    /// <summary>
    /// クエストレポートボタン、クリック時の処理
    /// </summary>
    public void OnQuest_ReportButton_Clicked()
    {
        // Two sound effects are played on different channels (0 and 1). The report itself runs in
        // the OnQuest_ReportButton_Clicked_Sub coroutine.
        PlaySE(CommonFunction.EffectNo.skill, 0);
        PlaySE(CommonFunction.EffectNo.dondon, 1);

        StartCoroutine(this.OnQuest_ReportButton_Clicked_Sub());
    }
}
