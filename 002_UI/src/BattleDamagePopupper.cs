/*
 * Shows one floating damage number and fades it out. A ShowDamage overload picks the gradient
 * colour pair, the font (critical or normal) and the position, activates objParent, and records
 * its arguments. Update moves the text upward in small steps and, on the first frame of each
 * showing, starts an iTween value tween from 1 to 0 that calls DoFeedout to lower the alpha. It
 * calls Stop once destroyTimer_Counter reaches destroyTimer_Aim. When IsDoubleMode is set, after
 * 0.2 s the stored value is shown again doubled and a little higher. IsUsing reports whether the
 * instance is busy.
 */
using UnityEngine;
using UnityEngine.UI;

public class BattleDamagePopupper : MonoBehaviour
{
    #region | Attribute |
    public GameObject objParent;

    public Text txtDamage;
    public Font fntNormal;
    public Font fntCritical;

    /// <summary>
    /// Seconds since the current showing began. ShowDamage and Stop reset it to exactly 0, and
    /// Update uses that exact 0 to start the zoom and fade only once per showing.
    /// </summary>
    private float destroyTimer_Counter = 0f;

    /// <summary>
    /// The lifetime of a showing and also the duration of the fade tween. It defaults to 0.5 s and
    /// SetDestroyTime changes it.
    /// </summary>
    private float destroyTimer_Aim = 0.5f;

    /// <summary>
    /// Collects frame time so the rise happens in fixed 0.03 s steps rather than every frame.
    /// </summary>
    private float popupTimer = 0f;

    private bool tmpIsCritical = false;

    private UnityEngine.UI.TextGradiention txtGradiention;

    private UnityEngine.UI.Outline txtOutLine;

    /// <summary>
    /// Current gradient pair. ShowDamage overwrites its RGB, DoFeedout lowers its alpha, and
    /// SetColorToNormal puts the alpha back to 1.
    /// </summary>
    private Color GradientionTopColor = new Color(255f / 255f, 221f / 255f, 79f / 255f, 1f);

    private Color GradientionBottomColor = new Color(255f / 255f, 121f / 255f, 0f, 1f);

    private Color GradientionTopNormalColor = new Color(255f / 255f, 221f / 255f, 79f / 255f, 1f);

    private Color GradientionBottomNormalColor = new Color(255f / 255f, 121f / 255f, 0f, 1f);

    private Color GradientionTopRedColor = new Color(255f / 255f, 79f / 255f, 79f / 255f, 1f);

    private Color GradientionBottomRedColor = new Color(81f / 255f, 43f / 255f, 9f / 255f, 1f);

    private Color GradientionTopGreenColor = new Color(79f / 255f, 240f / 255f, 255f / 255f, 1f);

    private Color GradientionBottomGreenColor = new Color(34f / 255f, 173f / 255f, 0f, 1f);

    /// <summary>
    /// Last position given to ShowDamage. Start applies it because myRect is still null if
    /// ShowDamage runs before Start.
    /// </summary>
    private Vector3 myPosition = Vector3.zero;

    private RectTransform myRect;
    
    private bool _UseOffset = true;
    /// <summary>
    /// True from ShowDamage until Stop. During double mode it stays true across the Stop between
    /// the two showings.
    /// </summary>
    private bool isUsing = false;
    private bool isCriMode = false;
    #endregion

    #region | Method |

    public bool UseOffset
    {
        get
        {
            return _UseOffset;
        }
        set
        {
            _UseOffset = value;
        }
    }

    // Use this for initialization
    void Start ()
    {
        myRect = objParent.GetComponent<RectTransform>(); 
        myRect.position = myPosition;

        SetColorToNormal();
    }
	
