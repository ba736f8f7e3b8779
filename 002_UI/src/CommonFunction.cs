/*
 * Gathers the game's shared constants, enums and static helpers into one class. Character stats
 * flow from DBManager records into TCHARA through GetTCHARA and ReCalcStatus, which sum the
 * ability values of the kaseki list, and GetTSTATUS then turns held item records and that same
 * kaseki list into player-wide rates. A family of ability helpers decodes an item's ability kind
 * and raw value for stats, prices and labels, while the SQL helpers build where clauses from item
 * lists. The rest wraps iTween motions, async scene and sprite loading, rectangle copying and
 * tolerant object-to-number conversion.
 */
using System;
using System.Linq;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.Purchasing;
using UnityEngine.Advertisements;

/// <summary>
/// Unity用共通関数
/// </summary>
public class CommonFunction
{
    #region "enum"

    /// <summary>
    /// Scene名リスト
    /// </summary>
    public const string C_SceneName_Common = "scnCommon";
    /// <summary>
    /// Scene names passed to LoadScene and IsSceneLoaded; each must match a scene name in the build
    /// exactly, because both calls load or compare by that name.
    /// </summary>
    public const string C_SceneName_Title = "scnTitle";
    public const string C_SceneName_Home = "scnHome";
    public const string C_SceneName_Ending = "scnEnding";

    /// <summary>
    /// 永続化データのキー
    /// </summary>
    public const string C_SaveKey_Init = "OpenTheDoor1_init";
    /// <summary>
    /// Persistence keys; renaming any of them leaves values already stored under the old key
    /// unread.
    /// </summary>
    public const string C_SaveKey_OutDt = "OpenTheDoor1_date";
    public const string C_SaveKey_AdsDt = "OpenTheDoor1_date_ads";
    public const string C_SaveKey_Tutorial = "OpenTheDoor1_tutorial";
    public const string C_SaveKey_OptionEffect = "OpenTheDoor1_option_effect";

    /// <summary>
    /// 広告再生間隔
    /// </summary>
    public const float C_Ads_CheckSecond = 60f*13f;

    /// <summary>
    /// 次の言葉までの時間
    /// </summary>
    public const float C_TalkInterval = 0.08f;

    /// <summary>
    /// 到着までの時間
    /// </summary>
    public const float C_RunningTime = 2.01f;
    /// <summary>
    /// Together with C_RunningTime, these equal what ReCalcStatus derives at zero speed: (2010 - 0)
    /// / 1000 = 2.01 and (1910 - 0) / 1000 = 1.91 seconds.
    /// </summary>
    public const float C_AttackTime = 1.91f;

    /// <summary>
    /// Ability kinds stored as ints in EITEM.AbilityKbn1. The three _Phy kinds carry flat amounts
    /// used as they are; every other kind except None carries tenths, which GetAbilityForFloat
    /// divides by 10. None yields zero from both decoders.
    /// </summary>
    public enum AbilityKbnEnum : int
    {
        None = 0,
        Atk_Phy = 1,
        Atk_Per = 2,
        Spd_Phy = 3,
        Spd_Per = 4,
        Cri = 5,
        CriDmg_Phy = 6,
        CriDmg_Per = 7,
        DoubleAtk = 8,
        CostCut = 9,
        PriceUp = 10,
        SaleRate = 11,
        SuccessRate = 12,
        ExpUp = 13,
        OrUp = 14,
        DropUp = 15,
        DeathAttack = 16,
        DeffAttack = 17,
    }

    public enum ActionKbn : int
    {
        Wait = 0,
        Left = 1,
        Back = 2,
        Right = 3,
        Hide = 4,
        Jump = 10,
        Open = 11,
        Run = 20,
        Skill = 21,
        Stab = 22,
        Swing = 23,
        Win = 24,
    }

    public enum ActionMode : int
    {
        ApplicationQuit = -1,
        None = 0,
        Title = 1,
        Home = 2,
        Option = 3,
        MyHome = 4,
        VanJii = 5,
        ItemShop = 6,
        Roten = 7,
        Library = 8,
        Talk = 9,
        Ending = 10,
    }

    public enum BattleMode : int
    {
        None = 0,
        Run = 1,
        NormalBattle = 2,
        Door = 3,
        Wait = 4,
    }

    /// <summary>
    /// none = -1 lies outside the 0-based numbering of the real entries.
    /// </summary>
    public enum BgmNo : int
    {
        none = -1,
        title = 0,
        home = 1,
        boss = 2,
        boss2 = 3,
        win = 4,
        title_short = 5,
    }

    public enum ConfirmMode : int
    {
        None = 0,
        AppilicationQuit = 1,
        NameInput = 2,
        BuyByOr = 3,
        BuyByApple = 4,
        Renkin = 5,
        Door = 6,
        DoorCleared = 7,
        DoorCancel = 8,
        SkipMode = 9,
        ShowAds = 10,
        ShowAds_Special = 11,
        ShowAds_Failed = 12,
        MessageWithMaterial = 98,
        MessageOnly = 99,
    }

    public enum DisplayKbnEnum : int
    {
        All = 0,
        Material = 1,
        Syohi = 2,
        Kaseki = 3,
        Other = 4,
    }

    /// <summary>
    /// As with BgmNo, none = -1 sits below the 0-based entries.
    /// </summary>
    public enum EffectNo : int
    {
        none = -1,
        kettei = 0,
        button = 1,
        cancel = 2,
        swing = 3,
        stab = 4,
        skill = 5,
        frameout = 6,
        prize = 7,
        shop = 8,
        switc = 9,
        dondon = 10,
        renkin = 11,
        failed = 12,
        ko = 13,
        card = 14,
        door = 15,
        dash = 16,
        warp = 17,
    }

    /// <summary>
    /// Values are distinct powers of two, so several can be OR-ed into one int mask; Menu | Home
    /// gives 5.
    /// </summary>
    public enum HelpKbn : int
    {
        Menu = 1,
        Hajimeni = 2,
        Home = 4,
        MyHome = 8,
        Quest = 16,
        Shop = 32,
        Roten = 64,
        Library = 128,
        Other = 256,
    }

    public enum ItemCategory : int
    {
        NA_0 = 0,
        Zakka = 1,
    }

    /// <summary>
    /// Codes 1500 to 1515 fall in the range IsOneTimeItem treats as one-time, and most of them are
    /// counted by GetTSTATUS as bonuses. Declaration order is not numeric order: PinkOperlRing 1512
    /// sits between SilverRing 1503 and Ricorder 1504.
    /// </summary>
    public enum ItemCdEnum : int
    {
        Banana = 1500,
        Glass = 1501,
        Sakaduki = 1502,
        SilverRing = 1503,
        PinkOperlRing = 1512,
        EmeraldRing = 1513,
        Ricorder = 1504,
        Sword = 1505,
        Crown = 1506,
        Candle = 1507,
        FlowerPot = 1508,
        GoldRing = 1509,
        AmethystRing = 1514,
        DiamondRing = 1515,
        Harp = 1510,
        Medal = 1511,
        ChangeOr = 10000,
        ExpUp = 10001,
        ItemDropUp = 10002,
        DropNumUp = 10003,
        OrUp = 10004,
        PriceUp = 10005,
        CostDown = 10006,
        DelAd = 10007,
        RotenWaku1 = 10008,
        RotenWaku2 = 10009,
        KasekiSlot1 = 10010,
        KasekiSlot2 = 10011,
        AtBusrt = 10012,
        Apple100 = 20000,
        Apple525 = 20001,
        Apple1100 = 20002,
        Apple3450 = 20003,
        Apple6000 = 20004,
    }

