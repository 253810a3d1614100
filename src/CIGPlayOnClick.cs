/*
 * Plays a configured audio clip whenever the object is clicked, but only while sound effects are
 * enabled in settings. Awake makes the rigidbody kinematic and the collider a trigger, then
 * subscribes to the click event. OnDestroy unsubscribes only if the Clickable is still present.
 */
using LanvoRix;
using UnityEngine;

[RequireComponent(typeof(BoxCollider2D), typeof(Rigidbody2D))]
[RequireComponent(typeof(Clickable))]
public class CIGPlayOnClick : MonoBehaviour
{
    [SerializeField]
    private CIGEnums.AudioClipType _clip;

    void Awake()
    {
        GetComponent<Rigidbody2D>().isKinematic = true;
        GetComponent<Collider2D>().isTrigger = true;

        Clickable.Instance(this).OnClickEvent += OnClickEvent;
    }

    /// <summary>
    /// Called by Unity when destroyed or when the game exits.
    /// </summary>
    void OnDestroy()
    {
        Clickable clickable = GetComponent<Clickable>();
        if (clickable != null)
        {
            clickable.OnClickEvent -= OnClickEvent;
        }
    }

    /// <summary>
    /// Click callback.
    /// </summary>
    /// <param name="target">Target.</param>
    private void OnClickEvent(GameObject target)
    {
        if (CIGSettings.Instance.SoundEffectsEnabled)
        {
           CIGAudioManager.Instance.PlayAudioClip(_clip);
        }
    }
}
