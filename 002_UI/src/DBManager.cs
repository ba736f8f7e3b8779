/*
 * Gives game code one access point to two SQLite stores through EasySQLiteManager: the static
 * manager serves the R-prefixed master tables and GetCount, and the dynamic manager serves the
 * E-prefixed save tables and every write. The instance registers itself in a static field during
 * Awake, so GetInstance returns null until then. Read helpers build SQL text by concatenation and
 * pass it to Select, where conditions must carry their own "where" keyword. Every write is
 * bracketed by setting CommonManager.IsBeginDBUpdate before and CommonManager.IsEndDBUpdate after.
 * SelectRExp computes level stats in code rather than reading a table.
 */
using System;
using System.Text;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// DBデータ操作クラス
/// </summary>
public class DBManager : MonoBehaviour {

	/// <summary>
	/// Filled in Awake. If several DBManager components exist, the last one to wake is the one
	/// GetInstance returns.
	/// </summary>
	private static DBManager _DBC;

	/// <summary>
	/// Assigned in the inspector. Used for the R-prefixed tables, GetCount, SelectIntStatic and
	/// debug toggling.
	/// </summary>
	public EasySQLiteManager sqliteStaticManager;
	/// <summary>
	/// Assigned in the inspector. Receives every insert, update and delete, plus reads of the
	/// E-prefixed tables.
	/// </summary>
	public EasySQLiteManager sqliteDynamicManager;

	/// <summary> 初期処理 </summary>
	void Awake () {
		_DBC = this;
	}
	
	/// <summary> 開始処理 </summary>
	void Start () {
	
	}
	
	/// <summary> 更新処理 </summary>
	void Update () {

	}

	/// <summary> 自身の取得 </summary>
	public static DBManager GetInstance() {
		return _DBC;
	}
	public EasySQLiteManager GetDynamicManager() {
		return sqliteDynamicManager;
	}
	
	/// <summary> 件数取得 </summary>
	/// <param name="condition">！WHEREを含めて書いて下さい！</param>
	public int GetCount<T>(string condition = "") {
		// Counts through the static manager only, so it cannot count rows in the dynamic store's
		// tables.
		return sqliteStaticManager.Count<T>(condition);
	}

	/// <summary> 単一情報取得 </summary>
	/// <param name="tblName">取得するテーブル名</param>
	/// <param name="condition">！WHEREを含めて書いて下さい！</param>
	private T SelectOne<T>(EasySQLiteManager sqliteManager,string tblName, string condition = "")  where T : new()
	{
        // Pads a non-empty condition with spaces so it cannot fuse with the table name. SelectList
        // pads it again, which only adds whitespace.
        string whereVar = condition;
        if (!string.IsNullOrEmpty(whereVar))
        {
            whereVar = " " + whereVar + " ";
        }

		// Fetches every matching row with no ordering and keeps the first. Which row comes first
		// when several match is left to SQLite.
		List<T> list = SelectList<T>(sqliteManager, tblName, string.Empty, whereVar);
		
		if (list != null && list.Count > 0) 
		{
			return list [0];
		} 
		
        // No match gives the type's default, which is null for reference types. Callers such as
        // SelectEStatus check for this.
        return default(T);
	}
	
	/// <summary> リスト取得 </summary>
	/// <param name="tblName">取得するテーブル名</param>
	/// <param name="condition">！WHEREを含めて書いて下さい！</param>
    /// <param name="orderItem">並び順の項目</param>
	private List<T> SelectList<T> (EasySQLiteManager sqliteManager,string tblName, string orderItem, string condition = "") where T : new()
	{
        string whereVar = condition;
        if (!string.IsNullOrEmpty(whereVar))
        {
            whereVar = " " + whereVar + " ";
        }

        //> setup sql
        StringBuilder sb = new StringBuilder();
		sb.Append(" select * from " + tblName + " ");
		// Tests the raw condition rather than the padded one; both are empty in the same cases.
		// For example, table EQUEST, order QuestCd and condition "where X=1" build " select * from
		// EQUEST  where X=1 order by QuestCd ; ".
		if(!string.IsNullOrEmpty(condition))
		{
			sb.Append( whereVar );
		}
        if (!string.IsNullOrEmpty(orderItem))
		{
            // orderItem is inserted verbatim, so a comma list such as "SenarioCd,SeqNo" sorts by
            // both columns in order.
            sb.Append("order by " + orderItem + " ");
		}
		sb.Append( "; " );
		
		return sqliteManager.Select<T>(sb.ToString());
	}
	
