// Plain stand-in for the Standard Assets Bloom image effect: keeps its settings, draws nothing.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
    public class Bloom : MonoBehaviour
    {
        public float bloomIntensity = 0.5f;
    }
}
