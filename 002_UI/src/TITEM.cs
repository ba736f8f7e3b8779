/*
 * Wraps one entry of an item, monster or scenario list together with the EITEM records held for
 * it. HoldNum and MaxTime derive the owned count and the latest acquisition time from ItemList.
 * CompareTo orders entries by sortKbn and by the number of whichever record kind both sides share.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class TITEM : System.IComparable<TITEM>
{
    /// <summary>
    /// Only the left-hand entry's sortKbn is read in CompareTo. Entries sorted together should
    /// carry the same value.
    /// </summary>
    public CommonFunction.SortKbnEnum sortKbn = CommonFunction.SortKbnEnum.No;

    #region | Method |
    /// <summary>
    /// GetDateTime puts newest first, then falls back to record number order; No orders by record
    /// number alone. Mixed record kinds compare as 0.
    /// </summary>
    public int CompareTo(TITEM other)
    {
		// MaxTime recomputes a LINQ Max over ItemList on every read, so it is cached once per
		// comparison.
		long tmpMaxTime = this.MaxTime;
		long tmpOtherTime = other.MaxTime;

        // Equal times fall through to the number ordering below. For example, times 500 and 300
        // give -1, so the 500 entry comes first.
        if(sortKbn == CommonFunction.SortKbnEnum.GetDateTime)
        {
            if (tmpMaxTime > tmpOtherTime)
            {
                return -1;
            }
            else if(tmpMaxTime < tmpOtherTime)
            {
                return 1;
            }
        }
        
        if(this.RItem != null && other.RItem != null)
        {
            if(this.RItem.ItemNo > other.RItem.ItemNo)
            {
                return 1;
            }
            else if(this.RItem.ItemNo < other.RItem.ItemNo)
            {
                return -1;
            }
            else if(this.RItem.ItemCd == other.RItem.ItemCd && this.RItem.ItemKbn == (int)CommonFunction.ItemKbnEnum.Kaseki)
            {
                if (tmpMaxTime > tmpOtherTime)
                {
                    return -1;
                }
                else if (tmpMaxTime < tmpOtherTime)
                {
                    return 1;
                }
            }
        }
        else if(this.RMonster != null && other.RMonster != null)
        {
            if(this.RMonster.MonsterNo > other.RMonster.MonsterNo)
            {
                return 1;
            }
            else if (this.RMonster.MonsterNo < other.RMonster.MonsterNo)
            {
                return -1;
            }
        }
        else if(this.RSenario_List != null && other.RSenario_List != null)
        {
            if (this.RSenario_List.SenarioNo > other.RSenario_List.SenarioNo)
            {
                return 1;
            }
            else if (this.RSenario_List.SenarioNo < other.RSenario_List.SenarioNo)
            {
                return -1;
            }
        }

        return 0;
    }
    #endregion

    #region | Attribute |
    [EasySQLiteManager.PrimaryKey]
    public int ItemCd { get; set; }

    public RITEM RItem { get; set; }

    public RMONSTER RMonster { get; set; }

    public EITEM_HISTORY EItem_History { get; set; }

    public RSENARIO_LIST RSenario_List { get; set; }

    public List<EITEM> ItemList { get; set; }

    public long HoldNum
    {
        get
        {
            if (ItemList == null || ItemList.Count == 0)
            {
                return 0;
            }

            // A single record with AbilityKbn3 of -1 stores its quantity in SeqNo, for example
            // SeqNo 12 gives 12. Otherwise each record counts as one, for example 3 records give
            // 3.
            if(ItemList.Count == 1 && ItemList[0].AbilityKbn3 == -1)
            {
                return ItemList[0].SeqNo;
            }

            return ItemList.Count;
        }
    }

    public long MaxTime
    {
        get
        {
            if (ItemList == null || ItemList.Count == 0)
            {
                return 0;
            }

            // The newest GetDateTime among the held records. It is 0 when none are held, so such
            // entries sort last under the GetDateTime order.
            return ItemList.Max(val => val.GetDateTime);
        }
    }

    public long SelCount { get; set; }

    public int ItemSeq { get; set; }

    /// <summary>
    /// item.Tagの中にその時の個数を追加する
    /// </summary>
    public string Tag { get; set; }

    public bool IsSelectedItem { get; set; }

    #endregion
}