	// Update is called once per frame
	void Update ()
    {
        // Stepped rise of 0.015 units per 0.03 s. Over the default 0.5 s that is about 16 steps,
        // roughly 0.24 units.
        popupTimer += Time.deltaTime;
        if (popupTimer >= 0.03f)
        {
            popupTimer = 0f;
            transform.position += new Vector3(0f, 0.015f, 0f);
        }

        // The critical zoom punch and the fade tween are started here, so each runs once per
        // showing, both driven by destroyTimer_Aim.
        if (destroyTimer_Counter == 0f)
        {
            if (isCriMode)
            {
                CommonFunction.DoMotion_ZoomPunch(gameObject, 1.5f, 0.35f);
            }

            //                       変化したい変数 変化後の値 変化後目途に経過する時間  変化中に常時呼ばれる関数の名前
            iTween.ValueTo(gameObject, iTween.Hash("from", 1, "to", 0, "time", destroyTimer_Aim, "onupdate", "DoFeedout"));
        }

        destroyTimer_Counter += Time.deltaTime;
        if (destroyTimer_Counter >= this.destroyTimer_Aim)
        {
            Stop();
        }

        // Double mode: Stop keeps isUsing true because IsDoubleMode is still set. ShowDamage then
        // re-shows the stored text parsed and doubled, for example "150" becomes "300", 0.25 units
        // above the first. That first position already includes its random offset, and no new
        // offset is added because IsDoubleMode is still true during the call. Clearing the flag
        // afterwards prevents a third showing.
        if (destroyTimer_Counter >= 0.2f && IsDoubleMode == true)
        {
            //　2回出す
            Stop();
            gameObject.transform.localScale = Vector3.one;
            var damage = CommonFunction.ToLong(tmpDamage) * 2;
            ShowDamage(damage.ToString(), tmpDispPosition + new Vector3(0, 0.25f, 0f), tmpTopColor, tmpBottomColor, tmpIsCritical);
            myEffectManager.Play(CommonFunction.EffectNo.frameout);

            IsDoubleMode = false;
        }
    }

    public bool IsDoubleMode
    {
        get;
        set;
    }

    public EffectManager myEffectManager { get; set; }

    public void ShowDamage(long damage, Vector3 dispPosition)
    {
        ShowDamage(damage.ToString(), dispPosition);
    }

    public void ShowDamage(long damage, Vector3 dispPosition , bool isCritical)
    {
        ShowDamage(damage.ToString(), dispPosition, this.GradientionTopNormalColor, this.GradientionBottomNormalColor, isCritical);
    }

    public void ShowDamage(string damage, Vector3 dispPosition)
    {
        ShowDamage(damage, dispPosition, this.GradientionTopNormalColor, this.GradientionBottomNormalColor);
    }

    public void ShowDamage(string damage, Vector3 dispPosition, bool isCritical)
    {
        ShowDamage(damage, dispPosition, this.GradientionTopNormalColor, this.GradientionBottomNormalColor, isCritical);
    }

    public void ShowDamageForRed(long damage, Vector3 dispPosition)
    {
        ShowDamageForRed(damage.ToString(), dispPosition);
    }

    public void ShowDamageForRed(string damage, Vector3 dispPosition)
    {
        ShowDamage(damage, dispPosition, this.GradientionTopRedColor, this.GradientionBottomRedColor);
    }

    public void ShowDamageForGreen(long damage, Vector3 dispPosition)
    {
        ShowDamageForGreen(damage.ToString(), dispPosition);
    }

    public void ShowDamageForGreen(string damage, Vector3 dispPosition)
    {
        ShowDamage(damage, dispPosition, this.GradientionTopGreenColor, this.GradientionBottomGreenColor);
    }

