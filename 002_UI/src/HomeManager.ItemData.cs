/*
 * Loads item rows from the local database through myDBManager, builds the TITEM list that the item
 * list window pages through, and handles that window's paging, sort, display-filter and Renkin
 * controls. GetHomeItemsData is a coroutine that reads EITEM rows in batches of 500 and raises
 * isEndGetHomeItemsData when setList is filled. The ExtractToTItems overloads fill
 * objItemListControls.TItems from EITEM, RITEM, RMONSTER or RSENARIO_LIST input, and most of them
 * drop RITEM entries that do not match the current DisplayMode. GetDisplayItem slices TItems for
 * NowPage, and the sort and display buttons cycle their mode and redraw through the
 * ShowItemData_For method that matches nowItemListWindowMode. The Renkin part derives a cost, a
 * success rate and a result EITEM from the selected materials and writes them into the window's
 * text fields.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public partial class HomeManager : ManagerBase
{
    #region 共通部分　データ抽出
    /// <summary>
    /// Coroutine that fills setList with every EITEM row of one item code. Callers must keep it
    /// running, for example with StartCoroutine, and wait for isEndGetHomeItemsData to turn true,
    /// because setList is cleared at once but only filled in the last step.
    /// </summary>
    public IEnumerator GetHomeItemsData(int itemCd, List<EITEM> setList)
    {
        // saleKbn picks the SaleKbn filter: 0 means no filter, -1 (Renkin mode) keeps only rows
        // with SaleKbn 0, and any other value from a Roten mode keeps rows with SaleKbn 0 or that
        // value. A Roten mode for which GetSaleKbn returns 0 therefore reads unfiltered.
        var saleKbn = 0;
        if (nowItemListWindowMode == CommonFunction.ItemListWindowMode.Roten_1
            || nowItemListWindowMode == CommonFunction.ItemListWindowMode.Roten_2
            || nowItemListWindowMode == CommonFunction.ItemListWindowMode.Roten_3
            || nowItemListWindowMode == CommonFunction.ItemListWindowMode.Roten_4
            || nowItemListWindowMode == CommonFunction.ItemListWindowMode.Roten_5
            || nowItemListWindowMode == CommonFunction.ItemListWindowMode.Roten_6)
        {
            saleKbn = CommonFunction.GetSaleKbn(nowItemListWindowMode);
        }
        if (nowItemListWindowMode == CommonFunction.ItemListWindowMode.Renkin)
        {
            saleKbn = -1;
        }

        // The flag is lowered and setList emptied before the first yield, so a caller polling the
        // flag never sees the previous run's result as finished.
        isEndGetHomeItemsData = false;
        setList.Clear();
        objCommonControls.objDataLoading.SetActive(true);
        // Yields one frame so the loading indicator that was just activated can be drawn before
        // the database work starts.
        yield return null;
        List<EITEM> eItemList = new List<EITEM>();

        var cnt = 0;
        // The count uses exactly the same WHERE filter as the batch queries below, so the progress
        // total matches the rows actually read.
        if (saleKbn == 0)
        {
            cnt = myDBManager.SelectInt(" select count(ItemCd) from eitem where ItemCd = " + itemCd.ToString());
        }
        else if (saleKbn == -1)
        {
            cnt = myDBManager.SelectInt(" select count(ItemCd) from eitem where ItemCd = " + itemCd.ToString() + " and SaleKbn = 0 ");
        }
        else
        {
            cnt = myDBManager.SelectInt(" select count(ItemCd) from eitem where ItemCd = " + itemCd.ToString() + " and (SaleKbn = 0 or SaleKbn = " + saleKbn.ToString() + ") ");
        }

        SetLoadingAmount(0, cnt);

        yield return null;
        // Number of 500-row batches. For example, cnt = 1200 gives floor(2.4) + 1 = 3 batches at
        // offsets 0, 500 and 1000. cnt = 0 still runs one batch, and cnt = 1000 runs a third batch
        // that returns no rows.
        var selCnt = Mathf.FloorToInt(cnt / 500f) + 1;
        for (var i = 0; i < selCnt; i++)
        {
            // The limit and offset are appended after the ORDER BY columns "ItemCd,SeqNo", so each
            // batch continues the same sorted sequence.
            var sql = " limit 500 ";
            if (i != 0)
            {
                var a = i * 500;
                sql += " offset " + a.ToString();
            }

            List<EITEM> tmpList = new List<EITEM>();
            if (saleKbn == 0)
            {
                tmpList = myDBManager.SelectEItemList(" where ItemCd = " + itemCd.ToString() + " ", "ItemCd,SeqNo " + sql);
            }
            else if (saleKbn == -1)
            {
                tmpList = myDBManager.SelectEItemList(" where ItemCd = " + itemCd.ToString() + " and SaleKbn = 0 ", "ItemCd,SeqNo " + sql);
            }
            else
            {
                tmpList = myDBManager.SelectEItemList(" where ItemCd = " + itemCd.ToString() + " and (SaleKbn = 0 or SaleKbn = " + saleKbn.ToString() + ") ", "ItemCd,SeqNo " + sql);
            }
            // A null or empty batch adds nothing but does not stop the loop, so later offsets are
            // still read.
            if (tmpList != null && tmpList.Count > 0)
            {
                eItemList.AddRange(tmpList);
            }

            // Progress is reported as the batch boundary (500, 1000, ...) until the last batch,
            // which reports cnt itself so the bar ends at exactly cnt of cnt.
            if (i + 1 < selCnt)
            {
                SetLoadingAmount((i + 1) * 500, cnt);
            }
            else
            {
                SetLoadingAmount(cnt, cnt);
            }

            yield return null;
        }

        if (eItemList == null)
        {
            eItemList = new List<EITEM>();
        }
        // setList receives the rows only here, after all batches, and the loading indicator is
        // hidden before the completion flag is raised.
        setList.AddRange(eItemList);
        objCommonControls.objDataLoading.SetActive(false);
        isEndGetHomeItemsData = true;
    }

    /// <summary>
    /// Rebuilds TItems from owned EITEM rows: it loads their RITEM master rows and keeps only the
    /// kinds allowed by DisplayMode. A Kaseki item yields one TITEM per EITEM row and every other
    /// kind yields one TITEM holding all its rows. TItems is replaced by a new empty list first, so
    /// every early return leaves an empty list rather than the old one.
    /// </summary>
    private void ExtractToTItems(List<EITEM> eList)
    {
        objItemListControls.TItems = new List<TITEM>();
        if (eList == null || eList.Count == 0)
        {
            return;
        }
        string condition = CommonFunction.CreateSql_Where(eList);
        if (string.IsNullOrEmpty(condition))
        {
            return;
        }

        List<RITEM> rItemList = myDBManager.SelectRItemList(condition);
        if (rItemList == null || rItemList.Count == 0)
        {
            return;
        }

        // DisplayMode All keeps every RITEM, and each other mode keeps only the RITEM entries
        // whose ItemKbn equals the matching ItemKbnEnum value.
        switch (objItemListControls.DisplayMode)
        {
            case CommonFunction.DisplayKbnEnum.All:
                break;
            case CommonFunction.DisplayKbnEnum.Kaseki:
                rItemList.RemoveAll(val => val.ItemKbn != (int)CommonFunction.ItemKbnEnum.Kaseki);
                break;
            case CommonFunction.DisplayKbnEnum.Material:
                rItemList.RemoveAll(val => val.ItemKbn != (int)CommonFunction.ItemKbnEnum.Material);
                break;
            case CommonFunction.DisplayKbnEnum.Syohi:
                rItemList.RemoveAll(val => val.ItemKbn != (int)CommonFunction.ItemKbnEnum.Syohi);
                break;
            case CommonFunction.DisplayKbnEnum.Other:
                rItemList.RemoveAll(val => val.ItemKbn != (int)CommonFunction.ItemKbnEnum.Other);
                break;
        }
        if (rItemList == null || rItemList.Count == 0)
        {
            return;
        }
        //TITEMリスト作成
        foreach (var rRec in rItemList)
        {
            // Kaseki rows are split into one TITEM each, with SelCount 0 and IsSelectedItem true.
            // For example, three EITEM rows of one Kaseki code give three TITEMs, each with a
            // one-element ItemList.
            if (rRec.ItemKbn == (int)CommonFunction.ItemKbnEnum.Kaseki)
            {
                var tmpList = FindEITEM(rRec.ItemCd, eList);
                for (var i = 0; i < tmpList.Count; i++)
                {
                    TITEM newRec1 = new TITEM();
                    newRec1.ItemCd = rRec.ItemCd;
                    newRec1.RItem = rRec;
                    newRec1.ItemList = new List<EITEM>();
                    newRec1.ItemList.Add(tmpList[i]);
                    newRec1.SelCount = 0;
                    newRec1.IsSelectedItem = true;
                    objItemListControls.TItems.Add(newRec1);
                }
            }
            else
            {
                // Any other kind gets one TITEM whose ItemList holds all EITEM rows with that
                // ItemCd, in eList order. SelCount and IsSelectedItem are left at their TITEM
                // defaults.
                TITEM newRec2 = new TITEM();
                newRec2.ItemCd = rRec.ItemCd;
                newRec2.RItem = rRec;
                newRec2.ItemList = FindEITEM(rRec.ItemCd, eList);
                objItemListControls.TItems.Add(newRec2);
            }
        }
    }

    /// <summary>
    /// Waits one frame, then starts the three-argument coroutine with Kaseki splitting on and full
    /// selection off. It returns before that work ends, so callers must watch isFinishedExtractItem
    /// instead of this coroutine.
    /// </summary>
    private IEnumerator ExtractToTItems(List<RITEM> rList)
    {
        yield return null;
        StartCoroutine(ExtractToTItems(rList, true, false));
    }

    /// <summary>
    /// Coroutine that builds TItems from RITEM master rows. isSplitKaseki decides whether Kaseki
    /// items get one TITEM per EITEM row, and isFullSelect decides both how the EITEM rows are
    /// queried and the initial IsSelectedItem of every TITEM. isFinishedExtractItem is set true on
    /// every exit path, including the early ones.
    /// </summary>
    private IEnumerator ExtractToTItems(List<RITEM> rList, bool isSplitKaseki, bool isFullSelect)
    {
        yield return null;
        objItemListControls.TItems = new List<TITEM>();
        if (rList == null || rList.Count == 0)
        {
            isFinishedExtractItem = true;
            yield break;
        }
        string condition = CommonFunction.CreateSql_Where(rList);
        if (string.IsNullOrEmpty(condition))
        {
            isFinishedExtractItem = true;
            yield break;
        }

        List<EITEM> eItemList = new List<EITEM>();
        // With isFullSelect, the EITEM rows are read by the condition built from rList and ordered
        // by ItemCd. Otherwise SelectEItemSimpleList is called with an empty condition.
        if (isFullSelect)
        {
            eItemList = myDBManager.SelectEItemList(condition, "ItemCd");
        }
        else
        {
            eItemList = myDBManager.SelectEItemSimpleList(string.Empty);
        }
        if (eItemList == null)
        {
            eItemList = new List<EITEM>();
        }

        // Item code 2000 is handled apart from the others. Its rows are reread with the full EITEM
        // query ordered by ItemCd and SeqNo, and its TITEMs are always marked selected below.
        var cdList = new List<int>();
        cdList.Add(2000);

        // If that query returns rows, every code 2000 row from the first query is removed and
        // replaced by these, so those rows are never present twice. If it returns none, the first
        // query's code 2000 rows stay as they were.
        var kasekis = myDBManager.SelectEItemList(" where ItemCd = " + cdList[0].ToString(), "ItemCd,SeqNo");
        if (kasekis != null && kasekis.Count > 0)
        {
            eItemList.RemoveAll(val => val.ItemCd == 2000);
            eItemList.AddRange(kasekis);
        }

        // RemoveAll runs on the rList passed in, so the caller's own list also loses the entries
        // filtered out by DisplayMode.
        switch (objItemListControls.DisplayMode)
        {
            case CommonFunction.DisplayKbnEnum.All:
                break;
            case CommonFunction.DisplayKbnEnum.Kaseki:
                rList.RemoveAll(val => val.ItemKbn != (int)CommonFunction.ItemKbnEnum.Kaseki);
                break;
            case CommonFunction.DisplayKbnEnum.Material:
                rList.RemoveAll(val => val.ItemKbn != (int)CommonFunction.ItemKbnEnum.Material);
                break;
            case CommonFunction.DisplayKbnEnum.Syohi:
                rList.RemoveAll(val => val.ItemKbn != (int)CommonFunction.ItemKbnEnum.Syohi);
                break;
            case CommonFunction.DisplayKbnEnum.Other:
                rList.RemoveAll(val => val.ItemKbn != (int)CommonFunction.ItemKbnEnum.Other);
                break;
        }

        if (rList == null || rList.Count == 0)
        {
            isFinishedExtractItem = true;
            yield break;
        }
        //TITEMリスト作成
        foreach (var rRec in rList)
        {
            // Splitting needs both a Kaseki RITEM and isSplitKaseki. With isSplitKaseki false, a
            // Kaseki item becomes a single TITEM holding all its rows, the same as the other
            // kinds.
            if (rRec.ItemKbn == (int)CommonFunction.ItemKbnEnum.Kaseki && isSplitKaseki)
            {
                var tmpList = FindEITEM(rRec.ItemCd, eItemList);
                for (var i = 0; i < tmpList.Count; i++)
                {
                    TITEM newRec1 = new TITEM();
                    newRec1.ItemCd = rRec.ItemCd;
                    newRec1.RItem = rRec;
                    newRec1.ItemList = new List<EITEM>();
                    newRec1.ItemList.Add(tmpList[i]);
                    newRec1.SelCount = 0;
                    // The initial selection follows isFullSelect, and code 2000 entries are forced
                    // to true in both branches.
                    newRec1.IsSelectedItem = isFullSelect;
                    if (cdList.Contains(newRec1.ItemCd))
                    {
                        newRec1.IsSelectedItem = true;
                    }
                    objItemListControls.TItems.Add(newRec1);
                }
            }
            else
            {
                TITEM newRec2 = new TITEM();
                newRec2.ItemCd = rRec.ItemCd;
                newRec2.RItem = rRec;
                newRec2.ItemList = FindEITEM(rRec.ItemCd, eItemList);
                newRec2.IsSelectedItem = isFullSelect;
                if (cdList.Contains(newRec2.ItemCd))
                {
                    newRec2.IsSelectedItem = true;
                }
                objItemListControls.TItems.Add(newRec2);
            }
        }
        isFinishedExtractItem = true;
    }

    /// <summary>
    /// Builds one TITEM per RMONSTER, in rList order, and attaches the RITEM row with the same
    /// ItemCd. TItems is replaced by a new list before the checks, so an empty or unusable rList
    /// leaves it empty.
    /// </summary>
    private void ExtractToTItems(List<RMONSTER> rList)
    {
        objItemListControls.TItems = new List<TITEM>();
        if (rList == null || rList.Count == 0)
        {
            return;
        }
        string condition = CommonFunction.CreateSql_Where(rList);
        if (string.IsNullOrEmpty(condition))
        {
            return;
        }

        List<RITEM> rItemList = myDBManager.SelectRItemList(condition, "ItemCd");
        if (rItemList == null)
        {
            rItemList = new List<RITEM>();
        }
        //TITEMリスト作成
        foreach (var rRec in rList)
        {
            TITEM newRec = new TITEM();
            newRec.ItemCd = rRec.ItemCd;
            newRec.RMonster = rRec;
            // The first RITEM with a matching ItemCd is used. If none matches, RItem stays null,
            // so code that reads these TITEMs must allow for a null RItem.
            newRec.RItem = rItemList.Find(val => val.ItemCd == newRec.ItemCd);
            objItemListControls.TItems.Add(newRec);
        }
    }
    /// <summary>
    /// Appends one TITEM per scenario entry, each with only RSenario_List set. Unlike the other
    /// overloads it does not replace TItems, so TItems must already be a list and any entries in it
    /// are kept.
    /// </summary>
    private void ExtractToTItems(List<RSENARIO_LIST> rList)
    {
        if (rList == null || rList.Count == 0)
        {
            return;
        }
        //TITEMリスト作成
        foreach (var rRec in rList)
        {
            TITEM newRec = new TITEM();
            newRec.RSenario_List = rRec;
            objItemListControls.TItems.Add(newRec);
        }
    }

    /// <summary>
    /// Adjusts TItems for items with a nonzero SaleKbn. Entries with a null or empty ItemList or a
    /// null RItem are left untouched. An unselected entry with exactly one EITEM keeps that row but
    /// has its SeqNo lowered. Every other entry loses all rows whose SaleKbn is not 0.
    /// </summary>
    private void RemoveSalingItems()
    {
        if (objItemListControls.TItems == null || objItemListControls.TItems.Count == 0)
        {
            return;
        }
        var sRecords = myDBManager.SelectEItemSimpleList(" where SaleKbn <> 0 ");
        if (sRecords == null)
        {
            sRecords = new List<EITEM>();
        }
        for (var i = 0; i < objItemListControls.TItems.Count; i++)
        {
            //アイテム消去
            if (objItemListControls.TItems[i].ItemList != null && objItemListControls.TItems[i].ItemList.Count > 0 && objItemListControls.TItems[i].RItem != null)
            {
                // This case covers TITEMs with a single EITEM that are not selected, such as the
                // non-split items from the coroutine overload with isFullSelect false.
                if (objItemListControls.TItems[i].IsSelectedItem == false && objItemListControls.TItems[i].ItemList.Count == 1)
                {
                    var saleRec = sRecords.Find(val => val.ItemCd == objItemListControls.TItems[i].RItem.ItemCd);
                    if (saleRec != null)
                    {
                        // Subtracts the SeqNo of the first nonzero-SaleKbn row with the same
                        // ItemCd. For example, an entry with SeqNo 12 and a matching row with
                        // SeqNo 5 ends with SeqNo 7. With no matching row the entry stays as it
                        // is.
                        objItemListControls.TItems[i].ItemList[0].SeqNo -= saleRec.SeqNo;
                    }
                    continue;
                }
                // The ItemList is changed in place, so a TITEM can end with an empty ItemList
                // while staying in TItems.
                objItemListControls.TItems[i].ItemList.RemoveAll(val => val.SaleKbn != 0);
            }
        }

    }

    //ItemCdに一致するアイテムのリストを抽出する。
    private List<EITEM> FindEITEM(int itemCd, List<EITEM> eList)
    {
        // Always returns a new list, empty when eList is null or empty, holding the rows with the
        // given ItemCd in eList order. Callers may change it without touching eList, though the
        // EITEM objects themselves are shared.
        List<EITEM> retList = new List<EITEM>();
        if (eList == null || eList.Count == 0)
        {
            return retList;
        }
        retList.AddRange(eList.FindAll(val => val.ItemCd == itemCd));
        return retList;
    }
    #endregion

    #region アイテムリストウィンドウ共通
    /// <summary>
    /// Returns the TItems slice for NowPage (1-based) with ItemCount entries per page. Indices past
    /// the end are skipped, so the last page can be short and a NowPage beyond the data gives an
    /// empty list.
    /// </summary>
    private List<TITEM> GetDisplayItem()  //表示すべきアイテムを抽出
    {
        List<TITEM> retList = new List<TITEM>();
        if (objItemListControls.TItems == null || objItemListControls.TItems.Count == 0)
        {
            return retList;
        }
        // For example, NowPage 2 with ItemCount 20 gives maxNo 39 and minNo 20, so TItems[20] to
        // TItems[39] are returned.
        var maxNo = objItemListControls.NowPage * objItemListControls.ItemCount - 1;
        var minNo = maxNo - objItemListControls.ItemCount + 1;
        for (var i = minNo; i < maxNo + 1; i++)
        {
            if (i >= 0 && i < objItemListControls.TItems.Count)
            {
                retList.Add(objItemListControls.TItems[i]);
            }
        }
        return retList;
    }

    public void OnItemListWindow_CloseButton_Clicked()
    {
        PlaySE(CommonFunction.EffectNo.cancel);
        CloseItemListWindow();
    }

    /// <summary>
    /// Resets the window mode to None and drops TItems, so a later open must rebuild the list. The
    /// tap window is shown again only when the battle or Roten sub window is still active.
    /// </summary>
    private void CloseItemListWindow()
    {
        nowItemListWindowMode = CommonFunction.ItemListWindowMode.None;
        objItemListControls.TItems = null;
        if (objSubWindow_ItemList.activeSelf)
        {
            objSubWindow_ItemList.SetActive(false);
        }
        if (objSubWindow_Battle.activeSelf || objSubWindow_Roten.activeSelf)
        {
            objSubWindow_TapWindow.SetActive(true);
        }
    }

    //具材一覧　ページ前ボタン
    public void OnItemListWindow_PrevButton_Clicked()
    {
        if (objItemListControls.TItems == null || objItemListControls.TItems.Count == 0)
        {
            return;
        }
        // On page 1 the button wraps to MaxPage, unless there is only one page, in which case
        // nothing happens and no sound plays.
        if (objItemListControls.NowPage <= 1)
        {
            if ((objItemListControls.NowPage == objItemListControls.MaxPage))
            {
                return;
            }
            PlaySE(CommonFunction.EffectNo.button);
            ShowOnePageItems(objItemListControls.MaxPage);
            return;
        }
        PlaySE(CommonFunction.EffectNo.button);
        ShowOnePageItems(objItemListControls.NowPage - 1);
    }

    //具材一覧　ページ次ボタン
    public void OnItemListWindow_NextButton_Clicked()
    {
        if (objItemListControls.TItems == null || objItemListControls.TItems.Count == 0)
        {
            return;
        }
        // On the last page the button wraps to page 1, unless MaxPage is 1.
        if (objItemListControls.NowPage >= objItemListControls.MaxPage)
        {
            if (objItemListControls.MaxPage == 1)
            {
                return;
            }
            PlaySE(CommonFunction.EffectNo.button);
            ShowOnePageItems(1);
            return;
        }
        PlaySE(CommonFunction.EffectNo.button);
        ShowOnePageItems(objItemListControls.NowPage + 1);
    }


    //具材一覧　表示順ボタン
    public void OnItemListWindow_SortButton_Clicked()
    {
        // Every window mode cycles through the same two sort modes. Each press moves from the
        // current SortMode to the next in the list and wraps to the first.
        List<CommonFunction.SortKbnEnum> useKbn = new List<CommonFunction.SortKbnEnum>();
        switch (nowItemListWindowMode)
        {
            case CommonFunction.ItemListWindowMode.Roten_1:
            case CommonFunction.ItemListWindowMode.Roten_2:
            case CommonFunction.ItemListWindowMode.Roten_3:
            case CommonFunction.ItemListWindowMode.Roten_4:
            case CommonFunction.ItemListWindowMode.Roten_5:
            case CommonFunction.ItemListWindowMode.Roten_6:
                useKbn.Add(CommonFunction.SortKbnEnum.GetDateTime);
                useKbn.Add(CommonFunction.SortKbnEnum.No);
                break;
            default:
                useKbn.Add(CommonFunction.SortKbnEnum.GetDateTime);
                useKbn.Add(CommonFunction.SortKbnEnum.No);
                break;
        }
        CommonFunction.SortKbnEnum sortKbn = CommonFunction.SortKbnEnum.None;
        // For example, a current SortMode of No is the last entry, so the next mode is
        // GetDateTime. If SortMode is not in the list, sortKbn stays None.
        for (var i = 0; i < useKbn.Count; i++)
        {
            if (useKbn[i] == objItemListControls.SortMode)
            {
                if (i + 1 < useKbn.Count)
                {
                    sortKbn = useKbn[i + 1];
                }
                else
                {
                    sortKbn = useKbn[0];
                }
                break;
            }
        }
        // When no next mode is found, the order button is hidden and no redraw happens.
        if (sortKbn == CommonFunction.SortKbnEnum.None)
        {
            objItemListControls.objButton_Order.SetActive(false);
            return;
        }
        SetSortModeText(sortKbn);
        PlaySE(CommonFunction.EffectNo.button);
        switch (nowItemListWindowMode)
        {
            case CommonFunction.ItemListWindowMode.Roten_1:
            case CommonFunction.ItemListWindowMode.Roten_2:
            case CommonFunction.ItemListWindowMode.Roten_3:
            case CommonFunction.ItemListWindowMode.Roten_4:
            case CommonFunction.ItemListWindowMode.Roten_5:
            case CommonFunction.ItemListWindowMode.Roten_6:
                ShowItemData_ForRoten(sortKbn, objItemListControls.DisplayMode);
                break;
            case CommonFunction.ItemListWindowMode.Renkin:
                ShowItemData_ForRenkin(sortKbn, objItemListControls.DisplayMode);
                break;
            default:
                ShowItemData_ForHoldItems(sortKbn, objItemListControls.DisplayMode);
                break;
        }
    }

    /// <summary>
    /// Shows the label for the chosen sort mode. Any mode other than the two listed hides the order
    /// button instead.
    /// </summary>
    private void SetSortModeText(CommonFunction.SortKbnEnum useKbn)
    {
        switch (useKbn)
        {
            case CommonFunction.SortKbnEnum.GetDateTime:
                objItemListControls.txtOrderMode.text = "入手順";
                break;
            case CommonFunction.SortKbnEnum.No:
                objItemListControls.txtOrderMode.text = "№順";
                break;
            default:
                objItemListControls.objButton_Order.SetActive(false);
                break;
        }
    }

    //具材一覧　表示ボタン
    public void OnItemListWindow_DisplayButton_Clicked()
    {
        // The modes on offer depend on the window: Roten windows offer All, Material and Kaseki,
        // Renkin adds Syohi, and other windows add Other as well.
        List<CommonFunction.DisplayKbnEnum> useKbn = new List<CommonFunction.DisplayKbnEnum>();
        switch (nowItemListWindowMode)
        {
            case CommonFunction.ItemListWindowMode.Roten_1:
            case CommonFunction.ItemListWindowMode.Roten_2:
            case CommonFunction.ItemListWindowMode.Roten_3:
            case CommonFunction.ItemListWindowMode.Roten_4:
            case CommonFunction.ItemListWindowMode.Roten_5:
            case CommonFunction.ItemListWindowMode.Roten_6:
                useKbn.Add(CommonFunction.DisplayKbnEnum.All);
                useKbn.Add(CommonFunction.DisplayKbnEnum.Material);
                useKbn.Add(CommonFunction.DisplayKbnEnum.Kaseki);
                break;
            case CommonFunction.ItemListWindowMode.Renkin:
                useKbn.Add(CommonFunction.DisplayKbnEnum.All);
                useKbn.Add(CommonFunction.DisplayKbnEnum.Material);
                useKbn.Add(CommonFunction.DisplayKbnEnum.Syohi);
                useKbn.Add(CommonFunction.DisplayKbnEnum.Kaseki);
                break;
            default:
                useKbn.Add(CommonFunction.DisplayKbnEnum.All);
                useKbn.Add(CommonFunction.DisplayKbnEnum.Material);
                useKbn.Add(CommonFunction.DisplayKbnEnum.Syohi);
                useKbn.Add(CommonFunction.DisplayKbnEnum.Kaseki);
                useKbn.Add(CommonFunction.DisplayKbnEnum.Other);
                break;
        }
        // dispKbn starts as All, so a current DisplayMode missing from this window's list, such as
        // Syohi in a Roten window, falls back to All.
        CommonFunction.DisplayKbnEnum dispKbn = CommonFunction.DisplayKbnEnum.All;
        for (int i = 0; i < useKbn.Count; i++)
        {
            if (useKbn[i] == objItemListControls.DisplayMode)
            {
                if (i + 1 < useKbn.Count)
                {
                    dispKbn = useKbn[i + 1];
                }
                else
                {
                    dispKbn = useKbn[0];
                }
                break;
            }
        }
        // The redraw passes the current SortMode together with the new display mode, so changing
        // the filter keeps the sort order.
        SetDispModeText(dispKbn);
        PlaySE(CommonFunction.EffectNo.button);
        switch (nowItemListWindowMode)
        {
            case CommonFunction.ItemListWindowMode.Roten_1:
            case CommonFunction.ItemListWindowMode.Roten_2:
            case CommonFunction.ItemListWindowMode.Roten_3:
            case CommonFunction.ItemListWindowMode.Roten_4:
            case CommonFunction.ItemListWindowMode.Roten_5:
            case CommonFunction.ItemListWindowMode.Roten_6:
                ShowItemData_ForRoten(objItemListControls.SortMode, dispKbn);
                break;
            case CommonFunction.ItemListWindowMode.Renkin:
                ShowItemData_ForRenkin(objItemListControls.SortMode, dispKbn);
                break;
            default:
                ShowItemData_ForHoldItems(objItemListControls.SortMode, dispKbn);
                break;
        }
    }
    /// <summary>
    /// Shows the label for the chosen display mode. An unlisted mode hides the display button
    /// instead.
    /// </summary>
    private void SetDispModeText(CommonFunction.DisplayKbnEnum useKbn)
    {
        switch (useKbn)
        {
            case CommonFunction.DisplayKbnEnum.All:
                objItemListControls.txtDispMode.text = "全て表示";
                break;
            case CommonFunction.DisplayKbnEnum.Kaseki:
                objItemListControls.txtDispMode.text = "歌石のみ";
                break;
            case CommonFunction.DisplayKbnEnum.Material:
                objItemListControls.txtDispMode.text = "素材のみ";
                break;
            case CommonFunction.DisplayKbnEnum.Syohi:
                objItemListControls.txtDispMode.text = "消費のみ";
                break;
            case CommonFunction.DisplayKbnEnum.Other:
                objItemListControls.txtDispMode.text = "その他";
                break;
            default:
                objItemListControls.objButton_Display.SetActive(false);
                break;
        }
    }

    #endregion

    #region アイテムリストウィンドウ　錬金
    /// <summary>
    /// The decide button only opens the Renkin confirm window. No cost or result is computed here.
    /// </summary>
    public void OnItemListWindow_RenkinDecideButton_Clicked()
    {
        PlaySE(CommonFunction.EffectNo.button, 0);
        ShowConfirmWindow(CommonFunction.ConfirmMode.Renkin);
    }

    /// <summary>
    /// Refreshes the Renkin panel from the current selection. With nothing selected it shows
    /// placeholders and a disabled decide button. Otherwise it shows the count, the base cost and
    /// the result ability with its success rate. UpdateRenkinCost is called again after the base
    /// cost and after the rate are computed.
    /// </summary>
    public void UpdateRenkinWindow()
    {
        var selectedEITEMList = GetRenkin_SelectedEITEMList();
        var selectedRITEMList = GetRenkin_SelectedRITEMList();
        UpdateRenkinCost();
        if (selectedEITEMList.Count == 0)
        {
            objItemListControls.txtRenkin_Title.text = "素材アイテムを選択してください";
            objItemListControls.txtRenkin_BaseCost.text = "0";
            objItemListControls.txtRenkin_Result.text = "？？？？？";
            objItemListControls.txtRenkin_Rate.text = "0.0％";
            objItemListControls.btnRenkin_Decide.gameObject.SetActive(true);
            objItemListControls.btnRenkin_Decide.interactable = false;

        }
        else
        {
            objItemListControls.txtRenkin_Title.text = selectedEITEMList.Count.ToString() + "コのアイテムを選択しています";
            objItemListControls.txtRenkin_BaseCost.text = GetRenkinBaseCost(selectedRITEMList, selectedEITEMList).ToString("##,##0");
            var eRec = GetRenkinEITEM(selectedRITEMList, selectedEITEMList);
            UpdateRenkinCost(); //合成コスト修正
            // GetRenkinEITEM returns null only for empty input. Since the EITEM selection is known
            // to be non-empty here, null means the RITEM list was empty, and the code then sets
            // the action mode to ApplicationQuit.
            if (eRec == null)
            {
                CommonManager.NowActionMode = CommonFunction.ActionMode.ApplicationQuit;
                return;
            }
            // AbilityKbn1 0 means no ability came out of the combination, so the result and rate
            // show placeholders and the decide button stays visible but disabled.
            if (eRec.AbilityKbn1 == 0)
            {
                objItemListControls.txtRenkin_Result.text = "？？？？？";
                objItemListControls.txtRenkin_Rate.text = "0.0％";
                objItemListControls.btnRenkin_Decide.gameObject.SetActive(true);
                objItemListControls.btnRenkin_Decide.interactable = false;
                return;
            }

            objItemListControls.txtRenkin_Result.text = CommonFunction.GetAbilityString(eRec.AbilityKbn1, eRec.Ability1);
            var rate = GetRenkinSuccessRate(selectedRITEMList, selectedEITEMList);
            objItemListControls.txtRenkin_Rate.text = rate.ToString("#0.0") + "％";
            UpdateRenkinCost(); //合成コスト修正
        }
    }

    /// <summary>
    /// Scales the cost shown in txtRenkin_Cost by the button's value: -10 or less divides by 10, -9
    /// to -2 halves, 2 to 9 doubles, 10 or more multiplies by 10, and -1 to 1 keeps it. The rate is
    /// then recomputed from the current selection.
    /// </summary>
    public void OnItemListWindow_OrChangeButton_Clicked(int or)
    {
        var baseCost = CommonFunction.ToLong(objItemListControls.txtRenkin_Cost.text);
        // For example, a cost of 1,234 with or = -10 becomes Mathf.Round(123.4) = 123, and 80 with
        // or = -10 becomes 8, which is then raised to the minimum of 10.
        if (or <= -10)
        {
            baseCost = (long)Mathf.Round(baseCost / 10.0f);
        }
        else if (or <= -2)
        {
            baseCost = (long)Mathf.Round(baseCost / 2.0f);
        }
        else if (or >= 10)
        {
            baseCost = (long)Mathf.Round(baseCost * 10.0f);
        }
        else if (or >= 2)
        {
            baseCost = (long)Mathf.Round(baseCost * 2.0f);
        }

        // The cost never goes below 10, whatever the steps down.
        if (baseCost < 10)
        {
            baseCost = 10;
        }
        if (baseCost >= long.MaxValue)
        {
            baseCost = long.MaxValue;
        }

        objItemListControls.txtRenkin_Cost.text = baseCost.ToString("##,##0");
        PlaySE(CommonFunction.EffectNo.button, 1);
        // Without a selection the rate text is not recomputed, but UpdateRenkinCost still runs at
        // the end.
        var selectedEItem = GetRenkin_SelectedEITEMList();   //素材の情報
        if (selectedEItem.Count > 0)
        {
            var selectedRItem = GetRenkin_SelectedRITEMList();   //素材の情報
            var rate = GetRenkinSuccessRate(selectedRItem, selectedEItem);
            objItemListControls.txtRenkin_Rate.text = rate.ToString("#0.0") + "％";
        }

        UpdateRenkinCost(); //合成コスト修正
    }

    //錬金コストを取得（素材の価値を取得しkatizeで調整）
    private long GetRenkinBaseCost(List<RITEM> rItem, List<EITEM> eList)
    {
        // Adds up a value for every selected row of each RITEM, then adds a surcharge for several
        // consumable kinds and one for the total item count, and finally subtracts the cost cut
        // rate. The result is never below 1, and empty or null input returns 0.
        long cost = 0;
        float myRate = 0.0f;
        var RZairyonokazu = 0;           //素材の種類
        var Rsyouhin = 0;                //消費の種類

        if (rItem == null || rItem.Count == 0 || eList == null || eList.Count == 0)
        {
            return 0;
        }
        foreach (var r in rItem)
        {
            var nowZairyolist = eList.FindAll(val => val.ItemCd == r.ItemCd);
            if (nowZairyolist == null || nowZairyolist.Count == 0)
            {
                continue;
            }

            // Each Material row adds Price times 0.8345124, rounded per item code. For example,
            // three rows at Price 100 add Mathf.Round(250.35) = 250 and count 3 toward
            // RZairyonokazu.
            if (r.ItemKbn == (int)CommonFunction.ItemKbnEnum.Material)
            {
                cost += (long)Mathf.Round(nowZairyolist.Count * r.Price * 0.8345124f);
                //素材数取得
                RZairyonokazu = RZairyonokazu + nowZairyolist.Count;
            }

            if (r.ItemKbn == (int)CommonFunction.ItemKbnEnum.Kaseki)
            {
                for (var i = 0; i < nowZairyolist.Count; i++)
                {
                    cost += CommonFunction.GetKasekiPrice(nowZairyolist[i]);  //そのまま
                }
                //素材数取得
                RZairyonokazu = RZairyonokazu + nowZairyolist.Count;
            }


            // Only Syohi codes 1001 to 1003 add to the cost, each row adding Round(Price *
            // 0.7191434). Rsyouhin counts distinct codes, not rows, so two rows of one code still
            // count once.
            if (r.ItemKbn == (int)CommonFunction.ItemKbnEnum.Syohi && r.ItemCd >= 1001 && r.ItemCd <= 1003)   //合成費消費アイテム
            {
                for (var i = 0; i < nowZairyolist.Count; i++)
                {
                    cost += (long)Mathf.Round(r.Price * 0.7191434f);
                }
                RZairyonokazu = RZairyonokazu + nowZairyolist.Count;
                Rsyouhin++;
            }

            // Syohi codes 1200 and 1201 add no cost. Each row adds Ability / 1000 to the discount
            // rate, for example Ability 50 adds 0.05.
            if (r.ItemKbn == (int)CommonFunction.ItemKbnEnum.Syohi && r.ItemCd >= 1200 && r.ItemCd <= 1201)  //フィルターはr.Ability/1000を合算する
            {
                for (var i = 0; i < nowZairyolist.Count; i++)
                {
                    myRate += r.Ability / 10.0f / 100.0f;
                }
            }
        }
        // The player's CostCutRate is added to the rate from those rows, so the two discounts
        // stack.
        myRate += (float)myTStatus.CostCutRate; //錬金コストカット
        // The surcharge applies only when at least two distinct consumable codes from 1001 to 1003
        // are used. With two, cost grows by Round(cost * 2 * 0.4398289), about 88 percent.
        if (Rsyouhin > 1)
        {
            cost += (long)Mathf.Round(cost * Rsyouhin * 0.4398289f);
        }

        // The count surcharge comes after the consumable surcharge, so it is applied to the raised
        // cost. With the 250 above and three items it adds Round(59.87) = 60, giving 310.
        cost += (long)Mathf.Round(cost * RZairyonokazu * 0.0798289f);
        if (myRate > 0.0f)
        {
            // A rate of 0.1 on 310 removes Round(31.0) = 31, leaving 279. A rate of 1 or more
            // drives the cost to zero or below, which the floor below raises to 1.
            cost -= (long)Mathf.Round(cost * myRate);
        }

        if (cost <= 1)
        {
            cost = 1;
        }

        return cost;
    }

    //錬金ｱｲﾃﾑを取得（素材の特技を全部合体させる・・・計算方法は複雑で割愛）
    private EITEM GetRenkinEITEM(List<RITEM> rItem, List<EITEM> eList)
    {
        // Builds the result EITEM with ItemCd 2000. Its ability kind comes from
        // GetRenkinAbilityKbn and its value from the Kaseki and Material rows. Returns null only
        // for empty input, and an AbilityKbn1 of 0 is returned with no value computed.
        if (rItem == null || rItem.Count == 0 || eList == null || eList.Count == 0)
        {
            return null;
        }
        // The record comes from CreateInitializedEITEM, so only ItemCd, AbilityKbn1, Ability1 and
        // RareKbn are set here.
        var retRecord = CommonFunction.CreateInitializedEITEM();
        retRecord.ItemCd = 2000;
        retRecord.AbilityKbn1 = GetRenkinAbilityKbn(rItem, eList);

        if (retRecord.AbilityKbn1 == 0)
        {//ハズレ
            return retRecord;
        }

        float mastery = 0.0f;  //素材の経験

        // Only the first Kaseki RITEM is used. Each of its rows adds its full Ability1 when its
        // kind matches the result's kind, and 14.61 percent of Ability1 when it does not.
        var kItem = rItem.Find(val => val.ItemKbn == (int)CommonFunction.ItemKbnEnum.Kaseki);
        if (kItem != null && kItem.ItemCd > 0)
        {
            //歌石を投入している場合(歌石は１つだけ)
            var nowKaseki = eList.FindAll(val => val.ItemCd == kItem.ItemCd);
            if (nowKaseki != null && nowKaseki.Count > 0)
            {
                for (var i = 0; i < nowKaseki.Count; i++)
                {
                    var eRecord = nowKaseki[i];
                    if (retRecord.AbilityKbn1 == eRecord.AbilityKbn1)
                    {
                        mastery = mastery + eRecord.Ability1;
                    }
                    else
                    {
                        mastery = mastery + (eRecord.Ability1 * 0.1461f);
                    }
                }
            }
        }

        //対象アビリティを持つ素材ｴﾝﾄﾘを別取り
        var mItem = rItem.FindAll(val => val.ItemKbn == (int)CommonFunction.ItemKbnEnum.Material);
        if (mItem != null && mItem.Count > 0)
        {
            foreach (var mRec in mItem)
            {
                var nowZairyo = eList.FindAll(val => val.ItemCd == mRec.ItemCd);
                if (nowZairyo == null)
                {
                    nowZairyo = new List<EITEM>();
                }
                // Each Material code adds its master Ability once per selected row. A Spd_Phy
                // ability is cut to 23 percent first, and a kind that differs from the result's
                // kind adds only 18.46 percent.
                float abilityValue = mRec.Ability;
                if (mRec.AbilityKbn == (int)CommonFunction.AbilityKbnEnum.Spd_Phy)
                {
                    abilityValue = abilityValue * 0.23f;
                }

                if (retRecord.AbilityKbn1 == mRec.AbilityKbn)
                {
                    mastery = mastery + abilityValue * nowZairyo.Count;  //　素材１個当たりのアビリティを個数分加算
                }
                else
                {
                    mastery = mastery + abilityValue * nowZairyo.Count * 0.1846f;  //歌石や素材で取得したアビリティの違う物は0.1846かける 
                }
            }
        }

        // For example, a matching material with Ability 50 and two rows gives 100, and a Kaseki
        // row of another kind with Ability1 40 adds 5.844, so the total 105.844 rounds to 106. The
        // value is never below 1.
        retRecord.Ability1 = (long)Mathf.Round(mastery);
        if (retRecord.Ability1 <= 0)
        {
            retRecord.Ability1 = 1;
        }

        // The rarity depends only on the ability kind, not on the computed value.
        retRecord.RareKbn = CommonFunction.GetAbilityRarelity(retRecord.AbilityKbn1); //レアリティはアビリティから決定
        return retRecord;
    }

    #endregion

}
