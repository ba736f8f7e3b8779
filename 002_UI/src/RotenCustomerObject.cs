using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A customer in front of the stall: hops once after a wait.
/// </summary>
public class RotenCustomerObject : MonoBehaviour
{
    public Image myImage;

    private Vector3 basePos;

    private bool isGettedPosition;

    /// <summary>
    /// Stops any hop and puts the customer back where it first stood.
    /// </summary>
    public void Initialize()
    {
        iTween.Stop(gameObject);
        if (!isGettedPosition)
        {
            basePos = transform.localPosition;
            isGettedPosition = true;
        }
        transform.localPosition = basePos;
    }

    public void DoMotion(float waitTime)
    {
        StartCoroutine(DoMotionRoutine(waitTime));
    }

    private IEnumerator DoMotionRoutine(float waitTime)
    {
        yield return new WaitForSeconds(waitTime);
        if (CommonManager.IsSkipEffect)
        {
            yield break;
        }
        CommonFunction.DoMotion_Jump(gameObject, 0.3f, 0.5f);
    }
}