    public enum ItemKbnEnum : int
    {
        Material = 1,
        Syohi = 2,
        Kaseki = 3,
        Other = 10,
    }

    /// <summary>
    /// Roten_1 to Roten_6 map to sale bits in GetSaleKbn; the Kaseki modes have no mapping there
    /// and give 0.
    /// </summary>
    public enum ItemListWindowMode : int
    {
        None = 0,
        HoldItems = 1,
        Renkin = 2,
        BuyByOr = 3,
        BuyByApple = 4,
        BuyApple = 5,
        ItemLibrary = 6,
        MonsterLibrary = 7,
        Roten_1 = 8,
        Roten_2 = 9,
        Roten_3 = 10,
        Roten_4 = 11,
        Roten_5 = 12,
        Roten_6 = 13,
        Kaseki_1 = 14,
        Kaseki_2 = 15,
        Kaseki_3 = 16,
        Kaseki_4 = 17,
        Kaseki_5 = 18,
        SenarioLibrary = 19,
    }

    /// <summary>
    /// Single bits from 0x01 to 0x10, so sides can be combined; Left | Top gives 0x09.
    /// </summary>
    public enum KasekiRoomAny : int
    {
        Left = 0x01,
        Bottom = 0x02,
        Right = 0x04,
        Top = 0x08,
        Center = 0x10,
    }

    public enum QuestCd : int
    {
        Renkin = 1,
        Roten = 2,
        Help_Ref = 3,
        Skip = 4,
        Escape = 5,
        Or = 6,
        ItemLibrary = 7,
        AutoResult = 8,
        Tensei = 9,
    }

    /// <summary>
    /// These int values are squared as a price multiplier in GetKasekiPrice and labelled by
    /// GetRarelityName.
    /// </summary>
    public enum RareKbnEnum : int
    {
        Normal = 1,
        Rare = 2,
        HyperRare = 3,
        Special = 4,
        Legend = 5,
    }

    /// <summary>
    /// GetSaleKbn returns these same values for the six Roten window modes.
    /// </summary>
    public enum SaleKbn : int
    {
        No01 = 1,
        No02 = 2,
        No03 = 4,
        No04 = 8,
        No05 = 16,
        No06 = 32,
    }

    public enum SenarioCd : int
    {
        Opening = 1,
        Door1 = 2,
    }

    public enum SenarioKbn : int
    {
        Bunsyo = 2,
        Serif = 3,
        Jimaku = 4,
    }

    public enum SortKbnEnum : int
    {
        None = 0,
        GetDateTime = 1,
        No = 2,
    }

    #endregion

    #region "クラス化"
    /// <summary>
    /// キャラクター用情報を生成（状態・素体・スキル）
    /// </summary>
    /// <param name="myDBManager"></param>
    /// <returns></returns>
    public static TCHARA GetTCHARA(DBManager myDBManager)
    {
        // Builds the character from the stored record, falls back to defaults when no row exists,
        // then derives battle stats.
        TCHARA result = new TCHARA();

        // IsUpdateAfterSelect starts false and becomes true whenever the record is replaced or
        // corrected, marking that the in-memory record no longer matches what SelectEChara
        // returned.
        result.recECHARA = myDBManager.SelectEChara();
        result.IsUpdateAfterSelect = false;

        // No stored row: a level 1 character with Atk 20, Spd 10, Rate 1 and zero Exp is created
        // and flagged.
        if (result.recECHARA == null)
        {
            result.recECHARA = new ECHARA();
            result.recECHARA.CharaCd = 1;
            result.recECHARA.Level = 1;
            result.recECHARA.Atk = 20;
            result.recECHARA.Spd = 10;
            result.recECHARA.Rate = 1;
            result.recECHARA.Exp = 0;

            result.IsUpdateAfterSelect = true;
        }
        // A stored level of 0 is raised to 1 so the experience lookup below uses level 1 instead
        // of 0.
        if (result.recECHARA.Level == 0)
        {
            result.recECHARA.Level = 1;
            result.IsUpdateAfterSelect = true;
        }

        // Must follow the level fixes, since the experience row is chosen by level; ReCalcStatus
        // then runs with whatever KasekiList the new TCHARA already holds.
        result.recREXP = myDBManager.SelectRExp(result.recECHARA.Level);

        //ステータスの計算（装備品の分を込みで）
        ReCalcStatus(result);

        return result;
    }
    /// <summary>
    /// Recomputes stats from the kaseki list already stored on the TCHARA.
    /// </summary>
    public static void ReCalcStatus(TCHARA myStat)
	{
		ReCalcStatus(myStat, myStat.KasekiList);
	}
    /// <summary>
    /// Derives Atk, Spd, crit and timing stats from the base record plus every kaseki in
    /// kasekiList, then stores that list on myStat. With a null or empty list, base values pass
    /// through, CriRate is 1 and CriAtk is twice Atk.
    /// </summary>
    public static void ReCalcStatus(TCHARA myStat, List<EITEM> kasekiList)
    {
        // Flat bonuses are added before the percentage, so the percentage also scales them.
        // Example: Atk 20, Atk_Phy total 10 and Atk_Per raw 40 (4.0%) give 30 + round(30 * 4 /
        // 100) = 30 + 1 = 31.
        myStat.Atk = myStat.recECHARA.Atk;
        myStat.Atk += GetKasekiAbilityForLong(kasekiList, (int)CommonFunction.AbilityKbnEnum.Atk_Phy);
        float tmpAtk = GetKasekiAbilityForFloat(kasekiList, (int)CommonFunction.AbilityKbnEnum.Atk_Per);
        // A negative percentage total is skipped instead of lowering the stat.
        if (tmpAtk >= 0)
            myStat.Atk += (long)Math.Round(myStat.Atk * tmpAtk / 100f);
        // Any negative total is replaced by long.MaxValue rather than kept.
        if (myStat.Atk < 0 || myStat.Atk >= long.MaxValue)
            myStat.Atk = long.MaxValue;

        // Speed follows the same flat-then-percent order and the same negative check as attack.
        myStat.Spd = myStat.recECHARA.Spd;
        myStat.Spd += GetKasekiAbilityForLong(kasekiList, (int)CommonFunction.AbilityKbnEnum.Spd_Phy);
        float tmpSpd = GetKasekiAbilityForFloat(kasekiList, (int)CommonFunction.AbilityKbnEnum.Spd_Per);
        if (tmpSpd >= 0)
            myStat.Spd += (long)Math.Round(myStat.Spd * tmpSpd / 100f);
        if (myStat.Spd < 0 || myStat.Spd >= long.MaxValue)
            myStat.Spd = long.MaxValue;

        // Rate is copied unchanged; no kaseki kind modifies it.
        myStat.Rate = myStat.recECHARA.Rate;

        // CriRate is 1 plus the Cri total in percent units; raw Cri 25 gives 1 + 2.5 = 3.5.
        myStat.CriRate = 1f + GetKasekiAbilityForFloat(kasekiList, (int)CommonFunction.AbilityKbnEnum.Cri);
        // Critical damage starts at twice the final Atk, so every attack bonus above also raises
        // it; Atk 31 gives 62 before the crit damage bonuses.
        myStat.CriAtk = (long)Math.Round(myStat.Atk * 2f);

        myStat.CriAtk += GetKasekiAbilityForLong(kasekiList, (int)CommonFunction.AbilityKbnEnum.CriDmg_Phy);
        float tmpCriRate = GetKasekiAbilityForFloat(kasekiList, (int)CommonFunction.AbilityKbnEnum.CriDmg_Per);
        if (tmpCriRate >= 0)
            myStat.CriAtk += (long)Math.Round(myStat.CriAtk * tmpCriRate / 100f);
        if (myStat.CriAtk < 0 || myStat.CriAtk >= long.MaxValue)
            myStat.CriAtk = long.MaxValue;

        // These three rates are the plain Ability1 totals divided by 10, with no base value added.
        myStat.DoubleAttackRate = GetKasekiAbilityForFloat(kasekiList, (int)CommonFunction.AbilityKbnEnum.DoubleAtk);
        myStat.DeathAttackRate = GetKasekiAbilityForFloat(kasekiList, (int)CommonFunction.AbilityKbnEnum.DeathAttack);
        myStat.DeffenceRate = GetKasekiAbilityForFloat(kasekiList, (int)CommonFunction.AbilityKbnEnum.DeffAttack);

        //ステータスの再計算
        myStat.AimRunningTime = (2010 - (float)myStat.Spd) / 1000f;
        // Each speed point shortens the run by 1 ms from 2.01 s, so Spd 10 gives 2.0 s; above Spd
        // 1510 the result would drop below 0.5 s, so it is held there.
        if (myStat.AimRunningTime < 0.5f)
            myStat.AimRunningTime = 0.5f;

        // Attack time is 1.91 s minus 1 ms per speed point, floored at 0.1 s, which is reached at
        // Spd 1810 and held beyond.
        myStat.AttackTime = (1910 - (float)myStat.Spd) / 1000f;
        if (myStat.AttackTime < 0.1f)
            myStat.AttackTime = 0.1f;

        // Stored last so later calls to the one-argument overload recompute from this same list.
        myStat.KasekiList = kasekiList;
    }

