/*
 * Destroys its GameObject after destroyTimer seconds. When isRotate is set, it also spins the
 * object around Z one full turn every rotateSpeed seconds.
 */
using UnityEngine;

public class BattleEffectManager : MonoBehaviour {

    public float destroyTimer = 1f;
    public float rotateSpeed = 0.25f;

    private float destroyCounter = 0f;
    public bool isRotate = false;
    private float rotateCounter = 0f;

    #region | Method |
    // Use this for initialization
    void Start () {
        destroyCounter = 0f;
    }
	
	// Update is called once per frame
	void Update () {
        destroyCounter += Time.deltaTime;
        if(destroyCounter >= destroyTimer)
        {
            Destroy(this.gameObject);
        }
        if (isRotate == true)
        {
            rotateCounter += Time.deltaTime;
            if(rotateCounter >= rotateSpeed)
            {
                rotateCounter = 0f;
            }

            // The angle comes from the fraction of the cycle. For example, with rotateSpeed 0.25
            // and rotateCounter 0.125, the angle is 0.125 * 360 / 0.25 = 180 degrees.
            float val = rotateCounter * 360f / rotateSpeed;
            transform.rotation = Quaternion.Euler(0, 0, val);
        }
	}
    #endregion
}