	#region その他の処理
	
    /// <summary> 値を一つ取得 </summary>
    /// <param name="sql"> 取得するSQL文</param>
	/// <returns>取得した値</returns>
    public int SelectInt(string sql)
	{
        return this.sqliteDynamicManager.ExecuteSelectIntSingle(sql);
	}

    /// <summary> 値を一つ取得 </summary>
    /// <param name="sql"> 取得するSQL文</param>
    /// <returns>取得した値</returns>
    public int SelectIntStatic(string sql)
    {
        return this.sqliteStaticManager.ExecuteSelectIntSingle(sql);
    }

    /// <summary> 値を複数取得 </summary>
    /// <param name="sql"> 取得するSQL文</param>
    /// <returns>取得した値群</returns>
    public List<int> SelectIntList(string sql)
	{
        return this.sqliteDynamicManager.ExecuteSelectInt(sql);
	}

    /// <summary> 値を複数取得 </summary>
    /// <param name="sql"> 取得するSQL文</param>
    /// <returns>取得した値群</returns>
    public List<string> SelectStringList(string sql)
    {
        return this.sqliteDynamicManager.ExecuteSelectString(sql);
    }

    /// <summary> DBにリストを登録 </summary>
    /// <param name="list"> 登録するリスト群</param>
    public void InsertAll<T>(List<T> list)
    {

        // Flags the start of a write for other code to observe. The matching end flag is set only
        // after the manager call returns.
        CommonManager.IsBeginDBUpdate = true;
		
        this.sqliteDynamicManager.InsertAll<T>(list);

        CommonManager.IsEndDBUpdate = true;

	}

    /// <summary> DBのレコードを更新 </summary>
    /// <param name="val"> 更新するレコード</param>
    public void UpdateRecord(object val)
    {
        CommonManager.IsBeginDBUpdate = true;

        // Stays false when a type-specific branch does not write, for example an ESTATUS with
        // non-negative Money. Such records fall through to the plain Put at the end, so each call
        // writes the record once.
        bool isDone = false;

        // ESTATUSの所持金が負数の時は最大値を設定して更新
        if(val is ESTATUS) 
        {
            ESTATUS eStatus = (ESTATUS)val;

            // お金の対応
            if(eStatus.Money < 0) 
            {
                // Money below zero is replaced with long.MaxValue before writing. The passed
                // object itself is modified, not a copy.
                eStatus.Money = long.MaxValue;
                sqliteDynamicManager.Put(eStatus);

                isDone = true;
            }
        }

        // EITEMの取得日時が0以下の時は現在時刻を設定して更新
        if(val is EITEM) 
        {
            EITEM eItem = (EITEM)val;

            if (eItem.GetDateTime <= 0)
            {
                // Stamps the local time as a 14-digit number in year, month, day, hour, minute,
                // second order. The stamp is applied only when no positive value is present.
                eItem.GetDateTime = CommonFunction.ToLong(DateTime.Now.ToString("yyyyMMddHHmmss"));
            }

            // アイテムを更新
            this.sqliteDynamicManager.Put(eItem);

            // ItemCd を利用して、EITEM_HISTORY も更新する
            EITEM_HISTORY eItemHistory = new EITEM_HISTORY();
            eItemHistory.ItemCd = eItem.ItemCd;
            this.sqliteDynamicManager.Put(eItemHistory);

            isDone = true;
        }

        // ECHARAの能力値が負数になっている場合は最大値に変換して書き込む
        if(val is ECHARA) 
        {
            ECHARA eChara = (ECHARA)val;

            // Negative stats are stored as the type's maximum value, so a negative value never
            // reaches the table.
            if(eChara.Level < 0 || eChara.Level >= int.MaxValue)
            {
                eChara.Level = int.MaxValue;
            }

            if(eChara.Atk < 0 || eChara.Atk >= long.MaxValue)
            {
                eChara.Atk = long.MaxValue;
            }

            if(eChara.Spd < 0 || eChara.Spd >= long.MaxValue)
            {
                eChara.Spd = long.MaxValue;
            }

            if(eChara.Rate < 0 || eChara.Rate >= long.MaxValue)
            {
                eChara.Rate = long.MaxValue;
            }

            sqliteDynamicManager.Put(eChara);

            isDone = true;
        }

        // 当てはまらない場合は、そのままの値で更新
        if(!isDone) 
        {
            sqliteDynamicManager.Put(val);
        }

        CommonManager.IsEndDBUpdate = true;
	}