    /// <summary>
    /// プレイヤー用情報を生成（アップグレード情報等）
    /// </summary>
    /// <param name="myDBManager"></param>
    /// <param name="myTChara"></param>
    /// <returns></returns>
    public static TSTATUS GetTSTATUS(DBManager myDBManager, TCHARA myTChara)
    {
        // Most rates below start from a base, add a kaseki total converted from percent to a
        // fraction by dividing by 100, and add a fixed step for each matching record in ItemList.
        TSTATUS result = new TSTATUS();

        //アイテムドロップ率
        result.ItemDropRate = 1f;
        result.ItemDropRate += GetKasekiAbilityForFloat(myTChara.KasekiList, (int)CommonFunction.AbilityKbnEnum.DropUp) / 100f;
        int holdItemCnt = GetItemHoldCount(myTChara.ItemList, (int)CommonFunction.ItemCdEnum.Glass);
        result.ItemDropRate += holdItemCnt * 0.1f;
        holdItemCnt = GetItemHoldCount(myTChara.ItemList, (int)CommonFunction.ItemCdEnum.Candle);
        result.ItemDropRate += holdItemCnt * 0.1f;
        holdItemCnt = GetItemHoldCount(myTChara.ItemList, (int)CommonFunction.ItemCdEnum.ItemDropUp);
        // Each ItemDropUp record doubles the multiplier: base 1 plus one Glass gives 1.1, one
        // ItemDropUp makes it 2.2, and two ItemDropUp records multiply by 4 instead.
        if (holdItemCnt != 0)
            result.ItemDropRate = result.ItemDropRate * (holdItemCnt * 2f);    //x2

        //アイテムドロップ個数
        result.ItemDropCnt = 1;
        // One drop plus one more per DropNumUp record.
        result.ItemDropCnt += GetItemHoldCount(myTChara.ItemList, (int)CommonFunction.ItemCdEnum.DropNumUp);

        //オルドロップ率
        result.OrRate = 1f;
        // Or rate gains 0.2 per Sakaduki or FlowerPot record and a full 1.0 per OrUp record; one
        // FlowerPot and one OrUp give 1 + 0.2 + 1 = 2.2.
        result.OrRate += GetKasekiAbilityForFloat(myTChara.KasekiList, (int)CommonFunction.AbilityKbnEnum.OrUp) / 100f;
        holdItemCnt = GetItemHoldCount(myTChara.ItemList, (int)CommonFunction.ItemCdEnum.Sakaduki);
        result.OrRate += holdItemCnt * 0.2f;
        holdItemCnt = GetItemHoldCount(myTChara.ItemList, (int)CommonFunction.ItemCdEnum.FlowerPot);
        result.OrRate += holdItemCnt * 0.2f;
        holdItemCnt = GetItemHoldCount(myTChara.ItemList, (int)CommonFunction.ItemCdEnum.OrUp);
        result.OrRate += holdItemCnt * 1f;

        //経験値ドロップ率
        result.ExpRate = 1f;
        // Experience rate uses the same pattern: 0.2 per Banana or Crown record and 1.0 per ExpUp
        // record.
        result.ExpRate += GetKasekiAbilityForFloat(myTChara.KasekiList, (int)CommonFunction.AbilityKbnEnum.ExpUp) / 100f;
        holdItemCnt = GetItemHoldCount(myTChara.ItemList, (int)CommonFunction.ItemCdEnum.Banana);
        result.ExpRate += holdItemCnt * 0.2f;
        holdItemCnt = GetItemHoldCount(myTChara.ItemList, (int)CommonFunction.ItemCdEnum.Crown);
        result.ExpRate += holdItemCnt * 0.2f;
        holdItemCnt = GetItemHoldCount(myTChara.ItemList, (int)CommonFunction.ItemCdEnum.ExpUp);
        result.ExpRate += holdItemCnt * 1f;

        //錬金成功率アップ
        result.SuccessRate += GetKasekiAbilityForFloat(myTChara.KasekiList, (int)CommonFunction.AbilityKbnEnum.SuccessRate) / 100f;
        // SuccessRate is not reset first, so it accumulates onto the value a new TSTATUS starts
        // with; each SilverRing or GoldRing record adds 0.1.
        holdItemCnt = GetItemHoldCount(myTChara.ItemList, (int)CommonFunction.ItemCdEnum.SilverRing);
        result.SuccessRate += holdItemCnt * 0.1f;
        holdItemCnt = GetItemHoldCount(myTChara.ItemList, (int)CommonFunction.ItemCdEnum.GoldRing);
        result.SuccessRate += holdItemCnt * 0.1f;

        //販売スピードアップ値を求める
        result.SaleRate = 1f;
        // Sale speed gains 0.2 per Ricorder or Harp record on top of base 1 and the kaseki
        // percent.
        result.SaleRate += GetKasekiAbilityForFloat(myTChara.KasekiList, (int)CommonFunction.AbilityKbnEnum.SaleRate) / 100f;
        holdItemCnt = GetItemHoldCount(myTChara.ItemList, (int)CommonFunction.ItemCdEnum.Ricorder);
        result.SaleRate += holdItemCnt * 0.2f;
        holdItemCnt = GetItemHoldCount(myTChara.ItemList, (int)CommonFunction.ItemCdEnum.Harp);
        result.SaleRate += holdItemCnt * 0.2f;

        //販売額アップ値を求める
        result.PriceRate = 1f;
        // Sale price gains 0.2 per Sword or Medal record and 1.0 per PriceUp record.
        result.PriceRate += GetKasekiAbilityForFloat(myTChara.KasekiList, (int)CommonFunction.AbilityKbnEnum.PriceUp) / 100f;
        holdItemCnt = GetItemHoldCount(myTChara.ItemList, (int)CommonFunction.ItemCdEnum.Sword);
        result.PriceRate += holdItemCnt * 0.2f;
        holdItemCnt = GetItemHoldCount(myTChara.ItemList, (int)CommonFunction.ItemCdEnum.Medal);
        result.PriceRate += holdItemCnt * 0.2f;
        holdItemCnt = GetItemHoldCount(myTChara.ItemList, (int)CommonFunction.ItemCdEnum.PriceUp);
        result.PriceRate += holdItemCnt * 1f;

        //販売スペース
        result.SaleCount = 10;
        // Sale slots start at 10 and grow by 10 per record of the four ring kinds; one EmeraldRing
        // and one DiamondRing give 30.
        result.SaleCount += GetItemHoldCount(myTChara.ItemList, (int)CommonFunction.ItemCdEnum.PinkOperlRing) * 10;
        result.SaleCount += GetItemHoldCount(myTChara.ItemList, (int)CommonFunction.ItemCdEnum.EmeraldRing) * 10;
        result.SaleCount += GetItemHoldCount(myTChara.ItemList, (int)CommonFunction.ItemCdEnum.AmethystRing) * 10;
        result.SaleCount += GetItemHoldCount(myTChara.ItemList, (int)CommonFunction.ItemCdEnum.DiamondRing) * 10;

        //錬金費用カット
        result.CostCutRate = 0f;
        // Each CostDown record adds a 25% cut on top of the kaseki percent; the total is capped at
        // 0.99, so four CostDown records giving 1.0 are cut back to 0.99.
        result.CostCutRate += GetKasekiAbilityForFloat(myTChara.KasekiList, (int)CommonFunction.AbilityKbnEnum.CostCut) / 100f;
        holdItemCnt = GetItemHoldCount(myTChara.ItemList, (int)CommonFunction.ItemCdEnum.CostDown);
        result.CostCutRate += holdItemCnt * 0.25f;
        if (result.CostCutRate >= 0.99)
            result.CostCutRate = 0.99f;

        //バースト状態
        result.IsBurst = false;
        // Any AtBusrt record turns burst on; extra records change nothing.
        holdItemCnt = GetItemHoldCount(myTChara.ItemList, (int)CommonFunction.ItemCdEnum.AtBusrt);
        if (holdItemCnt > 0)
            result.IsBurst = true;

        return result;
    }

