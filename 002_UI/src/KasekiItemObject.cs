using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One song-stone slot on My Home. KasekiKbn is the slot's bit.
/// </summary>
public class KasekiItemObject : MonoBehaviour
{
    public int KasekiKbn;

    public Image imgBase;

    public Image imgIcon;

    public Text txtAbility;

    public GameObject objLock;

    private EITEM myData;

    public void Initialize()
    {
        myData = null;
        imgBase.sprite = null;
        imgIcon.sprite = null;
        imgIcon.color = new Color(1f, 1f, 1f, 0f);
        txtAbility.text = string.Empty;
        objLock.SetActive(false);
    }

    /// <summary>
    /// item is the stone set in this slot, or null; a locked slot is marked.
    /// </summary>
    public void ShowKasekiData(EITEM item, bool isUnlocked, Sprite sprBase)
    {
        myData = item;
        imgBase.sprite = sprBase;
        objLock.SetActive(!isUnlocked);
        if (item == null)
        {
            imgIcon.sprite = null;
            imgIcon.color = new Color(1f, 1f, 1f, 0f);
            txtAbility.text = string.Empty;
            return;
        }
        txtAbility.text = CommonFunction.GetAbilityString(item.AbilityKbn1, item.Ability1) + CommonFunction.GetRarelityName(item.RareKbn);
    }

    /// <summary>
    /// As the item rows: the stone's icon follows its base icon in rarity order; 0 when empty.
    /// </summary>
    public int GetIconNo()
    {
        if (myData == null)
        {
            return 0;
        }
        RITEM rItem = DBManager.GetInstance().SelectRItem(myData.ItemCd);
        if (rItem == null)
        {
            return 0;
        }
        return rItem.IconNo + myData.RareKbn - 1;
    }
}
