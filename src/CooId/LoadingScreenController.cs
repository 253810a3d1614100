using UnityEngine;

namespace CooId
{
    /// <summary>
    /// The cross-sell prefab of the loading screen; no member is used yet.
    /// </summary>
    public class LoadingScreenController : MonoBehaviour
    {
    }
}