    /// <summary>
    /// Sums Ability1 of every kaseki whose AbilityKbn1 matches; only the first ability slot is
    /// read. Null or empty input, or no match, gives 0.
    /// </summary>
    private static long GetKasekiAbilityForLong(List<EITEM> kasekiList, int abilityKbn)
    {
        if (kasekiList == null || kasekiList.Count == 0)
            return 0;

        List<EITEM> targetList = kasekiList.FindAll(val => val.AbilityKbn1 == abilityKbn);
        if (targetList == null || targetList.Count == 0)
            return 0;

        long ability = 0;
        for (int i = 0; i < targetList.Count; i++)
        {
            ability += targetList[i].Ability1;
        }

        return ability;
    }
    /// <summary>
    /// Same sum as the long version, then divided by 10 so raw tenths become percent values: 25 and
    /// 15 give 4.0.
    /// </summary>
    private static float GetKasekiAbilityForFloat(List<EITEM> kasekiList, int abilityKbn)
    {
        if (kasekiList == null || kasekiList.Count == 0)
            return 0;

        List<EITEM> targetList = kasekiList.FindAll(val => val.AbilityKbn1 == abilityKbn);
        if (targetList == null || targetList.Count == 0)
            return 0;

        long ability = 0;
        for (int i = 0; i < targetList.Count; i++)
        {
            ability += targetList[i].Ability1;
        }

        return ability / 10f;
    }

    /// <summary>
    /// itemCdで指定された持ちアイテム数を返す
    /// </summary>
    /// <param name="itemList"></param>
    /// <param name="itemCd"></param>
    /// <returns></returns>
    private static int GetItemHoldCount(List<EITEM> itemList, int itemCd)
    {
        // Counts matching records, not a quantity field, so the same code in three records counts
        // as 3.
        if (itemList == null || itemList.Count == 0)
            return 0;

        List<EITEM> targetList = itemList.FindAll(val => val.ItemCd == itemCd);
        if (targetList == null || targetList.Count == 0)
            return 0;

        return targetList.Count;
    }
    #endregion

    #region "初期化"
    //EITEMを生成して返す
    public static EITEM CreateInitializedEITEM()
    {
        // A blank item: no code, sequence 0, rarity 1 (Normal), empty ability slots and no sale
        // bits.
        EITEM result = new EITEM()
        {
            ItemCd = 0,
            SeqNo = 0,
            RareKbn = 1,
            Ability1 = 0,
            AbilityKbn1 = 0,
            Ability2 = 0,
            AbilityKbn2 = 0,
            Ability3 = 0,
            AbilityKbn3 = 0,
            SaleKbn = 0
            ,GetDateTime = 0
        };

        return result;
    }
    #endregion

