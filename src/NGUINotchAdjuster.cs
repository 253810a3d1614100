/*
 * Moves an NGUI container's horizontal anchors inward by the notch size so the content clears a
 * screen notch. OnEnable records the original anchor offsets once, and every adjustment starts
 * from those saved values, so repeated orientation changes never add up.
 */
using UnityEngine;

[RequireComponent(typeof(UIWidget))]
public class NGUINotchAdjuster : MonoBehaviour
{
    [SerializeField]
    private UIWidget _container;
    [SerializeField]
    private int _notchSize;

    private bool _hasNotch;
    private ScreenOrientation _currentOrientation;
    private bool _initialized;
    private int _initialLeftAnchorAbsolute, _initialRightAnchorAbsolute;

    private void Awake()
    {
        _currentOrientation = Screen.orientation;
        _hasNotch = false;
    }

    private void OnEnable()
    {
        if (!_initialized)
        {
            _initialized = true;
            _initialLeftAnchorAbsolute = _container.leftAnchor.absolute;
            _initialRightAnchorAbsolute = _container.rightAnchor.absolute;

            if (_hasNotch)
            {
                ApplyNotchIndentation();
            }
        }
    }

    private void Update()
    {
        var newOrientation = Screen.orientation;

        // Reapplies only when the orientation has changed, so the anchors are not rebuilt every
        // frame.
        if (_hasNotch && _currentOrientation != newOrientation)
        {
            _currentOrientation = newOrientation;
            ApplyNotchIndentation();
        }
    }

    private void ApplyNotchIndentation()
    {
        var leftAnchor = _initialLeftAnchorAbsolute;
        var rightAnchor = _initialRightAnchorAbsolute;
        // LandscapeLeft pushes the left edge right; any other orientation pulls the right edge
        // left. For example, a right anchor of -10 with a notch of 44 becomes -54.
        if (_currentOrientation == ScreenOrientation.LandscapeLeft)
        {
            leftAnchor += _notchSize;
        }
        else
        {
            rightAnchor -= _notchSize;
        }

        _container.leftAnchor.absolute = leftAnchor;
        _container.rightAnchor.absolute = rightAnchor;

        // Marking the widget changed and rebuilding its anchors makes it recompute its rect with
        // the new offsets.
        _container.MarkAsChanged();
        _container.ResetAnchors();
        _container.UpdateAnchors();
    }
}
