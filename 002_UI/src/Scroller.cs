using UnityEngine;

/// <summary>
/// The battle background: while ValidScroll, its content moves left by speed per second of game time.
/// </summary>
public class Scroller : MonoBehaviour
{
    public float speed;

    public bool ValidScroll { get; set; }

    private void Update()
    {
        if (!ValidScroll)
        {
            return;
        }
        transform.localPosition += new Vector3(-speed * Time.deltaTime, 0f, 0f);
    }
}
