// Plain stand-in for nend's ad banner component: shows no ad.
using UnityEngine;

namespace NendUnityPlugin.AD
{
    public class NendAdBanner : MonoBehaviour { }
}