    #region "アニメーション"
    public static void DoMotion_Jump(GameObject gameObject)
    {
        // Punches the object 1 unit on y over 3 seconds; iTween punches return the object to where
        // it started.
        iTween.PunchPosition(gameObject, iTween.Hash("y", 1, "time", 3f));
    }
    public static void DoMotion_Jump(GameObject gameObject, float height, float actionTime)
    {
        // Same punch with caller-chosen height and duration.
        iTween.PunchPosition(gameObject, iTween.Hash("y", height, "time", actionTime));
    }
    public static void DoMotion_ShakeScale(GameObject gameObject, float height, float width, float actionTime)
    {
        // Shakes scale with separate y and x amounts; unlike the punches, the shake is random
        // around the current scale.
        iTween.ShakeScale(gameObject, iTween.Hash("y", height, "x", width, "time", actionTime));
    }
    public static void DoMotion_ZoomPunch(GameObject gameObject, float size, float actionTime)
    {
        // Punches both x and y scale by the same size.
        iTween.PunchScale(gameObject, iTween.Hash("x", size, "y", size, "time", actionTime));
    }
    public static void DoMotion_Clicked(GameObject gameObject)
    {
        float baseX = gameObject.transform.localScale.x; // ボタンの元の縦横比率
        float baseY = gameObject.transform.localScale.y; // ボタンの元の縦横比率

        // Shrinks to 80% of the current scale; a scale of 1.5 goes to 1.2.
        float toX = baseX - (baseX / 5);    // 20パーセント分縮小
        float toY = baseY - (baseY / 5);    // 20パーセント分縮小

        iTween.ScaleTo(gameObject, iTween.Hash("x", toX, "y", toY, "time", C_TalkInterval));
        // The delay of one C_TalkInterval (0.08 s) starts this return tween as the shrink ends, so
        // the whole click lasts 0.16 s and ends at the scale read before it.
        iTween.ScaleTo(gameObject, iTween.Hash("x", baseX, "y", baseY, "delay", C_TalkInterval, "time", C_TalkInterval));
    }
    public static void DoMotion_Move(GameObject gameObject, Vector3 toPosition, float actionTime)
    {
        // Moves at constant speed to the target position.
        iTween.MoveTo(gameObject, iTween.Hash("time", actionTime, "position", toPosition, "easeType", iTween.EaseType.linear));
    }
    public static void DoMotion_MoveSpring(GameObject gameObject, Vector3 toPosition, float actionTime)
    {
        // Same move with spring easing, which overshoots and settles on the target.
        iTween.MoveTo(gameObject, iTween.Hash("time", actionTime, "position", toPosition, "easeType", iTween.EaseType.spring));
    }
    public static void DoMotion_ShakePosition(GameObject gameObject, float position, float actionTime)
    {
        // Shakes by the same amount on x and y.
        iTween.ShakePosition(gameObject, iTween.Hash("x", position, "y", position, "time", actionTime));
    }
    #endregion
    /// <summary>
    /// シーンを非同期で呼び出す
    /// </summary>
    /// <param name="sceneName"></param>
    /// <returns></returns>
    public static IEnumerator LoadScene(string sceneName)
    {
        // Single mode replaces every open scene; this must run as a coroutine because it yields
        // across frames.
        AsyncOperation async = SceneManager.LoadSceneAsync(sceneName, LoadSceneMode.Single);
        // Holding activation off lets the loop wait; Unity stops reporting progress at 0.9 while
        // activation is blocked, so the test must be < 0.9 and not 1.
        async.allowSceneActivation = false;

        while (async.progress < 0.9f)
        {
            yield return new WaitForEndOfFrame();
        }
        // Releasing activation lets Unity finish loading and switch to the new scene.
        async.allowSceneActivation = true;
    }

    /// <summary>
    /// 指定されたシーン名のシーンが起動済みかを判定する
    /// </summary>
    /// <param name="sceneName"></param>
    /// <returns></returns>
    public static bool IsSceneLoaded(string sceneName)
    {
        // Checks every currently loaded scene by name only.
        for (int i = 0; i < SceneManager.sceneCount; i++)
        {
            if (SceneManager.GetSceneAt(i).name == sceneName)
            {
                return true;
            }
        }
        return false;
    }

    #region "画像"
    public static IEnumerator LoadSpriteToImageAsync(Image imgSprite, string imgPath, Text txtLoading = null)
    {
        //リソースフォルダから呼び出し
        var resReq = Resources.LoadAsync<Sprite>(imgPath);

        // Polls once per frame until loading finishes. The image is hidden only when a loading
        // text is given, so without one the old sprite stays visible until the new one is set.
        while (resReq.isDone == false) //完了判定
        {
            //読み込み中の表示
            if (imgSprite.color.a != 0.0f && txtLoading != null)
                imgSprite.color = new Color(1.0f, 1.0f, 1.0f, 0.0f); //透明度をゼロにする
            if (txtLoading != null && txtLoading.gameObject.activeSelf == false)
                txtLoading.gameObject.SetActive(true);
            yield return 0;
        }

        //ロード読込完了
        if (txtLoading != null && txtLoading.gameObject.activeSelf == true)
            txtLoading.gameObject.SetActive(false);

        //画像を表示
        if (imgSprite.color.a != 1.0f)
            imgSprite.color = new Color(1.0f, 1.0f, 1.0f, 1.0f); //透明度を戻す

        // Colour is reset to opaque white before this, so any earlier tint is replaced; the sprite
        // becomes null when nothing loadable as a Sprite exists at the path.
        imgSprite.sprite = resReq.asset as Sprite; //画像をUIに渡す
    }

    public static IEnumerator LoadSpriteToImageAsync(SpriteRenderer srImage, string imgPath)
    {
        //リソースフォルダから呼び出し
        var resReq = Resources.LoadAsync<Sprite>(imgPath);

        // Unlike the Image overload, this one always hides the renderer while loading and has no
        // loading text.
        while (resReq.isDone == false) //完了判定
        {
            //読み込み中の表示
            if (srImage.color.a != 0.0f)
                srImage.color = new Color(1.0f, 1.0f, 1.0f, 0.0f); //透明度をゼロにする
            yield return 0;
        }

        //画像を表示
        if (srImage.color.a != 1.0f)
            srImage.color = new Color(1.0f, 1.0f, 1.0f, 1.0f); //透明度を戻す

        srImage.sprite = resReq.asset as Sprite; //画像をUIに渡す
    }
    #endregion

    /// <summary>
    /// アイテムシーケンスを取得する
    /// </summary>
    /// <param name="myDBManager"></param>
    /// <param name="itemCd"></param>
    /// <returns></returns>
    public static int GetNewSeqNo(DBManager myDBManager, int itemCd)
    {
        string strSql = string.Empty;

        // One past the highest SeqNo for this item code, or 1 when there is none, so sequence
        // numbers run separately for each ItemCd.
        strSql = " select ifnull(max(SeqNo), 0) + 1 from EITEM where ItemCd = " + itemCd.ToString() + "; ";
        return myDBManager.SelectInt(strSql);
    }

    #region "売値を求める関数"
    public static long GetMoney(ESTATUS myStatus)
    {
        float money = 0;
        // Each floor adds 10030 and then grows the running total by 1.34531%: one floor gives
        // 10164.93, truncated to 10164; two floors give (10164.93 + 10030) * 1.0134531 = 20466.
        // Zero or negative floor counts give 0.
        for (int i = 0; i < myStatus.MaxFloorNo; i++)
        {
            money += 10030;

            money += money * 0.0134531f;
        }
        return (long)money;
    }
    public static long GetPrice(long price, float priceRate)
    {
        // Rounded in float, so price 1000 at rate 1.4 gives 1400, and only about seven significant
        // digits survive for very large prices.
        float result = Mathf.Round(price * priceRate);
        return (long)result;
    }
    #endregion

