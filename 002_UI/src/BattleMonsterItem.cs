/*
 * Animates a monster image in battle. Hit turns the image white, scales its pivot and shakes it,
 * then WhiteIn turns it black after 0.1 s. Update starts DoMotion when IsMotion is raised.
 * DoMotionRoutine saves the base position, sways one way and back, and restarts itself. StopMotion
 * cancels the sway and any pending WhiteIn and restores the saved position.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class BattleMonsterItem : MonoBehaviour {

    #region | Attribute |
    [SerializeField]
    public Image imgMonster;

    [SerializeField]
    public GameObject objPivotParent;

    private Coroutine crn ;
    private Coroutine wCrn;
    public bool IsMotion { get; set; }

    /// <summary>
    /// An x of -10000 marks that no base position is saved. DoMotionRoutine captures one and
    /// StopMotion restores and clears it.
    /// </summary>
    private Vector3 basePos = new Vector3(-10000f, 0f, 0f);
    #endregion

    #region | Method |

    /// <summary>
    /// モンスターのヒットエフェクト
    /// </summary>
    /// <param name="scale">拡縮のスケール（1fがデフォルト）</param>
    public void Hit(float scale)
    {
        // Coroutines cannot be started on an inactive GameObject, so Hit does nothing unless both
        // the item and its image are active.
        if (this.gameObject.activeSelf == false || imgMonster.gameObject.activeSelf == false)
        {
            return ;
        }

        imgMonster.color = Color.white;
        iTween.Stop(gameObject);
        objPivotParent.transform.localScale = new Vector3(scale, scale, scale);
        gameObject.transform.localScale = Vector3.one;    
        if (CommonManager.IsSkipEffect == false)
        {
        CommonFunction.DoMotion_ShakeScale(gameObject, 0.1f, 0.1f, 0.5f);
        }
        // The handle is kept so StopMotion can cancel the pending colour change and clear the
        // image instead.
        wCrn = StartCoroutine(WhiteIn(0.1f, scale));
    }
    
    IEnumerator WhiteIn(float waitTime, float scale)
    {
        yield return new WaitForSeconds(waitTime);
        objPivotParent.transform.localScale = new Vector3(scale, scale, scale);
        gameObject.transform.localScale = Vector3.one;
        if (this.gameObject.activeSelf == true)
        {
            imgMonster.color = Color.black;
        }
        wCrn = null;
    }

	// Update is called once per frame
	void Update ()
    {
        // The crn == null check stops a second sway loop from starting while one is already
        // running.
        if (IsMotion == true && crn == null && this.gameObject.activeSelf == true)
        {
            DoMotion();
        }
	}

    public void DoMotion()
    {
        // Clearing the flag means Update triggers this only once per request.
        IsMotion = false;

        if (crn != null)
        {
            StopMotion();
        }

        if(CommonManager.IsSkipEffect)
        {
            return;
        }

        crn = StartCoroutine(DoMotionRoutine());
    }

    public void StopMotion()
    {
        if (crn == null)
        {
            return;
        }

        StopCoroutine(crn);
        crn = null;
        // The position is restored only if one was saved, then marked unsaved so the next routine
        // captures a fresh base.
        if (basePos.x != -10000f)
        {
            this.gameObject.transform.localPosition = new Vector3(basePos.x, basePos.y, basePos.z);
            basePos.x = -10000f;
        }
        if (wCrn != null)
        {
            StopCoroutine(wCrn);
            wCrn = null;
            imgMonster.color = Color.clear;
        }
    }

    IEnumerator DoMotionRoutine()
    {
        // The base is captured only on the first run. Restarts keep it because each pass returns
        // to its start point anyway.
        if (basePos.x == -10000f)
        {
            basePos = new Vector3(this.gameObject.transform.localPosition.x, this.gameObject.transform.localPosition.y, this.gameObject.transform.localPosition.z);
        }
        
        float moveX = 0f;
        float moveY = 0f;

        // The integer Random.Range excludes its upper bound, so the pattern is 0, 1 or 2 (left,
        // right or up) and the default case is never reached.
        int ptn = Random.Range(0, 3);

        switch (ptn)
        {
            case 0:
                moveX = -1.5f;
                moveY = 0f;
                break;
            case 1:
                moveX = 1.5f;
                moveY = 0f;
                break;
            case 2:
                moveX = 0f;
                moveY = 0.5f;
                break;
            default:
                break;
        }

        // 20 steps of 0.05 s each way. For pattern 0 that is 20 * -1.5 = -30 units over about 1 s,
        // then +30 back. Pattern 2 rises 10 units and returns.
        var cnt = 20;
        for (int i = 0; i < cnt; i++)
        {
            MovePosition(moveX, moveY);

            yield return new WaitForSeconds(0.05f);
        }

        moveX *= -1f;
        moveY *= -1f;

        for (int i = 0; i < cnt; i++)
        {
            MovePosition(moveX, moveY);

            yield return new WaitForSeconds(0.05f);
        }

        if (CommonManager.IsSkipEffect)
        {
            yield break;
        }
        // The restarted coroutine replaces crn, so StopMotion always stops the latest pass of the
        // loop.
        crn = StartCoroutine(DoMotionRoutine());
    }

    private void MovePosition(float moveX, float moveY)
    {
        this.gameObject.transform.localPosition += new Vector3(moveX, moveY, 0f);
    }
    #endregion
}
