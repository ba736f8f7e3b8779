/*
 * Places a character object on an anchor object and switches what it does from an integer action
 * code. Show parents the character to the anchor and must run before SetActionKbn, which reads the
 * anchor. Each change of code restores the first-seen scale, shows the anchor, stops any hop and
 * snaps the character back to the anchor before acting. Three codes go to the Animator, Jump
 * starts a looping hop coroutine, and Hide hides the anchor and, with it, the child character.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class HomeChibiCharaManager : ManagerBase
{
    /// <summary>
    /// Anchor object; it is set by Show and must be set before SetActionKbn runs.
    /// </summary>
    private GameObject objBasePos;

    private Vector3 myScale = Vector3.zero;

    private bool isInitialized;

    public int CharaCd;

    public Animator CharacterAnimator;

    /// <summary>
    /// Starts at 0, so a first call with code 0 returns at once and sets nothing.
    /// </summary>
    private int actionKbn;

    private Coroutine jumpRoutine;

    private void Awake()
    {
        AwakeBase();
    }

    private void Start()
    {
        StartBase();
    }

    /// <summary>
    /// Reparents the character under the anchor and activates it.
    /// </summary>
    public void Show(GameObject objBase)
    {
        Vector3 pos = new Vector3(objBase.transform.position.x, objBase.transform.position.y, objBase.transform.position.z);
        // World position is kept while reparenting, then the character is moved onto the anchor's
        // position anyway.
        gameObject.transform.SetParent(objBase.transform, true);
        gameObject.transform.position = pos;
        objBasePos = objBase;
        gameObject.SetActive(true);
    }

    public bool IsActive()
    {
        return gameObject.activeSelf;
    }

    public void SetActionKbn(int setActionKbn)
    {
        if (actionKbn == setActionKbn)
        {
            return;
        }
        if (!isInitialized)
        {
            // Scale is captured only once, on the first real change, and reapplied on every later
            // change.
            myScale = new Vector3(gameObject.transform.localScale.x, gameObject.transform.localScale.y, gameObject.transform.localScale.z);
            isInitialized = true;
        }
        gameObject.transform.localScale = new Vector3(myScale.x, myScale.y, myScale.z);
        actionKbn = setActionKbn;
        // Every code shows the anchor again; only code 4 hides it, so leaving 4 always brings the
        // character back. A hop still running is stopped and the character put back on the anchor.
        objBasePos.SetActive(true);
        if (jumpRoutine != null)
        {
            StopCoroutine(jumpRoutine);
        }
        gameObject.transform.position = objBasePos.transform.position;
        switch (actionKbn)
        {
            case (int)CommonFunction.ActionKbn.Wait:
                CharacterAnimator.SetInteger("ActionKbn", setActionKbn);
                break;
            case (int)CommonFunction.ActionKbn.Left:
                CharacterAnimator.SetInteger("ActionKbn", setActionKbn);
                break;
            case (int)CommonFunction.ActionKbn.Open:
                CharacterAnimator.SetInteger("ActionKbn", setActionKbn);
                break;
            case (int)CommonFunction.ActionKbn.Jump:
                // Jump leaves the Animator parameter as it was and returns right after starting
                // the hop.
                jumpRoutine = StartCoroutine(DoJump());
                return;
            case (int)CommonFunction.ActionKbn.Hide:
                objBasePos.SetActive(false);
                break;
            // Unknown codes leave the Animator parameter unchanged.
            default:
                return;
        }
    }

    /// <summary>
    /// One cycle rises 0.3 in three 0.1 steps, falls by the same amount, then pauses 0.2 s. That is
    /// about 0.35 s with no net drift before a fresh cycle starts.
    /// </summary>
    private IEnumerator DoJump()
    {
        if (actionKbn != (int)CommonFunction.ActionKbn.Jump)
        {
            yield break;
        }
        gameObject.transform.position += new Vector3(0f, 0.1f, 0f);
        yield return new WaitForSeconds(0.025f);
        gameObject.transform.position += new Vector3(0f, 0.1f, 0f);
        yield return new WaitForSeconds(0.025f);
        gameObject.transform.position += new Vector3(0f, 0.1f, 0f);
        yield return new WaitForSeconds(0.025f);
        gameObject.transform.position += new Vector3(0f, -0.1f, 0f);
        yield return new WaitForSeconds(0.025f);
        gameObject.transform.position += new Vector3(0f, -0.1f, 0f);
        yield return new WaitForSeconds(0.025f);
        gameObject.transform.position += new Vector3(0f, -0.1f, 0f);
        yield return new WaitForSeconds(0.025f);
        yield return new WaitForSeconds(0.1f);
        yield return new WaitForSeconds(0.1f);
        // SetActionKbn stops the loop when the code changes, so only one loop runs at a time.
        if (actionKbn != (int)CommonFunction.ActionKbn.Jump)
        {
            yield break;
        }
        // The new run is stored in jumpRoutine so that StopCoroutine in SetActionKbn reaches the
        // latest cycle.
        jumpRoutine = StartCoroutine(DoJump());
    }

    private void Update()
    {
        UpdateBase();
    }
}