    /// <summary>
    /// 露店で呼び込みに使用する文字列リスト
    /// </summary>
    /// <returns></returns>
    public static List<string> GetRotenSerifList(bool isEmpty)
    {
        // Returns 23 calling lines when stock exists and 6 waiting lines when empty; each string
        // holds a CRLF that splits it across two display lines.
        List<string> result = new List<string>();
        if (isEmpty == false)//在庫がある場合
        {
            result.Add("ヘイ！らっしゃい\r\nらっしゃい～");
            result.Add("そこのオネエサン\r\nいいダイコンあるよ～");
            result.Add("そこのオカアサン\r\nばんごはんにいかが？");
            result.Add("そこのオトウサン\r\nいつもお疲れ様です～");
            result.Add("そこのオニイサン\r\nプレゼントにどう？");
            result.Add("ほらみてみて～\r\nこんなにピッチピチ！");
            result.Add("いま買わないと\r\nこうかいするよ～");
            result.Add("これなんてどう？\r\n取るの苦労したんだ！");
            result.Add("これはすごくレア！\r\nにどと買えないかも！");
            result.Add("そうそう、これが\r\nチラシに書いた特売品！");
            result.Add("ふっふっふ～\r\nお客さんお目が高い！");
            result.Add("さぁさぁ、いっかい\r\n手にとってみてー！");
            result.Add("だいせいきょう！\r\nお客様は神様です！");
            result.Add("やすいよやすいよ～\r\nすんごくやすいよ～");
            result.Add("こんにちはー！\r\n今日もゲンキですよー！");
            result.Add("全部しんせん！\r\nとれたてだもん♪");
            result.Add("ルルル～♪\r\nル～ルルル～♪");
            result.Add("ここがウワサの\r\nゲキヤスろてんだよー！");
            result.Add("よってらっしゃい\r\n買ってってー！");
            result.Add("お目が高い！\r\nさすがですね～");
            result.Add("そう、それそれ！\r\nそれチョーレアだよ！");
            result.Add("もちろん全部\r\nあたしが集めたよ！");
            result.Add("見るだけでも\r\n全然いいですよー！");
        }
        else
        {
            result.Add("ごめんなさい～\r\nいま仕入れてるので…");
            result.Add("もうチョト\r\nまってくださいね～");
            result.Add("イキのいいの\r\n取ってきますので！");
            result.Add("ごめんなさい～\r\nもう少しで追加します～");
            result.Add("イキのいいの\r\n取ってきますので！");
            result.Add("品切れ中です～\r\nチョトまって下さいね！");
        }
        return result;
    }

    #region "SQL生成"
    public static string CreateSql_Where(List<EITEM> itemList)
    {
        // Keeps distinct nonzero ItemCds in first-seen order: codes 5, 0, 5, 7 give " where
        // ItemCd = 5  or  ItemCd = 7 ". A list holding only zero codes yields an empty string.
        if (itemList == null || itemList.Count == 0)
            return string.Empty;

        List<int> itemCdList = new List<int>();
        for (int i = 0; i < itemList.Count; i++)
        {
            int itemCd = itemList[i].ItemCd;
            if (itemCd != 0 && itemCdList.Contains(itemCd) == false)
                itemCdList.Add(itemCd);
        }

        return CreateSql_Where(itemCdList, "ItemCd");
    }
    public static string CreateSql_WhereSeqNo(List<EITEM> itemList)
    {
        // Same filtering on SeqNo. Since GetNewSeqNo numbers SeqNo separately per ItemCd, one
        // SeqNo can exist under several item codes, and this clause alone matches all of them.
        if (itemList == null || itemList.Count == 0)
            return string.Empty;

        List<long> seqNoList = new List<long>();
        for (int i = 0; i < itemList.Count; i++)
        {
            long seqNo = itemList[i].SeqNo;
            if (seqNo != 0 && seqNoList.Contains(seqNo) == false)
                seqNoList.Add(seqNo);
        }

        return CreateSql_Where(seqNoList, "SeqNo");
    }
    public static string CreateSql_Where(List<RITEM> itemList)
    {
        // Same distinct nonzero ItemCd filtering for RITEM lists.
        if (itemList == null || itemList.Count == 0)
            return string.Empty;

        List<int> itemCdList = new List<int>();
        for (int i = 0; i < itemList.Count; i++)
        {
            int itemCd = itemList[i].ItemCd;
            if (itemCd != 0 && itemCdList.Contains(itemCd) == false)
                itemCdList.Add(itemCd);
        }

        return CreateSql_Where(itemCdList, "ItemCd");
    }
    public static string CreateSql_Where(List<RMONSTER> itemList)
    {
        // Same distinct nonzero ItemCd filtering for RMONSTER lists.
        if (itemList == null || itemList.Count == 0)
            return string.Empty;

        List<int> itemCdList = new List<int>();
        for (int i = 0; i < itemList.Count; i++)
        {
            int itemCd = itemList[i].ItemCd;
            if (itemCd != 0 && itemCdList.Contains(itemCd) == false)
                itemCdList.Add(itemCd);
        }

        return CreateSql_Where(itemCdList, "ItemCd");
    }
    /// <summary>
    /// Joins key = value terms with " or ". Values are numbers, written without quotes. An empty
    /// list gives an empty string.
    /// </summary>
    public static string CreateSql_Where(List<int> itemCdList, string keyName)
    {
        // The clause starts with " where ", so it can follow a from clause as is; duplicates are
        // not removed here.
        StringBuilder sbWhere = new StringBuilder();

        for (int i = 0; i < itemCdList.Count; i++)
        {
            if (i != 0)
                sbWhere.Append(" or ");
            sbWhere.Append(" " + keyName + " = " + itemCdList[i].ToString() + " ");
        }

        return sbWhere.Length == 0 ? string.Empty : " where " + sbWhere.ToString();
    }
    public static string CreateSql_Where(List<long> itemCdList, string keyName)
    {
        // Long version of the same builder, used for SeqNo values.
        StringBuilder sbWhere = new StringBuilder();

        for (int i = 0; i < itemCdList.Count; i++)
        {
            if (i != 0)
                sbWhere.Append(" or ");
            sbWhere.Append(" " + keyName + " = " + itemCdList[i].ToString() + " ");
        }

        return sbWhere.Length == 0 ? string.Empty : " where " + sbWhere.ToString();
    }
    #endregion

    #region "アイテムレアリティ"
    public static string GetRarelityName(int rareKbn)
    {
        // Maps rarity 1 to 5 to display suffixes beginning with " - "; any other value gives an
        // empty string.
        if (rareKbn == 1)
            return " - ノーマル";
        if (rareKbn == 2)
            return " - レア";
        if (rareKbn == 3)
            return " - ハイパーレア";
        if (rareKbn == 4)
            return " - スペシャル";
        if (rareKbn == 5)
            return " - レジェンド";
        return string.Empty;
    }
    #endregion

    #region "特殊判定のアイテム"
    public static bool IsOneTimeItem(int itemCd)
    {
        // Codes 1500 through 1599 all count, covering every code from Banana to DiamondRing, plus
        // six listed codes in the 10000 range; 1512 and 10007 are true, 10000 is false.
        if (itemCd >= (int)CommonFunction.ItemCdEnum.Banana
            && itemCd < 1600)
            return true;

        if (itemCd == (int)CommonFunction.ItemCdEnum.DelAd)
            return true;
        if (itemCd == (int)CommonFunction.ItemCdEnum.RotenWaku1)
            return true;
        if (itemCd == (int)CommonFunction.ItemCdEnum.RotenWaku2)
            return true;
        if (itemCd == (int)CommonFunction.ItemCdEnum.KasekiSlot1)
            return true;
        if (itemCd == (int)CommonFunction.ItemCdEnum.KasekiSlot2)
            return true;
        if (itemCd == (int)CommonFunction.ItemCdEnum.AtBusrt)
            return true;
        return false;
    }
    #endregion

