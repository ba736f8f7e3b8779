/*
 * Makes a set of Inspector-listed objects hop periodically with iTween, running at most one hop at
 * a time and freezing every timer while CommonManager.IsBusy is set. Update advances each entry's
 * timer and starts DelayMotionRoutine for a due jumping entry, which performs the hop and then
 * rearms that entry.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class HomeNguiMotionManager : MonoBehaviour
{
    #region 色々
    [System.Serializable]
    public class HomeNguiMotionManagerClass
    {
        /// <summary>ジャンプモーションするか</summary>
        public bool IsJump;
        public float Timer { get; set; }
        public float MotionSpan;
        public float MotionSize;
        public GameObject obj;
    }

    public HomeNguiMotionManagerClass[] defines;
    #endregion

    #region 元位置保存
    private bool isGettedPosition = false;
    #endregion

    void Start()
    {
        if (defines != null)
        {
            for(int i = 0; i < defines.Length; i++)
            {
                iTween.Init(defines[i].obj);
                // Starting each timer at its span makes every jumping entry due on the first
                // non-busy Update.
                defines[i].Timer = defines[i].MotionSpan;
            }
        }
    }

    void Update()
    {
        // 自動戦闘では何もしない
        if (CommonManager.IsBusy)
        {
            return;
        }

        if (defines != null)
        {
            for (int i = 0; i < defines.Length; i++)
            {
                var d = defines[i];

                // Entries with IsJump off still count up but never trigger.
                d.Timer += Time.deltaTime;
                // isActioning lets only one hop run at a time; other due entries keep counting and
                // start later. It is set here, so no second entry starts in the same frame.
                if (d.Timer >= d.MotionSpan && !isActioning && d.IsJump)
                {
                    isActioning = true;
                    iTween.Stop(defines[i].obj);
                    StartCoroutine(DelayMotionRoutine(d));
                }
            }
        }
    }

    private bool isActioning = false;

    private Vector3 v = Vector3.zero;

    /// <summary>
    /// ジャンプモーションする
    /// </summary>
    private IEnumerator DelayMotionRoutine(HomeNguiMotionManagerClass cls)
    {
        // The hop begins one frame after Update requested it.
        yield return null;


        isActioning = true;
        // The host object's own position, not cls.obj's, is captured on the first hop and restored
        // before every hop.
        if (!isGettedPosition)
        {
            v = new Vector3(this.gameObject.transform.position.x, this.gameObject.transform.position.y, this.gameObject.transform.position.z);
            isGettedPosition = true;
        }
        this.gameObject.transform.position = new Vector3(v.x, v.y, v.z);

        // With effects skipped, the entry is rearmed and the lock freed without moving anything.
        if (CommonManager.IsSkipEffect)
        {
            cls.Timer = 0f;
            isActioning = false;
            yield break;
        }
        CommonFunction.DoMotion_Jump(cls.obj, cls.MotionSize, cls.MotionSpan);

        // The lock is held for a fixed second, regardless of MotionSpan, before this entry's timer
        // restarts from zero.
        yield return new WaitForSeconds(1f);

        cls.Timer = 0f;
        isActioning = false;
    }
}
