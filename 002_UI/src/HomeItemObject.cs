/*
 * Drives one cell of the home item list window, shared by many list modes. SetInitialData wires it
 * to HomeManager once. SetMode then sets which controls show and resets the sold-out mark, and
 * ShowData fills the texts for that mode from a TITEM and activates the cell, so SetMode must come
 * before ShowData. Select and UnSelect swap between two colour sets through SetBg and tell
 * HomeManager about the chosen item. The plus and minus buttons run ChangeNum, which on first use
 * waits for HomeManager to load the item's data, then steps and wraps the count and stores it in
 * the TITEM's SelCount.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class HomeItemObject : ManagerBase
{
    public Image imgBack;

    public Image imgIconBase;

    public Image imgIcon;

    public Text txtHoldNum;

    public Text txtTop;

    public Text txtBottom1;

    public Text txtBottom2;

    public Outline outTop;

    public Outline outBottom;

    /// <summary>
    /// Quantity controls; SetMode shows them only in BuyByOr, the Roten modes and Renkin, the same
    /// modes whose plus and minus handlers act.
    /// </summary>
    public GameObject objNumChangeArea;

    /// <summary>
    /// Shows the current count; ChangeNum reads this text back as the value to step from.
    /// </summary>
    public Text txtNum;

    public GameObject objButton;

    public Image imgSoldOut;

    private HomeManager myHomeManager;

    /// <summary>
    /// Selection state; SetBg(1) is used while true and SetBg(0) while false.
    /// </summary>
    private bool isMeActive;

    private Sprite sprSoldOut;

    /// <summary>
    /// None after SetInitialData and Clear; in None, ShowData fills no text and the plus and minus
    /// buttons do nothing.
    /// </summary>
    private CommonFunction.ItemListWindowMode myMode;

    private TITEM myData;

    /// <summary>
    /// Kept with myData so ReShowData can redraw with the same cap.
    /// </summary>
    private long myMaxValue;

    public List<EITEM> MyItems { get; set; }

    public bool IsActive
    {
        get
        {
            return isMeActive;
        }
    }

    public TITEM TItem
    {
        get
        {
            return myData;
        }
    }

    /// <summary>
    /// Read from the sold-out image's visibility, so it reflects the last SetMode and ShowData.
    /// Select uses it to enable the decide button.
    /// </summary>
    public bool IsSoldOut
    {
        get
        {
            return imgSoldOut.gameObject.activeSelf;
        }
    }

    private void Awake()
    {
        AwakeBase();
    }

    private void Start()
    {
        StartBase();
    }

    /// <summary>
    /// Leaves the mode at None, so SetMode is still needed before ShowData shows anything.
    /// </summary>
    public void SetInitialData(HomeManager setManager, Sprite sprBg, Sprite sprIconBase, Sprite sprSold)
    {
        myHomeManager = setManager;
        imgBack.sprite = sprBg;
        sprSoldOut = sprSold;
        imgIconBase.sprite = sprIconBase;
        myMode = CommonFunction.ItemListWindowMode.None;
    }

    /// <summary>
    /// bgKbn 0 is the unselected look and 1 the selected one; other values change nothing. The
    /// backing, the top and bottom text colours and both outlines are set together, and txtBottom2
    /// is left alone.
    /// </summary>
    private void SetBg(int bgKbn)
    {
        bool isKaseki = false;
        // The rarity colour needs RItem set, the Kaseki kind and a non-empty ItemList; anything
        // else uses the plain top colour.
        if (myData != null && myData.RItem != null && myData.RItem.ItemKbn == (int)CommonFunction.ItemKbnEnum.Kaseki && myData.ItemList != null && myData.ItemList.Count > 0)
        {
            isKaseki = true;
        }
        switch (bgKbn)
        {
            case 0:
                imgBack.color = new Color(0.5019608f, 0.35686275f, 0.14509805f, 1f);
                if (!isKaseki)
                {
                    txtTop.color = new Color(1f, 0.91764706f, 0.7411765f, 1f);
                }
                else
                {
                    // Only the first entry of ItemList decides the colour, and an unlisted rarity
                    // falls back to the plain colour.
                    switch (myData.ItemList[0].RareKbn)
                    {
                        case (int)CommonFunction.RareKbnEnum.Normal:
                            txtTop.color = new Color(0.53333336f, 0.9137255f, 0.33333334f, 1f);
                            break;
                        case (int)CommonFunction.RareKbnEnum.Rare:
                            txtTop.color = new Color(0.5294118f, 0.8745098f, 1f, 1f);
                            break;
                        case (int)CommonFunction.RareKbnEnum.HyperRare:
                            txtTop.color = new Color(0.8980392f, 0.5372549f, 1f, 1f);
                            break;
                        case (int)CommonFunction.RareKbnEnum.Special:
                            txtTop.color = new Color(1f, 0.47843137f, 0.47843137f, 1f);
                            break;
                        case (int)CommonFunction.RareKbnEnum.Legend:
                            txtTop.color = new Color(1f, 0.9411765f, 0.16862746f, 1f);
                            break;
                        default:
                            txtTop.color = new Color(1f, 0.91764706f, 0.7411765f, 1f);
                            break;
                    }
                }
                outTop.effectColor = Color.black;
                txtBottom1.color = new Color(1f, 0.91764706f, 0.7411765f, 1f);
                outBottom.effectColor = Color.black;
                return;

            case 1:
                imgBack.color = new Color(1f, 0.9764706f, 0.93333334f, 1f);
                if (!isKaseki)
                {
                    txtTop.color = new Color(0.2784314f, 0.20392157f, 0.039215688f, 1f);
                }
                else
                {
                    // Same rarity mapping as above, with a second palette for the selected look.
                    switch (myData.ItemList[0].RareKbn)
                    {
                        case (int)CommonFunction.RareKbnEnum.Normal:
                            txtTop.color = new Color(0.09803922f, 0.28627452f, 0f, 1f);
                            break;
                        case (int)CommonFunction.RareKbnEnum.Rare:
                            txtTop.color = new Color(0.07450981f, 0.21176471f, 0.85882354f, 1f);
                            break;
                        case (int)CommonFunction.RareKbnEnum.HyperRare:
                            txtTop.color = new Color(0.42745098f, 0.019607844f, 0.54509807f, 1f);
                            break;
                        case (int)CommonFunction.RareKbnEnum.Special:
                            txtTop.color = new Color(0.79607844f, 0.03529412f, 0.03529412f, 1f);
                            break;
                        case (int)CommonFunction.RareKbnEnum.Legend:
                            txtTop.color = new Color(0.42352942f, 0.44705883f, 0f, 1f);
                            break;
                        default:
                            txtTop.color = new Color(0.2784314f, 0.20392157f, 0.039215688f, 1f);
                            break;
                    }
                }
                outTop.effectColor = new Color(1f, 0.93333334f, 0.64705884f, 1f);
                outBottom.effectColor = new Color(1f, 0.93333334f, 0.64705884f, 1f);
                txtBottom1.color = new Color(0.2784314f, 0.20392157f, 0.039215688f, 1f);
                return;
        }
    }

    /// <summary>
    /// Blanks all texts, makes the icon fully transparent, drops the data and resets the mode and
    /// the highlight. The cell stays active, and ReShowData does nothing until ShowData is called
    /// again.
    /// </summary>
    public void Clear()
    {
        myMode = CommonFunction.ItemListWindowMode.None;
        isMeActive = false;
        imgIcon.sprite = null;
        imgIcon.color = new Color(1f, 1f, 1f, 0f);
        txtTop.text = string.Empty;
        txtBottom1.text = string.Empty;
        txtBottom2.text = string.Empty;
        txtHoldNum.text = string.Empty;
        txtNum.text = string.Empty;
        txtNum.color = Color.white;
        myData = null;
        UnSelect();
    }

    /// <summary>
    /// Each call hides the sold-out mark, shows txtBottom1 and hides txtBottom2, so every ShowData
    /// starts from that state; ShowData may change all three. Modes not listed leave the quantity
    /// controls and the button as they were.
    /// </summary>
    public void SetMode(CommonFunction.ItemListWindowMode mode)
    {
        myMode = mode;
        imgSoldOut.gameObject.SetActive(false);
        txtBottom1.gameObject.SetActive(true);
        txtBottom2.gameObject.SetActive(false);
        switch (myMode)
        {
            case CommonFunction.ItemListWindowMode.HoldItems:
                objNumChangeArea.SetActive(false);
                objButton.SetActive(false);
                txtBottom1.alignment = TextAnchor.MiddleLeft;
                break;
            case CommonFunction.ItemListWindowMode.BuyByOr:
                objNumChangeArea.SetActive(true);
                objButton.SetActive(true);
                txtBottom1.alignment = TextAnchor.MiddleLeft;
                break;
            case CommonFunction.ItemListWindowMode.BuyByApple:
                objNumChangeArea.SetActive(false);
                objButton.SetActive(true);
                txtBottom1.alignment = TextAnchor.MiddleLeft;
                break;
            case CommonFunction.ItemListWindowMode.BuyApple:
                objNumChangeArea.SetActive(false);
                objButton.SetActive(true);
                txtBottom1.alignment = TextAnchor.MiddleLeft;
                break;
            case CommonFunction.ItemListWindowMode.ItemLibrary:
                objNumChangeArea.SetActive(false);
                objButton.SetActive(true);
                txtBottom1.alignment = TextAnchor.MiddleLeft;
                break;
            case CommonFunction.ItemListWindowMode.MonsterLibrary:
                objNumChangeArea.SetActive(false);
                objButton.SetActive(true);
                txtBottom1.alignment = TextAnchor.MiddleLeft;
                break;
            case CommonFunction.ItemListWindowMode.Roten_1:
            case CommonFunction.ItemListWindowMode.Roten_2:
            case CommonFunction.ItemListWindowMode.Roten_3:
            case CommonFunction.ItemListWindowMode.Roten_4:
            case CommonFunction.ItemListWindowMode.Roten_5:
            case CommonFunction.ItemListWindowMode.Roten_6:
                objNumChangeArea.SetActive(true);
                objButton.SetActive(true);
                txtBottom1.alignment = TextAnchor.MiddleLeft;
                break;
            case CommonFunction.ItemListWindowMode.Renkin:
                objNumChangeArea.SetActive(true);
                objButton.SetActive(true);
                txtBottom1.alignment = TextAnchor.MiddleLeft;
                break;
            case CommonFunction.ItemListWindowMode.Kaseki_1:
            case CommonFunction.ItemListWindowMode.Kaseki_2:
            case CommonFunction.ItemListWindowMode.Kaseki_3:
            case CommonFunction.ItemListWindowMode.Kaseki_4:
            case CommonFunction.ItemListWindowMode.Kaseki_5:
                objNumChangeArea.SetActive(false);
                objButton.SetActive(true);
                txtBottom1.alignment = TextAnchor.MiddleLeft;
                break;
            case CommonFunction.ItemListWindowMode.SenarioLibrary:
                objNumChangeArea.SetActive(false);
                objButton.SetActive(true);
                txtBottom1.alignment = TextAnchor.MiddleLeft;
                break;
        }
    }

    /// <summary>
    /// Redraws from the stored data and cap; an inactive cell or one without data is skipped.
    /// </summary>
    public void ReShowData()
    {
        if (!gameObject.activeSelf || myData == null)
        {
            return;
        }
        ShowData(myData, myMaxValue);
    }

    /// <summary>
    /// maxVal is the quantity cap ChangeNum applies in Roten modes. Assumes RItem, or RMonster /
    /// RSenario_List in the library modes, is set for the current mode.
    /// </summary>
    public void ShowData(TITEM useData, long maxVal)
    {
        myData = useData;
        myMaxValue = maxVal;
        // The background is set first, after myData is assigned, since SetBg reads myData to
        // colour a Kaseki item by rarity.
        if (isMeActive)
        {
            SetBg(1);
        }
        else
        {
            SetBg(0);
        }
        switch (myMode)
        {
            case CommonFunction.ItemListWindowMode.HoldItems:
                txtTop.text = myData.RItem.ItemNm;
                txtHoldNum.text = "x" + myData.HoldNum.ToString();
                // For Kaseki items the hold count becomes blank when KasekiKbn is 0 and "Ｅ"
                // otherwise. The rarity name is appended to the name, and the first ability goes
                // into txtBottom1.
                if (myData.RItem.ItemKbn == (int)CommonFunction.ItemKbnEnum.Kaseki && myData.ItemList != null && myData.ItemList.Count > 0)
                {
                    if (myData.ItemList[0].KasekiKbn == 0)
                    {
                        txtHoldNum.text = string.Empty;
                    }
                    else
                    {
                        txtHoldNum.text = "Ｅ";
                    }
                    txtTop.text += CommonFunction.GetRarelityName(myData.ItemList[0].RareKbn);
                    txtBottom1.text = CommonFunction.GetAbilityString(myData.ItemList[0].AbilityKbn1, myData.ItemList[0].Ability1);
                }
                if (myData.RItem.ItemKbn == (int)CommonFunction.ItemKbnEnum.Syohi)
                {
                    txtBottom1.text = CommonFunction.GetAbilityString(myData.RItem.AbilityKbn, myData.RItem.Ability);
                    break;
                }
                // Other kinds with a description get a fixed note in place of an ability; without
                // one, txtBottom1 is not written here.
                if (myData.RItem.ItemKbn != (int)CommonFunction.ItemKbnEnum.Syohi && myData.RItem.ItemKbn != (int)CommonFunction.ItemKbnEnum.Kaseki && !string.IsNullOrEmpty(myData.RItem.Description))
                {
                    txtBottom1.text = "※詳細はアイテムずかんを参照";
                    break;
                }
                break;

            case CommonFunction.ItemListWindowMode.BuyByOr:
                txtTop.text = myData.RItem.ItemNm;
                // The format groups thousands, so 1500 shows as "1,500オル" and 0 as "0オル".
                txtBottom1.text = myData.RItem.Price.ToString("##,##0オル");
                txtNum.text = myData.SelCount.ToString();
                txtHoldNum.text = "x" + myData.HoldNum.ToString();
                // A one-time item already held is marked sold out and loses its quantity controls.
                // IsSoldOut then turns true, so Select disables the decide button.
                if (CommonFunction.IsOneTimeItem(myData.ItemCd) && myData.HoldNum > 0L)
                {
                    imgSoldOut.sprite = sprSoldOut;
                    imgSoldOut.gameObject.SetActive(true);
                    objNumChangeArea.SetActive(false);
                    break;
                }
                break;

            case CommonFunction.ItemListWindowMode.BuyByApple:
                txtTop.text = myData.RItem.ItemNm;
                txtBottom1.text = myData.RItem.Price.ToString("##,##0コ");
                if (CommonFunction.IsOneTimeItem(myData.ItemCd) && myData.HoldNum > 0L)
                {
                    imgSoldOut.sprite = sprSoldOut;
                    imgSoldOut.gameObject.SetActive(true);
                }
                // Item code 10006 is also marked sold out once 3 or more are held, and item code
                // 10000 gets no hold count.
                if (myData.ItemCd == 10006 && myData.HoldNum >= 3L)
                {
                    imgSoldOut.sprite = sprSoldOut;
                    imgSoldOut.gameObject.SetActive(true);
                }
                if (myData.ItemCd != 10000)
                {
                    txtHoldNum.text = "x" + myData.HoldNum.ToString();
                    break;
                }
                break;

            case CommonFunction.ItemListWindowMode.BuyApple:
                txtTop.text = myData.RItem.ItemNm;
                // Price is shown with a leading yen sign and thousands grouping, with no unit
                // after it.
                txtBottom1.text = "￥" + myData.RItem.Price.ToString("##,##0");
                break;

            case CommonFunction.ItemListWindowMode.ItemLibrary:
                txtTop.text = myData.RItem.ItemNm;
                txtBottom1.text = myData.Tag;
                txtHoldNum.text = "No." + myData.ItemSeq.ToString();
                // An entry with no history record, or one whose record has ItemCd 0, gets its icon
                // tinted black.
                if (myData.EItem_History == null || myData.EItem_History.ItemCd == 0)
                {
                    imgIcon.color = Color.black;
                    break;
                }
                break;

            case CommonFunction.ItemListWindowMode.MonsterLibrary:
                txtTop.text = myData.RMonster.MonsterNm;
                txtBottom1.text = myData.Tag;
                txtHoldNum.text = "No." + myData.RMonster.MonsterNo.ToString();
                // A negative ItemSeq tints the monster's icon black.
                if (myData.ItemSeq < 0)
                {
                    imgIcon.color = Color.black;
                    break;
                }
                break;

            case CommonFunction.ItemListWindowMode.Roten_1:
            case CommonFunction.ItemListWindowMode.Roten_2:
            case CommonFunction.ItemListWindowMode.Roten_3:
            case CommonFunction.ItemListWindowMode.Roten_4:
            case CommonFunction.ItemListWindowMode.Roten_5:
            case CommonFunction.ItemListWindowMode.Roten_6:
                txtTop.text = myData.RItem.ItemNm;
                txtNum.text = myData.SelCount.ToString();
                txtHoldNum.text = "x" + myData.HoldNum.ToString();
                txtBottom1.text = myData.RItem.Price.ToString("##,##0オル");
                // For a Kaseki item, the price comes from GetKasekiPrice on the first entry of
                // ItemList instead of the catalogue price.
                if (myData.RItem.ItemKbn == (int)CommonFunction.ItemKbnEnum.Kaseki && myData.ItemList != null && myData.ItemList.Count > 0)
                {
                    txtBottom1.text = CommonFunction.GetKasekiPrice(myData.ItemList[0]).ToString("##,##0オル");
                }
                if (myData.RItem.ItemKbn == (int)CommonFunction.ItemKbnEnum.Kaseki && myData.ItemList != null && myData.ItemList.Count > 0)
                {
                    if (myData.ItemList[0].KasekiKbn == 0)
                    {
                        txtHoldNum.text = string.Empty;
                    }
                    else
                    {
                        txtHoldNum.text = "Ｅ";
                    }
                    txtTop.text += CommonFunction.GetRarelityName(myData.ItemList[0].RareKbn);
                    break;
                }
                break;

            case CommonFunction.ItemListWindowMode.Renkin:
                txtTop.text = myData.RItem.ItemNm;
                txtNum.text = myData.SelCount.ToString();
                txtHoldNum.text = "x" + myData.HoldNum.ToString();
                // Kaseki and Syohi items move their ability text into txtBottom2 and hide
                // txtBottom1; the next SetMode puts both back.
                if (myData.RItem.ItemKbn == (int)CommonFunction.ItemKbnEnum.Kaseki && myData.ItemList != null && myData.ItemList.Count > 0)
                {
                    if (myData.ItemList[0].KasekiKbn == 0)
                    {
                        txtHoldNum.text = string.Empty;
                    }
                    else
                    {
                        txtHoldNum.text = "Ｅ";
                    }
                    txtTop.text += CommonFunction.GetRarelityName(myData.ItemList[0].RareKbn);
                    txtBottom1.gameObject.SetActive(false);
                    txtBottom2.gameObject.SetActive(true);
                    txtBottom2.text = CommonFunction.GetAbilityString(myData.ItemList[0].AbilityKbn1, myData.ItemList[0].Ability1);
                }
                if (myData.RItem.ItemKbn == (int)CommonFunction.ItemKbnEnum.Syohi)
                {
                    txtBottom1.gameObject.SetActive(false);
                    txtBottom2.gameObject.SetActive(true);
                    txtBottom2.text = CommonFunction.GetAbilityString(myData.RItem.AbilityKbn, myData.RItem.Ability);
                    break;
                }
                break;

            case CommonFunction.ItemListWindowMode.Kaseki_1:
            case CommonFunction.ItemListWindowMode.Kaseki_2:
            case CommonFunction.ItemListWindowMode.Kaseki_3:
            case CommonFunction.ItemListWindowMode.Kaseki_4:
            case CommonFunction.ItemListWindowMode.Kaseki_5:
                txtTop.text = myData.RItem.ItemNm;
                if (myData.RItem.ItemKbn == (int)CommonFunction.ItemKbnEnum.Kaseki && myData.ItemList != null && myData.ItemList.Count > 0)
                {
                    if (myData.ItemList[0].KasekiKbn == 0)
                    {
                        txtHoldNum.text = string.Empty;
                    }
                    else
                    {
                        txtHoldNum.text = "Ｅ";
                    }
                    txtTop.text += CommonFunction.GetRarelityName(myData.ItemList[0].RareKbn);
                    txtBottom1.text = CommonFunction.GetAbilityString(myData.ItemList[0].AbilityKbn1, myData.ItemList[0].Ability1);
                    break;
                }
                break;

            case CommonFunction.ItemListWindowMode.SenarioLibrary:
                // Code 1 gets a fixed title; any other code shows floor SenarioCd - 1, so
                // SenarioCd 4 gives "3階クリアシナリオ".
                if (myData.RSenario_List.SenarioCd == 1)
                {
                    txtTop.text = "オープニングシナリオ";
                    txtBottom1.text = myData.RSenario_List.SenarioNm;
                }
                else
                {
                    txtTop.text = ((myData.RSenario_List.SenarioCd - 1).ToString() + "階クリアシナリオ");
                    txtBottom1.text = myData.RSenario_List.SenarioNm;
                }
                txtHoldNum.text = string.Empty;
                break;
        }
        // The cell is activated even when the mode filled no text.
        gameObject.SetActive(true);
    }

    /// <summary>
    /// Returns 0 without data, the monster number in MonsterLibrary, a fixed 30000 in
    /// SenarioLibrary, and otherwise the item icon. A Kaseki item is offset by rarity: IconNo 500
    /// with RareKbn 3 gives 502, while RareKbn 1 keeps the base icon.
    /// </summary>
    public int GetIconNo()
    {
        if (myData == null)
        {
            return 0;
        }
        switch (myMode)
        {
            case CommonFunction.ItemListWindowMode.MonsterLibrary:
                return myData.RMonster.MonsterNo;

            case CommonFunction.ItemListWindowMode.SenarioLibrary:
                return 30000;

            default:
                if (myData.RItem.ItemKbn == (int)CommonFunction.ItemKbnEnum.Kaseki && myData.ItemList != null && myData.ItemList.Count > 0)
                {
                    return myData.RItem.IconNo + myData.ItemList[0].RareKbn - 1;
                }
                return myData.RItem.IconNo;
        }
    }

    /// <summary>
    /// Shows the item in HomeManager's detail view, switches to the selected look and enables the
    /// decide button unless the cell is sold out. No sound is played here.
    /// </summary>
    public void Select()
    {
        myHomeManager.ShowItemDetailData(myData);
        isMeActive = true;
        SetBg(1);
        myHomeManager.SetDecideButtonEnabled(!IsSoldOut);
    }

    public void UnSelect()
    {
        isMeActive = false;
        SetBg(0);
    }

    public void OnSelectButtonClicked()
    {
        // A click on the already selected cell does nothing, not even the sound.
        if (isMeActive)
        {
            return;
        }
        PlaySE(CommonFunction.EffectNo.button);
        Select();
    }

    public void OnDecreaseButtonClicked()
    {
        // Only modes with quantity controls react; the rest ignore the click without a sound.
        switch (myMode)
        {
            case CommonFunction.ItemListWindowMode.BuyByOr:
                PlaySE(CommonFunction.EffectNo.button);
                StartCoroutine(ChangeNum(-1));
                break;

            case CommonFunction.ItemListWindowMode.Roten_1:
            case CommonFunction.ItemListWindowMode.Roten_2:
            case CommonFunction.ItemListWindowMode.Roten_3:
            case CommonFunction.ItemListWindowMode.Roten_4:
            case CommonFunction.ItemListWindowMode.Roten_5:
            case CommonFunction.ItemListWindowMode.Roten_6:
                PlaySE(CommonFunction.EffectNo.button);
                StartCoroutine(ChangeNum(-1));
                break;

            case CommonFunction.ItemListWindowMode.Renkin:
                PlaySE(CommonFunction.EffectNo.button);
                StartCoroutine(ChangeNum(-1));
                break;
        }
    }

    public void OnIncreaseButtonClicked()
    {
        switch (myMode)
        {
            case CommonFunction.ItemListWindowMode.BuyByOr:
                PlaySE(CommonFunction.EffectNo.button);
                StartCoroutine(ChangeNum(1));
                break;

            case CommonFunction.ItemListWindowMode.Roten_1:
            case CommonFunction.ItemListWindowMode.Roten_2:
            case CommonFunction.ItemListWindowMode.Roten_3:
            case CommonFunction.ItemListWindowMode.Roten_4:
            case CommonFunction.ItemListWindowMode.Roten_5:
            case CommonFunction.ItemListWindowMode.Roten_6:
                PlaySE(CommonFunction.EffectNo.button);
                StartCoroutine(ChangeNum(1));
                break;

            case CommonFunction.ItemListWindowMode.Renkin:
                PlaySE(CommonFunction.EffectNo.button);
                StartCoroutine(ChangeNum(1));
                break;
        }
    }

    /// <summary>
    /// Steps the count by val and wraps it within a mode-specific limit. The first change for an
    /// item whose IsSelectedItem is false asks HomeManager to load its data and polls every 0.1 s
    /// until the load sets isEndGetHomeItemsData. It then marks the item selected and redraws, so
    /// later changes skip the load. The count is read from txtNum and written to SelCount and
    /// txtNum, and the change may select the cell and refresh the Renkin window.
    /// </summary>
    private IEnumerator ChangeNum(int val)
    {
        if (!myData.IsSelectedItem)
        {
            // The flag is cleared before the load starts, so the loop waits for this load and not
            // an earlier finished one.
            myHomeManager.isEndGetHomeItemsData = false;
            StartCoroutine(myHomeManager.GetHomeItemsData(myData.ItemCd, myData.ItemList));
            while (!myHomeManager.isEndGetHomeItemsData)
            {
                yield return new WaitForSeconds(0.1f);
            }
            myData.IsSelectedItem = true;
            // The redraw rewrites txtNum from SelCount before it is read below.
            ReShowData();
        }
        string strVal = txtNum.text;
        // An empty count text is taken as 0.
        if (string.IsNullOrEmpty(strVal))
        {
            strVal = "0";
        }
        long iVal = CommonFunction.ToInt(strVal) + (long)val;
        long maxVal = myMaxValue;
        switch (myMode)
        {
            case CommonFunction.ItemListWindowMode.BuyByOr:
                // One-time items toggle between 0 and 1. Others run from 0 to 999, so 0 minus 1
                // gives 999 and 999 plus 1 gives 0. maxVal stays myMaxValue here, and the
                // highlight below compares against it.
                if (CommonFunction.IsOneTimeItem(myData.ItemCd))
                {
                    if (iVal < 0L)
                    {
                        iVal = 1L;
                    }
                    if (iVal > 1L)
                    {
                        iVal = 0L;
                    }
                }
                else
                {
                    if (iVal < 0L)
                    {
                        iVal = 999L;
                    }
                    if (iVal > 999L)
                    {
                        iVal = 0L;
                    }
                }
                break;

            case CommonFunction.ItemListWindowMode.Roten_1:
            case CommonFunction.ItemListWindowMode.Roten_2:
            case CommonFunction.ItemListWindowMode.Roten_3:
            case CommonFunction.ItemListWindowMode.Roten_4:
            case CommonFunction.ItemListWindowMode.Roten_5:
            case CommonFunction.ItemListWindowMode.Roten_6:
                // The cap is the smaller of myMaxValue and HoldNum. For example, a cap of 10 with
                // HoldNum 4 gives 4, so 4 plus 1 wraps to 0 and 0 minus 1 wraps to 4.
                if (myMaxValue > myData.HoldNum)
                {
                    maxVal = myData.HoldNum;
                }
                if (iVal < 0L)
                {
                    iVal = maxVal;
                }
                if (iVal > maxVal)
                {
                    iVal = 0L;
                }
                break;

            case CommonFunction.ItemListWindowMode.Renkin:
                // Syohi items are capped at 1 and others at HoldNum, wrapping the same way.
                if (myData.RItem.ItemKbn == (int)CommonFunction.ItemKbnEnum.Syohi)
                {
                    maxVal = 1L;
                    if (iVal < 0L)
                    {
                        iVal = 1L;
                    }
                    if (iVal > 1L)
                    {
                        iVal = 0L;
                    }
                }
                else
                {
                    maxVal = myData.HoldNum;
                    if (iVal < 0L)
                    {
                        iVal = myData.HoldNum;
                    }
                    if (iVal > myData.HoldNum)
                    {
                        iVal = 0L;
                    }
                }
                break;
        }
        myData.SelCount = iVal;
        txtNum.text = iVal.ToString();
        // A count at the cap is shown in a highlight colour, and any other count in white.
        if (iVal == maxVal)
        {
            txtNum.color = new Color(1f, 0.7058824f, 0.96862745f, 1f);
        }
        else
        {
            txtNum.color = Color.white;
        }
        // Changing the count of an unselected cell selects it, which also updates the detail view
        // and the decide button.
        if (!isMeActive)
        {
            Select();
        }
        if (myMode == CommonFunction.ItemListWindowMode.Renkin)
        {
            // In Renkin, the window is refreshed after every change.
            myHomeManager.UpdateRenkinWindow();
        }
    }
}
