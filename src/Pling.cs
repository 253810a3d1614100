/*
 * A floating reward label. Show sets the sprite and text, runs every child alpha tween over the
 * given time, and starts a coroutine that rises 100 units and then destroys the object.
 */
using System.Collections;
using IXBERO.Core;
using UnityEngine;

public class Pling : MonoBehaviour
{
    public UISprite Sprite;
    public UILabel Value;
    public AudioClip PlingSound;
    private GameObject localGo;
    private Transform localT;

    // Use this for initialization
    void Awake()
    {
		localGo = gameObject;
		localT = transform;
    }

    // Update is called once per frame
    void Update()
    {
    }

    public void Show(string spriteName, string value, Vector3 position, float time)
    {
        Sprite.spriteName = spriteName;
        // Resizes the sprite to the native size of the newly assigned sprite.
        Sprite.MakePixelPerfect();
        Value.text = value;

        foreach (var tweenAlpha in GetComponentsInChildren<TweenAlpha>())
        {
            tweenAlpha.duration = time;
            tweenAlpha.PlayForward();
        }

        StartCoroutine(doShow(position, time));
    }

    private IEnumerator doShow(Vector3 start, float time)
    {
        Vector3 end = start + Vector3.up * 100;

        float Current = 0f;

        while (Current < time)
        {
            Current += Time.deltaTime;
            // On the last frame Current/time can pass 1, but Lerp clamps it. With time 3 and
            // Current at 3.02, the label still ends exactly at start+100.
            localT.position = Vector3.Lerp(start, end, Current / time);
            yield return null;
        }

        Hide();
    }

    private void Hide()
    {
        Destroy(localGo);
    }
}
