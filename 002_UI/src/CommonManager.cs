/*
 * Holds game state shared across scenes in statics on a singleton and starts the app. On Start it
 * wipes the local SQLite save when an init flag in PlayerPrefs is unset, and lets DBChecker create
 * any missing tables and columns from a fixed schema. It then fills in default status values,
 * applies the ad, effect and volume options, and additively loads the title scene. Other code
 * changes scenes through ChangeSceneMain and raises static flags that Update polls each frame:
 * start and end of a save indicator, banner removal, and a quit request. A network time is fetched
 * once by coroutine, and on quit an estimated current time is written to PlayerPrefs.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityStandardAssets.ImageEffects;
using NendUnityPlugin.AD;

/// <summary>
/// シーン間で保持される情報を保持するクラス
/// 共通処理部品として集約させること
/// </summary>
public class CommonManager : ManagerBase
{
    /// <summary>
    /// Assigned in Awake, so GetInstance returns null to callers that run before this object's
    /// Awake.
    /// </summary>
    public static CommonManager main;   // Singleton化

    /// <summary>
    /// Reset to false in Awake; nothing in this class sets it to true.
    /// </summary>
    public static bool IsBusy = false;

    public static CommonFunction.ActionMode PrevActionMode = CommonFunction.ActionMode.Title;
    /// <summary>
    /// Polled by Update; setting it to ApplicationQuit from elsewhere makes the next frame save the
    /// exit time and quit.
    /// </summary>
    public static CommonFunction.ActionMode NowActionMode = CommonFunction.ActionMode.Title;

    public GameObject loadingObjects;

    public GameObject txtSaving;
    /// <summary>
    /// Set by other code to show txtSaving; Update takes it only while Time.timeScale is above
    /// zero, so a request made while paused waits until time resumes.
    /// </summary>
    public static bool IsBeginDBUpdate = false;
    /// <summary>
    /// Update takes this only while txtSaving is visible and then hides the indicator after 0.25 s;
    /// if it is set while the indicator is hidden, it stays pending until the indicator is next
    /// shown.
    /// </summary>
    public static bool IsEndDBUpdate = false;

    public Bloom effectBloom;           // 画面全体のブルームエフェクトを保持

    public GameObject objBanner;
    /// <summary>
    /// When raised, Update destroys the banner object once, clears both references and skips the
    /// rest of that frame.
    /// </summary>
    public static bool IsDestroyBanner = false;
    public NendAdBanner clsBanner;


    /// <summary>
    /// 真実の時刻
    /// </summary>
    public static System.DateTime myRealTime = System.DateTime.MinValue;

    public static bool IsReadyPlay = false;
    /// <summary>
    /// Set true when the time coroutine ends, whether or not it succeeded, so myRealTime still at
    /// MinValue after this flag means no time was obtained.
    /// </summary>
    public static bool IsGettedDate = false;
    public static bool IsBeginAutoSum = false;

    public static bool isFirstPlaying = false;       // 初回起動時判定
    public static bool isTutorialing = false;       // チュートリアル中判定
    public static bool IsSkipEffect = false;         // エフェクトスキップ区分

    /// <summary>
    /// Target of JsonUtility parsing of the time server reply; st is read as seconds since the Unix
    /// epoch in GetNICTDate.
    /// </summary>
    [System.Serializable]
    public class JsonRecClass
    {
        public double st;        // 時刻
    }

    /// <summary>
    /// 処理前の初期化
    /// </summary>
    void Awake()
    {
        this.AwakeBase();

        // Set in Awake so that other components can reach this object through GetInstance in their
        // Start methods.
        main = this;

        IsBusy = false;

        // The saving indicator starts hidden; Update shows it when IsBeginDBUpdate is raised.
        this.txtSaving.SetActive(false);
    }


    /// <summary>
    /// 処理開始
    /// </summary>
    void Start()
    {
        // 初期化処理
        this.StartBase();

        // Data comes first: the status record and banner choice are settled before the scene work.
        // InitializeScene then unloads any title, home or ending scene already open, so the
        // additive title load below doesn't stack a second copy.
        this.InitializeData();
        this.InitializeScene();

        // ロード中処理に入る
        StartCoroutine(this.LoadSceneForCoroutine(CommonFunction.C_SceneName_Title));
    }

    private void InitializeData()
    {
        // GetInt returns 0 when the key is absent, so on a fresh install or after prefs are
        // cleared every table is dropped before the schema check rebuilds it; the key is then set
        // to 1 so later launches keep their data.
        int enableDB = PlayerPrefs.GetInt(CommonFunction.C_SaveKey_Init);

        var myDBManager = DBManager.GetInstance();

        if (enableDB == 0)
        {
            DBChecker.DeleteAll(myDBManager.GetDynamicManager());
            PlayerPrefs.SetInt(CommonFunction.C_SaveKey_Init, 1);
            PlayerPrefs.Save();
        }

        // テーブル定義チェック処理へ
        DBChecker.Execute(myDBManager.GetDynamicManager());

        // The time fetch runs as a coroutine that finishes on later frames, so IsGettedDate
        // becomes true only after this method has returned.
        IsReadyPlay = false;
        IsGettedDate = false;
        this.SetRealDate();

        var flg = false;

        ESTATUS stat = myDBManager.SelectEStatus();

        // A missing record or a StatusCd of 0 counts as no saved status; a new ESTATUS with
        // initial values and key 1 takes its place.
        if (stat == null || stat.StatusCd == 0)
        {
            stat = new ESTATUS();
            stat.SetInitialValue();

            // 最初のデフォルト値
            stat.StatusCd = 1;
            flg = true;
        }

        // Floor numbers start at 1; a 0 here, from a new or migrated record, sets both the current
        // and the max floor to 1.
        if (stat.NowFloorNo == 0)
        {
            stat.NowFloorNo = 1;
            stat.MaxFloorNo = 1;

            flg = true;
        }

        // The record is written back only when a default was filled in, so an existing save isn't
        // rewritten on every launch.
        if (flg) myDBManager.UpdateRecord(stat);

        // An IsSkipAd of 0 keeps the banner; any other value destroys it and nulls both
        // references, which Update checks before it destroys anything again.
        if (stat.IsSkipAd == 0)
        {
            // 広告表示をYESに固定
            this.objBanner.SetActive(true);
        }
        else
        {
            Destroy(this.objBanner);
            this.objBanner = null;
            this.clsBanner = null;
        }

        // オプション情報取得
        var isSkipEffect = 0;

        // 登録があれば取得してくる
        try
        {
            // An absent key yields 0, so effects play by default; only a stored 1 turns skipping
            // on.
            isSkipEffect = PlayerPrefs.GetInt(CommonFunction.C_SaveKey_OptionEffect);
        }
        catch (System.Exception ee)
        {
            Debug.Log(ee);
        }

        CommonManager.IsSkipEffect = (isSkipEffect == 1);

        // 音量調整
        var myBgmManager = BgmManager.GetInstance();
        // The saved volumes are applied through the other managers' singletons, which must already
        // have run their Awake.
        myBgmManager.SetVolume(stat.BgmVolume);

        var myEffectManager = EffectManager.GetInstance();
        myEffectManager.SetVolume(stat.SeVolume);

        // Bloom starts off at zero intensity; SetBloomEnabled and SetBloomIntensity let other code
        // turn it on.
        this.effectBloom.enabled = false;
        this.effectBloom.bloomIntensity = 0.0f;
    }
    private void InitializeScene()
    {
        UnloadScene(CommonFunction.C_SceneName_Title);
        UnloadScene(CommonFunction.C_SceneName_Home);
        UnloadScene(CommonFunction.C_SceneName_Ending);
    }

    // シーンを非同期でロードする場合
    public IEnumerator LoadSceneForCoroutine(string sceneName)
    {
        // LoadSceneAsyncで指定したシーンを非同期でロードする
        // additive:シーンを破棄せずに、新たにシーンを読み込む
        AsyncOperation op = SceneManager.LoadSceneAsync(sceneName, LoadSceneMode.Additive);

        // シーンを自動的に読み込まない
        op.allowSceneActivation = false;

        while (op.progress < 0.9f) yield return new WaitForEndOfFrame();

        // While activation is disallowed, an async load stops at progress 0.9, so the loop waits
        // for loading to finish before it allows activation; the scene activates on a later frame.
        op.allowSceneActivation = true;

        yield break;
    }

    /// <summary>
    /// The current scene's unload and the next scene's load both start here asynchronously, so they
    /// run at the same time.
    /// </summary>
    public void ChangeSceneMain(string nowSceneName, string nextSceneName)
    {
        // 画面遷移処理へ
        this.BeginLoad();
        UnloadScene(nowSceneName);
        StartCoroutine(this.LoadSceneForCoroutine(nextSceneName));
    }

    /// <summary>
    /// 引数を検査して指定したシーンの場合だけメモリ解放
    /// </summary>
    /// <param name="sceneName"></param>
    private void UnloadScene(string sceneName)
    {
        // 指定されたシーンが読み込まれていたらアンロード
        if (CommonFunction.IsSceneLoaded(sceneName))
        {
            // The unload is requested only for scenes that are currently open.
            SceneManager.UnloadSceneAsync(sceneName);
        }
    }

    public static CommonManager GetInstance()
    {
        return main;
    }

    /// <summary>
    /// 時刻取得
    /// </summary>
    public void SetRealDate()
    {
        StartCoroutine(this.GetNICTDate());
    }

    private IEnumerator GetNICTDate()
    {
        // With no network the fetch is skipped: myRealTime stays at MinValue and IsGettedDate is
        // still set, so anything waiting on it doesn't block.
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            Debug.LogWarning("NICTサーバ接続失敗#接続なし");

            CommonManager.myRealTime = System.DateTime.MinValue;

            IsGettedDate = true;
            yield break;
        }

        var request = new WWW("https://ntp-a1.nict.go.jp/cgi-bin/json");

        // The request is polled once per frame until it completes.
        while (!request.isDone)
        {
            yield return null;
        }

        // An error or an empty body is handled the same way as having no network.
        if (request.error != null || string.IsNullOrEmpty(request.text))
        {
            Debug.LogWarning("NICTサーバ接続失敗#" + request.error);

            CommonManager.myRealTime = System.DateTime.MinValue;

            IsGettedDate = true;
            yield break;
        }

        // Jsonデータをパースして、時刻を取得
        CommonManager.JsonRecClass jsonRec = JsonUtility.FromJson<CommonManager.JsonRecClass>(request.text);

        // st counts seconds from the Unix epoch in UTC, and the result is then shifted forward
        // nine hours; for example, st = 3600 gives one hour past the epoch, then ten hours past
        // it.
        CommonManager.myRealTime = new System.DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc);
        CommonManager.myRealTime = CommonManager.myRealTime.AddSeconds(jsonRec.st);
        CommonManager.myRealTime = CommonManager.myRealTime.AddHours(9);

        Debug.Log("Get Time : " + CommonManager.myRealTime);

        IsGettedDate = true;
    }

    ///
    /// Bloomエフェクトの処理状態を制御する
    /// 
    /// setBool Bool 有効：true, 無効：false
    ///
    public void SetBloomEnabled(bool setBool) { this.effectBloom.enabled = setBool; }

    ///
    /// Bloomエフェクトの強度を制御する
    /// 
    /// setIntensity float ブルームの強度
    ///
    public void SetBloomIntensity(float setIntensity) { this.effectBloom.bloomIntensity = setIntensity; }

    // 更新処理
    void Update()
    {
        if (Time.timeScale > 0 && CommonManager.IsBeginDBUpdate)
        {
            this.txtSaving.SetActive(true);
            CommonManager.IsBeginDBUpdate = false;
        }

        // The indicator is hidden 0.25 s after the end signal, so it stays on screen at least that
        // long.
        if (CommonManager.IsEndDBUpdate && this.txtSaving.activeSelf)
        {
            CommonManager.IsEndDBUpdate = false;
            StartCoroutine(this.EndDBUpdate(0.25f));
        }

        if (CommonManager.IsDestroyBanner)
        {
            CommonManager.IsDestroyBanner = false;

            if (this.objBanner != null)
            {
                Destroy(this.objBanner);
                this.objBanner = null;
                this.clsBanner = null;
            }

            // Returning here puts off the quit check below until the next frame.
            return;
        }

        if (CommonManager.NowActionMode == CommonFunction.ActionMode.ApplicationQuit)
        {
            // 終了処理して終了
            var myProgramInf = this.myDBManager.SelectEStatus();

            // With no status record, or a StoryNo of 0, the app quits without storing an exit
            // time.
            if (myProgramInf == null || myProgramInf.StoryNo == 0)
            {
                Application.Quit();
                return;
            }

            // A Year equal to MinValue's means the time fetch failed, so no exit time is stored.
            // Otherwise the fetched time plus the seconds since startup approximates now: a
            // fetched 12:00:00 with realtimeSinceStartup 90 is stored as 12:01:30 in
            // yyyy-MM-dd-HH-mm-ss form.
            if (CommonManager.myRealTime.Year != System.DateTime.MinValue.Year)
            {
                var workStr = CommonManager.myRealTime.AddSeconds(Time.realtimeSinceStartup).ToString("yyyy-MM-dd-HH-mm-ss");
                PlayerPrefs.SetString(CommonFunction.C_SaveKey_OutDt, workStr);
            }

            PlayerPrefs.Save();

            // Marks the save as done, so OnApplicationQuit, which runs when Application.Quit takes
            // effect, doesn't repeat it.
            this.isSavedBeforeQuit = true;

            Application.Quit();
            return;
        }
    }

    private IEnumerator EndDBUpdate(float waitTime)
    {
        yield return new WaitForSeconds(waitTime);

        this.txtSaving.SetActive(false);
    }

    // アプリ終了時処理（ゲーム時間の日時を保存）
    private bool isSavedBeforeQuit = false;

    // アプリケーション終了時に呼ばれます
    void OnApplicationQuit()
    {
        // アプリケーション終了時に一度だけ保存
        if (this.isSavedBeforeQuit == false)
        {
            // Performs the same exit-time save as the ApplicationQuit branch in Update, for quits
            // that don't go through NowActionMode.
            var myProgramInf = this.myDBManager.SelectEStatus();

            if (myProgramInf == null || myProgramInf.StoryNo == 0)
            {
                Application.Quit();
                return;
            }

            if (CommonManager.myRealTime.Year != System.DateTime.MinValue.Year)
            {
                var workStr = CommonManager.myRealTime.AddSeconds(Time.realtimeSinceStartup).ToString("yyyy-MM-dd-HH-mm-ss");
                PlayerPrefs.SetString(CommonFunction.C_SaveKey_OutDt, workStr);
            }

            Debug.Log("Saved");

            PlayerPrefs.Save();
            Application.Quit();
        }
    }
}

/// <summary>
/// DBのメンテを行う
/// </summary>
public class DBChecker
{
    /// <summary>
    /// Declares the expected schema. Each header is a table and each detail a column, with type
    /// code 0 INTEGER, 1 TEXT or 2 REAL, and the details passed true make up the primary key. A
    /// column added here is added to existing databases by Execute on the next launch.
    /// </summary>
    private static List<DBDefineHdr> GetDefineList()
    {
        var defList = new List<DBDefineHdr>();

        var hdrEStatus = new DBDefineHdr("ESTATUS");
        hdrEStatus.CreateAddDtl("StatusCd", 0, "ステータスコード", true);
        hdrEStatus.CreateAddDtl("Money", 0, "所持金");
        hdrEStatus.CreateAddDtl("Apple", 0, "魔法のリンゴ");
        hdrEStatus.CreateAddDtl("MaxFloorNo", 0, "最大階層NO");
        hdrEStatus.CreateAddDtl("NowFloorNo", 0, "現在階層NO");
        hdrEStatus.CreateAddDtl("StoryNo", 0, "ストーリーNO");
        hdrEStatus.CreateAddDtl("CharaName", 1, "キャラクター名");
        hdrEStatus.CreateAddDtl("BgmVolume", 2, "BGM音量");
        hdrEStatus.CreateAddDtl("SeVolume", 2, "SE音量");
        hdrEStatus.CreateAddDtl("IsSkipAd", 0, "広告カットフラグ");
        hdrEStatus.CreateAddDtl("KasekiKbn", 0, "歌石解放区分");
        hdrEStatus.CreateAddDtl("SalesKbn", 0, "露店販売枠解放区分");
        hdrEStatus.CreateAddDtl("IsCleared", 0, "クリア済区分");
        defList.Add(hdrEStatus);

        var hdrEAccept = new DBDefineHdr("EACCEPT");
        hdrEAccept.CreateAddDtl("AcceptCd", 0, "アクセプトコード", true);
        hdrEAccept.CreateAddDtl("AcceptNo", 0, "規約NO");
        defList.Add(hdrEAccept);

        var hdrEChara = new DBDefineHdr("ECHARA");
        hdrEChara.CreateAddDtl("CharaCd", 0, "キャラクターコード", true);
        hdrEChara.CreateAddDtl("Level", 0, "レベル");
        hdrEChara.CreateAddDtl("Atk", 0, "攻撃力");
        hdrEChara.CreateAddDtl("Spd", 0, "スピード");
        hdrEChara.CreateAddDtl("Rate", 0, "合成成功率");
        hdrEChara.CreateAddDtl("Exp", 0, "経験値");
        hdrEChara.CreateAddDtl("TenseiCnt", 0, "転生回数");
        defList.Add(hdrEChara);

        var hdrEItem = new DBDefineHdr("EITEM");
        hdrEItem.CreateAddDtl("ItemCd", 0, "アイテムコード", true);
        // EITEM has a two-column key, which produces PRIMARY KEY(ItemCd,SeqNo).
        hdrEItem.CreateAddDtl("SeqNo", 0, "アイテム連番", true);
        hdrEItem.CreateAddDtl("RareKbn", 0, "レア区分");
        hdrEItem.CreateAddDtl("AbilityKbn1", 0, "性能区分1");
        hdrEItem.CreateAddDtl("Ability1", 0, "性能1");
        hdrEItem.CreateAddDtl("AbilityKbn2", 0, "性能区分2");
        hdrEItem.CreateAddDtl("Ability2", 0, "性能2");
        hdrEItem.CreateAddDtl("AbilityKbn3", 0, "性能区分3");
        hdrEItem.CreateAddDtl("Ability3", 0, "性能3");
        hdrEItem.CreateAddDtl("SaleKbn", 0, "販売区分");
        hdrEItem.CreateAddDtl("KasekiKbn", 0, "歌石区分");
        hdrEItem.CreateAddDtl("GetDateTime", 0, "入手年月日時分秒");
        defList.Add(hdrEItem);

        var hdrEItemHistory = new DBDefineHdr("EITEM_HISTORY");
        hdrEItemHistory.CreateAddDtl("ItemCd", 0, "アイテムコード", true);
        defList.Add(hdrEItemHistory);

        var hdrSenario = new DBDefineHdr("ESENARIO");
        hdrSenario.CreateAddDtl("SenarioCd", 0, "シナリオコード", true);
        defList.Add(hdrSenario);

        var hdrEQuest = new DBDefineHdr("EQUEST");
        hdrEQuest.CreateAddDtl("QuestCd", 0, "クエストコード", true);
        defList.Add(hdrEQuest);

        return defList;
    }

    public static void Execute(EasySQLiteManager myManager)
    {
        var defList = GetDefineList();

        // テーブル情報の取得
        var tblLst = myManager.ExecuteSelectString("select tbl_name from sqlite_master where type='table'");

        foreach (DBDefineHdr hdr in defList)
        {
            if (IsExist(tblLst, hdr.TableName) == false)
            {
                // テーブル作成処理
                var sb = new System.Text.StringBuilder();
                sb.AppendLine(" CREATE TABLE [" + hdr.TableName + "] (");

                foreach (var dtl in hdr.Dtls)
                {
                    // Each column line ends with a comma and an SQL -- comment, so the PRIMARY KEY
                    // line closes the column list.
                    sb.AppendLine("     [" + dtl.ColumnName + "] " + dtl.ColumnType + ", --" + dtl.Comment);
                }

                sb.AppendLine("     PRIMARY KEY(" + hdr.GetPkValues() + ")");
                sb.AppendLine(" );");

                myManager.ExecuteNonQuery(sb.ToString());
                Debug.Log("■Insert Table : " + hdr.TableName);
            }

            // This also runs for a table just created, where every column is found and nothing
            // gets altered.
            var colLst = GetColumnList(myManager, hdr.TableName);

            foreach (var dtl in hdr.Dtls)
            {
                if (IsExist(colLst, dtl.ColumnName) == false)
                {
                    // Column作成
                    myManager.ExecuteNonQuery("alter table " + hdr.TableName + " add column " + dtl.ColumnName + " " + dtl.ColumnType + ";");

                    // Existing rows get NULL in a newly added column; numeric columns are then set
                    // to 0, while TEXT columns stay NULL.
                    if (dtl.ColumnType == "INTEGER" || dtl.ColumnType == "REAL")
                    {
                        // null回避
                        myManager.ExecuteNonQuery("update " + hdr.TableName + " set " + dtl.ColumnName + " = 0 where " + dtl.ColumnName + " is null;");
                    }

                    Debug.Log("■Insert Column : " + hdr.TableName + "/" + dtl.ColumnName);
                }

                colLst.Remove(dtl.ColumnName);
            }

            tblLst.Remove(hdr.TableName);
        }
    }

    /// <summary>
    /// Drops every table listed in sqlite_master, including ones outside the declared schema;
    /// InitializeData calls it before Execute recreates the tables.
    /// </summary>
    public static void DeleteAll(EasySQLiteManager myManager)
    {
        // テーブル情報の取得
        var tblLst = myManager.ExecuteSelectString("select tbl_name from sqlite_master where type='table'");

        if (tblLst == null || tblLst.Count == 0) return;

        foreach (var tblCd in tblLst)
        {
            myManager.ExecuteNonQuery(" drop table " + tblCd + ";");
        }
    }

    /// <summary>
    /// 存在チェック
    /// </summary>
    /// <param name="strList"></param>
    /// <param name="val"></param>
    /// <returns></returns>
    private static bool IsExist(List<string> strList, string val)
    {
        // A null or empty list counts as not found; the comparison is exact and case-sensitive, so
        // a name differing only in case counts as missing.
        if (strList == null || strList.Count == 0) return false;

        foreach (var str in strList)
        {
            if (str.Equals(val)) return true;
        }

        return false;
    }

    /// <summary>
    /// 指定したテーブルのカラムの情報を取得
    /// </summary>
    private static List<string> GetColumnList(EasySQLiteManager myManager, string tblName)
    {
        var lst = myManager.Select<PragmaInfo>("PRAGMA table_info(" + tblName + ")");
        var columnNames = new List<string>();

        if (lst == null || lst.Count == 0) return columnNames;

        foreach (var column in lst)
        {
            columnNames.Add(column.name);
        }

        return columnNames;
    }

    #region クラス
    private class DBDefineHdr
    {
        public DBDefineHdr(string tblName)
        {
            this.TableName = tblName;
            this.Dtls = new List<DBDefineDtl>();
        }
        public string TableName { get; set; }
        public List<DBDefineDtl> Dtls { get; set; }
        public void CreateAddDtl(string colName, int colType, string colComment)
        {
            // The three-argument overload marks the column as not part of the key.
            CreateAddDtl(colName, colType, colComment, false);
        }
        public void CreateAddDtl(string colName, int colType, string colComment, bool isPk)
        {
            // A colType other than 0, 1 or 2 leaves ColumnType null.
            var dtl = new DBDefineDtl();
            dtl.ColumnName = colName;

            // 0:INTEGER, 1:TEXT, 2:REAL
            if (colType == 0) dtl.ColumnType = "INTEGER";
            if (colType == 1) dtl.ColumnType = "TEXT";
            if (colType == 2) dtl.ColumnType = "REAL";

            dtl.Comment = colComment;
            dtl.PK = isPk;
            this.Dtls.Add(dtl);
        }
        /// <summary>
        /// Joins the names of the key columns in declaration order with commas, so ItemCd and SeqNo
        /// give "ItemCd,SeqNo"; a table with no key column gives an empty string.
        /// </summary>
        public string GetPkValues()
        {
            var sb = new System.Text.StringBuilder();

            for (int loop = 0; loop < this.Dtls.Count; loop++)
            {
                var dtl = this.Dtls[loop];
                if (dtl.PK)
                {
                    if (!string.IsNullOrEmpty(sb.ToString())) sb.Append(",");
                    sb.Append(this.Dtls[loop].ColumnName);
                }
            }

            return sb.ToString();
        }
    }
    private class DBDefineDtl
    {
        public string ColumnName { get; set; }
        public string ColumnType { get; set; }
        public string Comment { get; set; }
        public bool PK { get; set; }
    }

    private class PragmaInfo
    {
        public string name { get; set; }
        public string type { get; set; }
        public string cid { get; set; }
        public string notnull { get; set; }
        public string dflt_value { get; set; }
        public string pk { get; set; }
    }
    #endregion
}
