/*
 * Builds each scene the game loads by name, and tells the player whether a button wired to a
 * handler can be pressed. Register pairs scene names with builder methods. Each builder makes
 * GameObjects and components and lets Inspector fill their empty fields with placeholders. It then
 * sets by hand the links, counts and hierarchy the game code relies on, destroying a filled
 * placeholder first where a field gets something else. Buttons are parented under the windows that
 * hide them, so Unpressable can use activeInHierarchy to tell whether a wired button is showing.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// コードが名前で読み込むシーンの組み立て。項目はInspectorが埋め、コードに必要な分だけここに書く
/// </summary>
public static class Scenes
{
    /// <summary>
    /// シーンが各ボタン（または押せる表示物）につないだハンドラー：「型.メソッド」→ そのボタン
    /// </summary>
    private static readonly Dictionary<string, Func<Component, object>> Wired = new Dictionary<string, Func<Component, object>>
    {
        { "HomeManager.OnItemShop_DescriptionDecideButton_Clicked", c => Home(c).objItemListControls.btnDetail_Decide },
        { "HomeManager.OnItemListWindow_RenkinDecideButton_Clicked", c => Home(c).objItemListControls.btnRenkin_Decide },
        { "HomeManager.OnRoten_FullButton_Clicked", c => Home(c).objItemListControls.btnItemFull },
        { "HomeManager.OnRoten_ItemCancelButton_Clicked", c => Home(c).objItemListControls.btnItemCancel },
        { "HomeManager.OnMyHome_DoTenseiButton_Clicked", c => Home(c).objConfirmControls.btnTensei_Decide },
        { "HomeManager.OnConfirm_ButtonOk_Clicked", c => Home(c).objConfirmControls.btnButtonOk },
        { "HomeManager.OnConfirm_ButtonYes_Clicked", c => Home(c).objConfirmControls.btnButtonYes },
        { "HomeManager.OnConfirm_ButtonNo_Clicked", c => Home(c).objConfirmControls.btnButtonNo },
        { "HomeManager.OnQuest_ReportButton_Clicked", c => Home(c).objQuestControls.btnReport },
        { "HomeManager.OnTalking_Clicked", c => Home(c).objSubWindow_Talk },
        { "HomeManager.EndTalk", c => Home(c).objTalkControls.btnSkip },
        { "HomeManager.OnBattle_DoorButton_Clicked", c => Home(c).objBattleControls.btnDoor },
        { "HomeManager.OnBattle_ChangeFloorButton_Clicked", c => Home(c).objBattleControls.btnFloor },
        { "HomeManager.OnBattle_EscapeButton_Clicked", c => Home(c).objBattleControls.btnEscape },
        { "HomeManager.OnBattle_SkipButton_Clicked", c => Home(c).objBattleControls.btnSkip },
        { "HomeManager.ReadyAds", c => Home(c).objCommonControls.objInfo_Ads },
        { "HomeManager.OnInformation_AutoBattleButton_Clicked", c => Home(c).objCommonControls.objInfo_AutoBattle },
        { "HomeManager.OnInformation_SoldOutButton_Clicked", c => Home(c).objCommonControls.objInfo_SoldOut },
        { "HomeTutorialManager.OnHelp_PrevButton_Clicked", c => ((HomeTutorialManager)c).btnPrev },
        { "HomeTutorialManager.OnHelp_NextButton_Clicked", c => ((HomeTutorialManager)c).btnNext },
        { "HomeItemObject.OnSelectButtonClicked", c => ((HomeItemObject)c).objButton },
        { "HomeItemObject.OnIncreaseButtonClicked", c => ((HomeItemObject)c).objNumChangeArea },
        { "HomeItemObject.OnDecreaseButtonClicked", c => ((HomeItemObject)c).objNumChangeArea },
        { "RotenItemObject.OnMainButtonClicked", c => ((RotenItemObject)c).btnMain },
        { "HomeQuestObject.Select", c => c.gameObject },
    };

    /// <summary>
    /// ハンドラーにつながったボタンが押せなければその名前、押せるかつながっていなければnull
    /// </summary>
    public static string Unpressable(Component component, string method)
    {
        Func<Component, object> wired;
        // The key is the component's runtime type name and the method name, such as
        // HomeItemObject.OnSelectButtonClicked. A method with no entry is always callable.
        if (!Wired.TryGetValue(component.GetType().Name + "." + method, out wired))
        {
            return null;
        }
        // The wired value is either a Selectable, whose own object is checked, or a GameObject.
        var button = wired(component);
        var selectable = button as Selectable;
        var go = selectable != null ? selectable.gameObject : (GameObject)button;
        // Pressable only when the object is active along its whole parent chain and, for a
        // Selectable, interactable. Otherwise the object's name is returned for the message.
        return go.activeInHierarchy && (selectable == null || selectable.interactable) ? null : go.name;
    }

    private static HomeManager Home(Component c)
    {
        // An entry with the HomeManager prefix is only found for a component whose type name is
        // HomeManager, which is when this cast is used.
        return (HomeManager)c;
    }

    public static void Register()
    {
        // Each scene name constant is paired with the method that builds that scene.
        SceneManager.RegisterScene(CommonFunction.C_SceneName_Common, BuildCommon);
        // タイトル画面のコードはこのプロジェクトにないので空のシーン
        SceneManager.RegisterScene(CommonFunction.C_SceneName_Title, () => { });
        SceneManager.RegisterScene(CommonFunction.C_SceneName_Home, BuildHome);
        SceneManager.RegisterScene(CommonFunction.C_SceneName_Ending, BuildEnding);
    }

    /// <summary>
    /// 共通シーン：カメラ、DB、BGM、SE、共通マネージャー（この順にStartが呼ばれる）
    /// </summary>
    private static void BuildCommon()
    {
        // MainCamera is the tag that Camera.main looks up.
        var camera = new GameObject("Main Camera", typeof(Camera));
        camera.tag = "MainCamera";

        // Inspector.Add has already created the two managers that DBManager references, so their
        // file names and refresh settings can be set straight away.
        var db = Inspector.Add<DBManager>(new GameObject("DBManager"));
        db.sqliteStaticManager.dataBaseFileName = "master.db";
        db.sqliteStaticManager.refreshSetting = EasySQLiteManager.EnumRefreshSetting.Always;
        db.sqliteDynamicManager.dataBaseFileName = "save.db";
        db.sqliteDynamicManager.refreshSetting = EasySQLiteManager.EnumRefreshSetting.OnlyNotExist;

        var bgm = new GameObject("BgmManager", typeof(AudioSource));
        Inspector.Add<BgmManager>(bgm);

        var se = new GameObject("EffectManager", typeof(AudioSource));
        // EffectManager is added without Inspector, so its clip array is set by hand with one
        // named clip per slot, se_0 up to se_17.
        var effectManager = se.AddComponent<EffectManager>();
        effectManager.effectFiles = new AudioClip[18];
        for (int i = 0; i < effectManager.effectFiles.Length; i++)
        {
            effectManager.effectFiles[i] = new AudioClip { name = "se_" + i };
        }

        // CommonManager gets an object with a RectTransform, and its fields are filled after the
        // camera, data and sound objects exist.
        Inspector.Add<CommonManager>(new GameObject("CommonManager", typeof(RectTransform)));
    }

    /// <summary>
    /// ホームシーン：HomeManagerの各コントロール群は表示するウィンドウの下に置く
    /// </summary>
    private static void BuildHome()
    {
        var canvas = new GameObject("Canvas", typeof(RectTransform), typeof(Canvas));
        // CameraFinder sits on the Canvas with its fields filled.
        Inspector.Add<CameraFinder>(canvas);

        var homeObject = Inspector.Placeholder("HomeManager", canvas);
        var home = homeObject.AddComponent<HomeManager>();
        // Each public objSubWindow_ field gets a child of HomeManager named after the field. These
        // windows must exist before the groups below use them as owners.
        foreach (var field in typeof(HomeManager).GetFields())
        {
            if (field.Name.StartsWith("objSubWindow_"))
            {
                field.SetValue(home, Inspector.Placeholder(field.Name, homeObject));
            }
        }

        // Each Group call fills a control group with its window as owner, so the group's objects
        // become children of that window and are hidden with it. Common and help controls sit
        // directly under HomeManager.
        home.objCommonControls = Group<HomeManager.CommonControls>(homeObject);
        home.objMyHomeControls = Group<HomeManager.MyHomeControls>(home.objSubWindow_MyHome);
        home.objRotenControls = Group<HomeManager.RotenControls>(home.objSubWindow_Roten);
        home.objItemListControls = Group<HomeManager.ItemListControls>(home.objSubWindow_ItemList);
        home.objBattleControls = Group<HomeManager.BattleControls>(home.objSubWindow_Battle);
        home.objQuestControls = Group<HomeManager.QuestControls>(home.objSubWindow_VanJii);
        home.objOptionControls = Group<HomeManager.OptionControls>(home.objSubWindow_Option);
        home.objTalkControls = Group<HomeManager.TalkControls>(home.objSubWindow_Talk);
        home.objHelpControls = Group<HomeManager.HelpControls>(homeObject);
        home.objConfirmControls = new HomeManager.ConfirmControls();
        // objMain is made first, so Fill skips it and puts the other confirm objects under it.
        home.objConfirmControls.objMain = Inspector.Placeholder("objMain", homeObject);
        Inspector.Fill(home.objConfirmControls, home.objConfirmControls.objMain);
        var confirm = home.objConfirmControls;
        // Each confirm button moves under its own panel, so Unpressable reports it while that
        // panel is hidden.
        Parent(confirm.btnButtonYes, confirm.objButtonYes);
        Parent(confirm.btnButtonNo, confirm.objButtonNo);
        Parent(confirm.btnButtonOk, confirm.objButtonOk);
        Parent(confirm.btnTensei_Decide, confirm.objTenseiWindow);
        // Fill runs last for HomeManager itself, so the windows and groups set above are kept and
        // only fields that are still empty get placeholders.
        Inspector.Fill(home, homeObject);

        // ちびキャラ：会話と戦闘で使うキャラ
        int[] charaCds = { 1, 3, 4, 7, 11, 12, 16 };
        // One manager per character code, each on its own child object with an Animator added.
        home.chibiCharas = new HomeChibiCharaManager[charaCds.Length];
        for (int i = 0; i < charaCds.Length; i++)
        {
            var chibi = Inspector.Placeholder("chibiChara_" + charaCds[i], homeObject);
            var manager = chibi.AddComponent<HomeChibiCharaManager>();
            manager.CharaCd = charaCds[i];
            manager.CharacterAnimator = chibi.AddComponent<Animator>();
            home.chibiCharas[i] = manager;
        }

        // The battle objects are rearranged only after objBattleControls has been filled.
        BuildBattle(home.objBattleControls, home.objSubWindow_Battle);

        var myHome = home.objMyHomeControls;
        myHome.objKasekis = Array<KasekiItemObject>("objKasekis", home.objSubWindow_MyHome, 5);
        for (int i = 0; i < myHome.objKasekis.Length; i++)
        {
            // 1 << i gives each of the five objects its own bit: 1, 2, 4, 8 and 16.
            myHome.objKasekis[i].KasekiKbn = 1 << i;
        }

        var roten = home.objRotenControls;
        roten.objItems = Array<RotenItemObject>("objItems", home.objSubWindow_Roten, 6);
        for (int i = 0; i < roten.objItems.Length; i++)
        {
            // The same bit pattern for the six sale items: 1 up to 32.
            roten.objItems[i].SaleKbn = 1 << i;
        }
        // Customers and quest items are components on children named objCustomers_0, objItems_0
        // and so on; talk positions and hides are bare children.
        roten.objCustomers = Array<RotenCustomerObject>("objCustomers", home.objSubWindow_Roten, 3);

        home.objQuestControls.objItems = Array<HomeQuestObject>("objItems", home.objSubWindow_VanJii, 4);

        var talk = home.objTalkControls;
        talk.objCharaPos = Objects("objCharaPos", home.objSubWindow_Talk, 5);
        // The hide objects are children of HomeManager, not of the talk window.
        talk.objHides = Objects("objHides", homeObject, 2);

        // アイテム一覧の行とヘルプはプレハブ
        var list = home.objItemListControls;
        // The placeholder that Fill made for objPrefab is destroyed before the prefab replaces it,
        // so no stray child stays in the scene.
        UnityEngine.Object.DestroyImmediate(list.objPrefab);
        list.objPrefab = Prefab<HomeItemObject>("HomeItemObject");

        var help = home.objHelpControls;
        UnityEngine.Object.DestroyImmediate(help.objPrefab);
        help.objPrefab = Prefab<HomeTutorialManager>("HomeTutorialManager");
        // Inspector.Add inside Prefab has already filled this HomeTutorialManager, so its help
        // window and buttons exist.
        var tutorial = help.objPrefab.GetComponent<HomeTutorialManager>();
        Parent(tutorial.btnPrev, tutorial.objWindow_Help);
        Parent(tutorial.btnNext, tutorial.objWindow_Help);
        // Each public objContents_ field gets an array of pages: two for objContents_Home and one
        // for the others. Each page is a parentless placeholder passed to Engine.MakeAsset, like
        // the prefabs.
        foreach (var field in typeof(HomeTutorialManager).GetFields())
        {
            if (field.Name.StartsWith("objContents_"))
            {
                int pages = field.Name == "objContents_Home" ? 2 : 1;
                var contents = new GameObject[pages];
                for (int i = 0; i < pages; i++)
                {
                    contents[i] = Inspector.Placeholder(field.Name + "_page" + (i + 1), null);
                    Engine.MakeAsset(contents[i]);
                }
                field.SetValue(tutorial, contents);
            }
        }

        // The tap manager's myHomeManager is set directly, and none of its other fields are
        // filled.
        var tap = new GameObject("HomeItemListTapManager").AddComponent<HomeItemListTapManager>();
        tap.myHomeManager = home;
        Inspector.Add<HomeNguiMotionManager>(new GameObject("HomeNguiMotionManager"));
        // HomePurchaserManager is added without Inspector, so its fields keep the values its class
        // gives them.
        new GameObject("HomePurchaserManager", typeof(HomePurchaserManager));
    }

    /// <summary>
    /// 戦闘：モンスターの階層、ダメージ表示の予備、攻撃アニメの終了イベントの受け手
    /// </summary>
    private static void BuildBattle(HomeManager.BattleControls battle, GameObject window)
    {
        // Fill created objMonster, objMonster_PivotParent and imgMonster as separate placeholders.
        // Here they are nested as objMonster, then the pivot, then the image.
        var item = battle.objMonster.AddComponent<BattleMonsterItem>();
        battle.objMonster_PivotParent.transform.SetParent(battle.objMonster.transform, false);
        battle.imgMonster.transform.SetParent(battle.objMonster_PivotParent.transform, false);
        item.imgMonster = battle.imgMonster;
        item.objPivotParent = battle.objMonster_PivotParent;
        // The object Fill made for objMonsterItem is destroyed, and the item on objMonster takes
        // its place.
        UnityEngine.Object.DestroyImmediate(battle.objMonsterItem.gameObject);
        battle.objMonsterItem = item;

        battle.animeChara.gameObject.AddComponent<HomeBattleCharacterManager>();

        battle.objDamages = new BattleDamagePopupper[5];
        for (int i = 0; i < battle.objDamages.Length; i++)
        {
            // Five popups, each named objDamages_i under the battle window, with objParent under
            // the popup and the damage Text under objParent.
            var popupObject = Inspector.Placeholder("objDamages_" + i, window);
            var popup = popupObject.AddComponent<BattleDamagePopupper>();
            popup.objParent = Inspector.Placeholder("objParent", popupObject);
            popup.txtDamage = Inspector.Placeholder("txtDamage", popup.objParent).AddComponent<Text>();
            popup.txtDamage.gameObject.AddComponent<TextGradiention>();
            popup.txtDamage.gameObject.AddComponent<Outline>();
            // The Fill that follows keeps the parent and text set above and makes only the popup's
            // other empty fields.
            Inspector.Fill(popup, popupObject);
            battle.objDamages[i] = popup;
        }
    }

    /// <summary>
    /// エンディングシーン：スタッフロールの始点と終点、最後と確認のパネル、キャラクター、フォント
    /// </summary>
    private static void BuildEnding()
    {
        var canvas = new GameObject("Canvas", typeof(RectTransform), typeof(Canvas));
        var ending = Inspector.Add<EndingManager>(canvas);
        // The roll start is placed 10 units below the canvas origin and the end 10 units above it,
        // in local space.
        ending.objRollStaPos.transform.localPosition = new Vector3(0f, -10f, 0f);
        ending.objRollEndPos.transform.localPosition = new Vector3(0f, 10f, 0f);
        // Two character objects are made as direct children of the Canvas.
        ending.objCharacters = Objects("objCharacters", canvas, 2);
    }

    /// <summary>
    /// ボタンを、それを隠すウィンドウの下に置く
    /// </summary>
    private static void Parent(Component button, GameObject window)
    {
        // With worldPositionStays false, the button keeps its local position, rotation and scale
        // under the new parent.
        button.transform.SetParent(window.transform, false);
    }

    private static T Group<T>(GameObject owner) where T : new()
    {
        // T needs a parameterless constructor; its empty fields are filled with owner as the
        // parent for new objects.
        var group = new T();
        Inspector.Fill(group, owner);
        return group;
    }

    private static T[] Array<T>(string name, GameObject parent, int count) where T : Component
    {
        var items = new T[count];
        for (int i = 0; i < count; i++)
        {
            // Children are named name_0, name_1 and so on, and each gets a T with its fields
            // filled.
            var go = Inspector.Placeholder(name + "_" + i, parent);
            items[i] = Inspector.Add<T>(go);
        }
        return items;
    }

    private static GameObject[] Objects(string name, GameObject parent, int count)
    {
        var items = new GameObject[count];
        for (int i = 0; i < count; i++)
        {
            items[i] = Inspector.Placeholder(name + "_" + i, parent);
        }
        return items;
    }

    private static GameObject Prefab<T>(string name) where T : Component
    {
        // With no parent, the prefab is created at the root, filled, and then passed to
        // Engine.MakeAsset.
        var go = Inspector.Placeholder(name, null);
        Inspector.Add<T>(go);
        Engine.MakeAsset(go);
        return go;
    }
}
