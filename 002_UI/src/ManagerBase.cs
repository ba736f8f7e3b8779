using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using static CommonFunction;

/// <summary>
/// シーンごとに使用する処理を集約したマネージャーの親クラス
/// </summary>
public class ManagerBase : MonoBehaviour
{
    // 共通マネージャー
    protected CommonManager myCommonManager;
    // BGMマネージャー
    protected BgmManager myBgmManager;
    // SEマネージャー
    protected EffectManager myEffectManager;
    // DBマネージャー
    protected DBManager myDBManager;
    // 更新中フラグ
    protected bool isUpdating = false;
    // フェードアウト中フラグ
    private bool isFeedOuting = false;
    // フェードアウトタイマー
    private float myTimer_FeedOut = 0f;

    #region 共通

    /// <summary>
    /// オブジェクトのロード時
    /// </summary>
    protected void AwakeBase()
    {
        // 共通を読み込んでいなければ、そのシーンを読み込んでリターン
        if (!CommonFunction.IsSceneLoaded(CommonFunction.C_SceneName_Common))
        {
            // 共通シーンをロード
            StartCoroutine(CommonFunction.LoadScene(CommonFunction.C_SceneName_Common));
            return;
        }
    }

    /// <summary>
    /// 生成時
    /// </summary>
    protected void StartBase()
    {
        // WebGLはBGM再生しない
#if !UNITY_WEBGL
        // BGMマネージャーの取得
        myBgmManager = BgmManager.GetInstance();
#endif
        // EffectManagerの取得
        myEffectManager = EffectManager.GetInstance();
        // DBManagerの取得
        myDBManager = DBManager.GetInstance();

        // 更新中フラグ
        isUpdating = false;
    }

    #endregion

    #region 画面ロード

    /// <summary>
    /// 読込前処理
    /// </summary>
    public void BeginLoad()
    {
        // 共通マネージャーの取得
        if (myCommonManager == null)
        {
            myCommonManager = CommonManager.GetInstance();
        }
        // myCommonManagerがnullならリターン
        if (myCommonManager == null)
        {
            return;
        }

        // 非表示なら表示
        if (myCommonManager.loadingObjects != null && !myCommonManager.loadingObjects.activeSelf)
        {
            myCommonManager.loadingObjects.SetActive(true);
        }
    }

    /// <summary>
    /// 読込終了時処理
    /// </summary>
    public void EndLoad()
    {
        // 共通マネージャーの取得
        if (myCommonManager == null)
        {
            myCommonManager = CommonManager.GetInstance();
        }
        // myCommonManagerがnullならリターン
        if (myCommonManager == null)
        {
            return;
        }

        // 表示中なら非表示
        if (myCommonManager.loadingObjects != null && myCommonManager.loadingObjects.activeSelf)
        {
            myCommonManager.loadingObjects.SetActive(false);
        }
    }
    #endregion

    #region BGM/効果音再生処理

    /// <summary>
    /// BGM 再生（ループのみ）
    /// </summary>
    /// <param name="bgmNo">BGMナンバー</param>
    protected void PlayBGM(BgmNo bgmNo)
    {
        // WebGLはBGM再生しない
#if UNITY_WEBGL
        return;
#endif
        // BGMマネージャーの取得
        if (myBgmManager == null)
        {
            myBgmManager = BgmManager.GetInstance();
        }
        // myBgmManagerがnullならリターン
        if (myBgmManager == null)
        {
            return;
        }

        myBgmManager.Play(bgmNo);
    }

    /// <summary>
    /// エフェクト 再生
    /// </summary>
    /// <param name="seNo">エフェクトナンバー</param>
    protected void PlaySE(EffectNo seNo)
    {
        // EffectManagerの取得
        if (myEffectManager == null)
        {
            myEffectManager = EffectManager.GetInstance();
        }
        // myEffectManagerがnullならリターン
        if (myEffectManager == null)
        {
            return;
        }

        myEffectManager.Play(seNo, -1);
    }

    /// <summary>
    /// エフェクト 再生
    /// </summary>
    /// <param name="seNo">エフェクトナンバー</param>
    /// <param name="channelNo">チャンネル番号</param>
    protected void PlaySE(EffectNo seNo, int channelNo)
    {
        // EffectManagerの取得
        if (myEffectManager == null)
        {
            myEffectManager = EffectManager.GetInstance();
        }
        // myEffectManagerがnullならリターン
        if (myEffectManager == null)
        {
            return;
        }

        myEffectManager.Play(seNo, channelNo);
    }

    #endregion

    #region シーン遷移

    /// <summary>
    /// シーン遷移
    /// </summary>
    /// <param name="nowSceneName">遷移元シーン</param>
    /// <param name="nextSceneName">遷移先シーン</param>
    protected void ChangeScene(string nowSceneName, string nextSceneName)
    {
        // 共通マネージャーの取得
        if (myCommonManager == null)
        {
            myCommonManager = CommonManager.GetInstance();
        }
        // myCommonManagerがnullならリターン
        if (myCommonManager == null)
        {
            return;
        }

        // フェードアウト処理を挟んでからシーン遷移する場合

        myCommonManager.SetBloomIntensity(0f);
        myCommonManager.SetBloomEnabled(true);
        isFeedOuting = true;
        StartCoroutine(ChangeSceneRoutine(0.5f, nowSceneName, nextSceneName));
    }

