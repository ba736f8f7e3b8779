/*
 * Drives the home screen's modal confirmation dialog and its scenario (talk) playback.
 * ShowConfirmWindow chooses the text, buttons and extra panels for a ConfirmMode and stores that
 * mode in tmpConfirmMode. It also sets CommonManager.IsBusy and, in most modes, pauses the game;
 * the Yes and OK handlers later switch on the stored mode to run the action and undo the pause.
 * BeginTalk loads a scenario's rows into senarioList, and each ShowSenarioData call removes the
 * first row, lays out the text boxes and chibi characters, and starts a coroutine that types the
 * text one character at a time. OnTalking_Clicked either finishes the current line or moves to the
 * next one, and EndTalk runs once no usable row remains, saving progress and restoring the home
 * controls.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Advertisements;

/// <summary>
/// ホーム画面の管理クラス
/// </summary>
public partial class HomeManager : ManagerBase
{
    /// <summary>　確認ダイアログを表示したり閉じたりする　</summary>
    private void ShowConfirmWindow(CommonFunction.ConfirmMode cMode, string msg)
    {
        // Set only by modes that need just an acknowledgement; further down it decides whether
        // Yes/No or the single OK button is shown and interactable.
        bool isOkOnlyMode = false;

        //　集計中フラグをクリアしておく
        isBurstReady = false;
        // Both flags are cleared on every call, before the mode is checked, so even a mode that
        // falls into the default case resets them.
        isBursting = false;


        //　確認ダイアログ系をいったん全部隠す
        this.HideConfirmWindows();

        //　文字列表示を再表示
        this.objConfirmControls.txtNaiyo.gameObject.SetActive(true);

        //　基本コントロールを再表示
        this.objConfirmControls.objConfirmWindow.SetActive(true);

        //　確認ダイアログのモードを保持しておく
        this.tmpConfirmMode = cMode;

        // tmpConfirmMode is written before the switch so that ConfirmButton_ValidClicked can
        // branch on it later; only the ShowAds case overwrites it again.
        switch (cMode)
        {
            //　ゲームを終えるかどうか
            case CommonFunction.ConfirmMode.AppilicationQuit:
                this.objConfirmControls.txtNaiyo.text = "ゲームをおわりますか？";
                break;

            //　キャラクター名を入力させるだけのモード
            case CommonFunction.ConfirmMode.NameInput:
                //　文字列表示を非表示
                this.objConfirmControls.txtNaiyo.gameObject.SetActive(false);
                // The input box takes the place of the message text. The placeholder is reset
                // here, and CanUseName rewrites it with the reason whenever a name is refused.
                this.objConfirmControls.objInputBox.gameObject.SetActive(true);
                this.objConfirmControls.txtPlaceHolder.text = "主人公の名前を入力してください";
                isOkOnlyMode = true;
                break;

            //　アイテムをアップルで購入するかどうか
            case CommonFunction.ConfirmMode.BuyByApple:
            //　アイテムをＯＲで購入するかどうか
            case CommonFunction.ConfirmMode.BuyByOr:
                // msg is appended as the total on a second line, e.g. msg "300" gives "合計:300";
                // both purchase modes share this text.
                this.objConfirmControls.txtNaiyo.text = "アイテムをかいますか？\r\n合計:" + msg;
                break;

            //　メッセージのみ表示＋ＯＫボタンのみ表示
            case CommonFunction.ConfirmMode.MessageOnly:
                this.objConfirmControls.txtNaiyo.text = msg;
                isOkOnlyMode = true;
                break;

            //　メッセージ表示＋マテリアル
            case CommonFunction.ConfirmMode.MessageWithMaterial:
                this.objConfirmControls.txtNaiyo.text = msg;
                isOkOnlyMode = true;
                // The particle effect is played here and stopped by HideConfirmWindows, so it runs
                // only while this dialog is the open one.
                this.objConfirmControls.pclMaterial.gameObject.SetActive(true);
                this.objConfirmControls.pclMaterial.Play();
                break;

            //　錬金するかどうか
            case CommonFunction.ConfirmMode.Renkin:
                // msg is appended straight after the equipment warning, with no separator added
                // here.
                this.objConfirmControls.txtNaiyo.text = "錬金をおこないますか？\r\n※装備中の歌石を素材にした場合、\r\n装備から解除されます。" + msg;
                break;

            //　バトル開始するかどうか（そのままボタン）
            case CommonFunction.ConfirmMode.Door:
                this.objConfirmControls.txtNaiyo.gameObject.SetActive(false);
                // Door mode swaps the generic window for the door window. Its battle choices come
                // in through OnConfirmButton_ManualBattle_Clicked and
                // OnConfirmButton_AutoBattle_Clicked, while the Yes/No state set below is still
                // applied to the shared buttons.
                this.objConfirmControls.objConfirmWindow.SetActive(false);
                this.objConfirmControls.txtDoor_title.gameObject.SetActive(true);
                this.objConfirmControls.objDoorWindow.SetActive(true);

                // Uses the current floor, e.g. NowFloorNo 12 gives "12Fのドアに挑戦します。…".
                this.objConfirmControls.txtDoor_title.text = (this.myStatus.NowFloorNo).ToString() + "Fのドアに挑戦します。\r\nどのようにバトルをしますか？";
                break;

            //　ドアに到達完了表示
            case CommonFunction.ConfirmMode.DoorCleared:
                // Uses MaxFloorNo, which EndTalk has just raised before it opens this dialog.
                this.PlaySE(CommonFunction.EffectNo.dondon, 3);
                this.objConfirmControls.txtNaiyo.text = this.myStatus.MaxFloorNo.ToString() + "Fにとうちゃくしました！";
                isOkOnlyMode = true;
                break;

            //　ドア挑戦にげるかどうか
            case CommonFunction.ConfirmMode.DoorCancel:
                this.objConfirmControls.txtNaiyo.text = "バリアからにげますか？";
                break;

            //　スキップモードにするかどうか
            case CommonFunction.ConfirmMode.SkipMode:
                this.objConfirmControls.txtNaiyo.text = "魔法のリンゴを１個消費して、\r\n３時間分のバトルをスキップします。\r\nつづけますか？";
                break;

            //　動画広告視聴確認表示
            case CommonFunction.ConfirmMode.ShowAds:
                this.objConfirmControls.objButtonYes.SetActive(true);
                this.objConfirmControls.objButtonNo.SetActive(true);
                // The buttons are shown but disabled while ad readiness is checked; the common
                // code below sets their final state once isOkOnlyMode is known.
                this.objConfirmControls.btnButtonYes.interactable = false;
                this.objConfirmControls.btnButtonNo.interactable = false;
                this.objConfirmControls.txtNaiyo.text = "動画広告を視聴して、\r\n魔法のリンゴ１個を入手できます。\r\n※視聴可能な動画広告を確認しています。";
                // Readiness is checked once, synchronously, when the dialog opens; the text is not
                // refreshed if an ad becomes ready later.
                bool isReadyAds = Advertisement.IsReady(CommonFunction.PlacementId);
                if (isReadyAds)
                {
                    this.objConfirmControls.txtNaiyo.text = "動画広告を視聴して、\r\n魔法のリンゴ１個を入手できます。\r\n視聴しますか？";
                }
                else
                {
                    this.objConfirmControls.txtNaiyo.text = "動画広告を視聴して、\r\n魔法のリンゴ１個を入手できます。\r\nネットワークに接続されていないか、\r\n視聴可能な動画広告がありません。";
                    // Replacing the stored mode means OK is routed to the ShowAds_Failed branch,
                    // which only closes the dialog, instead of to ShowAds.
                    this.tmpConfirmMode = CommonFunction.ConfirmMode.ShowAds_Failed;
                    isOkOnlyMode = true;
                }
                break;

            // An unlisted mode returns after the panels were hidden but before objMain, IsBusy or
            // the time scale are touched, so nothing is shown.
            default:
                return;
        }


        //　忙しさを増す
        CommonManager.IsBusy = true;

        // MessageWithMaterial is the one mode that keeps Time.timeScale and the battle particle
        // effects as they are; every other mode pauses the game by setting timeScale to 0.
        if (cMode != CommonFunction.ConfirmMode.MessageWithMaterial)
        {
            //　メッセージウィンドウ表示中だったら停止する
            Time.timeScale = 0;

            //　エフェクトを非表示にしておく。
            this.objBattleControls.pclShine.gameObject.SetActive(false);
            this.objBattleControls.pclCoin.gameObject.SetActive(false);
            this.objBattleControls.pclItem.gameObject.SetActive(false);
            this.objBattleControls.pclLevelUp.gameObject.SetActive(false);
        }


        //　ＯＫボタンのみ表示制御
        this.objConfirmControls.objButtonYes.SetActive(!isOkOnlyMode);
        this.objConfirmControls.objButtonNo.SetActive(!isOkOnlyMode);
        this.objConfirmControls.objButtonOk.SetActive(isOkOnlyMode);

        //　使用可能制御
        this.objConfirmControls.btnButtonYes.interactable = !isOkOnlyMode;
        // Visibility and interactability are driven by the same flag, so exactly one of the two
        // button sets can be pressed.
        this.objConfirmControls.btnButtonNo.interactable = !isOkOnlyMode;
        this.objConfirmControls.btnButtonOk.interactable = isOkOnlyMode;

        //　ドアクリア時はちょっと時間をおいてからＯＫ押させるんだぜ
        if (cMode == CommonFunction.ConfirmMode.DoorCleared)
        {
            // Time is resumed for DoorCleared because WaitForSeconds in DelayActiveOkButton counts
            // scaled time and would not finish at timeScale 0.
            Time.timeScale = 1;
            this.objConfirmControls.btnButtonOk.interactable = false;
            // OK is shown but disabled, so the arrival message cannot be dismissed during its
            // first second.
            StartCoroutine(this.DelayActiveOkButton());
            //　ちょっと時間まち
        }


        //　デフォで選択しておくボタンを制御する
        if (this.objConfirmControls.btnButtonNo.interactable)
        {
            // No is the preferred default selection in yes/no dialogs. For DoorCleared neither
            // branch runs, because OK was just disabled; DelayActiveOkButton selects it later
            // instead.
            this.objConfirmControls.btnButtonNo.Select();
        }
        else if (this.objConfirmControls.btnButtonOk.interactable)
        {
            this.objConfirmControls.btnButtonOk.Select();
        }

        //　確認ダイアログを表示
        this.objConfirmControls.objMain.SetActive(true);
    }

    /// <summary>
    /// Re-enables and selects OK after one second of scaled time; it is started only by the
    /// DoorCleared case, after timeScale was set to 1.
    /// </summary>
    private IEnumerator DelayActiveOkButton()
    {
        yield return new WaitForSeconds(1f);
        this.objConfirmControls.btnButtonOk.interactable = true;
        this.objConfirmControls.btnButtonOk.Select();
    }

    /// <summary>
    /// Hides every panel the dialog can show, so each ShowConfirmWindow call starts from the same
    /// all-hidden layout before enabling what its mode needs.
    /// </summary>
    private void HideConfirmWindows()
    {
        //　全コントロールを非表示
        this.objConfirmControls.objMain.SetActive(false);

        //　文字列表示を非表示
        this.objConfirmControls.txtNaiyo.gameObject.SetActive(false);

        //　基本コントロールを非表示
        this.objConfirmControls.objConfirmWindow.SetActive(false);

        //　錬金コントロールを非表示
        this.objConfirmControls.objRenkinWindow.SetActive(false);

        //　転生メニューを非表示
        this.objConfirmControls.objTenseiWindow.SetActive(false);

        //　ドアメニューを非表示
        this.objConfirmControls.objDoorWindow.SetActive(false);

        //　名前入力ボックスを非表示
        this.objConfirmControls.objInputBox.gameObject.SetActive(false);

        //　マテリアルを非表示
        this.objConfirmControls.pclMaterial.gameObject.SetActive(false);
        // Stopped as well as hidden, matching the Play call in the MessageWithMaterial case.
        this.objConfirmControls.pclMaterial.Stop();

    }

    /// <summary>　Yesボタン押した時処理　</summary>
    public void OnConfirm_ButtonYes_Clicked()
    {
        // Yes differs from OK only in the default sound code passed on; the mode stored in
        // tmpConfirmMode decides the action.
        this.ConfirmButton_ValidClicked(false);
    }

    /// <summary>　Noボタン押した時処理　</summary>
    public void OnConfirm_ButtonNo_Clicked()
    {
        // No never looks at tmpConfirmMode, so every yes/no mode cancels the same way: cancel
        // sound, hide the dialog, resume time and clear IsBusy.
        this.PlaySE(CommonFunction.EffectNo.cancel);

        this.objConfirmControls.objMain.SetActive(false);
        Time.timeScale = 1;
        CommonManager.IsBusy = false;
    }

    /// <summary>　ＯＫボタン押した時処理　</summary>
    public void OnConfirm_ButtonOk_Clicked()
    {
        this.ConfirmButton_ValidClicked(true);
    }

    /// <summary>　確認ボタン押した時とかの処理　</summary>
    /// <param name="forOK">　ただのOKボタン用　</param>
    private void ConfirmButton_ValidClicked(bool forOK)
    {

        // 1 selects the cancel sound and 2 the button sound at the end of the method. OK presses
        // start at 1 and Yes presses at 2, and some cases override the value.
        int soundCDNo = 1;
        if (!forOK)
        {
            soundCDNo = 2;
        }


        // Cases that return early do their own closing or leave the dialog open; cases that break
        // fall through to the shared sound and close-up code below.
        switch (this.tmpConfirmMode)
        {
            //　ゲーム終了時
            case CommonFunction.ConfirmMode.AppilicationQuit:
                CommonManager.IsBusy = false;
                // IsBusy is cleared and the action mode is switched, but objMain and timeScale are
                // left as they are.
                CommonManager.NowActionMode = CommonFunction.ActionMode.ApplicationQuit;
                //　このままActiveをさげずに終了する
                return;

            //　ユーザー名の強制入力時
            case CommonFunction.ConfirmMode.NameInput:
                string _userName = this.objConfirmControls.objInputBox.text;
                // On a refused name the dialog stays open with an emptied box, so the player must
                // try again; CanUseName has already put the reason into the placeholder.
                if (!this.CanUseName(_userName))
                {
                    //　入力不正　
                    PlaySE(CommonFunction.EffectNo.cancel);
                    this.objConfirmControls.objInputBox.text = string.Empty;
                    return;
                }
                this.myStatus.CharaName = _userName;
                //　名前の更新
                UpdateData(this.myStatus);
                // A confirmed name plays the button sound even though it always arrives through
                // OK.
                soundCDNo = 2;
                break;

            //　ＯＲで購入時
            case CommonFunction.ConfirmMode.BuyByOr:
                // These three cases return without hiding objMain, resetting timeScale or clearing
                // IsBusy here.
                StartCoroutine(this.BuyOrItems());
                return;

            //　りんごで購入時
            case CommonFunction.ConfirmMode.BuyByApple:
                StartCoroutine(this.BuyAppleItems());
                return;
            
            //　錬金開始時
            case CommonFunction.ConfirmMode.Renkin:
                this.DoRenkin();
                return;

            //　バトルを開始
            case CommonFunction.ConfirmMode.Door:
                // Same steps as the manual and auto battle buttons below, except that
                // IsManualBattle is left at whatever it already was.
                this.PlaySE(CommonFunction.EffectNo.ko, 0);
                this.objConfirmControls.objMain.SetActive(false);
                CommonManager.IsBusy = false;
                Time.timeScale = 1;
                this.DoorBattleReady();
                return;

            //　メッセージのみ（またはドア到達完了）
            case CommonFunction.ConfirmMode.MessageOnly:
                soundCDNo = 1;
                break;
            case CommonFunction.ConfirmMode.DoorCleared:
                // Hit coroutines are destroyed and the battle reset before moving to MaxFloorNo,
                // the floor that EndTalk has just raised.
                this.DestroyHitRoutines();
                this.BattleReset(false);
                this.ChangeFloor(this.myStatus.MaxFloorNo);
                soundCDNo = 2;
                break;

            //　ドアにげる
            case CommonFunction.ConfirmMode.DoorCancel:
                //　とりあえずクリア状態を元に戻します
                this.SaveQuestClearState(5);

                // Escaping returns the battle to NowFloorNo, not MaxFloorNo.
                this.DestroyHitRoutines();
                this.BattleReset(false);
                this.ChangeFloor(this.myStatus.NowFloorNo);

                this.PlayBGM(CommonFunction.BgmNo.home);
                this.PlaySE(CommonFunction.EffectNo.dash, 1);
                this.objConfirmControls.objMain.SetActive(false);
                CommonManager.IsBusy = false;
                Time.timeScale = 1;
                // Once this dialog is closed and time resumed, a follow-up message naming the hero
                // is opened through a one-argument ShowConfirmWindow overload.
                this.ShowConfirmWindow(this.myStatus.CharaName + "は\r\nバリアからにげました。");
                return;

            //　スキップモード
            case CommonFunction.ConfirmMode.SkipMode:
                this.PlaySE(CommonFunction.EffectNo.button, 2);
                // The dialog stays open with all three buttons hidden, so none of its buttons can
                // close it while SaveAutoBattleResult runs. timeScale is set to 1 so that scaled
                // waits can advance.
                this.objConfirmControls.txtNaiyo.text = "集計しています。";
                this.objConfirmControls.objButtonYes.SetActive(false);
                this.objConfirmControls.objButtonNo.SetActive(false);
                this.objConfirmControls.objButtonOk.SetActive(false);
                Time.timeScale = 1;
                StartCoroutine(this.SaveAutoBattleResult(180, true));
                return;

            //　動画広告視聴確認表示
            case CommonFunction.ConfirmMode.ShowAds:
                // The dialog is not closed here; ShowAds takes over the rest of this flow.
                ShowAds();
                return;

            //　動画広告表示不可モード
            case CommonFunction.ConfirmMode.ShowAds_Failed:
                // No ad was available, so OK only closes the dialog with the cancel sound.
                soundCDNo = 1;
                break;

        }

        switch (soundCDNo)
        {
            case 1:
                this.PlaySE(CommonFunction.EffectNo.cancel);
                break;
            case 2:
                this.PlaySE(CommonFunction.EffectNo.button);
                break;
        }

        // Shared close-up for every case that broke out of the switch.
        this.objConfirmControls.objMain.SetActive(false);
        CommonManager.IsBusy = false;
        Time.timeScale = 1;

        //　一回目のみダイアログ表示後　シナリオに飛ばす制御
        if (this.tmpConfirmMode == CommonFunction.ConfirmMode.NameInput && CommonManager.NowActionMode == CommonFunction.ActionMode.Talk)
        {
            // Only a name entry opened from inside a scenario (BackKbn 1 in ShowSenarioData while
            // ActionMode is Talk) resumes that scenario by showing its next row.
            this.ShowSenarioData();
        }

    }

    /// <summary>　初期戦闘でマニュアルボタン押してもクリア失敗しなくした（　´∀｀）bｺﾚﾃﾞﾄｩｸﾘｱ　</summary>
    public void OnConfirmButton_ManualBattle_Clicked()
    {
        // Stores the manual choice before starting the battle; the auto button below differs only
        // in storing false.
        this.objBattleControls.IsManualBattle = true;
        this.PlaySE(CommonFunction.EffectNo.ko, 0);
        this.objConfirmControls.objMain.SetActive(false);
        CommonManager.IsBusy = false;
        Time.timeScale = 1;
        this.DoorBattleReady();
    }

    /// <summary>　初期戦闘でオートボタン押してもクリア失敗しなくした（　´∀｀）bｺﾚﾃﾞﾄｩｸﾘｱ　</summary>
    public void OnConfirmButton_AutoBattle_Clicked()
    {
        this.objBattleControls.IsManualBattle = false;
        this.PlaySE(CommonFunction.EffectNo.ko, 0);
        this.objConfirmControls.objMain.SetActive(false);
        CommonManager.IsBusy = false;
        Time.timeScale = 1;
        this.DoorBattleReady();
    }

    /// <summary>　文字列が適正かどうか　</summary>
    private bool CanUseName(string val)
    {
        // Each refusal writes its reason into the placeholder, which becomes visible because the
        // caller then empties the box.
        if (string.IsNullOrEmpty(val))
        {
            this.objConfirmControls.txtPlaceHolder.text = "主人公の名前を入力してください";
            return false;
        }

        //　８文字を超えたら弾く
        if (val.Length > 8)
        {
            // Length counts UTF-16 code units, so eight kana pass and nine are refused.
            this.objConfirmControls.txtPlaceHolder.text = "８文字以内で入力してください";
            return false;
        }

        //　ＳＱＬに使われているっぽい記号は弾く
        if (val.Contains("%") || val.Contains("and") || val.Contains("or") || val.Contains("where") || val.Contains("select") || val.Contains("_") || val.Contains("\""))
        {
            // Contains is a case-sensitive substring match, so "Doris" is refused because it
            // contains "or", while "OR" or "Select" pass.
            this.objConfirmControls.txtPlaceHolder.text = "使用できない文字があります";
            return false;
        }

        return true;
    }

    
    /// <summary>　ホーム画面とかでなく、シナリオ画面になるんだぜ　</summary>
    /// <param name="senarioCd">　シナリオ番号　</param>
    private bool BeginTalk(int senarioCd)
    {
        // Defaults isManual to false, meaning a talk started by the story rather than one opened
        // from the library.
        return BeginTalk(senarioCd, false);
    }

    /// <summary>　ホーム画面とかでなく、シナリオ画面になるんだぜ　</summary>
    /// <param name="senarioCd">　シナリオ番号　</param>
    /// <param name="isManual">　ライブラリから見てるかどうか　</param>
    /// <returns></returns>
    private bool BeginTalk(int senarioCd, bool isManual)
    {
        // isManualTalking and the skip button are set before any check that can fail, so a false
        // return leaves them changed.
        this.isManualTalking = isManual;
        this.objTalkControls.btnSkip.gameObject.SetActive(this.isManualTalking);

        //　会話ウィンドウ表示をしようとして、表示完了しなければ何もせず返す
        if (!this.ShowSubWindow_Common(this.objSubWindow_Talk, CommonFunction.ActionMode.Talk, false))
        {
            // Returns before the scenario code is stored if ShowSubWindow_Common reports failure.
            return false;
        }

        //　押したシナリオをここに保持しておく
        this.processSenarioCd = senarioCd;

        //　ビジネスロジックを今回のシナリオ番号でDB等から取得して保持しておく
        this.senarioList = this.myDBManager.SelectRSenarioList(" where SenarioCd = " + senarioCd.ToString() + " ");
        //　ビジネスロジック取得失敗
        if (this.senarioList == null || this.senarioList.Count == 0)
        {
            // The where clause is built from the integer, e.g. 5 gives " where SenarioCd = 5 ". An
            // empty result returns false after ShowSubWindow_Common has already run.
            return false;
        }

        //　ビジネスロジック取得に成功したので以下の初期化等を実施する
        //　会話以外のコントロール等を消しておく
        this.HideControls();

        //　ちびキャラを消しておく
        for (var j = 0; j < this.chibiCharas.Length; j++)
        {
            // All chibis are hidden so that only the characters named by this scenario's rows
            // appear.
            this.chibiCharas[j].gameObject.SetActive(false);
        }

        //　■シナリオによって音楽を鳴らすんだぜ
        switch (this.processSenarioCd)
        {
            // Scenario 100 is also the one EndTalk sends to the ending scene when it is replayed
            // from the library.
            case 100:
                //　100番目は勝利の音楽
                this.PlayBGM(CommonFunction.BgmNo.win);
                break;
            default:
                //　それ以外
                this.PlayBGM(CommonFunction.BgmNo.home);
                break;
        }

        //　保持しているセンテンス一覧を１つづつ画面に表示することにする
        if (!this.ShowSenarioData())
        {
            // ShowSenarioData consumes the first row; false here means that row had an unknown
            // SenarioKbn, or that a library replay skipped every row.
            return false;
        }

        //　会話ウィンドウを表示
        this.objSubWindow_Talk.SetActive(true);
        // The talk window is activated only after the first row has been laid out.
        return true;
    }

    /// <summary>　会話終了時　</summary>
    public void EndTalk()
    {
        // Clearing both flags means the next OnTalking_Clicked press is not treated as a skip.
        this.isTalkStepping = false;
        this.isTalkSkip = false;

        for (var j = 0; j < this.chibiCharas.Length; j++)
        {
            // Only active chibis have their iTween motion stopped.
            if (this.chibiCharas[j].IsActive())
            {
                //　キャラクタの動きを止める
                iTween.Stop(this.chibiCharas[j].gameObject);
            }
        }

        // Story talks save progress and restore the home view; library talks only return to the
        // library.
        if (!this.isManualTalking)
        {

            //　一回目の場合は名前を取得したので１に更新しておく
            switch (this.processSenarioCd)
            {
                case (int)CommonFunction.SenarioCd.Opening:

                    // Opening sets StoryNo to 1 and marks first play, which later opens the
                    // Hajimeni help window unless the game has just been cleared.
                    this.myStatus.StoryNo = 1;
                    this.UpdateData(this.myStatus);

                    //　ゲームへの導入のシナリオを見てるんだぜ
                    CommonManager.isFirstPlaying = true;
                    break;

            }

            bool statusSaveFlag = false;
            bool isGameCleared = false;
            // Scenarios 2 to 100 count as floor-clear scenes and raise both floor numbers by one.
            // For example, MaxFloorNo 99 becomes 100, so IsCleared is set and both numbers are
            // stepped back, leaving MaxFloorNo at 99.
            if (this.processSenarioCd >= 2 && this.processSenarioCd <= 100)
            {
                //　２０Ｆ突破とかだったらプラスする
                this.myStatus.NowFloorNo++;
                this.myStatus.MaxFloorNo++;
                //　１００Ｆ以上クリアしていたら最大フロアを９９Ｆにしてやるんだぜ
                if (this.myStatus.MaxFloorNo >= 100)
                {
                    this.myStatus.IsCleared = 1;
                    this.myStatus.NowFloorNo--;
                    this.myStatus.MaxFloorNo--;
                    isGameCleared = true;
                }

                this.myDBManager.UpdateRecord(this.myStatus);
                statusSaveFlag = true;
            }
            // Every scenario code of 2 or more, including those above 100 that skip the floor
            // step, saves the character record and the status.
            if (this.processSenarioCd >= 2)
            {
                //　自キャラデータを保存
                this.myDBManager.UpdateRecord(this.myTChara.recECHARA);
                this.myDBManager.UpdateRecord(this.myStatus);
            }

            //　一度シナリオを見たのでそれを登録する
            ESENARIO recESENARIO = new ESENARIO();
            // Each viewed scenario code is recorded, the Opening included.
            recESENARIO.SenarioCd = this.processSenarioCd;
            this.myDBManager.UpdateRecord(recESENARIO);

            this.senarioList = null;
            if (!isGameCleared)
            {
                //　会話以外のコントロールを表示
                this.ShowControls();
                // Only a talk started from the Home action mode reopens the battle window.
                switch (CommonManager.PrevActionMode)
                {
                    case CommonFunction.ActionMode.Home:
                        this.ShowBattleWindow(false);
                        break;
                }
                //　会話ウィンドウを非表示（表示状態のままのためウィンドウ制御がうまくいかなくなる）
                this.objSubWindow_Talk.SetActive(false);
            }

            //　一応元に戻しておく
            this.processSenarioCd = 0;

            // statusSaveFlag is true only for scenarios 2 to 100, so only those restore the attack
            // timer and open the arrival dialog.
            if (statusSaveFlag)
            {
                //　攻撃タイマーを元に戻す
                this.attackTimer = this.myTChara.AttackTime;
                // The arrival dialog is chained from here, so its OK handler (the DoorCleared
                // branch) performs the actual floor change.
                if (!isGameCleared)
                {
                    //　ドア到着完了ダイアログ表示
                    this.ShowConfirmWindow(CommonFunction.ConfirmMode.DoorCleared);
                }
            }


            // On game clear ShowControls is skipped and IsBusy is left true while the scene
            // changes to the ending; the return also skips the home BGM fade at the end of the
            // method.
            if (isGameCleared)
            {
                //　バトルウィンドウを閉じる
                this.DestroyHitRoutines();
                this.BattleReset(false);
                this.ChangeFloor(this.myStatus.MaxFloorNo);
                this.myBgmManager.FeedOutPlay(CommonFunction.BgmNo.title, 1.0f);
                //　ちょっと燃える演出（話しかけを禁止しておく）
                CommonManager.IsBusy = true;
                this.ChangeScene(CommonFunction.C_SceneName_Home, CommonFunction.C_SceneName_Ending);
                return;
            }
            else if (CommonManager.isFirstPlaying)
            {
                //　ヘルプウィンドウ開く
                this.ShowHelpWindow(CommonFunction.HelpKbn.Hajimeni);
            }
        }
        else
        {

            //　最終シナリオへのシナリオジャンプ
            switch (this.processSenarioCd)
            {
                // A library replay of scenario 100 also goes to the ending scene, leaving IsBusy
                // set.
                case 100:
                    //　エンディングへ遷移
                    this.myBgmManager.FeedOutPlay(CommonFunction.BgmNo.title, 1.0f);
                    //　ちょっと燃える演出（話しかけを禁止しておく）
                    CommonManager.IsBusy = true;
                    this.ChangeScene(CommonFunction.C_SceneName_Home, CommonFunction.C_SceneName_Ending);
                    return;

            }

            //　会話以外のコントロールを表示
            this.ShowControls();
            // The talk window must be hidden before the library and item list windows are shown
            // again.
            this.objSubWindow_Talk.SetActive(false);
            this.ShowLibraryWindow(false);
            //　アイテム一式は不自然なのでライブラリの中で表示するんだぜ
            this.ShowItemListWindow(CommonFunction.ItemListWindowMode.SenarioLibrary);

            this.processSenarioCd = 0;
        }

        // Reset on every non-returning path, so the next BeginTalk call sets it fresh.
        this.isManualTalking = false;

        //　会話が終わったので音楽を元に戻す
        this.myBgmManager.FeedOutPlay(CommonFunction.BgmNo.home, 1.0f);

        return;

    }

    /// <summary>　話しかけボタン押した時　シナリオ中以外は表示状態を制御する　シナリオ読み込み時も制御するのでメソッド化しています　</summary>
    private void HideControls()
    {

        // Clears the chibis and their position slots first, so later ShowChibiCharacter calls find
        // every slot free.
        this.ResetChibiCharacters();

        // Every object in objHides is hidden while talking; ShowControls shows the same list
        // again.
        for (var i = 0; i < this.objTalkControls.objHides.Length; i++)
        {
            this.objTalkControls.objHides[i].SetActive(false);
        }

        this.objBattleControls.btnEscape.gameObject.SetActive(false);
        this.objBattleControls.btnSkip.gameObject.SetActive(false);
        this.objBattleControls.btnFloor.gameObject.SetActive(false);
        this.objBattleControls.btnDoor.gameObject.SetActive(false);
        //　会話中はキャラ情報非表示
        this.CloseTapWindow();

        //タップ中は所持品自体隠したり出したりしてやる
        if (this.isManualTalking)
        {
            // During a library replay the item list is hidden too, and ShowControls shows it again
            // under the same condition.
            this.objSubWindow_ItemList.SetActive(false);
        }
    }

    /// <summary>　シナリオ表示前にキャラクタの並びやアクションなどを制御するんだぜ　</summary>
    private void ResetChibiCharacters()
    {
        //　キャラ画像を全部非アクティブに
        for (var j = 0; j < this.chibiCharas.Length; j++)
        {
            // Hiding the chibis alone is not enough; the position slots are also freed below,
            // because ShowChibiCharacter picks a slot by its activeSelf.
            this.chibiCharas[j].gameObject.SetActive(false);
        }
        for (var k = 0; k < this.objTalkControls.objCharaPos.Length; k++)
        {
            this.objTalkControls.objCharaPos[k].SetActive(false);
        }
    }

    /// <summary>　タップしてた他の画面から戻ってきた場合に表示するコントロールを制御する　</summary>
    private void ShowControls()
    {
        //　ホームに居る時に制御するものは再表示してやる
        for (var i = 0; i < this.objTalkControls.objHides.Length; i++)
        {
            // Mirrors HideControls step for step; the calls to ResetChibiCharacters and
            // CloseTapWindow are not undone here.
            this.objTalkControls.objHides[i].SetActive(true);
        }
        this.objBattleControls.btnEscape.gameObject.SetActive(true);
        this.objBattleControls.btnSkip.gameObject.SetActive(true);
        this.objBattleControls.btnFloor.gameObject.SetActive(true);
        this.objBattleControls.btnDoor.gameObject.SetActive(true);

        //タップ中は所持品自体隠したり出したりしてやる
        if (this.isManualTalking)
        {
            this.objSubWindow_ItemList.SetActive(true);
        }

    }

    /// <summary>　シナリオリストから内容を一つ取得して、中身に応じて内容やキャラ配置、エフェクトを制御する　</summary>
    /// <returns></returns>
    private bool ShowSenarioData()
    {

        //　シナリオが終わっていたらFALSEを返してもとのシーンへ戻す処理を呼ぶ
        if (this.senarioList == null || this.senarioList.Count == 0)
        {
            // An empty or null list marks the end of the scenario; OnTalking_Clicked responds by
            // calling EndTalk.
            return false;
        }

        //　無駄だけど１つづつ処理しつつ表示したいのでDBから１つづつ取得してからシフトするみたいな動き
        RSENARIO recRSENARIO = this.senarioList[0];
        // Rows are consumed from the front, so the order SelectRSenarioList returns them in is the
        // playback order.
        this.senarioList.RemoveAt(0);

        //　戻りボタンから実行された場合はシナリオ表示無しなので再帰して次の内容を表示してもらう
        if (this.isManualTalking && recRSENARIO.BackKbn == 1)
        {
            // In a library replay, rows with BackKbn 1 (name entry) are skipped by recursing. Each
            // level removes one row, so the depth is bounded by the list length.
            return this.ShowSenarioData();
        }

        Text txtByShow = null;
        HyphenationJpn hxtByShow = null;
        //　文章のパターンで分岐して文章BOXを切り替える
        switch (recRSENARIO.SenarioKbn)
        {
            //　文章モード（ウィンドウ上部右寄せ）
            case (int)CommonFunction.SenarioKbn.Bunsyo:
                this.objTalkControls.objUnderBox.SetActive(true);
                this.objTalkControls.objMiddleBox.SetActive(false);
                this.objTalkControls.objUnderLine.SetActive(false);
                this.objTalkControls.txtBunsyo.gameObject.SetActive(true);
                this.objTalkControls.txtSerif.gameObject.SetActive(false);
                txtByShow = this.objTalkControls.txtBunsyo;
                hxtByShow = this.objTalkControls.hxtBunsyo;
                break;

            //　字幕＋名前モード（ウィンドウ下部黒幕付き）
            case (int)CommonFunction.SenarioKbn.Serif:
                this.objTalkControls.objUnderBox.SetActive(true);
                this.objTalkControls.objMiddleBox.SetActive(false);
                this.objTalkControls.objUnderLine.SetActive(true);
                this.objTalkControls.txtBunsyo.gameObject.SetActive(false);
                this.objTalkControls.txtSerif.gameObject.SetActive(true);
                txtByShow = this.objTalkControls.txtSerif;
                hxtByShow = this.objTalkControls.hxtSerif;
                break;

            //　状況説明モード（ウィンドウ全体がテキストになる）
            case (int)CommonFunction.SenarioKbn.Jimaku:
                // Jimaku mode does not toggle txtBunsyo or txtSerif, so they keep whatever
                // visibility the previous row left them with.
                this.objTalkControls.objUnderBox.SetActive(false);
                this.objTalkControls.objUnderLine.SetActive(false);
                this.objTalkControls.objMiddleBox.SetActive(true);
                txtByShow = this.objTalkControls.txtJimaku;
                hxtByShow = this.objTalkControls.hxtJimaku;
                break;

            //　その他の設定は勘弁してやる
            default:
                // An unknown SenarioKbn returns false after the row was removed, which
                // OnTalking_Clicked treats like the end of the scenario.
                return false;
        }

        //　キャラ番号が０以外であればキャラクターを表示するみたいな処理の開始
        if (recRSENARIO.CharaCd != 0)
        {
            //　背景ごとにキャラクターを制御する
            if (recRSENARIO.BackKbn == 7)
            {
                //　主人公・ドア・妖精・デスを表示
                this.ShowChibiCharacter(1, 0);
                // For BackKbn 7, 11 and 17 the background cast is added before the speaker, but
                // only when CharaCd is not 0. The switch below shows the same casts again; for a
                // chibi that is already active, ShowChibiCharacter only changes its action.
                this.ShowChibiCharacter(3, 0);
                this.ShowChibiCharacter(4, 0);
            }
            if (recRSENARIO.BackKbn == 11)
            {
                //　主人公・ゲイル・デス・サディアを表示
                this.ShowChibiCharacter(1, 0);
                this.ShowChibiCharacter(7, 0);
                this.ShowChibiCharacter(3, 0);
                this.ShowChibiCharacter(4, 0);
            }
            if (recRSENARIO.BackKbn == 17)
            {
                //　主人公・ドア・おかまを表示
                this.ShowChibiCharacter(1, 0);
                this.ShowChibiCharacter(3, 0);
                this.ShowChibiCharacter(16, 0);
            }

            //　、、、それ以外は背景に関係なく表示する
            this.ShowChibiCharacter(recRSENARIO.CharaCd, recRSENARIO.ActionKbn);
           
        }

        //　シナリオスキップフラグ解除
        this.isTalkSkip = false;

        // isTalkStepping stays true until DelayDisplayString finishes the line or the player skips
        // it.
        this.isTalkStepping = true;

        //　背景ボードの文章以外の見た目が変わるモードは先に処理して次を表示する
        switch (recRSENARIO.BackKbn)
        {
            //　名前の強制入力
            case 1:
                // Name entry returns before the text boxes are cleared or a typing coroutine
                // starts, so isTalkStepping remains true until the confirmed name calls
                // ShowSenarioData again.
                this.ShowConfirmWindow(CommonFunction.ConfirmMode.NameInput);
                //　名前入力後、後処理にてShowSenarioDataを呼んでもらう
                return true;

            //　ドアアップ時
            case 2:
                this.ShowChibiCharacter(3, 0);
                break;

            //　ドアダウン時
            case 3:
                // GetChibiChara can return null, in which case the shake and sound are skipped.
                HomeChibiCharaManager updownBase = this.GetChibiChara(recRSENARIO.CharaCd);
                if (updownBase != null)
                {
                    // Only the speaker's own chibi, picked by CharaCd, is shaken.
                    CommonFunction.DoMotion_ShakeScale(updownBase.gameObject, 50, 50, 2.0f);
                    this.PlaySE(CommonFunction.EffectNo.door, 2);
                }
                break;

            //　雨
            case 4:
                this.ShowChibiCharacter(3, 4);
                break;

            //　ドアアクション
            case 5:
                CommonFunction.DoMotion_ShakePosition(this.objSubWindow_Talk, 0.5f, 0.5f);
                this.PlaySE(CommonFunction.EffectNo.door, 2);
                break;

            //　ランダムワープ
            case 6:
                this.PlaySE(CommonFunction.EffectNo.dash, 2);
                break;

            //　ドア１〜月まで
            case 7:
                this.ShowChibiCharacter(1, 0);
                this.ShowChibiCharacter(3, 0);
                this.ShowChibiCharacter(4, 0);
                break;

            //　絶対デス
            case 8:
                this.PlaySE(CommonFunction.EffectNo.dash, 2);
                // The reset comes after the speaker was shown above, so this row ends with every
                // chibi and slot hidden, the speaker included.
                this.ResetChibiCharacters();
                break;

            //　BGMタイトルへ終了
            case 9:
                this.myBgmManager.FeedOutPlay(CommonFunction.BgmNo.title, 1.0f);
                break;

            //　BGMタイトル終了くらい
            case 10:
                this.myBgmManager.FeedOutPlay(CommonFunction.BgmNo.home, 1.0f);
                break;

            //　ドア1,ゲイル,デス,サディア
            case 11:
                this.ShowChibiCharacter(1, 0);
                this.ShowChibiCharacter(7, 0);
                this.ShowChibiCharacter(3, 0);
                this.ShowChibiCharacter(4, 0);
                break;

            //　妖精から敵へカット
            case 12:
                // Clears every chibi, including the speaker shown above, without any sound.
                this.ResetChibiCharacters();
                break;

            //　ドアアクむかつく
            case 13:
                CommonFunction.DoMotion_ShakePosition(this.objSubWindow_Talk, 0.5f, 0.5f);
                this.PlaySE(CommonFunction.EffectNo.door, 2);
                this.PlayBGM(CommonFunction.BgmNo.boss2);
                break;

            //　主人公とデスとサディアの登場
            case 14:
                this.ShowChibiCharacter(1, 4);
                this.ShowChibiCharacter(11, 4);
                this.ShowChibiCharacter(12, 4);
                this.PlaySE(CommonFunction.EffectNo.warp, 2);
                break;

            //　戦闘勝利時の音楽に
            case 15:
                this.PlayBGM(CommonFunction.BgmNo.win);
                break;

            //　背景主人公
            case 16:
                this.ShowChibiCharacter(1, 0);
                break;

            //　主人公ドアおかま
            case 17:
                //　ちびキャラ主人公を再表示
                this.ShowChibiCharacter(1, 0);
                this.ShowChibiCharacter(3, 0);
                this.ShowChibiCharacter(16, 0);
                break;

            //　神ワープないよ
            case 18:
                this.ShowChibiCharacter(16, 0);
                break;

            //　神絶対デス
            case 19:
                this.PlaySE(CommonFunction.EffectNo.dash, 2);
                this.ResetChibiCharacters();
                break;

            //　おかまふん
            case 20:
                this.ShowChibiCharacter(16, 4);
                break;

            //　おかまドアアクション
            case 21:
                this.ShowChibiCharacter(16, 4);
                CommonFunction.DoMotion_ShakePosition(this.objSubWindow_Talk, 0.5f, 0.5f);
                this.PlaySE(CommonFunction.EffectNo.door, 2);
                break;

        }

        // Every text target is emptied, including the HyphenationJpn ones, so a box this row does
        // not use shows nothing left over from earlier rows.
        this.objTalkControls.txtName.text = string.Empty;
        this.objTalkControls.txtSerif.text = string.Empty;
        this.objTalkControls.txtJimaku.text = string.Empty;
        this.objTalkControls.txtBunsyo.text = string.Empty;
        this.objTalkControls.hxtSerif.SetText(string.Empty);
        this.objTalkControls.hxtJimaku.SetText(string.Empty);
        this.objTalkControls.hxtBunsyo.SetText(string.Empty);

        //　名前BOXを制御する
        if (recRSENARIO.SenarioKbn == (int)CommonFunction.SenarioKbn.Serif)
        {
            // Names are set only in Serif mode; any CharaCd not listed leaves the name box empty.
            switch (recRSENARIO.CharaCd)
            {
                case 1:
                    //　主人公のキャラデータ過去ログ用のステータス取りたい。。。
                    if (string.IsNullOrEmpty(this.myStatus.CharaName))
                    {
                        // An empty stored name, as before name entry, shows question marks.
                        this.objTalkControls.txtName.text = "？？？？？";
                    }
                    else
                    {
                        this.objTalkControls.txtName.text = this.myStatus.CharaName;
                    }
                    break;
                case 2:
                    this.objTalkControls.txtName.text = "バンじい";
                    break;
                case 3:
                    // The door's name follows the current floor, e.g. NowFloorNo 12 gives
                    // "12Fのドア".
                    this.objTalkControls.txtName.text = this.myStatus.NowFloorNo.ToString() + "Fのドア";
                    break;
                case 4:
                    //　ＤＢ拡張したから変えるよ
                    if (this.myStatus.MaxFloorNo > 28) {
                        // CharaCd 4 is named by progress: MaxFloorNo 29 or higher gives ラボちゃん, 28
                        // or lower gives ツカイマ.
                        this.objTalkControls.txtName.text = "ラボちゃん";
                    }
                    else {
                        this.objTalkControls.txtName.text = "ツカイマ";
                    }
                    break;
                case 5:
                    this.objTalkControls.txtName.text = "ラボちゃん";
                    break;
                case 6:
                    this.objTalkControls.txtName.text = "カデス";
                    break;
                case 7:
                    this.objTalkControls.txtName.text = "ネイル";
                    break;
                case 8:
                    this.objTalkControls.txtName.text = "春の妖精";
                    break;
                case 9:
                    this.objTalkControls.txtName.text = "夏の妖精";
                    break;
                case 10:
                    this.objTalkControls.txtName.text = "秋の妖精";
                    break;
                case 11:
                    this.objTalkControls.txtName.text = "ゲイル";
                    break;
                case 12:
                    this.objTalkControls.txtName.text = "サディア";
                    break;
                case 13:
                    this.objTalkControls.txtName.text = "春の妖精";
                    break;
                case 14:
                    this.objTalkControls.txtName.text = "夏の妖精";
                    break;
                case 15:
                    this.objTalkControls.txtName.text = "秋の妖精";
                    break;
            }
        }

        //　ちょっとずつ表示する処理開始する
        if (this.crnDelayDisplayString != null)
        {
            // Any typing coroutine still running is stopped first, so two coroutines never write
            // into the text boxes at the same time.
            StopCoroutine(this.crnDelayDisplayString);
        }
        // The handle is kept so the next row can stop this coroutine.
        this.crnDelayDisplayString = StartCoroutine(this.DelayDisplayString(CommonFunction.C_TalkInterval, txtByShow, hxtByShow, recRSENARIO.Naiyo));
        return true;
    }

    /// <summary>　ちびキャラを格納しておくエリアにchibiCharactorを生成する　</summary>
    /// <param name="charaCd">　ちびキャラ番号（バンじぃ）とか　</param>
    /// <param name="actionKbn">　アクション番号（走るとか）</param>
    private void ShowChibiCharacter(int charaCd, int actionKbn)
    {

        //　キャラクターが１体以上存在していたら他のキャラの表示領域（位置の制御は表示処理にて制御）を使用する
        HomeChibiCharaManager chibi = this.GetChibiChara(charaCd);
        // An unknown character code does nothing, not even an action change.
        if (chibi == null)
        {
            return;
        }

        //　キャラクタがActiveでない
        if (!chibi.IsActive())
        {
            //　空いている表示エリアを探す
            for (var i = 0; i < this.objTalkControls.objCharaPos.Length; i++)
            {
                //　使用中のエリアならcontinue
                if (this.objTalkControls.objCharaPos[i].activeSelf)
                {
                    // The first inactive slot is taken. If every slot is active the chibi stays
                    // hidden, but it still has its action set below.
                    continue;
                }
                //　ここまで来たら空きエリアがあったので、そのエリアを使用してキャラを動作させる
                this.objTalkControls.objCharaPos[i].SetActive(true);
                //　ちびキャラを移動させたりする処理を開始する
                chibi.Show(this.objTalkControls.objCharaPos[i]);
                break;
            }
        }

        // Applied whether the chibi was newly placed or already active, which is how repeated
        // calls only change the action.
        chibi.SetActionKbn(actionKbn);
    }

    /// <summary>　アンダーラインとか字幕スーパーとかやる処理を衛星させるメソッド　</summary>
    /// <param name="delayTime">　表示間隔　</param>
    /// <param name="txt">　文字列表示先　</param>
    /// <param name="naiyo">　表示する文字列　</param>
    private IEnumerator DelayDisplayString(float delayTime, Text txt, HyphenationJpn hxt, string naiyo)
    {
        // #NAME is replaced before typing, so the typed length is the substituted length: with
        // CharaName "ユウ", "#NAMEだ" becomes "ユウだ" and types in three steps.
        string tmpNaiyo = naiyo;

        //　主人公用プレースホルダー
        tmpNaiyo = tmpNaiyo.Replace("#NAME", this.myStatus.CharaName);

        // An empty string skips the loop and clears isTalkStepping at once.
        for (var i = 0; i < tmpNaiyo.Length; i++)
        {
            // The skip flag is checked before each character, so a skip takes effect within one
            // delay interval.
            if (this.isTalkSkip)
            {
                //　スキップモードなので表示を全部した状態にする
                txt.text = tmpNaiyo;
                hxt.SetText(tmpNaiyo);
                // yield break skips the isTalkStepping reset below, but OnTalking_Clicked already
                // cleared that flag when it set the skip.
                yield break;
            }
            else
            {
                //　↑じゃなかったら１文字づつ増やすような処理する
                txt.text = tmpNaiyo.Substring(0, i + 1);
                hxt.SetText(txt.text);
                // WaitForSeconds counts scaled time, so typing halts while Time.timeScale is 0.
                yield return new WaitForSeconds(delayTime);
            }
        }
        //　一行表示完了
        this.isTalkStepping = false;
    }

    /// <summary>　しゃべりボタン押した時制御　</summary>
    public void OnTalking_Clicked()
    {
        // A press during typing completes the line; the next press advances to the following row.
        if (this.isTalkStepping)
        {
            //　少し話してる状態ならスキップモード
            this.isTalkSkip = true;
            this.isTalkStepping = false;
        }
        else
        {
            //　全部話してる状態ならこの次の処理へ
            this.PlaySE(CommonFunction.EffectNo.card, 1);
            // Advancing past the last row, or onto an unusable one, ends the talk.
            if (!this.ShowSenarioData())
            {
                this.EndTalk();
            }
        }
    }
}
