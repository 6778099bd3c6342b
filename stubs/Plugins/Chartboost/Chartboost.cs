// Stand-in for the Chartboost ads SDK (ads are not rebuilt): the SDK's component, added by
// ChartboostWrapper; it shows nothing.
using UnityEngine;

namespace ChartboostSDK
{
    public class Chartboost : MonoBehaviour
    {
    }
}
