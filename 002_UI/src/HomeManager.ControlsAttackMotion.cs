/*
 * Declares the serializable control groups HomeManager binds for its battle, home, Roten, quest,
 * item list, option, confirm, talk and help screens. It also declares a small summing helper for
 * alchemy ability values and the coroutine that resolves one landed attack. That coroutine works
 * on targetMonster, objBattleControls, myTStatus, resultList and BattleMode, which it shares with
 * the rest of HomeManager. It updates the health bar in every action mode, but plays sound,
 * popups, particles and monster motion only in Home mode. On a kill it appends a reward log line
 * and then hands off either to the door-battle finish or to the next battle.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using UnityEngine.Advertisements;

public partial class HomeManager : ManagerBase
{
    #region 戦闘クラス
    /// <summary>
    /// Inspector-filled references for the battle screen; the auto-properties further down are
    /// runtime state that Unity does not serialize, so they start at null, false or 0 until
    /// HomeManager assigns them.
    /// </summary>
    [System.Serializable]
    public class BattleControls
    {
        /// <summary>
        /// objMonster is the object that each hit stops, shakes and snaps back; the kill particles
        /// are placed at imgMonster's position instead.
        /// </summary>
        public GameObject objMonster;
        public GameObject objMonster_PivotParent;
        public GameObject objMonsterHidePos;
        public UnityEngine.UI.Image imgMonster;
        public UnityEngine.UI.Image imgHpBarBase;
        public UnityEngine.UI.Image imgHpBar;
        public UnityEngine.UI.Text txtTarget;
        public UnityEngine.UI.Text txtResult;
        public Scroller objScroller;
        public Animator animeChara;
        public BattleMonsterItem objMonsterItem;
        public GameObject objFrameOutPos;
        public GameObject objDamagePosition;
        /// <summary>
        /// Damage popups; DelayRunAttackMotionRoutine takes one per hit through GetNextPopupper.
        /// </summary>
        public BattleDamagePopupper[] objDamages;
        public GameObject pclParent;
        public ParticleSystem pclShine;
        public ParticleSystem pclCoin;
        public ParticleSystem pclItem;
        public ParticleSystem pclLevelUp;
        public UnityEngine.UI.Image imgDoorClear;

        // 画面下部
        public UnityEngine.UI.Button btnEscape;
        public UnityEngine.UI.Button btnSkip;
        public UnityEngine.UI.Button btnFloor;
        public UnityEngine.UI.Button btnDoor;
        public UnityEngine.UI.Text txtFloor;

        // 中央窓
        public GameObject objBattleWindow;
        public UnityEngine.UI.Text txtBattleWindow;

        // ボス戦用
        public GameObject objBossTimer;
        public UnityEngine.UI.Text txtBossTimer;
        /// <summary>初期化済みか</summary>
        public bool IsInitialized { get; set; }
        /// <summary>
        /// Resting position of objMonster; each landed hit snaps the monster back here when it has
        /// drifted in x or y.
        /// </summary>
        public Vector3 BasePos { get; set; }
        /// <summary>戦闘ルーチン</summary>
        public Coroutine runRoutine { get; set; }
        /// <summary>次の戦闘開始ルーチン</summary>
        public Coroutine nextBattleRoutine { get; set; }
        /// <summary>ヒットモーション中ルーチン</summary>
        public List<Coroutine> hitRoutines { get; set; }
        /// <summary>扉ボス用タイマー</summary>
        public float doorTimer { get; set; }
        public Coroutine bossRoutine { get; set; }
        public bool IsManualBattle { get; set; }
    }
    #endregion

    #region ホーム画面クラス
    [System.Serializable]
    public class MyHomeControls
    {
        public UnityEngine.UI.Text txtName;
        public UnityEngine.UI.Text txtLv;
        public UnityEngine.UI.Image imgExp;
        public UnityEngine.UI.Text txtExp;
        public UnityEngine.UI.Text txtAtk;
        public UnityEngine.UI.Text txtSpd;
        public UnityEngine.UI.Text txtRate_Exp;
        public UnityEngine.UI.Text txtRate_Drop;
        public UnityEngine.UI.Text txtRate_Or;
        public UnityEngine.UI.Text txtRate_Renkin;
        public UnityEngine.UI.Text txtRate_SaleSpd;
        public UnityEngine.UI.Text txtRate_SalePrice;
        public KasekiItemObject[] objKasekis;
        public Sprite sprStone;
        public Sprite sprKey;
        public Sprite sprApple;
    }
    #endregion

    #region 露天機クラス
    [System.Serializable]
    public class RotenControls
    {
        public GameObject objCharaPos;
        public RotenItemObject[] objItems;
        public RotenCustomerObject[] objCustomers;
        public GameObject objSerif_Left;
        public UnityEngine.UI.Text txtSerif_Left;
        public GameObject objSerif_Right;
        public UnityEngine.UI.Text txtSerif_Right;
        public UnityEngine.UI.Image imgVoltage;
        public Sprite sprEmpty;
        public Sprite sprApple;
        public Sprite sprQuest;
        public UnityEngine.UI.Image imgHeart;
        /// <summary>売却タイマー</summary>
        public float SaleTimer { get; set; }
        /// <summary>吹き出しルーチン</summary>
        public Coroutine serifRoutine { get; set; }
    }
    #endregion

    #region クエストクラス
    [System.Serializable]
    public class QuestControls
    {
        public HomeQuestObject[] objItems;
        public UnityEngine.UI.Text txtDetail_Title;
        public UnityEngine.UI.Text txtDetail_Naiyo;
        public UnityEngine.UI.Text txtDetail_Prize;
        public UnityEngine.UI.Button btnReport;

        public Sprite sprBg;
        /// <summary>
        /// clearedList is a property, so unlike the Inspector fields above it is not serialized and
        /// stays null until code assigns it.
        /// </summary>
        public List<EQUEST> clearedList {get;set;}
    }
    #endregion

    #region アイテム一覧クラス
    [System.Serializable]
    public class ItemListControls
    {
        public UnityEngine.UI.Text txtTitle;
        public UnityEngine.UI.Text txtPage;
        public UnityEngine.UI.Text txtOrderMode;
        public UnityEngine.UI.Text txtDispMode;
        public GameObject objListParent;
        public GameObject objPrefab;
        public Sprite sprBg;
        public Sprite sprIconBase;
        public Sprite sprSoldOut;
        public GameObject objDetail_Renkin;
        public GameObject objDetail_Description;
        public UnityEngine.UI.Text txtDetail_Name;
        public UnityEngine.UI.Text txtDetail_Desc;
        public UnityEngine.UI.Button btnDetail_Decide;
        public GameObject objButton_Order;
        public GameObject objButton_Display;
        public GameObject objWindow;
        public GameObject objPos_Normal;
        public GameObject objPos_Roten;
        public UnityEngine.UI.Button btnItemCancel;
        public UnityEngine.UI.Button btnItemFull;
        /// <summary>
        /// These list, page and mode properties hold runtime paging state; being properties, they
        /// are not serialized and start null or zero.
        /// </summary>
        public List<HomeItemObject> objItems { get; set; }
        public List<TITEM> TItems { get; set; }
        public int MaxPage { get; set; }
        public int NowPage { get; set; }
        public int ItemCount { get; set; }
        public CommonFunction.SortKbnEnum SortMode { get; set; }
        public CommonFunction.DisplayKbnEnum DisplayMode { get; set; }

        // 錬金詳細
        public UnityEngine.UI.Text txtRenkin_Title;
        public UnityEngine.UI.Text txtRenkin_BaseCost;
        public UnityEngine.UI.Text txtRenkin_Cost;
        public UnityEngine.UI.Text txtRenkin_Result;
        public UnityEngine.UI.Text txtRenkin_Rate;
        public UnityEngine.UI.Button btnRenkin_Decide;
    }
    #endregion

    #region オプションクラス
    [System.Serializable]
    public class OptionControls
    {
        public UnityEngine.UI.Slider slBgm;
        public UnityEngine.UI.Slider slEffect;
        public UnityEngine.UI.Toggle tglEffect;
    }
    #endregion

    #region 確認クラス
    [System.Serializable]
    public class ConfirmControls
    {
        public GameObject objMain;
        public GameObject objConfirmWindow;
        public GameObject objRenkinWindow;
        public GameObject objTenseiWindow;
        public GameObject objDoorWindow;
        public GameObject objRenkinTubo;
        public UnityEngine.UI.Text txtNaiyo;
        public GameObject objButtonYes;
        public GameObject objButtonNo;
        public GameObject objButtonOk;

        public UnityEngine.UI.InputField objInputBox;
        public UnityEngine.UI.Text txtPlaceHolder;

        public ParticleSystem pclMaterial;

        public UnityEngine.UI.Button btnButtonYes;
        public UnityEngine.UI.Button btnButtonNo;
        public UnityEngine.UI.Button btnButtonOk;

        // 転生
        public UnityEngine.UI.Text txtTensei_Cnt;
        public UnityEngine.UI.Text txtTensei_Apple;
        public UnityEngine.UI.Text txtTensei_Lv;
        public UnityEngine.UI.Text txtTensei_Atk;
        public UnityEngine.UI.Text txtTensei_Spd;
        public UnityEngine.UI.Button btnTensei_Decide;

        // 扉決戦
        public UnityEngine.UI.Text txtDoor_title;
    }
    #endregion

    #region 会話クラス
    [System.Serializable]
    public class TalkControls
    {
        public GameObject objUnderBox;
        public GameObject objUnderLine;
        public UnityEngine.UI.Text txtName;
        public UnityEngine.UI.Text txtSerif;
        public UnityEngine.UI.Text txtBunsyo;
        public GameObject objMiddleBox;
        public UnityEngine.UI.Text txtJimaku;
        public GameObject[] objCharaPos;
        public GameObject[] objHides;

        public HyphenationJpn hxtSerif;
        public HyphenationJpn hxtBunsyo;
        public HyphenationJpn hxtJimaku;

        public UnityEngine.UI.Button btnSkip;
    }
    #endregion

    #region ヘルプクラス
    [System.Serializable]
    public class HelpControls
    {
        public GameObject objHelpParent;
        public GameObject objPrefab;
        public HomeTutorialManager myManager { get; set; }
    }
    #endregion

    /// <summary>
    /// Pairs an ability kind with its list of values and exposes their total as Ability.
    /// </summary>
    private class RenkinInfo
    {
        /// <summary>能力区分</summary>
        public int AbilityKbn { get; set; }
        /// <summary>能力値リスト</summary>
        public List<long> AbilityList { get; set; }
        /// <summary>能力値</summary>
        public long Ability
        {
            get
            {
                // A missing or empty list counts as zero ability instead of throwing.
                if (AbilityList == null || AbilityList.Count == 0)
                {
                    return 0;
                }

                long ret = 0;
                // Adds every entry in order, e.g. the values 3, 5 and -2 give 6.
                for (int i = 0; i < AbilityList.Count; i++)
                {
                    ret += AbilityList[i];
                }

                return ret;
            }
        }
    }

    #region 攻撃モーションして死んだ時の処理
    /// <summary>
    /// Plays one landed hit after a delay: sound, health bar, damage popup and monster reset, then,
    /// when isKilled is set, the reward log, particles and the start of the next battle. The hpRate
    /// argument is ignored and recomputed from the monster's current health.
    /// </summary>
    private IEnumerator DelayRunAttackMotionRoutine(float waitTime, CommonFunction.ActionKbn actionKbn, float hpRate, bool isDeathAttack, long dmg, bool isDoubleAttack, bool isCritical, bool isKilled, long exp, long coin, string itemName, bool isAutoAttack, bool isLevelUp)
    {
        // A zero or negative delay skips the yield, so the whole hit resolves inside the
        // StartCoroutine call that launched it.
        if(waitTime > 0f)
        {
            yield return new WaitForSeconds(waitTime);
        }

        if (CommonManager.NowActionMode == CommonFunction.ActionMode.Home)
        {
            // Unmatched action kinds play no sound.
            switch (actionKbn)
            {
                case CommonFunction.ActionKbn.Swing:
                    PlaySE(CommonFunction.EffectNo.swing);
                    break;
                case CommonFunction.ActionKbn.Stab:
                    PlaySE(CommonFunction.EffectNo.stab);
                    break;
                case CommonFunction.ActionKbn.Skill:
                    PlaySE(CommonFunction.EffectNo.skill);
                    break;
                default:
                    break;
            }
        }

        // The passed hpRate is overwritten from live health, e.g. Hp 30 of HP 120 fills a quarter
        // of the bar; a kill only zeroes Hp further down, so the bar shows whatever Hp held at
        // this point.
        hpRate = (float)targetMonster.Hp / targetMonster.recRMONSTER.HP;
        objBattleControls.imgHpBar.fillAmount = hpRate;

        if (CommonManager.NowActionMode == CommonFunction.ActionMode.Home)
        {
            // Any tween still running on the monster is stopped before the hit motion starts and
            // before the position reset below.
            iTween.Stop(objBattleControls.objMonster);
            objBattleControls.objMonsterItem.Hit(targetMonster.recRMONSTER.Scale);
            var dp = GetNextPopupper();
            if (isDeathAttack)
            {
                // 死んだ時のダメージ表示
                dp.ShowDamage("ぴゅ～ん", objBattleControls.objDamagePosition.transform.position, true);
            }
            else
            {
                // 通常のダメージ表示
                long viewDmg = dmg;
                // For a double attack the popupper is flagged and given half the damage, truncated
                // by long division, e.g. 101 shows as 50.
                if (isDoubleAttack)
                {
                    // 超革新スキルだった時

                    dp.IsDoubleMode = isDoubleAttack;
                    viewDmg = viewDmg / 2;
                }
                dp.ShowDamage(viewDmg, objBattleControls.objDamagePosition.transform.position, isCritical);
            }

            // モンスター位置を基準位置に戻す
            var monsterPos = objBattleControls.objMonster.transform.position;
            var basePos = objBattleControls.BasePos;
            // Only x and y are compared, but z is restored as well whenever either of them
            // differs.
            if (monsterPos.x != basePos.x || monsterPos.y != basePos.y)
            {
                objBattleControls.objMonster.transform.position = new Vector3(basePos.x, basePos.y, basePos.z);
            }
        }

        // 死亡判定をしていたり死んでいたら死亡処理
        if (isKilled)
        {
            // Health is set to zero only after the bar has already been drawn from the earlier
            // value.
            targetMonster.Hp = 0;

            // The log list is created on the first kill that finds it null.
            if (resultList == null)
            {
                resultList = new List<string>();
            }

            // 倒した時の報酬処理ログを作る
            string expStr = exp.ToString();
            string coinStr = coin.ToString();
            string itemStr = itemName;

            // Attacks that were not automatic mark both exp and coin with an up arrow.
            if (!isAutoAttack)
            {
                expStr += "(↑)";
                coinStr += "(↑)";
            }

            // The ×count suffix is added only for a real item name, neither empty nor "-", and
            // only when ItemDropCnt exceeds 1, e.g. Potion with a count of 3 becomes Potion×3.
            if (!string.IsNullOrEmpty(itemStr) && !"-".Equals(itemName))
            {
                if (myTStatus.ItemDropCnt > 1)
                {
                    itemStr += "×" + myTStatus.ItemDropCnt;
                }
            }
            // The zero checks run after the arrow suffix, so a manual kill with 0 coin shows "-"
            // rather than "0(↑)".
            if (coin == 0)
            {
                coinStr = "-";
            }
            if (exp == 0)
            {
                expStr = "-";
            }
            resultList.Add(string.Format("経験値:<color=aqua>{0}</color>　オル:<color=yellow>{1}</color>　アイテム:<color=white>{2}</color>", expStr, coinStr, itemStr));
            // Every kill resets resultTimer to 10, whatever it held before.
            resultTimer = 10.0f;

            if (CommonManager.NowActionMode == CommonFunction.ActionMode.Home)
            {
                PlaySE(CommonFunction.EffectNo.prize, 2);

                // 光パーティクル
                Vector3 bomPos = new Vector3(objBattleControls.imgMonster.transform.position.x, objBattleControls.imgMonster.transform.position.y, objBattleControls.imgMonster.transform.position.z);

                // The particle parent is moved to the monster image's position before any effect
                // plays.
                objBattleControls.pclParent.transform.position = bomPos;
                // Shine is dropped when effects are skipped; coin always plays, item only for a
                // real item name, and level-up only when isLevelUp is set.
                if (!CommonManager.IsSkipEffect)
                {
                    PlayParticle(objBattleControls.pclShine);
                }
                PlayParticle(objBattleControls.pclCoin);
                if (!string.IsNullOrEmpty(itemName) && !"-".Equals(itemName))
                {
                    PlayParticle(objBattleControls.pclItem);
                }
                if (isLevelUp)
                {
                    PlayParticle(objBattleControls.pclLevelUp);
                }

                // An inactive monster is not moved; an active one slides toward objFrameOutPos
                // over 0.25.
                if (objBattleControls.objMonster.activeSelf)
                {
                    CommonFunction.DoMotion_Move(objBattleControls.objMonster, objBattleControls.objFrameOutPos.transform.position, 0.25f);
                }
            }

            // Door battles end through FinishedDoorBattle; every other mode queues the next battle
            // after 0.25 and keeps the coroutine handle in nextBattleRoutine.
            if (BattleMode == CommonFunction.BattleMode.Door)
            {
                // 扉モード
                FinishedDoorBattle();
            }
            else
            {
                objBattleControls.nextBattleRoutine = StartCoroutine(NextBattleRoutine(0.25f, false));// 次の戦闘へ
            }
            // isManualKilled is written only on a kill and records whether that kill came from a
            // non-automatic attack.
            isManualKilled = !isAutoAttack;
        }
    }
    #endregion
}
