/*
 * Base view for popups. Open lifts the panel depth by 100 for each open popup and Close puts it
 * back. Init disables the tweens and measures the longest one, and AnimateIn and AnimateOut play
 * them forward or in reverse. The close, back and overlay handlers all reach PopupState.ClosePopup
 * unless a subclass overrides them.
 */
using UnityEngine;

[RequireComponent(typeof(UIPanel))]
public class PopupBaseView : GUIView
{
	/// <summary>
	/// Nothing in this class changes this count; it is only read by CalculateNextPopupDepth.
	/// </summary>
	public static int PopupCount;

	protected UIPanel popupPanel;

	private int originalDepth = -1;

	public UITweener[] Tweens;

	public float LongestTween
	{
		get;
		private set;
	}

	protected PopupBaseState PopupState
	{
		get
		{
			return base.State as PopupBaseState;
		}
	}

	public override void Init()
	{
		base.Init();
		popupPanel = base.GetComponent<UIPanel>();
		LongestTween = 0f;
		for (int i = 0; i < Tweens.Length; i++)
		{
			Tweens[i].enabled = false;
			// LongestTween is the latest end time among the tweens. For example, tweens of 0.2+0.5
			// and 0.6+0 give 0.7.
			LongestTween = Mathf.Max(Tweens[i].delay + Tweens[i].duration, LongestTween);
		}
	}

	public override void Open()
	{
		// Only the first Open records the depth, so opening again without a Close does not stack
		// the lifted depth a second time.
		if (originalDepth < 0)
		{
			originalDepth = popupPanel.depth;
		}
		popupPanel.depth = PopupBaseView.CalculateNextPopupDepth(originalDepth);
		base.Open();
	}

	public override void Close()
	{
		if (originalDepth >= 0)
		{
			popupPanel.depth = originalDepth;
			originalDepth = -1;
		}
		base.Close();
	}

	public virtual void OnBlackOverlayClicked()
	{
		OnCloseClicked();
	}

	public virtual void OnCloseClicked()
	{
		PopupState.ClosePopup();
	}

	public virtual void OnBackClicked()
	{
		PopupState.ClosePopup();
	}

	public static int CalculateNextPopupDepth(int baseDepth)
	{
		// For example, base 10 with PopupCount 3 gives 310.
		return baseDepth + PopupBaseView.PopupCount * 100;
	}

	public void AnimateIn()
	{
		for (int i = 0; i < Tweens.Length; i++)
		{
			Tweens[i].Play(true);
		}
	}

	public void AnimateOut()
	{
		for (int i = 0; i < Tweens.Length; i++)
		{
			Tweens[i].Play(false);
		}
	}
}
