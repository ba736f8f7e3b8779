using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One sale space of the stall. SaleKbn is the space's bit; HomeManager fills the rest.
/// </summary>
public class RotenItemObject : MonoBehaviour
{
    public int SaleKbn;

    public Button btnMain;

    public GameObject objItem;

    public GameObject objEmpty;

    public GameObject objUnlock_Quest;

    public GameObject objUnlock_Apple;

    public Image imgItem;

    public Image imgEmpty;

    public Image imgUnlock_Quest;

    public Image imgUnlock_Apple;

    public Text txtItem;

    public List<EITEM> SaleList { get; set; }

    public void OnMainButtonClicked()
    {
        HomeManager.GetInstance().OnRoten_SaleWakuButton_Clicked(SaleKbn);
    }
}