    /// <summary> DBのレコードを更新/独自処理の入っていないUPDATE </summary>
    /// <param name="val"> 更新するレコード</param>
    public void UpdateRecordNaked(object val)
    {
        // Same begin and end flag bracketing as UpdateRecord, but the value is passed straight to
        // Put without any adjustment.
        CommonManager.IsBeginDBUpdate = true;
        this.sqliteDynamicManager.Put(val);
        CommonManager.IsEndDBUpdate = true;
    }

    /// <summary> DBのレコードを削除 </summary>
    /// <param name="val"> 削除するレコード</param>
    public void DeleteRecord(object val)
    {
        CommonManager.IsBeginDBUpdate = true;

        this.sqliteDynamicManager.Delete(val);

        CommonManager.IsEndDBUpdate = true;

    }


    /// <summary> DBにレコードが存在するか確認 </summary>
    /// <param name="val"> 確認するレコード</param>
    public bool HasRecord(object val)
    {
        return this.sqliteDynamicManager.HasRecord(val);
    }

    public void ExecuteNonQuery(string sql){

        CommonManager.IsBeginDBUpdate = true;
		
        this.sqliteDynamicManager.ExecuteNonQuery(sql);

        CommonManager.IsEndDBUpdate = true;

    }

	#endregion

    #region セーブ

    /// <summary> ステータスを取得 </summary>
    public ESTATUS SelectEStatus() {
        // The save keeps a single status row keyed by StatusCd 1.
        ESTATUS eStatus = SelectOne<ESTATUS>(sqliteDynamicManager, "ESTATUS", "where StatusCd = 1");
        
		// Returns a freshly initialised status when no row exists or the row has StatusCd 0. That
		// new object is not written back here.
		if(eStatus == null || eStatus.StatusCd == 0) {
			eStatus = new ESTATUS();
			eStatus.SetInitialValue();
		}
        
		return eStatus;
	}

	/// <summary> アクセプト取得 </summary>
	public EACCEPT SelectEAccept() {
		return SelectOne<EACCEPT>(sqliteDynamicManager, "EACCEPT", " where AcceptCd = 1 ");
	}

	/// <summary> ユニット取得 </summary>
	public ECHARA SelectEChara() {
        return SelectOne<ECHARA>(sqliteDynamicManager, "ECHARA", " where CharaCd = 1 ");
    }

    /// <summary> アイテムリストを取得 </summary>
    public List<EITEM> SelectEItemList(string condition, string order)
    {
        // The condition must include "where", and order is a column list. Either may be empty to
        // skip that clause.
        return SelectList<EITEM>(sqliteDynamicManager, "EITEM", order, condition);
    }