    /// <summary>
    /// 時間差でシーン遷移
    /// </summary>
    /// <param name="waitTime">時間差</param>
    /// <param name="nowSceneName">遷移元シーン</param>
    /// <param name="nextSceneName">遷移先シーン</param>
    /// <returns></returns>
    IEnumerator ChangeSceneRoutine(float waitTime, string nowSceneName, string nextSceneName)
    {
        yield return new WaitForSeconds(waitTime);

        myCommonManager.ChangeSceneMain(nowSceneName, nextSceneName);
        myCommonManager.SetBloomEnabled(false);
    }

    /// <summary>
    /// 更新処理
    /// </summary>
    protected void UpdateBase()
    {
        // フェードアウト処理
        DoFeedOut();
    }

    #endregion

    #region エフェクト

    /// <summary>
    /// フェードアウト
    /// </summary>
    private void DoFeedOut()
    {
        if (!isFeedOuting) return;

        // 時間計測
        myTimer_FeedOut += Time.deltaTime;
        float tmp = myTimer_FeedOut * -3f / 0.5f;
        if (tmp <= -3f)
        {
            tmp = -3f;
        }
        myCommonManager.SetBloomIntensity(tmp);

        // 光量最終値になったら、
        if (tmp <= -3f)
        {
            // フェードアウト中断
            isFeedOuting = false;
        }
    }

    #endregion

    #region DB更新

    /// <summary>
    /// 新規・更新
    /// </summary>
    /// <param name="updData">PlayerPrefabで更新するデータ</param>
    protected void UpdateData(object updData)
    {
        StartCoroutine(UpdateDataRoutine(updData));
    }

    /// <summary>
    /// 時間差で新規・更新
    /// </summary>
    /// <param name="updData">PlayerPrefabで更新するデータ</param>
    IEnumerator UpdateDataRoutine(object updData)
    {
        // 1回分くらいの処理は確保
        yield return new WaitForSeconds(0.01f);
        // 更新中なら待機
        while (isUpdating)
        {
            yield return null;
        }
        // 更新中に
        isUpdating = true;
        // 更新処理
        myDBManager.UpdateRecord(updData);
        // :更新終了
        isUpdating = false;
    }
    
    /// <summary>
    /// ITEMテーブル新規or更新　（自動でitem_history更新も行います）
    /// </summary>
    /// <param name="updData">ITEMのデータ</param>
    protected void UpdateData_EITEM(EITEM updData)
    {
        UpdateData_EITEM(updData, 1);
    }

    /// <summary>
    /// ITEMテーブル新規or更新 個数指定　（自動でitem_history更新も行います）
    /// </summary>
    /// <param name="updData">ITEMのデータ</param>
    /// <param name="recCnt">取得個数</param>
    protected void UpdateData_EITEM(EITEM updData, int recCnt)
    {
        StartCoroutine(UpdateDataRoutine_EITEM(updData, recCnt));
    }

    /// <summary>
    /// 時間差でITEMテーブル新規or更新
    /// </summary>
    /// <param name="updData">ITEMのデータ</param>
    /// <param name="recCnt">取得個数</param>
    /// <returns></returns>
    IEnumerator UpdateDataRoutine_EITEM(EITEM updData, int recCnt)
    {
        // 1回分くらいの処理は確保
        yield return new WaitForSeconds(0.01f);
        // 更新中なら待機
        while (isUpdating)
        {
            yield return null;
        }
        // 更新中に
        isUpdating = true;

        // 新規登録は、未登録シーケンスの取得
        if (updData.SeqNo <= 0)
        {
            // 未保存の連続番号を取得
            int seqNo = CommonFunction.GetNewSeqNo(myDBManager, updData.ItemCd);
            yield return null;

            // 取得件数分のデータを作成
            List<EITEM> updList = new List<EITEM>();

            for (int i = 0; i < recCnt; i++)
            {
                EITEM newData = new EITEM();
                newData.ItemCd = updData.ItemCd;
                newData.SeqNo = seqNo + i;
                newData.RareKbn = updData.RareKbn;
                newData.Ability1 = updData.Ability1;
                newData.Ability2 = updData.Ability2;
                newData.Ability3 = updData.Ability3;
                newData.AbilityKbn1 = updData.AbilityKbn1;
                newData.AbilityKbn2 = updData.AbilityKbn2;
                newData.AbilityKbn3 = updData.AbilityKbn3;
                newData.SaleKbn = updData.SaleKbn;
                newData.KasekiKbn = updData.KasekiKbn;

                newData.GetDateTime = CommonFunction.ToLong(System.DateTime.Now.ToString("yyyyMMddHHmmss"));

                updList.Add(newData);
            }

            // リストを一括更新
            myDBManager.InsertAll(updList);

            // item_historyも新規Insertまたは件数更新
            EITEM_HISTORY itemHistory = new EITEM_HISTORY();
            itemHistory.ItemCd = updData.ItemCd;
            myDBManager.UpdateRecord(itemHistory);
        }
        // 更新登録
        else
        {
            // 更新処理
            myDBManager.UpdateRecord(updData);
        }

        // :更新終了
        isUpdating = false;
    }
    #endregion

}
