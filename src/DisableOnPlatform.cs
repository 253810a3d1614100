/*
 * Deactivates its game object in Awake when the serialized DisableOn value equals CurrentPlatform.
 */
using UnityEngine;

public class DisableOnPlatform : MonoBehaviour
{
    public enum Platform
    {
        None,
        IOS,
        Android,
        WSA
    }

    [SerializeField]
    private Platform DisableOn;

    public Platform CurrentPlatform
    {
        get
        {
            // This returns Android in every case, so only a DisableOn of Android hides the object.
            return Platform.Android;
        }
    }

    public void Awake()
    {
        if(DisableOn == CurrentPlatform)
        {
            this.gameObject.SetActive(false);
        }
    }
}