    /// <summary> アイテム数差引済みリストを取得 </summary>
    public List<EITEM> SelectEItemSimpleList(string condition="")
    {
        StringBuilder sb = new StringBuilder();
        sb.Append(" select ");
        sb.Append("     ItemCd, ");
        // Each ItemCd collapses to one row, and SeqNo carries the number of rows for that ItemCd
        // rather than a sequence number. The other columns take their maximum, except AbilityKbn3,
        // which is fixed at -1.
        sb.Append("     count(SeqNo) as SeqNo, ");
        sb.Append("     max(RareKbn) as RareKbn, ");
        sb.Append("     max(Ability1) as Ability1, ");
        sb.Append("     max(AbilityKbn1) as AbilityKbn1, ");
        sb.Append("     max(Ability2) as Ability2, ");
        sb.Append("     max(AbilityKbn2) as AbilityKbn2, ");
        sb.Append("     max(Ability3) as Ability3, ");
        sb.Append("     (-1) as AbilityKbn3, ");
        sb.Append("     max(SaleKbn) as SaleKbn, ");
        sb.Append("     max(KasekiKbn) as KasekiKbn, ");
        sb.Append("     max(GetDateTime) as GetDateTime ");
        sb.Append(" from ");
        sb.Append("     EITEM ");
        
        if (!string.IsNullOrEmpty(condition))
		{
            // Inserted before "group by", so the condition must start with "where" and filters
            // rows before grouping.
            sb.Append(condition);
		}

        sb.Append(" group by ");
        sb.Append("     ItemCd ");
        sb.Append(" order by ");
        // Groups are sorted by their latest acquisition time, oldest first, with ItemCd breaking
        // ties.
        sb.Append("     max(GetDateTime), ");
        sb.Append("     ItemCd ");

        return sqliteDynamicManager.Select<EITEM>(sb.ToString());

    }

    /// <summary> アイテム履歴を取得 </summary>
    public EITEM_HISTORY SelectEItemHistory(int itemCd)
    {
        return SelectOne<EITEM_HISTORY>(sqliteDynamicManager, "EITEM_HISTORY", "where ItemCd = " + itemCd + " ");
    }

    /// <summary> クエスト一覧を取得 </summary>
    public List<EQUEST> SelectEQuestList(string condition = "")
    {
        return SelectList<EQUEST>(sqliteDynamicManager, "EQUEST", "QuestCd", condition);
    }

    /// <summary> アイテム履歴を取得 </summary>
    public List<EITEM_HISTORY> SelectEItemHistoryList(string condition = "")
    {
        return SelectList<EITEM_HISTORY>(sqliteDynamicManager, "EITEM_HISTORY", "ItemCd", condition);
    }

    /// <summary> アクセプト取得 </summary>
    public RACCEPT SelectRAccept()
    {
        return SelectOne<RACCEPT>(sqliteStaticManager, "RACCEPT", " where AcceptCd = 1 ");
    }


    /// <summary> 設定マスタ取得 </summary>
    public RSETTING SelectRSetting()
    {
        return SelectOne<RSETTING>(sqliteStaticManager, "RSETTING", " where SettingCd = 1 ");
    }
    /// <summary> アイテムマスタ取得 </summary>
    public RITEM SelectRItem(int itemCd)
    {
        return SelectOne<RITEM>(sqliteStaticManager, "RITEM", " where ItemCd = " + itemCd);
    }

