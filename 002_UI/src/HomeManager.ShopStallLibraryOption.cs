/*
 * Runs the home screen's quest report, item shop, stall, library and option sub-windows for the
 * HomeManager class. Most coroutines that write to the database first wait until the shared
 * isUpdating flag is clear, then set it, and clear it again before they finish; several also set
 * Time.timeScale to 0 and CommonManager.IsBusy while they work. On the stall, ShowRotenWindow
 * clears the shelves and starts SetSaleItems, which loads EITEM rows with a nonzero SaleKbn and
 * gives each shelf its matching rows through SetSaleItemSub. Shelf taps open the item list, and
 * its choice comes back through SetRotenItem or the refill and cancel handlers, which rewrite
 * SaleKbn in EITEM and redraw that shelf. Taps on the stall fill a gauge, and a full gauge makes
 * IncreaseVoltageRoutine sell one random shelved row for money.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;

/// <summary>
/// ホーム画面のマネージャクラス
/// </summary>
public partial class HomeManager : ManagerBase
{
    #region クエスト画面
    /// <summary>
    /// クエスト完了
    /// </summary>
    public IEnumerator OnQuest_ReportButton_Clicked_Sub()
    {
        // Disabling the report button first stops a second tap from starting another report while
        // this coroutine waits for isUpdating.
        objQuestControls.btnReport.interactable = false;

        // Waits one frame at a time until no other coroutine holds the shared isUpdating flag,
        // then claims the flag itself.
        while (isUpdating)
        {
            yield return null;
        }
        isUpdating = true;

        // 処理中は画面操作をできなくする
        Time.timeScale = 0;
        // With timeScale at 0, IsBusy makes the handlers that check it return early until the
        // reward has been applied and the flags are released below.
        CommonManager.IsBusy = true;

        HomeQuestObject questObj = null;
        // The reported quest is the first list entry whose IsActive is true. If none is active,
        // the flags are restored and the coroutine ends without a reward.
        for (int i = 0; i < objQuestControls.objItems.Length; i++)
        {
            if (objQuestControls.objItems[i].IsActive)
            {
                questObj = objQuestControls.objItems[i];
                break;
            }
        }

        if (questObj == null)
        {
            isUpdating = false;
            Time.timeScale = 1;
            CommonManager.IsBusy = false;
            yield break;
        }

        // The reward branches below are tested in order, and at most one applies. A negative Money
        // gives apples, a positive Money gives currency, a PrizeCd with item data gives equipment,
        // then KasekiKbn and SaleKbn unlock slots or spaces. For example, Money = -30 gives 30
        // apples. If no branch matches, prize keeps its placeholder text.
        RQUEST rQuest = questObj.HoldData;

        // クエスト報酬を入手
        string prize = "ー";
        if (rQuest.Money < 0)
        {
            // リンゴ
            int apple = CommonFunction.ToInt(Mathf.Abs(rQuest.Money));
            prize = "魔法のリンゴ " + apple + "コ";
            myStatus.Apple += apple;
            myDBManager.UpdateRecord(myStatus);
        }
        else if (rQuest.Money > 0)
        {
            // お金
            prize = rQuest.Money.ToString("##,##0") + "オル";
            myStatus.Money += rQuest.Money;
            myDBManager.UpdateRecord(myStatus);
        }
        else if (rQuest.PrizeCd > 0 && questObj.ItemData != null)
        {
            // 装備
            List<EITEM> createList = new List<EITEM>();
            // A nonzero AbilityKbn creates one item that carries that ability and has RareKbn 3.
            // Otherwise PrizeCnt plain items of PrizeCd are created, so PrizeCnt 3 gives three
            // records.
            if (rQuest.AbilityKbn != 0)
            {
                prize = questObj.ItemData.ItemNm + "\r\n(" + CommonFunction.GetAbilityString(rQuest.AbilityKbn, rQuest.Ability) + ")";

                EITEM eitem = CommonFunction.CreateInitializedEITEM();
                eitem.ItemCd = rQuest.PrizeCd;
                eitem.AbilityKbn1 = rQuest.AbilityKbn;
                eitem.Ability1 = rQuest.Ability;
                eitem.RareKbn = 3;
                createList.Add(eitem);
            }
            else
            {
                prize = questObj.ItemData.ItemNm + " " + rQuest.PrizeCnt + "コ";
                for (int i = 0; i < rQuest.PrizeCnt; i++)
                {
                    EITEM eitem = CommonFunction.CreateInitializedEITEM();
                    eitem.ItemCd = rQuest.PrizeCd;
                    createList.Add(eitem);
                }
            }
            // The new records get consecutive sequence numbers, starting from the value
            // GetNewSeqNo returns for the item code. For example, a start of 12 with three items
            // gives 12, 13 and 14.
            if (createList != null && createList.Count > 0)
            {
                long seqNo = CommonFunction.GetNewSeqNo(myDBManager, createList[0].ItemCd);
                for (int i = 0; i < createList.Count; i++)
                {
                    createList[i].SeqNo = seqNo + i;
                    myDBManager.UpdateRecord(createList[i]);
                }
            }
        }
        else if (rQuest.KasekiKbn > 0)
        {
            // 歌石装備スロット
            string addStr = "２";
            // Only the Right value is labelled slot 3, and any other nonzero KasekiKbn is labelled
            // slot 2. The bit is OR-ed into the status, so slots opened earlier stay set.
            if (rQuest.KasekiKbn == (int)CommonFunction.KasekiRoomAny.Right)
            {
                addStr = "３";
            }
            prize = "歌石の装備スロット" + addStr;
            myStatus.KasekiKbn |= rQuest.KasekiKbn;
            myDBManager.UpdateRecord(myStatus);
        }
        else if (rQuest.SaleKbn > 0)
        {
            // 商品スペース
            string addStr = "３";
            // Only No04 is labelled space 4, and other values are labelled 3. As with the stone
            // slots, the bit is OR-ed into SalesKbn, so opened spaces add up.
            if (rQuest.SaleKbn == (int)CommonFunction.SaleKbn.No04)
            {
                addStr = "４";
            }
            prize = "商品販売スペース" + addStr;
            myStatus.SalesKbn |= rQuest.SaleKbn;
            myDBManager.UpdateRecord(myStatus);
        }

        // A nonzero ItemCd means the quest consumes items. Up to rQuest.Num unshelved copies
        // (SaleKbn 0) are collected in SeqNo order and deleted. For example, with 5 copies owned
        // and Num 3, the first three SeqNos are removed. When Num is 0 or less the count never
        // equals it, so every listed copy is collected.
        if (rQuest.ItemCd > 0)
        {
            // クエストで納品するアイテムを削除
            List<EITEM> list = myDBManager.SelectEItemList(
                " where ItemCd = " + rQuest.ItemCd.ToString() +
                " and SaleKbn = 0 ",
                "SeqNo");

            List<EITEM> dataList = new List<EITEM>();
            for (int i = 0; i < list.Count; i++)
            {
                dataList.Add(list[i]);
                if (dataList.Count == rQuest.Num)
                {
                    break;
                }
            }
            if (dataList.Count > 0)
            {
                // The word "where" is stripped from the SeqNo condition so that it can be nested
                // in parentheses after the ItemCd filter.
                string cStr = CommonFunction.CreateSql_WhereSeqNo(dataList);
                cStr = cStr.Replace("where", string.Empty);
                myDBManager.ExecuteNonQuery(
                    " delete from EITEM" +
                    " where ItemCd = " + rQuest.ItemCd.ToString() +
                    " and (" + cStr + ") ");
            }
        }

        // クエストを更新
        EQUEST qData = new EQUEST();
        // A new EQUEST with only QuestCd set is written to store the quest as reported, and its
        // other fields keep their default values.
        qData.QuestCd = rQuest.QuestCd;
        myDBManager.UpdateRecord(qData);

        // 未報告のクエストがあるか
        SetStatusItemList();
        RecalcStatus();

        // 画面再表示
        ChangedMoney();
        ClearQuestWindow();
        StartCoroutine(ShowQuestWindow(true));

        // The flags are released before the message opens. It shows the prize text in the
        // with-material confirm mode.
        isUpdating = false;
        Time.timeScale = 1;
        CommonManager.IsBusy = false;
        ShowConfirmWindow(prize + "\r\nをもらいました。", true);
    }
    #endregion

    #region アイテムショップ画面
    /// <summary>
    /// ShowSubWindow_Common decides whether this sub-window may open for the given action mode.
    /// When it returns false, nothing is activated and no tutorial is shown.
    /// </summary>
    private void ShowItemShopWindow()
    {
        if (!ShowSubWindow_Common(objSubWindow_ItemShop, CommonFunction.ActionMode.ItemShop))
        {
            return;
        }
        objSubWindow_ItemShop.SetActive(true);
        ShowTutorial(CommonFunction.HelpKbn.Shop);
    }

    /// <summary>
    /// Each shop button responds only while the item shop mode is current, so late taps after the
    /// mode has changed are ignored. The three buttons differ only in the list mode they pass.
    /// </summary>
    public void OnItemShop_BuyByOrButton_Clicked()
    {
        if (CommonManager.NowActionMode != CommonFunction.ActionMode.ItemShop)
        {
            return;
        }

        ShowItemListWindow(CommonFunction.ItemListWindowMode.BuyByOr);
    }

    public void OnItemShop_BuyByAppleButton_Clicked()
    {
        if (CommonManager.NowActionMode != CommonFunction.ActionMode.ItemShop)
        {
            return;
        }

        ShowItemListWindow(CommonFunction.ItemListWindowMode.BuyByApple);
    }

    public void OnItemShop_BuyAppleButton_Clicked()
    {
        if (CommonManager.NowActionMode != CommonFunction.ActionMode.ItemShop)
        {
            return;
        }

        ShowItemListWindow(CommonFunction.ItemListWindowMode.BuyApple);
    }
    #endregion

    #region もぎ店画面
    /// <summary>
    /// Opens the stall in this order: place the chibi character, shuffle the customer sprites, hide
    /// the speech bubbles, blank the shelves, then start the coroutines that fill the shelves,
    /// animate the customers and begin the speech loop.
    /// </summary>
    private void ShowRotenWindow()
    {
        if (!ShowSubWindow_Common(objSubWindow_Roten, CommonFunction.ActionMode.Roten))
        {
            return;
        }

        // チビキャラ
        Vector3 charaPos = objRotenControls.objCharaPos.transform.position;
        // The chibi is first moved to the anchor's world position and then parented with
        // worldPositionStays true, so it keeps that position under the anchor.
        HomeChibiCharaManager myChibi = GetChibiChara(1);
        if (myChibi != null)
        {
            myChibi.gameObject.transform.position = new Vector3(charaPos.x, charaPos.y, charaPos.z);
            myChibi.gameObject.transform.SetParent(objRotenControls.objCharaPos.transform, true);
            myChibi.gameObject.SetActive(true);
        }

        // Each customer swaps its sprite with a random customer, which can be itself. The set of
        // sprites stays the same, but which customer shows which sprite changes on every opening.
        for (int i = 0; i < objRotenControls.objCustomers.Length; i++)
        {
            RotenCustomerObject obj = objRotenControls.objCustomers[i];
            obj.Initialize();

            // 登場するキャラをシャッフルしておく。
            int idx = UnityEngine.Random.Range(0, objRotenControls.objCustomers.Length);
            RotenCustomerObject target = objRotenControls.objCustomers[idx];

            // Spriteを交換して毎回違うキャラを登場させる。
            Sprite tmpSp = obj.myImage.sprite;
            obj.myImage.sprite = target.myImage.sprite;
            target.myImage.sprite = tmpSp;
        }

        // 喋られていないように表現する。
        objRotenControls.objSerif_Left.SetActive(false);
        objRotenControls.objSerif_Right.SetActive(false);

        // もぎ棚
        for (int i = 0; i < objRotenControls.objItems.Length; i++)
        {
            InitializeRotenItem(objRotenControls.objItems[i]);
        }
        // SetSaleItems waits a frame and for isUpdating before loading, so the shelves can appear
        // blank for a moment after the window is activated.
        StartCoroutine(SetSaleItems());

        objSubWindow_Roten.SetActive(true);

        StartCoroutine(DoRotenMotion());
        // A wait of 0 shows the first line at once, and ChangeSerif then reschedules itself every
        // 2.5 seconds while the stall stays open.
        StartCoroutine(ChangeSerif(0));
        ShowTutorial(CommonFunction.HelpKbn.Roten);
    }

    /// <summary>
    /// Returns a shelf to a blank, unclickable state with every overlay hidden and no sale list.
    /// SetSaleItemSub later decides which overlay to show.
    /// </summary>
    private void InitializeRotenItem(RotenItemObject obj)
    {
        obj.btnMain.interactable = false;
        obj.objEmpty.SetActive(false);
        obj.objUnlock_Quest.SetActive(false);
        obj.objUnlock_Apple.SetActive(false);
        obj.objItem.SetActive(false);
        obj.imgItem.sprite = null;

        obj.imgUnlock_Quest.sprite = null;
        obj.imgUnlock_Apple.sprite = null;
        obj.SaleList = null;
    }

    private IEnumerator DoRotenMotion()
    {
        // The one-frame wait lets the window become active before the motions start. Each customer
        // gets a random delay between 0.3 and 1.5 seconds, so they do not move in step.
        yield return null;
        for (int i = 0; i < objRotenControls.objCustomers.Length; i++)
        {
            float waitTime = UnityEngine.Random.Range(0.3f, 1.5f);
            objRotenControls.objCustomers[i].DoMotion(waitTime);
        }
    }

    private IEnumerator SetSaleItems()
    {
        // Reloads every shelf from the database while holding isUpdating, so it does not
        // interleave with a sale or a shelf update.
        yield return null;
        while (isUpdating)
        {
            yield return null;
        }
        isUpdating = true;

        for (int i = 0; i < objRotenControls.objItems.Length; i++)
        {
            InitializeRotenItem(objRotenControls.objItems[i]);
        }

        // アイテムショップの販売スペースは無条件でオープン
        if ((myStatus.SalesKbn & (int)CommonFunction.SaleKbn.No01) == 0)
        {
            // Spaces 1 and 2 are opened together whenever space 1's bit is missing, and the status
            // is saved once for both.
            myStatus.SalesKbn |= (int)CommonFunction.SaleKbn.No01;
            myStatus.SalesKbn |= (int)CommonFunction.SaleKbn.No02;
            myDBManager.UpdateRecord(myStatus);
        }

        // もぎ店に並べるアイテム
        List<EITEM> eList = myDBManager.SelectEItemList(" where SaleKbn <> 0 ", "SaleKbn,ItemCd,SeqNo");
        // The rows come ordered by SaleKbn, ItemCd and SeqNo. A null result is replaced by an
        // empty list, so every shelf is still drawn as empty or locked.
        if (eList == null)
        {
            eList = new List<EITEM>();
        }

        for (int i = 0; i < objRotenControls.objItems.Length; i++)
        {
            SetSaleItemSub(objRotenControls.objItems[i], eList);
        }
        isUpdating = false;
    }

    /// <summary>
    /// Draws one shelf from the rows whose SaleKbn equals the shelf's own SaleKbn and keeps them in
    /// obj.SaleList for later sales. The button becomes clickable whether the shelf ends up filled,
    /// empty or locked.
    /// </summary>
    private void SetSaleItemSub(RotenItemObject obj, List<EITEM> itemList)
    {
        int saleKbn = obj.SaleKbn;

        obj.objEmpty.SetActive(false);
        obj.objUnlock_Quest.SetActive(false);
        obj.objUnlock_Apple.SetActive(false);
        obj.objItem.SetActive(false);
        obj.imgItem.color = Color.clear;
        obj.imgItem.sprite = null;
        obj.imgUnlock_Quest.sprite = null;
        obj.imgUnlock_Apple.sprite = null;

        if (itemList != null)
        {
            obj.SaleList = itemList.FindAll(val => val.SaleKbn == saleKbn);
        }
        else
        {
            obj.SaleList = null;
        }
        if (obj.SaleList == null)
        {
            obj.SaleList = new List<EITEM>();
        }

        // クリックできるように
        obj.btnMain.interactable = true;

        // With no rows, an open space (its bit set in SalesKbn) shows the empty frame. A locked
        // space 3 or 4 shows the quest marker, and a locked space 5 or 6 shows the apple marker. A
        // locked space with any other value shows no overlay.
        if (obj.SaleList == null || obj.SaleList.Count == 0)
        {
            // 売れるアイテムがなければ

            // 販売スペースがあけてあればブランク
            if ((myStatus.SalesKbn & saleKbn) != 0)
            {
                obj.objEmpty.SetActive(true);
                obj.imgEmpty.sprite = objRotenControls.sprEmpty;
            }
            else if (saleKbn == (int)CommonFunction.SaleKbn.No03 || saleKbn == (int)CommonFunction.SaleKbn.No04)
            {
                obj.objUnlock_Quest.SetActive(true);
                obj.imgUnlock_Quest.sprite = objRotenControls.sprQuest;
            }
            else if (saleKbn == (int)CommonFunction.SaleKbn.No05 || saleKbn == (int)CommonFunction.SaleKbn.No06)
            {
                obj.objUnlock_Apple.SetActive(true);
                obj.imgUnlock_Apple.sprite = objRotenControls.sprApple;
            }

            return;
        }

        // [注]アイテムリストは同じアイテムCdのものを列挙したもの
        int iCd = obj.SaleList[0].ItemCd;

        // Only the first row's item code is looked up, because a shelf holds a single item code.
        // If no master record is found, the shelf stays clickable but shows no item.
        RITEM rItem = myDBManager.SelectRItem(iCd);
        if (rItem == null || rItem.ItemCd == 0)
        {
            return;
        }

        // アイテムアイコン取得
        if (rItem.ItemKbn == (int)CommonFunction.ItemKbnEnum.Kaseki && obj.SaleList != null && obj.SaleList.Count == 1)
        {
            // A single stone row's icon number is offset by its RareKbn minus one, so IconNo 40
            // with RareKbn 3 loads img_item_42_x16. Stacks and other items use IconNo unchanged.
            StartCoroutine(CommonFunction.LoadSpriteToImageAsync(obj.imgItem, "icon/img_item_" + (rItem.IconNo + obj.SaleList[0].RareKbn - 1).ToString() + "_x16", null));
        }
        else
        {
            StartCoroutine(CommonFunction.LoadSpriteToImageAsync(obj.imgItem, "icon/img_item_" + rItem.IconNo.ToString() + "_x16", null));
        }
        obj.imgItem.preserveAspect = true;
        // The label shows how many rows the shelf holds, for example "x5" for five rows.
        obj.txtItem.text = "x" + obj.SaleList.Count.ToString();
        obj.objItem.SetActive(true);
    }

    /// <summary>
    /// ボタン押下イベント
    /// </summary>
    public void OnRoten_SaleWakuButton_Clicked(int saleKbn)
    {
        // Ignored while IsBusy is set, for example during a quest report or a shelf refill.
        if (CommonManager.IsBusy)
        {
            return;
        }

        // An open space opens the item list in the matching stall mode. A locked space only plays
        // a sound and explains how it is unlocked.
        if ((myStatus.SalesKbn & saleKbn) != 0)
        {
            for (int i = 0; i < objRotenControls.objItems.Length; i++)
            {
                if (objRotenControls.objItems[i].SaleKbn == saleKbn)
                {
                    // The item list's refill and cancel buttons are enabled only when this shelf
                    // is showing items, so both act only on a shelf that already holds rows.
                    bool isInvalid = objRotenControls.objItems[i].objItem.activeSelf;
                    objItemListControls.btnItemFull.interactable = isInvalid;
                    objItemListControls.btnItemCancel.interactable = isInvalid;
                    break;
                }
            }

            // アイテムリスト画面
            switch (saleKbn)
            {
                // Each SaleKbn value maps to its own stall list mode, and an unknown value opens
                // nothing.
                case (int)CommonFunction.SaleKbn.No01:
                    ShowItemListWindow(CommonFunction.ItemListWindowMode.Roten_1);
                    break;
                case (int)CommonFunction.SaleKbn.No02:
                    ShowItemListWindow(CommonFunction.ItemListWindowMode.Roten_2);
                    break;
                case (int)CommonFunction.SaleKbn.No03:
                    ShowItemListWindow(CommonFunction.ItemListWindowMode.Roten_3);
                    break;
                case (int)CommonFunction.SaleKbn.No04:
                    ShowItemListWindow(CommonFunction.ItemListWindowMode.Roten_4);
                    break;
                case (int)CommonFunction.SaleKbn.No05:
                    ShowItemListWindow(CommonFunction.ItemListWindowMode.Roten_5);
                    break;
                case (int)CommonFunction.SaleKbn.No06:
                    ShowItemListWindow(CommonFunction.ItemListWindowMode.Roten_6);
                    break;
                default:
                    break;
            }
        }
        else
        {
            // 案内
            PlaySE(CommonFunction.EffectNo.button);
            // Spaces 3 and 4 explain the quest unlock, and spaces 5 and 6 the apple cost. A locked
            // space of any other value gets only the button sound.
            if (saleKbn == (int)CommonFunction.SaleKbn.No03 || saleKbn == (int)CommonFunction.SaleKbn.No04)
            {
                string mStr = "３";
                if (saleKbn == (int)CommonFunction.SaleKbn.No04)
                {
                    mStr = "４";
                }
                ShowConfirmWindow("[アイテムスペース" + mStr + "]" + "\r\n" +
                    "バンじいの家で発生するクエストを" + "\r\n" +
                    "クリアして解放できるスペースです。");
            }
            else if (saleKbn == (int)CommonFunction.SaleKbn.No05 || saleKbn == (int)CommonFunction.SaleKbn.No06)
            {
                if (saleKbn == (int)CommonFunction.SaleKbn.No05)
                {
                    ShowConfirmWindow("[アイテムスペース５]" + "\r\n" +
                        "アイテムモールで魔法のリンゴ50コを" + "\r\n" +
                        "消費して解放できるスペースです。");
                }
                else
                {
                    ShowConfirmWindow("[アイテムスペース６]" + "\r\n" +
                        "アイテムモールで魔法のリンゴ100コを" + "\r\n" +
                        "消費して解放できるスペースです。");
                }
            }
        }
    }

    /// <summary>
    /// 販売するアイテムを設定
    /// </summary>
    private IEnumerator SetRotenItem(CommonFunction.ItemListWindowMode mode)
    {
        // 他の本部処理が終了していなければ待機
        // 同時に実行されると不具合が起きることがある
        while (isUpdating)
        {
            yield return null;
        }
        // After claiming the flag, every exit path below clears it again and also resets IsBusy,
        // timeScale and the confirm window.
        isUpdating = true;

        TITEM item = null;
        // The selection is the first active entry in the item list window. Its TItem holds the
        // candidate rows and SelCount, the number chosen.
        HomeItemObject selObj = objItemListControls.objItems.Find(val => val.IsActive);
        if (selObj != null)
        {
            item = selObj.TItem;
        }
        // The list mode gives the target SaleKbn, which is also used to find the shelf that has
        // the same value.
        int saleKbn = CommonFunction.GetSaleKbn(mode);

        RotenItemObject objRoten = null;
        for (int i = 0; i < objRotenControls.objItems.Length; i++)
        {
            if (objRotenControls.objItems[i].SaleKbn == saleKbn)
            {
                objRoten = objRotenControls.objItems[i];
                break;
            }
        }

        // A missing selection, no rows, an unmapped mode or no matching shelf closes the confirm
        // window, restores the flags and plays the cancel sound without changing the database.
        if (item == null || item.ItemList == null || item.ItemList.Count == 0 ||
            saleKbn == 0 || objRoten == null)
        {
            objConfirmControls.objMain.SetActive(false);
            CommonManager.IsBusy = false;
            Time.timeScale = 1;
            isUpdating = false;
            PlaySE(CommonFunction.EffectNo.cancel);
            yield break;
        }

        // 値段が高いものから設定
        List<EITEM> itemList = new List<EITEM>();
        // Rows are taken from the end of ItemList and removed from it until SelCount have been
        // collected. For example, 10 rows with SelCount 4 shelves indexes 9, 8, 7 and 6. A
        // SelCount of 0, or one above the row count, takes every row.
        for (int i = item.ItemList.Count - 1; i >= 0; i--)
        {
            item.ItemList[i].SaleKbn = saleKbn;
            itemList.Add(item.ItemList[i]);
            item.ItemList.RemoveAt(i);

            if (itemList.Count == item.SelCount)
            {
                break;
            }
        }

        // 商品リストを最新化
        string cStr;

        // 残りを未設定に戻しておく。
        cStr = " update EITEM set SaleKbn = 0 where SaleKbn = " + saleKbn.ToString() + " ";
        // Clearing the space first means the shelf afterwards holds only the new selection, not a
        // mix with rows shelved before.
        myDBManager.ExecuteNonQuery(cStr);

        // 指定したアイテムだけもぎ棚に設定
        cStr = CommonFunction.CreateSql_WhereSeqNo(itemList);
        cStr = cStr.Replace("where", string.Empty);
        // The chosen rows also get KasekiKbn 0, so a shelved stone no longer counts as equipped.
        // This is why the equipped stone list is reloaded and the status recalculated below.
        cStr = " update EITEM" +
            " set SaleKbn = " + saleKbn.ToString() + ", KasekiKbn = 0" +
            " where ItemCd = " + itemList[0].ItemCd.ToString() +
            " and (" + cStr + ") ";
        myDBManager.ExecuteNonQuery(cStr);

        // もぎ棚
        SetSaleItemSub(objRoten, itemList);

        // もぎ店に商品が残っていたらメッセージを非表示にしておく。
        objCommonControls.objInfo_SoldOut.SetActive(false);

        // 装備中の歌石をチビキャラに反映
        myTChara.KasekiList = myDBManager.SelectEItemList(" where KasekiKbn <> 0 ", "SeqNo");
        RecalcStatus();

        // お手伝い終了
        CloseItemListWindow();

        // あとは確認ウィンドウを閉じればok
        SaveQuestClearState(2);
        objConfirmControls.objMain.SetActive(false);
        CommonManager.IsBusy = false;
        Time.timeScale = 1;
        isUpdating = false;
        PlaySE(CommonFunction.EffectNo.shop);
    }

    /// <summary>
    /// キャンセルボタンを押下
    /// </summary>
    public void OnRoten_ItemCancelButton_Clicked()
    {
        // The cancel work runs as a coroutine because it has to wait for isUpdating before
        // touching the database.
        StartCoroutine(OnRoten_ItemCancelButton_Clicked_Sub());
    }

    private IEnumerator OnRoten_ItemCancelButton_Clicked_Sub()
    {
        // 他の本部処理が終了していなければ待機
        // 同時に実行されると不具合が起きることがある
        while (isUpdating)
        {
            yield return null;
        }
        isUpdating = true;

        // 処理中は画面操作をできなくする
        Time.timeScale = 0;
        CommonManager.IsBusy = true;

        // お手伝いを空にする。
        int saleKbn = CommonFunction.GetSaleKbn(nowItemListWindowMode);
        string cStr;
        // The space comes from nowItemListWindowMode, the mode the list window was opened in. All
        // of its rows go back to SaleKbn 0, which means unshelved.
        cStr = " update EITEM set SaleKbn = 0 where SaleKbn = " + saleKbn.ToString() + " ";
        myDBManager.ExecuteNonQuery(cStr);

        RotenItemObject objRoten = null;
        for (int i = 0; i < objRotenControls.objItems.Length; i++)
        {
            if (objRotenControls.objItems[i].SaleKbn == saleKbn)
            {
                objRoten = objRotenControls.objItems[i];
                break;
            }
        }

        if (objRoten != null)
        {
            // The shelf is redrawn from an empty list, so it shows the empty frame when its space
            // is open.
            SetSaleItemSub(objRoten, new List<EITEM>());
        }

        // お手伝い終了
        CloseItemListWindow();
        Time.timeScale = 1;
        isUpdating = false;
        CommonManager.IsBusy = false;
        PlaySE(CommonFunction.EffectNo.shop);

        yield return null;
        // The sold-out information is refreshed one frame after the flags have been released.
        SetInformation_SoldOut();
    }

    /// <summary>
    /// 全部ボタンを押下
    /// </summary>
    public void OnRoten_FullButton_Clicked()
    {
        // The refill work runs as a coroutine because it has to wait for isUpdating before
        // touching the database.
        StartCoroutine(OnRoten_FullButton_Clicked_Sub());
    }

    private IEnumerator OnRoten_FullButton_Clicked_Sub()
    {
        // 他の本部処理が終了していなければ待機
        // 同時に実行されると不具合が起きることがある
        while (isUpdating)
        {
            yield return null;
        }
        isUpdating = true;

        // 処理中は画面操作をできなくする
        Time.timeScale = 0;
        CommonManager.IsBusy = true;

        // お手伝いのアイテムと同じものを補充していく。
        int saleKbn = CommonFunction.GetSaleKbn(nowItemListWindowMode);

        // Refilling tops the shelf up to myTStatus.SaleCount with unshelved copies of the same
        // item code. It stops without changes if the shelf is empty or already holds SaleCount
        // rows or more.
        List<EITEM> salingItem = myDBManager.SelectEItemList(" where SaleKbn = " + saleKbn.ToString() + " ", "ItemCd,SeqNo");
        if (salingItem == null || salingItem.Count == 0 || salingItem.Count >= myTStatus.SaleCount)
        {
            CloseItemListWindow();
            Time.timeScale = 1;
            isUpdating = false;
            CommonManager.IsBusy = false;
            PlaySE(CommonFunction.EffectNo.shop);
            yield break;
        }

        // 歌石はここでは補充しない
        if (salingItem[0].ItemCd == 2000)
        {
            CloseItemListWindow();
            Time.timeScale = 1;
            isUpdating = false;
            CommonManager.IsBusy = false;
            PlaySE(CommonFunction.EffectNo.shop);
            yield break;
        }

        // The candidates are copies of the first shelved row's item code that have SaleKbn 0. If
        // there are none, the window closes without changes.
        List<EITEM> unSalingItem = myDBManager.SelectEItemList(" where ItemCd = " + salingItem[0].ItemCd.ToString() + " and SaleKbn = 0 ", "ItemCd,SeqNo");
        if (unSalingItem == null || unSalingItem.Count == 0)
        {
            CloseItemListWindow();
            Time.timeScale = 1;
            isUpdating = false;
            CommonManager.IsBusy = false;
            PlaySE(CommonFunction.EffectNo.shop);
            yield break;
        }

        // addCnt is the free room on the shelf, so SaleCount 10 with 6 shelved gives 4. Candidates
        // are taken from the end of the list until 4 are collected or the list runs out.
        int addCnt = myTStatus.SaleCount - salingItem.Count;

        List<EITEM> itemList = new List<EITEM>();
        for (int i = unSalingItem.Count - 1; i >= 0; i--)
        {
            unSalingItem[i].SaleKbn = saleKbn;
            itemList.Add(unSalingItem[i]);
            unSalingItem.RemoveAt(i);

            if (itemList.Count == addCnt)
            {
                break;
            }
        }

        // 商品リストを最新化
        // 指定したアイテムだけもぎ棚に設定
        string cStr = CommonFunction.CreateSql_WhereSeqNo(itemList);
        cStr = cStr.Replace("where", string.Empty);
        // Unlike SetRotenItem, this update leaves KasekiKbn as it is and does not clear the space
        // first, so the rows already on the shelf stay.
        cStr = " update EITEM" +
            " set SaleKbn = " + saleKbn.ToString() +
            " where ItemCd = " + itemList[0].ItemCd.ToString() +
            " and (" + cStr + ") ";
        myDBManager.ExecuteNonQuery(cStr);

        RotenItemObject objRoten = null;
        for (int i = 0; i < objRotenControls.objItems.Length; i++)
        {
            if (objRotenControls.objItems[i].SaleKbn == saleKbn)
            {
                objRoten = objRotenControls.objItems[i];
                break;
            }
        }

        if (objRoten != null)
        {
            // もぎ棚
            salingItem.AddRange(itemList);
            // The shelf is redrawn from the old rows plus the new ones, without reloading from the
            // database.
            SetSaleItemSub(objRoten, salingItem);
        }

        SaveQuestClearState(2);

        // もぎ店に商品が残っていたらメッセージを非表示にしておく。
        objCommonControls.objInfo_SoldOut.SetActive(false);

        // お手伝い終了
        CloseItemListWindow();
        Time.timeScale = 1;
        isUpdating = false;
        CommonManager.IsBusy = false;
        PlaySE(CommonFunction.EffectNo.shop);
    }

    /// <summary>
    /// お客さんの喋る文章を変更
    /// </summary>
    private IEnumerator ChangeSerif(float waitTime)
    {
        yield return new WaitForSeconds(waitTime);

        // Once the stall is no longer the current mode, the routine stops without rescheduling,
        // and the speech loop ends.
        if (CommonManager.NowActionMode != CommonFunction.ActionMode.Roten)
        {
            yield break;
        }

        // 売れるアイテムがあるか
        bool isExistItem = false;
        for (int i = 0; i < objRotenControls.objItems.Length; i++)
        {
            if (objRotenControls.objItems[i].objItem.activeSelf)
            {
                isExistItem = true;
                break;
            }
        }

        // The bubble alternates: the right one is used when it is hidden, otherwise the left. Both
        // are hidden first, so only one shows at a time.
        GameObject obj = objRotenControls.objSerif_Left;
        Text txt = objRotenControls.txtSerif_Left;
        if (!objRotenControls.objSerif_Right.activeSelf)
        {
            obj = objRotenControls.objSerif_Right;
            txt = objRotenControls.txtSerif_Right;
        }
        objRotenControls.objSerif_Left.SetActive(false);
        objRotenControls.objSerif_Right.SetActive(false);

        // GetRotenSerifList receives true when no shelf shows an item, so the pool of lines
        // depends on whether anything is for sale. One line is then picked at random.
        List<string> msgList = CommonFunction.GetRotenSerifList(!isExistItem);
        int idx = UnityEngine.Random.Range(0, msgList.Count);
        txt.text = msgList[idx];

        obj.SetActive(true);
        // Any stored speech routine is stopped before the next one is scheduled, so only one
        // delayed speech loop is pending at a time.
        if (objRotenControls.serifRoutine != null)
        {
            StopCoroutine(objRotenControls.serifRoutine);
        }
        objRotenControls.serifRoutine = StartCoroutine(ChangeSerif(2.5f));
    }

    /// <summary>
    /// タップボタンを押下
    /// </summary>
    public void OnRoten_TapButton_Clicked()
    {
        // バースト中ならエナジー充填に失敗しても
        // バーストの継続回数は増加
        if (myTStatus.IsBurst && !isBursting)
        {
            isBurstReady = true;
            isBursting = false;
        }
        // The gauge increase runs before the checks below because IncreaseVoltage applies its own
        // busy, sale and list-window checks.
        IncreaseVoltage(true);

        // The heart pulses only when no sale is running and the item list is closed. Its scale is
        // reset and any running tween is stopped first, so repeated taps do not stack the punch.
        if (isSalingItem || objSubWindow_ItemList.activeSelf)
        {
            return;
        }

        objRotenControls.imgHeart.gameObject.transform.localScale = Vector3.one;
        iTween.Stop(objRotenControls.imgHeart.gameObject);
        CommonFunction.DoMotion_ZoomPunch(objRotenControls.imgHeart.gameObject, 2, 0.25f);
    }

    /// <summary>
    /// Each accepted call adds 0.01 × SaleRate to the gauge, so SaleRate 5 adds 0.05 and 20 taps
    /// fill it. Below 1 it only plays the tap sound; at 1 it starts a sale.
    /// </summary>
    private void IncreaseVoltage(bool isPlaySe)
    {
        if (CommonManager.IsBusy)
        {
            return;
        }

        if (isSalingItem || objSubWindow_ItemList.activeSelf)
        {
            return;
        }

        objRotenControls.imgVoltage.fillAmount += 0.01f * myTStatus.SaleRate;
        if (objRotenControls.imgVoltage.fillAmount < 1f)
        {
            if (isPlaySe)
            {
                PlaySE(CommonFunction.EffectNo.switc);
            }
            return;
        }
        StartCoroutine(IncreaseVoltageRoutine(isPlaySe));
    }

    private IEnumerator IncreaseVoltageRoutine(bool isPlaySe)
    {
        // 他の本部処理が終了していなければ待機
        // 同時に実行されると不具合が起きることがある
        while (isUpdating)
        {
            yield return null;
        }
        isUpdating = true;

        // isSalingItem blocks more gauge filling and the heart pulse while this sale runs, and the
        // gauge is emptied right away.
        isSalingItem = true;
        objRotenControls.imgVoltage.fillAmount = 0;

        // 商品が売り切れたらメッセージを表示
        int cnt = myDBManager.SelectInt(" select count(*) from EITEM where SaleKbn <> 0 ");
        // With nothing shelved, the sold-out message is shown and nothing is sold, but the gauge
        // stays emptied.
        if (cnt == 0)
        {
            objCommonControls.objInfo_SoldOut.SetActive(true);
            isUpdating = false;
            isSalingItem = false;
            yield break;
        }
        yield return null;

        // A random offset in [0, cnt) with limit 1 picks one shelved row, so cnt 7 picks an offset
        // from 0 to 6.
        int offset = UnityEngine.Random.Range(0, cnt);
        List<EITEM> items = myDBManager.SelectEItemList(" where SaleKbn <> 0 limit 1 offset " + offset.ToString() + " ", string.Empty);
        if (items == null || items.Count == 0)
        {
            isUpdating = false;
            isSalingItem = false;
            yield break;
        }
        yield return null;

        EITEM item = items[0];
        // The sold row is deleted by item code and sequence number before its price is worked out.
        myDBManager.ExecuteNonQuery(" delete from EITEM where ItemCd = " + item.ItemCd.ToString() + " and SeqNo = " + item.SeqNo.ToString() + " ");

        RITEM rItem = myDBManager.SelectRItem(item.ItemCd);
        long price = 0;
        // Stone items are priced from the row itself by GetKasekiPrice, while other items use the
        // master price adjusted by PriceRate.
        if (rItem.ItemKbn != (int)CommonFunction.ItemKbnEnum.Kaseki)
        {
            price = CommonFunction.GetPrice(rItem.Price, myTStatus.PriceRate);
        }
        else
        {
            price = CommonFunction.GetKasekiPrice(item);
        }
        yield return null;

        // The money is saved to the status record before the money display is refreshed.
        myStatus.Money += price;
        myDBManager.UpdateRecord(myStatus);

        ChangedMoney();

        // もぎ棚の表示を更新
        if (CommonManager.NowActionMode == CommonFunction.ActionMode.Roten)
        {
            // The shelf is redrawn only while the stall is shown. The sold row is removed from
            // that shelf's cached SaleList rather than reloaded.
            PlaySE(CommonFunction.EffectNo.prize, 2);
            for (int i = 0; i < objRotenControls.objItems.Length; i++)
            {
                if (objRotenControls.objItems[i].SaleKbn == item.SaleKbn)
                {
                    objRotenControls.objItems[i].SaleList.RemoveAll(val => val.ItemCd == item.ItemCd && val.SeqNo == item.SeqNo);
                    SetSaleItemSub(objRotenControls.objItems[i], objRotenControls.objItems[i].SaleList);
                    break;
                }
            }
        }

        isUpdating = false;
        isSalingItem = false;
        yield return null;
        // The sold-out information is checked one frame after the flags have been cleared.
        SetInformation_SoldOut();
    }
    #endregion

    #region 図鑑
    private void ShowLibraryWindow()
    {
        // The overload without a parameter opens the library with the opening sound.
        ShowLibraryWindow(true);
    }

    private void ShowLibraryWindow(bool isPlaySe)
    {
        if (!ShowSubWindow_Common(objSubWindow_Library, CommonFunction.ActionMode.Library, isPlaySe))
        {
            return;
        }
        objSubWindow_Library.SetActive(true);
        ShowTutorial(CommonFunction.HelpKbn.Library);
    }

    public void OnLibray_ItemButton_Clicked()
    {
        // Each library button works only in library mode, and the buttons differ only in the list
        // mode they open.
        if (CommonManager.NowActionMode != CommonFunction.ActionMode.Library)
        {
            return;
        }

        ShowItemListWindow(CommonFunction.ItemListWindowMode.ItemLibrary);
    }

    public void OnLibray_MonsterButton_Clicked()
    {
        if (CommonManager.NowActionMode != CommonFunction.ActionMode.Library)
        {
            return;
        }

        ShowItemListWindow(CommonFunction.ItemListWindowMode.MonsterLibrary);
    }

    public void OnLibray_SenarioButton_Clicked()
    {
        if (CommonManager.NowActionMode != CommonFunction.ActionMode.Library)
        {
            return;
        }

        ShowItemListWindow(CommonFunction.ItemListWindowMode.SenarioLibrary);
    }
    #endregion

    #region オプション画面
    private void ShowOptionWindow()
    {
        if (!ShowSubWindow_Common(objSubWindow_Option, CommonFunction.ActionMode.Option)) { return; }

        // isOptionDataSetting stays set while the sliders and toggle are filled in, so their
        // change handlers return early instead of applying these programmatic changes.
        isOptionDataSetting = true;
        objOptionControls.slBgm.value = myStatus.BgmVolume;
        objOptionControls.slEffect.value = myStatus.SeVolume;

        int skipEffect = 0;
        try
        {
            // The skip-effect flag is read from PlayerPrefs, and any nonzero value turns the
            // toggle on. An exception is logged and leaves the value at 0, which means off.
            skipEffect = PlayerPrefs.GetInt(CommonFunction.C_SaveKey_OptionEffect);
        }
        catch (Exception e)
        {
            Debug.Log(e);
        }
        if (skipEffect == 0)
        {
            objOptionControls.tglEffect.isOn = false;
        }
        else
        {
            objOptionControls.tglEffect.isOn = true;
        }

        objSubWindow_Option.SetActive(true);
        isOptionDataSetting = false;
    }

    private void SaveOption()
    {
        // The slider values go into the status, and the toggle is stored as 1 or 0 in PlayerPrefs
        // and mirrored into IsSkipEffect. The home effect is then reapplied and the status saved.
        myStatus.BgmVolume = objOptionControls.slBgm.value;
        myStatus.SeVolume = objOptionControls.slEffect.value;
        if (objOptionControls.tglEffect.isOn)
        {
            PlayerPrefs.SetInt(CommonFunction.C_SaveKey_OptionEffect, 1);
            CommonManager.IsSkipEffect = true;
        }
        else
        {
            PlayerPrefs.SetInt(CommonFunction.C_SaveKey_OptionEffect, 0);
            CommonManager.IsSkipEffect = false;
        }
        PlayerPrefs.Save();

        SetHomeEffect();
        myDBManager.UpdateRecord(myStatus);
    }

    private void SetHomeEffect()
    {
        // The cloud particles are hidden while effects are skipped and shown otherwise.
        if (CommonManager.IsSkipEffect)
        {
            objCommonControls.pclCloud.SetActive(false);
        }
        else
        {
            objCommonControls.pclCloud.SetActive(true);
        }
    }

    // スライダー側のイベントじゃダメ
    public void OnOptionSlider_BgmVolumeChanged()
    {
        // The slider handlers apply the volume live. The value is stored only when SaveOption
        // runs, for example from the quit button.
        if (CommonManager.IsBusy)
        {
            return;
        }
        if (isOptionDataSetting)
        {
            return;
        }
        myBgmManager.SetVolume(objOptionControls.slBgm.value);
    }

    public void OnOptionSlider_EffectVolumeChanged()
    {
        if (CommonManager.IsBusy)
        {
            return;
        }
        if (isOptionDataSetting)
        {
            return;
        }
        myEffectManager.SetVolume(objOptionControls.slEffect.value);
    }

    public void OnOptionToggle_EffectChanged(bool value)
    {
        // The toggle handler also ignores changes while the option window is inactive. It changes
        // IsSkipEffect at once, but PlayerPrefs is written only by SaveOption.
        if (!objSubWindow_Option.activeSelf)
        {
            return;
        }
        if (CommonManager.IsBusy)
        {
            return;
        }
        if (isOptionDataSetting)
        {
            return;
        }
        CommonManager.IsSkipEffect = objOptionControls.tglEffect.isOn;
        SetHomeEffect();
    }

    public void OnOption_HelpButtonClicked()
    {
        if (CommonManager.IsBusy)
        {
            return;
        }

        PlaySE(CommonFunction.EffectNo.button, 2);
        ShowHelpWindow(CommonFunction.HelpKbn.Menu);
    }

    public void OnOption_HpButtonClicked()
    {
        if (CommonManager.IsBusy)
        {
            return;
        }
        // The database manager is fetched when missing. The settings record's URL is opened only
        // when it is not empty.
        if (myDBManager == null)
        {
            myDBManager = DBManager.GetInstance();
        }

        RSETTING setting = myDBManager.SelectRSetting();
        if (setting != null && !string.IsNullOrEmpty(setting.CompanyUrl))
        {
            OpenWebPage(setting.CompanyUrl);
        }
    }

    private void OpenWebPage(string url)
    {
        Application.OpenURL(url);
    }

    public void OnOption_QuitButtonClicked()
    {
        if (CommonManager.IsBusy)
        {
            return;
        }
        // The options are saved before the quit confirmation appears.
        SaveOption();
        PlaySE(CommonFunction.EffectNo.button);
        ShowConfirmWindow(CommonFunction.ConfirmMode.AppilicationQuit);
    }
    #endregion

    #region 確認ウィンドウ
    public void ShowConfirmWindow(string msg)
    {
        // Each overload passes to the ConfirmMode overload. A message alone uses MessageOnly,
        // withMaterial selects MessageWithMaterial, and a mode alone passes an empty message.
        ShowConfirmWindow(CommonFunction.ConfirmMode.MessageOnly, msg);
    }

    private void ShowConfirmWindow(string msg, bool withMaterial)
    {
        if (withMaterial)
        {
            ShowConfirmWindow(CommonFunction.ConfirmMode.MessageWithMaterial, msg);
        }
        else
        {
            ShowConfirmWindow(CommonFunction.ConfirmMode.MessageOnly, msg);
        }
    }

    private void ShowConfirmWindow(CommonFunction.ConfirmMode cMode)
    {
        ShowConfirmWindow(cMode, string.Empty);
    }
    #endregion
}