    #region "販売区分を返す"
    public static int GetSaleKbn(CommonFunction.ItemListWindowMode mode)
    {
        // Each Roten mode maps to one bit, 2 to the power of its number minus one, matching
        // SaleKbn; any other mode gives 0.
        if (mode == CommonFunction.ItemListWindowMode.Roten_1)
            return 1;
        if (mode == CommonFunction.ItemListWindowMode.Roten_2)
            return 2;
        if (mode == CommonFunction.ItemListWindowMode.Roten_3)
            return 4;
        if (mode == CommonFunction.ItemListWindowMode.Roten_4)
            return 8;
        if (mode == CommonFunction.ItemListWindowMode.Roten_5)
            return 16;
        if (mode == CommonFunction.ItemListWindowMode.Roten_6)
            return 32;
        return 0;
    }
    #endregion

    #region "価値を計算する"
    public static long GetKasekiPrice(EITEM item)
	{
		// Null or code-0 items are worth 0.
		if (item == null || item.ItemCd == 0)
			return 0;

		//基本は1000

		long tmpAbilityOrg = GetAbilityForLong(item.AbilityKbn1, item.Ability1);
		// For a known kind exactly one decoder is nonzero, and per ends up as the raw Ability1
		// either way: percent kinds give Ability1 / 10 * 10, flat kinds fall back to the long
		// value. Unknown kinds leave both at 0, so the price is 0.
		float tmpAbility = GetAbilityForFloat(item.AbilityKbn1, item.Ability1);

		float per = tmpAbility * 10;
		if (per == 0)
			per = tmpAbilityOrg;

		int tmpRarelity = GetAbilityRarelity(item.AbilityKbn1);

		// Price is 1000 x rarity squared x Ability1 / 10, then raised by 121.551%. Atk_Per (Rare,
		// 2) with Ability1 50 gives 1000 * 4 * 5 = 20000 plus round(24310.2) = 44310; Atk_Phy
		// (Normal, 1) with 30 gives 3000 + 3647 = 6647.
		long result = (long)(Mathf.Round(1000 * tmpRarelity * tmpRarelity * (per/ 10)));
		result += (long)Mathf.Round(result * 1.21551f);
		return result;
	}
	public static int GetAbilityRarelity(int abilityKbn)
	{
		// Kinds not listed, including None, stay Normal (1).
		RareKbnEnum result = RareKbnEnum.Normal;
		switch ((AbilityKbnEnum)abilityKbn)
		{
			case AbilityKbnEnum.Atk_Phy:
				result = RareKbnEnum.Normal;
				break;
			case AbilityKbnEnum.Atk_Per:
				result = RareKbnEnum.Rare;
				break;
			case AbilityKbnEnum.Spd_Phy:
				result = RareKbnEnum.Normal;
				break;
			case AbilityKbnEnum.Spd_Per:
				result = RareKbnEnum.Rare;
				break;
			case AbilityKbnEnum.Cri:
				result = RareKbnEnum.Rare;
				break;
			case AbilityKbnEnum.CriDmg_Phy:
				result = RareKbnEnum.Normal;
				break;
			case AbilityKbnEnum.CriDmg_Per:
				result = RareKbnEnum.Rare;
				break;
			case AbilityKbnEnum.DoubleAtk:
				result = RareKbnEnum.Special;
				break;
			case AbilityKbnEnum.CostCut:
				result = RareKbnEnum.Special;
				break;
			case AbilityKbnEnum.PriceUp:
				result = RareKbnEnum.Special;
				break;
			case AbilityKbnEnum.SaleRate:
				result = RareKbnEnum.HyperRare;
				break;
			case AbilityKbnEnum.SuccessRate:
				result = RareKbnEnum.HyperRare;
				break;
			case AbilityKbnEnum.ExpUp:
				result = RareKbnEnum.Legend;
				break;
			case AbilityKbnEnum.OrUp:
				result = RareKbnEnum.Legend;
				break;
			case AbilityKbnEnum.DropUp:
				result = RareKbnEnum.Legend;
				break;
			case AbilityKbnEnum.DeathAttack:
				result = RareKbnEnum.HyperRare;
				break;
			case AbilityKbnEnum.DeffAttack:
				result = RareKbnEnum.Rare;
				break;
			default:
				break;
		}
		return (int)result;
	}
	public static string GetAbilityString(int abilityKbn, long ability)
	{
		string result = string.Empty;

		// Flat kinds print the raw integer; all others print Ability1 / 10 with one decimal, so
		// Atk_Per with 125 reads 12.5%. Unknown kinds return an empty string.
		long tmpAbilityForLong = GetAbilityForLong(abilityKbn, ability);
		float tmpAbilityForFloat = GetAbilityForFloat(abilityKbn, ability);

		switch ((AbilityKbnEnum)abilityKbn)
		{
			case AbilityKbnEnum.Atk_Phy:
				return "こうげき力+" + tmpAbilityForLong.ToString();
			case AbilityKbnEnum.Atk_Per:
				return "こうげき力+" + tmpAbilityForFloat.ToString("#0.0") + "%";
			case AbilityKbnEnum.Spd_Phy:
				return "すばやさ+" + tmpAbilityForLong.ToString();
			case AbilityKbnEnum.Spd_Per:
				return "すばやさ+" + tmpAbilityForFloat.ToString("#0.0") + "%";
			case AbilityKbnEnum.Cri:
				return "クリ率+" + tmpAbilityForFloat.ToString("#0.0") + "%";
			case AbilityKbnEnum.CriDmg_Phy:
				return "クリダメージ+" + tmpAbilityForLong.ToString();
			case AbilityKbnEnum.CriDmg_Per:
				return "クリダメージ+" + tmpAbilityForFloat.ToString("#0.0") + "%";
			case AbilityKbnEnum.DoubleAtk:
				return "２回こうげき率+" + tmpAbilityForFloat.ToString("#0.0") + "%";
			case AbilityKbnEnum.CostCut:
				return "錬金費用-" + tmpAbilityForFloat.ToString("#0.0") + "%";
			case AbilityKbnEnum.PriceUp:
				return "露店販売価格+" + tmpAbilityForFloat.ToString("#0.0") + "%";
			case AbilityKbnEnum.SaleRate:
				return "露店販売速度+" + tmpAbilityForFloat.ToString("#0.0") + "%";
			case AbilityKbnEnum.SuccessRate:
				return "錬金成功率+" + tmpAbilityForFloat.ToString("#0.0") + "%";
			case AbilityKbnEnum.ExpUp:
				return "経験値+" + tmpAbilityForFloat.ToString("#0.0") + "%";
			case AbilityKbnEnum.OrUp:
				return "オル取得量+" + tmpAbilityForFloat.ToString("#0.0") + "%";
			case AbilityKbnEnum.DropUp:
				return "ドロップ率+" + tmpAbilityForFloat.ToString("#0.0") + "(倍/100)";
			case AbilityKbnEnum.DeathAttack:
				return "吹き飛ばし率+" + tmpAbilityForFloat.ToString("#0.0") + "%";
			case AbilityKbnEnum.DeffAttack:
				return "防御力" + tmpAbilityForFloat.ToString("#0.0") + "%無視";
			default:
				break;
		}
		return result;
	}
	public static long GetAbilityForLong(int abilityKbn, long ability)
	{
		// Passes the value through only for the three flat kinds; every other kind, including
		// None, gives 0.
		long result = ability;
		switch ((AbilityKbnEnum)abilityKbn)
		{
			case AbilityKbnEnum.Atk_Phy:
				break;
			case AbilityKbnEnum.Spd_Phy:
				break;
			case AbilityKbnEnum.CriDmg_Phy:
				break;
			default:
				return 0;
		}
		return result;
	}
	public static float GetAbilityForFloat(int abilityKbn, long ability)
	{
		// Converts tenths to percent for all 14 percent kinds; flat and unknown kinds give 0, so
		// this and GetAbilityForLong never both return nonzero.
		float result = ability / 10f;
		switch ((AbilityKbnEnum)abilityKbn)
		{
			case AbilityKbnEnum.Atk_Per:
				break;
			case AbilityKbnEnum.Spd_Per:
				break;
			case AbilityKbnEnum.Cri:
				break;
			case AbilityKbnEnum.CriDmg_Per:
				break;
			case AbilityKbnEnum.DoubleAtk:
				break;
			case AbilityKbnEnum.CostCut:
				break;
			case AbilityKbnEnum.PriceUp:
				break;
			case AbilityKbnEnum.SaleRate:
				break;
			case AbilityKbnEnum.SuccessRate:
				break;
			case AbilityKbnEnum.ExpUp:
				break;
			case AbilityKbnEnum.OrUp:
				break;
			case AbilityKbnEnum.DropUp:
				break;
			case AbilityKbnEnum.DeathAttack:
				break;
			case AbilityKbnEnum.DeffAttack:
				break;
			default:
				return 0;
		}
		return result;
	}
	#endregion

