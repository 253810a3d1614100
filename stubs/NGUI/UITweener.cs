// Stand-in for NGUI's UITweener (NGUI UI toolkit): tweens jump straight to their end; no time passes.
using UnityEngine;

/// <summary>
/// A tween from factor 0 to 1. Playing sets the end factor at once and applies it; subclasses apply
/// a factor in <see cref="OnUpdate"/>.
/// </summary>
public abstract class UITweener : MonoBehaviour
{
    public float delay;
    public float duration = 1f;

    private float _factor;
    private bool _forward = true;

    /// <summary>Clamped to [0, 1]; setting it applies nothing until Sample or a play.</summary>
    public float tweenFactor
    {
        get { return _factor; }
        set { _factor = Mathf.Clamp01(value); }
    }

    /// <summary>Forward ends at factor 1, reverse at 0; the end is applied at once.</summary>
    public void Play(bool forward)
    {
        _forward = forward;
        _factor = forward ? 1f : 0f;
        Sample(_factor, true);
    }

    public void PlayForward()
    {
        Play(true);
    }

    public void PlayReverse()
    {
        Play(false);
    }

    /// <summary>Back to the start of the last direction played (0 forward, 1 reverse), applied at once.</summary>
    public void ResetToBeginning()
    {
        _factor = _forward ? 0f : 1f;
        Sample(_factor, false);
    }

    public void Sample(float factor, bool isFinished)
    {
        OnUpdate(Mathf.Clamp01(factor), isFinished);
    }

    protected abstract void OnUpdate(float factor, bool isFinished);
}
