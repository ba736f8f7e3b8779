/*
 * Turns a short horizontal drag with the left mouse button, made in the lower half of the screen,
 * into page changes on the home item list. Update records the press position, cancels the gesture
 * after 0.5 s held, and on release checks the end point too before GetDirection classifies the
 * movement. A rightward swipe calls the manager's previous-page handler and a leftward one its
 * next-page handler. Vertical or short moves do nothing.
 */
using UnityEngine;
using UnityEngine.UI;

public class HomeItemListTapManager : MonoBehaviour
{
    private enum DirectionEnum
    {
        None,
        Right,
        Left,
        Top,
        Bottom
    }

    private Vector3 touchStartPos = Vector3.zero;

    private Vector3 touchEndPos = Vector3.zero;

    /// <summary>
    /// Minimum travel in screen pixels along the dominant axis; shorter moves count as None.
    /// </summary>
    private readonly float tapAllowDistance = 60f;

    private bool isPressing;

    private float flickTimer;

    public HomeManager myHomeManager;

    /// <summary>
    /// Drops any press left over from before the object was disabled.
    /// </summary>
    private void OnEnable()
    {
        isPressing = false;
    }

    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.Mouse0))
        {
            touchStartPos = new Vector3(Input.mousePosition.x, Input.mousePosition.y, Input.mousePosition.z);
            isPressing = IsValidPosition(touchStartPos.y);
            flickTimer = 0f;
        }
        if (isPressing)
        {
            flickTimer += Time.deltaTime;
            // Holding longer than 0.5 s cancels the gesture, so slow drags are ignored.
            if (flickTimer > 0.5f)
            {
                isPressing = false;
                flickTimer = 0f;
            }
        }
        if (Input.GetKeyUp(KeyCode.Mouse0) && isPressing)
        {
            touchEndPos = new Vector3(Input.mousePosition.x, Input.mousePosition.y, Input.mousePosition.z);
            // The release must also land in the lower half, or the gesture is dropped.
            isPressing = IsValidPosition(touchEndPos.y);
            if (isPressing)
            {
                isPressing = false;
                GetDirection();
            }
        }
    }

    private bool IsValidPosition(float y)
    {
        // Mouse y counts up from the bottom, so this accepts the lower half; on a 1080-pixel-high
        // screen, y must be below 540.
        return y < Screen.height / 2f;
    }

    private void GetDirection()
    {
        float dx = touchEndPos.x - touchStartPos.x;
        float dy = touchEndPos.y - touchStartPos.y;
        DirectionEnum directionEnum = DirectionEnum.None;
        // The larger component picks the axis, and equal magnitudes give None. For example, dx =
        // -80 and dy = 20 pick the horizontal axis; -80 is past -60, so the result is Left and the
        // next page.
        if (Mathf.Abs(dy) < Mathf.Abs(dx))
        {
            if (tapAllowDistance < dx)
            {
                directionEnum = DirectionEnum.Right;
            }
            else if (-1f * tapAllowDistance > dx)
            {
                directionEnum = DirectionEnum.Left;
            }
        }
        else if (Mathf.Abs(dx) < Mathf.Abs(dy))
        {
            if (tapAllowDistance < dy)
            {
                directionEnum = DirectionEnum.Top;
            }
            else if (-1f * tapAllowDistance > dy)
            {
                directionEnum = DirectionEnum.Bottom;
            }
        }
        else
        {
            directionEnum = DirectionEnum.None;
        }
        switch (directionEnum)
        {
            case DirectionEnum.Top:
                return;
            case DirectionEnum.Bottom:
                return;
            case DirectionEnum.Right:
                myHomeManager.OnItemListWindow_PrevButton_Clicked();
                return;
            case DirectionEnum.Left:
                myHomeManager.OnItemListWindow_NextButton_Clicked();
                return;
            default:
                return;
        }
    }
}