    /// <summary>
    /// Core of every overload. It resets both timers, sets colours, font and text, places the rect,
    /// shows objParent, restores full alpha and stores the arguments for a double-mode replay.
    /// </summary>
    private void ShowDamage(string damage, Vector3 dispPosition, Color topColor, Color bottomColor, bool isCritical = false)
    {
        isUsing = true;

        destroyTimer_Counter = 0f;

        popupTimer = 0f;

        this.GradientionTopColor = topColor;

        this.GradientionBottomColor = bottomColor;

        if (myEffectManager == null)
        {
            myEffectManager = EffectManager.GetInstance();
        }

        if (_UseOffset)
        {
            // When the offset is used, the text shifts up 0.3 and sideways by a random amount in
            // [-0.1, 0.1], for example by (0.07, 0.3, 0).
            float offset = Random.Range(-0.1f, 0.1f);
            if (IsDoubleMode == false)
            {
                dispPosition += new Vector3(offset, 0.3f, 0f);
            }
        }

        gameObject.transform.localScale = Vector3.one;

        isCriMode = isCritical;
        if (isCritical)
        {
            txtDamage.font = fntCritical;
        }
        else
        {
            txtDamage.font = fntNormal;
        }

        txtDamage.text = damage;

        this.myPosition = dispPosition;

        // myRect is assigned in Start. Before that the position is only kept in myPosition and
        // applied there.
        if (myRect != null)
        {
            myRect.position = myPosition;
        }
        
        objParent.SetActive(true);

        SetColorToNormal();

        // Kept so the double-mode branch in Update can redraw the same value, colours and font.
        tmpDamage = damage;
        tmpDispPosition = dispPosition;
        tmpTopColor = topColor;
        tmpBottomColor = bottomColor;
        tmpIsCritical = isCritical;
    }

    private string tmpDamage = string.Empty;

    private Vector3 tmpDispPosition = Vector3.zero;

    private Color tmpTopColor = Color.white;

    private Color tmpBottomColor = Color.white;

    /// <summary>
    /// Fetches the gradient and outline components lazily on first use. It keeps their RGB and sets
    /// alpha back to 1, undoing any DoFeedout fade.
    /// </summary>
    private void SetColorToNormal()
    {
        if (txtGradiention == null)
        {
            txtGradiention = txtDamage.GetComponent<UnityEngine.UI.TextGradiention>();
        }

        if (txtOutLine == null)
        {
            txtOutLine = txtDamage.GetComponent<Outline>();
        }

        GradientionTopColor = new Color(GradientionTopColor.r, GradientionTopColor.g, GradientionTopColor.b, 1f);

        GradientionBottomColor = new Color(GradientionBottomColor.r, GradientionBottomColor.g, GradientionBottomColor.b, 1f);

        txtGradiention.SetTopColor(GradientionTopColor);

        txtGradiention.SetBottomColor(GradientionBottomColor);

        txtOutLine.effectColor = new Color(txtOutLine.effectColor.r, txtOutLine.effectColor.g, txtOutLine.effectColor.b, 1f);
    }

    public bool IsUsing()
    {
        return isUsing;
    }

    public void Stop()
    {
        // While double mode is active the instance is not released, so it stays marked as in use
        // between the two showings.
        if (IsDoubleMode == false)
        {
            isUsing = false;
        }

        destroyTimer_Counter = 0f;

        popupTimer = 0f;

        txtDamage.text = string.Empty;

        // Halts the fade tween so DoFeedout stops changing colours after the text is hidden.
        iTween.Stop(gameObject);

        objParent.SetActive(false);

        SetColorToNormal();
    }

    /// <summary>
    /// Called by name from the iTween "onupdate" with a value falling from 1 to 0 over
    /// destroyTimer_Aim. It applies that value as alpha to both gradient colours and the outline.
    /// </summary>
    void DoFeedout(float value)
    {
        GradientionTopColor = new Color(GradientionTopColor.r, GradientionTopColor.g, GradientionTopColor.b, value);

        GradientionBottomColor = new Color(GradientionBottomColor.r, GradientionBottomColor.g, GradientionBottomColor.b, value);

        txtGradiention.SetTopColor(GradientionTopColor);

        txtGradiention.SetBottomColor(GradientionBottomColor);

        txtOutLine.effectColor = new Color(txtOutLine.effectColor.r, txtOutLine.effectColor.g, txtOutLine.effectColor.b, value);
    }

    public void SetDestroyTime(float val)
    {
        this.destroyTimer_Aim = val;
    }
    #endregion
}
