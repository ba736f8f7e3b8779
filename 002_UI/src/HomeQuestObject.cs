using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One row of the quest window. ShowData fills it from a quest; Select shows its detail.
/// </summary>
public class HomeQuestObject : ManagerBase
{
    public Image imgBack;

    public Text txtName;

    public Text txtClear;

    private HomeManager myHomeManager;

    private bool isMeActive;

    public RQUEST HoldData { get; set; }

    public RITEM ItemData { get; set; }

    public bool IsCleared { get; set; }

    public int HoldNum { get; set; }

    public bool IsActive
    {
        get
        {
            return isMeActive;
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
    /// Same colours as the item rows: dark when unselected, light when selected.
    /// </summary>
    private void SetBg(bool isSelected)
    {
        if (isSelected)
        {
            imgBack.color = new Color(1f, 0.9764706f, 0.93333334f, 1f);
            txtName.color = new Color(0.2784314f, 0.20392157f, 0.039215688f, 1f);
        }
        else
        {
            imgBack.color = new Color(0.5019608f, 0.35686275f, 0.14509805f, 1f);
            txtName.color = new Color(1f, 0.91764706f, 0.7411765f, 1f);
        }
    }

    public void Clear()
    {
        HoldData = null;
        ItemData = null;
        IsCleared = false;
        HoldNum = 0;
        txtName.text = string.Empty;
        txtClear.text = string.Empty;
        UnSelect();
    }

    /// <summary>
    /// IsCleared must be set before this is called; the row is shown afterwards.
    /// </summary>
    public void ShowData(RQUEST useData, HomeManager setManager, Sprite sprBg)
    {
        HoldData = useData;
        myHomeManager = setManager;
        imgBack.sprite = sprBg;
        txtName.text = useData.QuestName;
        txtClear.text = IsCleared ? "達成！" : string.Empty;
        SetBg(isMeActive);
        gameObject.SetActive(true);
    }

    /// <summary>
    /// Shows the detail before marking the row active, because the detail unselects every row.
    /// </summary>
    public void Select()
    {
        myHomeManager.ShowQuestDetailInfo(this);
        isMeActive = true;
        SetBg(true);
    }

    public void UnSelect()
    {
        isMeActive = false;
        SetBg(false);
    }
}