    /// <summary> 経験値マスタ取得 </summary>
    public REXP SelectRExp(int level)
    {
        // 初期値を設定
        double exp = 100;
        // Level 1 keeps these starting values. The loop runs level-1 times, so level 0 or below
        // also returns them unchanged.
        double atk = 2;
        double spd = 1;
        double rate = 1;

        // 奇数の場合はRATEを0にする
        if (level % 2 != 0)
        {
            // Odd levels give RATE 0 and even levels give 1. Because C# remainder keeps the sign,
            // negative odd levels also give 0.
            rate = 0;
        }

        // 増加値を計算する
        for (int i = 1; i < level; i++)
        {
            double currLvl = (i + 1);

            // 経験値は、現在の経験値の0.27%増しに、レベル×5と40をプラスする。
            exp = (exp * 1.0027) + (currLvl * 5) + 40;

            // Each step adds currLvl/9 + 0.3 to ATK divided by 1.558. For level 2 (currLvl 2):
            // 0.222 + 0.3 + 2/1.558 ≈ 1.806, which rounds to 2, while Exp becomes 100×1.0027 + 10
            // + 40 = 150.27, which rounds to 150.
            atk = (currLvl / 9) + 0.3 + (atk / 1.558);
            spd = spd * 1.001;
        }

        REXP result = new REXP();
    
        result.Level = level;
        // AwayFromZero rounds a .5 fraction up for positive values. For example, 2.5 becomes 3
        // rather than the banker's-rounding 2.
        result.Exp = (long)Math.Round(exp, MidpointRounding.AwayFromZero);
        result.ATK = (long)Math.Round(atk, MidpointRounding.AwayFromZero);
        result.SPD = (long)Math.Round(spd, MidpointRounding.AwayFromZero);
        result.RATE = (long)Math.Round(rate, MidpointRounding.AwayFromZero);

        // A negative result is mapped to long.MaxValue, matching how UpdateRecord handles negative
        // stats.
        if(result.Exp < 0 || result.Exp >= long.MaxValue) {
            result.Exp = long.MaxValue;
        }

        if(result.ATK < 0 || result.ATK >= long.MaxValue) {
            result.ATK = long.MaxValue;
        }

        if(result.SPD < 0 || result.SPD >= long.MaxValue) {
            result.SPD = long.MaxValue;
        }

        if(result.RATE < 0 || result.RATE >= long.MaxValue) {
            result.RATE  = long.MaxValue;
        }

        return result;
    }

    /// <summary> アイテムマスタリスト取得 </summary>
    public List<RITEM> SelectRItemList(string condition = "")
    {
        return SelectList<RITEM>(sqliteStaticManager, "RITEM", "ItemCd", condition);
    }
    /// <summary> アイテムマスタリスト取得 </summary>
    public List<RITEM> SelectRItemList(string condition,string order)
    {
        return SelectList<RITEM>(sqliteStaticManager, "RITEM", order, condition);
    }

    /// <summary> シナリオマスタリスト取得 </summary>
    public List<RSENARIO> SelectRSenarioList(string condition = "")
    {
        return SelectList<RSENARIO>(sqliteStaticManager, "RSENARIO", "SenarioCd,SeqNo", condition);
    }

    /// <summary> シナリオマスタリストリスト取得 </summary>
    public List<RSENARIO_LIST> SelectRSenario_ListList(string condition = "")
    {
        return SelectList<RSENARIO_LIST>(sqliteStaticManager, "RSENARIO_LIST", "SenarioNo,SenarioCd", condition);
    }

    /// <summary> クエストマスタリスト取得 </summary>
    public List<RQUEST> SelectRQuestList(string condition = "")
    {
        return SelectList<RQUEST>(sqliteStaticManager, "RQUEST", "QuestNo,QuestCd", condition);
    }

    /// <summary> モンスターマスタ取得 </summary>
    public List<RMONSTER> SelectRMonsterList()
    {
        return SelectList<RMONSTER>(sqliteStaticManager, "RMONSTER", "MonsterNo,MonsterCd", string.Empty);
    }

    /// <summary>
    /// Matches a monster if any of its four floor columns equals floorNo. For example, floor 3
    /// builds "where FloorNo1 = 3 or FloorNo2 = 3 or FloorNo3 = 3 or FloorNo4 = 3".
    /// </summary>
    public List<RMONSTER> SelectRMonsterList(int floorNo)
    {
        return SelectList<RMONSTER>(sqliteStaticManager, "RMONSTER", "MonsterNo", " where FloorNo1 = " + floorNo + " or FloorNo2 = " + floorNo + " or FloorNo3 = " + floorNo + " or FloorNo4 = " + floorNo + " ");
    }
    #endregion

    /// <summary>
    /// Sets isDebug on both managers at once. EndDebugMode clears both again.
    /// </summary>
    public void BeginDebugMode() {
        this.sqliteDynamicManager.isDebug = true;
        this.sqliteStaticManager.isDebug = true;
    }
    public void EndDebugMode() {
        this.sqliteDynamicManager.isDebug = false;
        this.sqliteStaticManager.isDebug = false;
    }
}