	/// <summary>
	/// 座標とサイズをコピーする
	/// </summary>
	/// <param name="baseRect"></param>
	/// <param name="targetObj"></param>
	/// <param name="setParent"></param>
	public static void CopySize(RectTransform baseRect, GameObject targetObj, Transform setParent)
    {
        // Takes the RectTransform of the object and delegates to the overload below.
        RectTransform targetRect = targetObj.GetComponent<RectTransform>();
        CopySize(baseRect, targetRect, setParent);
    }
    public static void CopySize(RectTransform baseRect, RectTransform targetRect, Transform setParent)
    {
        // worldPositionStays is false, so the local values copied below keep their meaning under
        // the new parent instead of being adjusted to preserve the old world position.
        if (setParent != null)
            targetRect.transform.SetParent(setParent, false);

        // Only size, local position and local scale are copied; anchors, pivot and rotation keep
        // the target's own values.
        targetRect.sizeDelta = new Vector2(baseRect.sizeDelta.x, baseRect.sizeDelta.y);
        targetRect.transform.localPosition = new Vector3(
            baseRect.transform.localPosition.x
            , baseRect.transform.localPosition.y
            , baseRect.transform.localPosition.z);
        targetRect.transform.localScale = new Vector3(
            baseRect.transform.localScale.x
            , baseRect.transform.localScale.y
            , baseRect.transform.localScale.z);
    }

    /// <summary>
    /// オブジェクトを数値に変換する
    /// </summary>
    /// <param name="val"></param>
    /// <returns></returns>
    public static int ToInt(object val)
    {
        // Null and empty strings give 0 without logging.
        if (val == null)
            return 0;

        if (val is string && string.IsNullOrEmpty((string)val))
            return 0;

        int result = 0;
        try
        {
            // Non-strings go straight to Convert, which rounds floating values to the nearest even
            // integer, so 2.5 becomes 2.
            if (val is string)
            {
                // Commas are removed as thousands separators, so "1,234" converts to 1234.
                string tmpVal = val.ToString().Replace(",", string.Empty);
                result = System.Convert.ToInt32(tmpVal);
            }
            else
                result = System.Convert.ToInt32(val);
        }
        catch (Exception ex)
        {
            Debug.Log(ex.Message);
            // Any conversion failure, such as "12.5" or a value beyond the int range, is logged
            // and gives 0, so a 0 result cannot be told apart from a real zero.
            result = 0;
        }

        return result;
    }

    /// <summary>
    /// オブジェクトを数値に変換する
    /// </summary>
    /// <param name="val"></param>
    /// <returns></returns>
    public static long ToLong(object val)
    {
        // Same rules as ToInt, with the wider long range.
        if (val == null)
            return 0;

        if (val is string && string.IsNullOrEmpty((string)val))
            return 0;

        long result = 0;
        try
        {
            if (val is string)
            {
                // Commas are stripped the same way, so "1,234,567" converts to 1234567.
                string tmpVal = val.ToString().Replace(",", string.Empty);
                result = System.Convert.ToInt64(tmpVal);
            }
            else
                result = System.Convert.ToInt64(val);
        }
        catch (Exception ex)
        {
            Debug.Log(ex.Message);
            // Failures are logged and give 0, as in ToInt.
            result = 0;
        }

        return result;
    }

    /// <summary>
    /// オブジェクトを小数に変換する
    /// </summary>
    /// <param name="val"></param>
    /// <returns></returns>
    public static float ToFloat(object val)
    {
        // Same null and empty handling as ToInt, returning 0.
        if (val == null)
            return 0;

        if (val is string && string.IsNullOrEmpty((string)val))
            return 0;

        float result = 0;
        try
        {
            if (val is string)
            {
                // Commas are stripped before parsing with the current culture's number format.
                string tmpVal = val.ToString().Replace(",", string.Empty);
                result = System.Convert.ToSingle(tmpVal);
            }
            else
                result = System.Convert.ToSingle(val);
        }
        catch (Exception ex)
        {
            Debug.Log(ex.Message);
            result = 0;
        }

        return result;
    }

    /// <summary>
    /// オブジェクトを文字列に変換する
    /// </summary>
    /// <param name="val"></param>
    /// <returns></returns>
    public static string ToStr(object val)
    {
        // Null and empty strings both give an empty string.
        if (val == null)
            return string.Empty;

        if (val is string && string.IsNullOrEmpty((string)val))
            return string.Empty;

        try
        {
            // Any exception from ToString is logged and an empty string is returned instead.
            return val.ToString();
        }
        catch (Exception ex)
        {
            Debug.Log(ex.Message);
        }

        return string.Empty;
    }

    #region "広告"
    /// <summary>
    /// ゲームID
    /// </summary>
    public static string GameId = "YOUR_GAME_ID";

    /// <summary>
    /// 再生ボタンID
    /// </summary>
    public static string PlacementId = "rewardedVideo";
    #endregion
}
