/*
 * Base for views that show and hide their GameObject. Init caches the object and closes the view,
 * so it must run before any Open or Close. The overloads taking a State add the popup sound before
 * delegating.
 */
using IXBERO.Core;
using UnityEngine;

public class GUIView:MonoBehaviour
{
    public State State;

    protected GameObject _localGO;
    bool _isOpen;

    UIButton[] _subButtons = new UIButton[0];

    public void Start()
    {
        // Includes inactive children. Before Start runs the array is empty, so
        // MouseOverAnyUIButton returns false.
        _subButtons = GetComponentsInChildren<UIButton>(true);
    }

    public virtual bool ShouldPlayOpenPopupSfx
    {
        get
        {
            return true;
        }
    }

    public virtual void Init()
    {
        _localGO = gameObject;
        _localGO.SetActive(true);

        Close();

    }

    public virtual void Open()
    {
        NGUITools.SetActive(_localGO, true);
        _isOpen = true; 

    }

    public virtual void Open(State oldState)
    {
        // Subclasses override ShouldPlayOpenPopupSfx to silence opening, while closing with a new
        // state always plays the sound.
        if (ShouldPlayOpenPopupSfx)
        {
            CIGAudioManager.Instance.PlayAudioClip(CIGEnums.AudioClipType.Popup);
        }

        Open();
    }

    public virtual void Close()
    {
        NGUITools.SetActive(_localGO, false);
        _isOpen = false;    
    }

    public virtual void Close(State newState)
    {
        CIGAudioManager.Instance.PlayAudioClip(CIGEnums.AudioClipType.Popup);

        Close();
    }

    public bool MouseOverAnyUIButton()
    {
        foreach (var button in _subButtons)
        {
            if (button.state == UIButtonColor.State.Hover || button.state == UIButtonColor.State.Pressed)
            {
                return true;
            }
        }

        return false;
    }

    protected bool IsOpen => _isOpen;
}
