using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// コードが名前で読み込むシーンの組み立て
/// </summary>
public static class Scenes
{
    public static void Register()
    {
        SceneManager.RegisterScene(CommonFunction.C_SceneName_Common, BuildCommon);
        // タイトル画面のコードはこのプロジェクトにないので空のシーン
        SceneManager.RegisterScene(CommonFunction.C_SceneName_Title, () => { });
    }

    /// <summary>
    /// 共通シーン：カメラ、DB、BGM、SE、共通マネージャー（この順にStartが呼ばれる）
    /// </summary>
    private static void BuildCommon()
    {
        var camera = new GameObject("Main Camera", typeof(Camera));
        camera.tag = "MainCamera";

        var db = Inspector.Add<DBManager>(new GameObject("DBManager"));
        db.sqliteStaticManager.dataBaseFileName = "master.db";
        db.sqliteStaticManager.refreshSetting = EasySQLiteManager.EnumRefreshSetting.Always;
        db.sqliteDynamicManager.dataBaseFileName = "save.db";
        db.sqliteDynamicManager.refreshSetting = EasySQLiteManager.EnumRefreshSetting.OnlyNotExist;

        var bgm = new GameObject("BgmManager", typeof(AudioSource));
        Inspector.Add<BgmManager>(bgm);

        var se = new GameObject("EffectManager", typeof(AudioSource));
        var effectManager = se.AddComponent<EffectManager>();
        effectManager.effectFiles = new AudioClip[18];
        for (int i = 0; i < effectManager.effectFiles.Length; i++)
        {
            effectManager.effectFiles[i] = new AudioClip { name = "se_" + i };
        }

        Inspector.Add<CommonManager>(new GameObject("CommonManager", typeof(RectTransform)));
    }
}
