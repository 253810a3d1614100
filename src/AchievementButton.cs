/*
 * Shows or hides a completion mark for one achievement by driving a tween, either animated or
 * jumping straight to its end state. Start must run first so that the tween begins reset.
 */
using CIG;
using UnityEngine;

public class AchievementButton : MonoBehaviour
{
    public GameObject LocalGO { get; private set; }
    public CIGEnums.AchievementType Achievement;
    public UITweener MarkAnimation;

    void Start()
    {
        LocalGO = gameObject;
        MarkAnimation.ResetToBeginning();
    }

    public void SetMark(bool enabled, bool animated)
    {
        if (animated)
        {
            if (enabled)
                MarkAnimation.PlayForward();
            else
                MarkAnimation.PlayReverse();
        }
        else
        {
            // Without animation the tween factor is set and sampled at once, 1 for shown and 0 for
            // hidden, so no tween plays.
            if (enabled)
            {
                MarkAnimation.tweenFactor = 1f;
                MarkAnimation.Sample(1f, false);
            }
            else
            {
                MarkAnimation.tweenFactor = 0f;
                MarkAnimation.Sample(0f, false);
            }
        }
    }
}
