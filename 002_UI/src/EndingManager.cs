/*
 * Runs the ending staff roll. Start loads the scenario rows with SenarioCd 101 and the status
 * record, plays the title BGM, hides the final and confirm panels, and sets isBeginRoll so the
 * first Update starts the roll. Two Text objects alternate, each taking the next row from the
 * front of senarioList and moving linearly from the start marker to the end marker in 17 s. The
 * second starts half a roll later. Once both run out of rows, Update shows objFinal. A randomly
 * chosen character bobs meanwhile, and the confirm window's OK sets the action mode to
 * ApplicationQuit.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class EndingManager : ManagerBase
{
    #region | Attribute |

    [SerializeField]
    public Text txtRoll1;

    [SerializeField]
    public Text txtRoll2;

    [SerializeField]
    public GameObject objRollStaPos;

    [SerializeField]
    public GameObject objRollEndPos;

    [SerializeField]
    public GameObject objFinal;

    [SerializeField]
    public GameObject objConfirm;

    [SerializeField]
    public GameObject[] objCharacters;

    [SerializeField]
    public Font fntNormal;

    [SerializeField]
    public Font fntSerif;

    /// <summary>
    /// Shared by both text tracks and consumed from the front, so consecutive rows go to
    /// alternating tracks.
    /// </summary>
    List<RSENARIO> senarioList;

    private bool isBeginRoll = false;

    private Vector3 posRollSta = Vector3.zero;

    private Vector3 posRollEnd = Vector3.zero;

    /// <summary>
    /// Seconds per pass. The second track starts RollTime / 2 = 8.5 s later, so the two lines stay
    /// half a screen apart.
    /// </summary>
    private readonly float RollTime = 17f;

    private readonly Color colorJimaku = new Color(195f / 255f, 250f / 255f, 1f, 1f);

    private readonly Color colorSerif = new Color(1f, 218f / 255f, 252f / 255f, 1f);

    /// <summary>
    /// Supplies CharaName, which SetText puts in place of "#NAME".
    /// </summary>
    private ESTATUS myStatus;
    #endregion

    #region | Method |
    void Awake()
    {
        AwakeBase();
    }

    // Use this for initialization
    void Start()
    {
        StartBase();

        myCommonManager = CommonManager.GetInstance();

        CommonManager.PrevActionMode = CommonFunction.ActionMode.Ending;
        CommonManager.NowActionMode = CommonFunction.ActionMode.Ending;

        senarioList = myDBManager.SelectRSenarioList(" where SenarioCd = 101 ");

        myStatus = myDBManager.SelectEStatus();

        myBgmManager.Play(CommonFunction.BgmNo.title);

        objFinal.SetActive(false);

        objConfirm.SetActive(false);

        InitializePosition();

        myCommonManager.EndLoad();

        // Only raises a flag. Update starts the roll on its first frame and clears the flag so it
        // runs once.
        isBeginRoll = true;
    }

    private bool rollEndFlg1 = false;

    private bool rollEndFlg2 = false;

    // Update is called once per frame
    void Update()
    {
        if(isBeginRoll)
        {
            isBeginRoll = false;
            BeginStaffRoll();
        }

        // Both tracks must be empty. With 3 rows: track 1 shows row 1 at 0 s, track 2 shows row 2
        // at 8.5 s, and track 1 takes row 3 at 17 s. Track 2 sets its flag at 25.5 s and track 1
        // at 34 s, and only then is objFinal shown.
        if(rollEndFlg1 == true && rollEndFlg2 == true)
        {
            rollEndFlg1 = false;
            rollEndFlg2 = false;
            objFinal.SetActive(true);
        }
    }

    private void InitializePosition()
    {
        // The marker positions are copied once. Every pass moves from posRollSta to posRollEnd,
        // and ResetPosition sends the text back to posRollSta.
        posRollSta = new Vector3(objRollStaPos.transform.position.x, objRollStaPos.transform.position.y, objRollStaPos.transform.position.z);

        posRollEnd = new Vector3(objRollEndPos.transform.position.x, objRollEndPos.transform.position.y, objRollEndPos.transform.position.z);

        iTween.Init(txtRoll1.gameObject);
        iTween.Init(txtRoll2.gameObject);

        ResetPosition(txtRoll1);
        ResetPosition(txtRoll2);
    }

    private void ResetPosition(Text txt)
    {
         txt.gameObject.transform.position = new Vector3(posRollSta.x, posRollSta.y, posRollSta.z);
    }

    private void BeginStaffRoll()
    {
        StartCoroutine(DoCharacterAction());

        var senario = GetNextSenario();
        if (senario == null)
        {
            return;
        }
        StartCoroutine(MoveText1(0.0f, senario));
        var senario2 = GetNextSenario();
        if (senario2 == null)
        {
            return;
        }
        StartCoroutine(MoveText2(RollTime / 2f, senario2));
    }

    /// <summary>
    /// Removes and returns the first remaining row. It returns null when the list is null or empty,
    /// which ends a track.
    /// </summary>
    RSENARIO GetNextSenario()
    {
        if(senarioList == null || senarioList.Count == 0)
        {
            return null;
        }

        var senario = senarioList[0];
        senarioList.RemoveAt(0);

        return senario;
    }

    IEnumerator MoveText1(float waitTime, RSENARIO senario)
    {
        if (waitTime > 0f)
        {
            yield return new WaitForSeconds(waitTime);
        }

        SetText(txtRoll1, senario);
        
        // iTween calls "Roll1Finished" by name on this manager's GameObject when the move ends.
        // Renaming that method would silently break the chain of passes.
        iTween.MoveTo(txtRoll1.gameObject, iTween.Hash(
                "position", posRollEnd,
                "time", RollTime, 
                "easetype", iTween.EaseType.linear, 
                "oncomplete", "Roll1Finished",
                "oncompletetarget", this.gameObject));
    }

    /// <summary>
    /// Puts the text back at the start and starts the next row at once. When no row is left, it
    /// marks track 1 as done.
    /// </summary>
    void Roll1Finished()
    {
        ResetPosition(txtRoll1);
        var senario = GetNextSenario();
        if (senario == null)
        {
            rollEndFlg1 = true;
            return;
        }
        StartCoroutine(MoveText1(0.0f, senario));
    }

    IEnumerator MoveText2(float waitTime, RSENARIO senario)
    {
        if (waitTime > 0f)
        {
            yield return new WaitForSeconds(waitTime);
        }

        SetText(txtRoll2, senario);

        iTween.MoveTo(txtRoll2.gameObject, iTween.Hash(
                "position", posRollEnd,
                "time", RollTime,
                "easetype", iTween.EaseType.linear,
                "oncomplete", "Roll2Finished",
                "oncompletetarget", this.gameObject));
    }

    /// <summary>
    /// Same as Roll1Finished but for the second text and its done flag.
    /// </summary>
    void Roll2Finished()
    {
        ResetPosition(txtRoll2);
        var senario = GetNextSenario();
        if (senario == null)
        {
            rollEndFlg2 = true;
            return;
        }
        StartCoroutine(MoveText2(0.0f, senario));
    }

    /// <summary>
    /// Replaces "#NAME" with the player's name. Rows whose SenarioKbn is Serif get the serif font
    /// and colour, and all others get the normal font and colour.
    /// </summary>
    void SetText(Text txt, RSENARIO senario)
    {
        txt.text = senario.Naiyo.Replace("#NAME", myStatus.CharaName);
        Font font = fntNormal;
        Color color = colorJimaku;
        if (senario.SenarioKbn == (int)CommonFunction.SenarioKbn.Serif)
        {
            color = colorSerif;
            font = fntSerif;
        }
        txt.color = color;
        txt.font = font;
    }

    IEnumerator DoCharacterAction()
    {
        yield return new WaitForSeconds(3.0f);
        // The integer Random.Range excludes its upper bound, so any index of objCharacters can be
        // picked on each cycle.
        int rnd = Random.Range(0, objCharacters.Length);
        GameObject obj = objCharacters[rnd];
        // Two hops, each 3 steps up by 0.05 (0.15 units) then 3 down, with 0.035 s per step. That
        // is about 0.42 s in total with no net movement, and it repeats after another 3 s wait.
        for (int i = 0; i < 2; i++)
        {
            float moveVal = 0.05f;
            float waitTime = 0.035f;
            for (int j = 0; j < 3; j++)
            {
                obj.transform.position += new Vector3(0f, moveVal, 0f);

                yield return new WaitForSeconds(waitTime);
            }

            moveVal *= -1f;
            for (int j = 0; j < 3; j++)
            {
                obj.transform.position += new Vector3(0f, moveVal, 0f);

                yield return new WaitForSeconds(waitTime);
            }
        }

        StartCoroutine(DoCharacterAction());
    }
    #endregion

    #region | Evaluate |


    public void ShowConfirmWindow()
    {
        PlaySE(CommonFunction.EffectNo.button, 1);

        objConfirm.SetActive(true);
    }

    /// <summary>
    /// Clears IsBusy and sets NowActionMode to ApplicationQuit. Quitting is acted on wherever that
    /// mode is read.
    /// </summary>
    public void OnConfirm_OkButton_Clicked()
    {
        CommonManager.IsBusy = false;

        CommonManager.NowActionMode = CommonFunction.ActionMode.ApplicationQuit;
    }

    public void OnConfirm_CancelButton_Clicked()
    {
        PlaySE(CommonFunction.EffectNo.cancel, 1);

        objConfirm.SetActive(false);
    }
    #endregion
}
