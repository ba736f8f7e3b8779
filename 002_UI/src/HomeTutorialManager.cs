/*
 * Drives the home screen's help overlay, made of a topic menu, a beginner window and paged help
 * windows built from prefab arrays. ShowMenu(kind, manager) is the entry point: it stores the
 * calling HomeManager, destroys any previous pages through Initialize and sets
 * CommonManager.IsBusy. It then shows the beginner window or the topic menu, or instantiates a
 * topic's prefabs under objContentsParent as pages. SetPage keeps one page visible at a time, and
 * the prev/next handlers step pageNo through it. Closing a help window goes back to the topic
 * menu, or to HomeManager.CloseHelpMenu during first play or tutorial. Viewing help outside those
 * modes increments a PlayerPrefs counter.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using static CommonFunction;

/// <summary>
/// ホーム画面のチュートリアルマネージャー
/// </summary>
public class HomeTutorialManager : ManagerBase
{
    // 自身を呼び出したマネージャー
    private HomeManager myHomeManager;

    // ヘルプ画面一覧
    private List<GameObject> cList;

    // ページ番号
    private int pageNo;

    // メニューオブジェクト
    public GameObject objMenu;

    // 初めに表示するウィンドウ
    public GameObject objWindow_Hajimeni;

    // ヘルプ ウィンドウ
    public GameObject objWindow_Help;

    // ホーム画面のオブジェクト
    public GameObject[] objContents_Home;
    // あたしの家のオブジェクト
    public GameObject[] objContents_MyHome;
    // バンじいの家（冒険）のオブジェクト
    public GameObject[] objContents_Quest;
    // アイテムモールのオブジェクト
    public GameObject[] objContents_Shop;
    // ろてんのオブジェクト
    public GameObject[] objContents_Roten;
    // としょかんのオブジェクト
    public GameObject[] objContents_Library;
    // その他のオブジェクト
    public GameObject[] objContents_Other;

    // ヘルプ画面の親オブジェクト
    public GameObject objContentsParent;

    /// <summary>
    /// Made non-interactable by SetPage while page 1 is shown.
    /// </summary>
    public Button btnPrev;
    
    /// <summary>
    /// Made non-interactable by SetPage while the last page is shown.
    /// </summary>
    public Button btnNext;

    /// <summary>
    /// Receives the topic title passed to ShowHelp.
    /// </summary>
    public Text txtTitle;

    /// <summary>
    /// Shows "current/total", for example "2/5", as written by SetPage.
    /// </summary>
    public Text txtPageNum;

    /// <summary>
    /// オブジェクトのロード時処理
    /// </summary>
    void Awake()
    {
        // 親クラスのAwake
        AwakeBase();
    }

    /// <summary>
    /// 生成時処理
    /// </summary>
    void Start()
    {
        // 親クラスのStart
        StartBase();
    }

    /// <summary>
    /// 初期化
    /// </summary>
    private void Initialize()
    {
        // メニューを非表示
        objMenu.SetActive(false);
        // 初学者向け説明を非表示
        objWindow_Hajimeni.SetActive(false);
        // ヘルプのオブジェクトの破棄
        if (cList != null && cList.Count > 0)
        {
            // Unparents the pages first, because Unity's Destroy only takes effect at the end of
            // the frame and the old pages would otherwise still sit under the parent beside newly
            // instantiated ones.
            objContentsParent.transform.DetachChildren();

            for (int i = cList.Count - 1; i >= 0; i--)
            {
                Destroy(cList[i]);
            }
            // Setting the list to null makes SetPage ignore paging calls until ShowHelp builds a
            // new list.
            cList = null;
            // Frees assets no longer referenced by the destroyed page instances.
            Resources.UnloadUnusedAssets();

        }
        // Zero marks that no page is shown; SetPage sets 1 or higher once a help topic opens.
        pageNo = 0;
    }

    /// <summary>
    /// ヘルプメニューの表示
    /// </summary>
    /// <param name="showKbn">メニュー種別</param>
    /// <param name="useHomeManager">呼元自クラス</param>
    public void ShowMenu(CommonFunction.HelpKbn showKbn, HomeManager useHomeManager)
    {
        // 自身を呼び出したマネージャー
        myHomeManager = useHomeManager;
        // 初期化
        Initialize();

        // 操作禁止
        CommonManager.IsBusy = true;

        // Every branch runs after Initialize, so the menu and beginner window start hidden and
        // only the chosen view becomes visible.
        switch (showKbn)
        {
            // The beginner window gets a sound and a shake-scale animation before it is activated.
            case CommonFunction.HelpKbn.Hajimeni:
                // 画面上タップ時のサウンド
                PlaySE(CommonFunction.EffectNo.skill, 2);
                // 「せつめいしょ」ボタン押下時のアニメーション
                CommonFunction.DoMotion_ShakeScale(objWindow_Hajimeni, 1f, 1f, 0.5f);

                // 初学者向けのウィンドウ
                objWindow_Hajimeni.SetActive(true);
                break;
            // Menu only reactivates the topic list; no pages are built.
            case CommonFunction.HelpKbn.Menu:
                // ヘルプメニュー
                ShowMenu();
                break;
            // Each topic case passes its own prefab array and title to ShowHelp, which builds the
            // pages.
            case CommonFunction.HelpKbn.Home:
                // ヘルプ メニュー_ホームの表示
                ShowHelp(objContents_Home, "ホーム画面について");
                break;
            case CommonFunction.HelpKbn.MyHome:
                // ヘルプ メニュー_あたしの家の表示
                ShowHelp(objContents_MyHome, "あたしの家について");
                break;
            case CommonFunction.HelpKbn.Quest:
                // ヘルプ メニュー_バンじいの家（冒険）の表示
                ShowHelp(objContents_Quest, "バンじいの家について");
                break;
            case CommonFunction.HelpKbn.Shop:
                // ヘルプ メニュー_アイテムモールの表示
                ShowHelp(objContents_Shop, "アイテムモールについて");
                break;
            case CommonFunction.HelpKbn.Roten:
                // ヘルプ メニュー_ろてんの表示
                ShowHelp(objContents_Roten, "ろてんについて");
                break;
            case CommonFunction.HelpKbn.Library:
                ShowHelp(objContents_Library, "としょかんについて");
                break;
            case CommonFunction.HelpKbn.Other:
                // ヘルプ メニュー_その他の表示
                ShowHelp(objContents_Other, "その他 用語説明やヒント");
                break;
            // Unhandled kinds leave everything hidden by Initialize and change nothing else.
            default:
                break;
        }
    }

    /// <summary>
    /// ヘルプメニューを閉じる
    /// </summary>
    public void CloseMenu()
    {
        // Clears the busy flag that ShowMenu set, then hides this whole help object.
        CommonManager.IsBusy = false;
        this.gameObject.SetActive(false);
    }

    /// <summary>
    /// 初学者向けヘルプの表示
    /// </summary>
    public void OnHelp_HajimeButton_Clicked()
    {
        // ボタン押下音
        PlaySE(CommonFunction.EffectNo.button, 2);

        // The counter under key "K_QUEST_3" only grows when neither first play nor tutorial is
        // active, so guided viewing is not counted.
        if (!CommonManager.isFirstPlaying && !CommonManager.isTutorialing)
        {
            // 初学者向けの「ヘルプ見た度」を保存
            SaveQuestClearState(3);
        }

        // 初学者向けのウィンドウ
        objWindow_Hajimeni.SetActive(true);
    }

    /// <summary>
    /// 初学者向けヘルプを閉じる
    /// </summary>
    public void OnHelp_HajimeButton_Close_Clicked()
    {
        // During first play, closing the beginner window leads straight into the home screen help;
        // otherwise it returns to the topic menu.
        if (CommonManager.isFirstPlaying)
        {
            // ボタン押下音
            PlaySE(CommonFunction.EffectNo.button, 2);

            // ウィンドウクローズ
            objWindow_Hajimeni.SetActive(false);
            // ホーム画面のヘルプ
            ShowMenu(CommonFunction.HelpKbn.Home, myHomeManager);
        }
        else
        {
            // キャンセル音
            PlaySE(CommonFunction.EffectNo.cancel, 2);

            // ウィンドウクローズ
            objWindow_Hajimeni.SetActive(false);
            // ヘルプメニューを表示
            objMenu.SetActive(true);
        }
    }

    /// <summary>
    /// ホーム画面のチュートリアルの表示
    /// </summary>
    public void OnHelp_HomeButton_Clicked()
    {
        // ボタン押下音
        PlaySE(CommonFunction.EffectNo.button, 2);

        // ホーム画面のヘルプ
        ShowMenu(CommonFunction.HelpKbn.Home, myHomeManager);
    }

    /// <summary>
    /// あたしの家のチュートリアルの表示
    /// </summary>
    public void OnHelp_MyHomeButton_Clicked()
    {
        // ボタン押下音
        PlaySE(CommonFunction.EffectNo.button, 2);

        // あたしの家のヘルプ
        ShowMenu(CommonFunction.HelpKbn.MyHome, myHomeManager);
    }

    /// <summary>
    /// バンじいの家（冒険）のチュートリアルの表示
    /// </summary>
    public void OnHelp_QuestButton_Clicked()
    {
        // ボタン押下音
        PlaySE(CommonFunction.EffectNo.button, 2);

        // バンじいの家（冒険）のヘルプ
        ShowMenu(CommonFunction.HelpKbn.Quest, myHomeManager);
    }

    /// <summary>
    /// アイテムモールのチュートリアルの表示
    /// </summary>
    public void OnHelp_ShopButton_Clicked()
    {
        // ボタン押下音
        PlaySE(CommonFunction.EffectNo.button, 2);

        // アイテムモールのヘルプ
        ShowMenu(CommonFunction.HelpKbn.Shop, myHomeManager);
    }

    /// <summary>
    /// ろてんのチュートリアルの表示
    /// </summary>
    public void OnHelp_RotenButton_Clicked()
    {
        // ボタン押下音
        PlaySE(CommonFunction.EffectNo.button, 2);

        // ろてんのヘルプ
        ShowMenu(CommonFunction.HelpKbn.Roten, myHomeManager);
    }

    /// <summary>
    /// としょかんのチュートリアルの表示
    /// </summary>
    public void OnHelp_LibraryButton_Clicked()
    {
        // ボタン押下音
        PlaySE(CommonFunction.EffectNo.button, 2);

        // としょかんのヘルプ
        ShowMenu(CommonFunction.HelpKbn.Library, myHomeManager);
    }

    /// <summary>
    /// その他のチュートリアルの表示
    /// </summary>
    public void OnHelp_OtherButton_Clicked()
    {
        // ボタン押下音
        PlaySE(CommonFunction.EffectNo.button, 2);

        // その他のヘルプ
        ShowMenu(CommonFunction.HelpKbn.Other, myHomeManager);
    }

    /// <summary>
    /// ヘルプメニューの表示
    /// </summary>
    private void ShowMenu()
    {
        // ヘルプメニューを表示
        objMenu.SetActive(true);
    }

    /// <summary>
    /// メニューを閉じる
    /// </summary>
    public void OnMenuCloseButton_Clicked()
    {
        // キャンセル音
        PlaySE(CommonFunction.EffectNo.cancel, 2);
        // Relies on myHomeManager having been stored by an earlier ShowMenu(kind, manager) call.
        myHomeManager.CloseHelpMenu();
    }

    /// <summary>
    /// ヘルプ一覧の表示
    /// </summary>
    /// <param name="objPrefabs">ヘルプ</param>
    /// <param name="title">タイトル</param>
    private void ShowHelp(GameObject[] objPrefabs, string title)
    {
        // A topic with no prefabs hides the menu and returns without showing a help window or
        // counting a view.
        if (objPrefabs == null || objPrefabs.Length == 0)
        {
            objMenu.SetActive(false);
            return;
        }

        // Same rule as the beginner button: only views outside first play and tutorial increment
        // "K_QUEST_3".
        if (!CommonManager.isFirstPlaying && !CommonManager.isTutorialing)
        {
            // ヘルプ見た度を保存
            SaveQuestClearState(3);
        }


        txtTitle.text = title;

        // A fresh list is safe here because Initialize, run by ShowMenu beforehand, destroyed the
        // previous pages.
        cList = new List<GameObject>();

        // ヘルプのオブジェクトの表示
        for (int i = 0; i < objPrefabs.Length; i++)
        {
            // Passing false keeps each prefab's local position and scale under the parent instead
            // of its world position.
            GameObject objChar_tmp = Instantiate(objPrefabs[i], objContentsParent.transform, false);
            cList.Add(objChar_tmp);
        }

        // ページ番号をセットして表示を切り替える
        SetPage(1);

        // In tutorial mode the window slides in after a delay; otherwise it appears at once.
        if (CommonManager.isTutorialing) StartCoroutine(DelayShow());
        else
            objWindow_Help.SetActive(true);
    }

    /// <summary>
    /// Delay before the window appears and again before the movement sound in DelayShow.
    /// </summary>
    readonly static float time_ShowNextChar_HomeTutorial = 0.5f;
    /// <summary>
    /// Duration of the spring movement that slides the help window into place.
    /// </summary>
    readonly static float time_ScaleMove_HomeTutorial = 1f;

    /// <summary>
    /// ヘルプ表示まで待つ処理（その後動かす）
    /// </summary>
    /// <returns></returns>
    IEnumerator DelayShow()
    {
        yield return new WaitForSeconds(time_ShowNextChar_HomeTutorial);

        // Vector3 is a struct, so this keeps the resting position even after the transform is
        // moved.
        var posTmp = new Vector3(objWindow_Help.transform.position.x, objWindow_Help.transform.position.y, objWindow_Help.transform.position.z);
        // Starts the window 100 units to the right so the tween can bring it back to its resting
        // position.
        objWindow_Help.transform.position = new Vector3(posTmp.x + 100, posTmp.y, posTmp.z);
        objWindow_Help.SetActive(true);

        // Springs the window back to the saved position over one second.
        iTween.MoveTo(objWindow_Help, iTween.Hash("position", posTmp, "time", time_ScaleMove_HomeTutorial, "easetype", iTween.EaseType.spring));

        // The sound plays 0.5 s after the tween starts, one second after the coroutine began.
        yield return new WaitForSeconds(time_ShowNextChar_HomeTutorial);

        // 移動音
        PlaySE(CommonFunction.EffectNo.dash, 2);
    }

    /// <summary>
    /// クエストクリアをインクリメントして保存
    /// </summary>
    /// <param name="questCd">クエスト状態</param>
    private void SaveQuestClearState(int questCd)
    {
        string key = "K_QUEST_" + questCd;
        try
        {
            // PlayerPrefs.GetInt returns 0 for a missing key, so the first view stores 1.
            int iTmp = PlayerPrefs.GetInt(key);
            PlayerPrefs.SetInt(key, iTmp + 1);
        }
        catch (System.Exception ex)
        {

            // If reading or writing fails, the counter restarts at 1.
            PlayerPrefs.SetInt(key, 1);
            Debug.Log(ex.Message);
        }
        // Writes the counter to disk at once instead of waiting for the application to quit.
        PlayerPrefs.Save();

    }

    /// <summary>
    /// ヘルプを閉じる
    /// </summary>
    public void OnHelp_HelpCloseButton_Clicked()
    {
        // キャンセル音
        PlaySE(CommonFunction.EffectNo.cancel, 2);

        // ヘルプウィンドウ非表示
        objWindow_Help.SetActive(false);

        // ひとつ前の画面に戻る
        if (CommonManager.isFirstPlaying|| CommonManager.isTutorialing)
        {
            // ヘルプメニューを閉じる
            myHomeManager.CloseHelpMenu();
        }
        else
        {
            // ヘルプメニュー一覧
            objMenu.SetActive(true);
        }

    }

    /// <summary>
    /// ページ変更処理
    /// </summary>
    /// <param name="showPageNo">新たな表示ページ</param>
    private void SetPage(int showPageNo)
    {
        // Paging calls made before pages exist, or after Initialize cleared them, do nothing.
        if (cList == null || cList.Count == 0) return;
        // Pages are numbered from 1; with 3 pages only 1 to 3 pass, so Prev at page 1 asks for 0
        // and is ignored.
        if (showPageNo - 1 < 0 || showPageNo - 1 >= cList.Count)
        {
            return;
        }

        // ページ番号の更新
        txtPageNum.text = showPageNo + "/" + cList.Count;

        // 全ページ非表示
        for (int i = 0; i < cList.Count; i++)
        {
            // Hiding every page before activating the chosen one keeps exactly one page visible.
            cList[i].SetActive(false);
        }

        // 指定ページ表示
        cList[showPageNo - 1].SetActive(true);

        // ボタンの活性/非活性
        btnPrev.interactable = (showPageNo != 1);
        // With a single page, both buttons end up disabled.
        btnNext.interactable = (showPageNo != cList.Count);

        // 現在のページNo記憶
        pageNo = showPageNo;
    }

    /// <summary>
    /// 前ページに移動
    /// </summary>
    public void OnHelp_PrevButton_Clicked()
    {
        // ボタン押下音
        PlaySE(CommonFunction.EffectNo.button, 2);

        // Pressing Prev on page 1 requests page 0, which SetPage rejects, so pageNo stays 1.
        SetPage(pageNo - 1);
    }

    /// <summary>
    /// 次ページに移動
    /// </summary>
    public void OnHelp_NextButton_Clicked()
    {
        // ボタン押下音
        PlaySE(CommonFunction.EffectNo.button, 2);

        // Pressing Next on the last page requests Count + 1, which SetPage rejects.
        SetPage(pageNo + 1);
    }

}
