/*
 * Level-up popup that shows either up to two unlocked buildings with labels or a currency reward,
 * with each show method clearing the other mode's content. Init records the first building icon's
 * size as the box every building icon is fitted into, so Init must run before either show method.
 * PrepareIcon shows a building slot only when it has both a sprite and text.
 */
using UnityEngine;

public class LevelUpPopupView : PopupBaseView
{
	public UILabel TitleLabel;
	public UILabel SubtitleLabel;
    public UI2DSprite BuildingIcon1;
    public UILabel BuildingLabel1;
	public UI2DSprite BuildingIcon2;
    public UILabel BuildingLabel2;
	public UIGridPivot Grid;

	public UILabel CurrencyLabel;
	public UISprite CurrencyIcon;
	public UILabel AvailableLabel;

	/// <summary>
	/// Width and height of BuildingIcon1 as laid out before any icon is resized.
	/// </summary>
	private Vector2 iconCanvas;

	public override void Init()
	{
		base.Init();
		// Captured here because PrepareIcon later changes icon sizes; reading them afterwards
		// would give the last icon's fitted size instead of the original box.
		this.iconCanvas = new Vector2(this.BuildingIcon1.width, this.BuildingIcon1.height);
	}

	public void ShowBuildings(string title, string subtitle, Sprite sprite1, string text1, Sprite sprite2, string text2)
	{
		this.TitleLabel.text = title;
		this.SubtitleLabel.text = subtitle;
	
		this.PrepareIcon(this.BuildingLabel1, this.BuildingIcon1, text1, sprite1);
		this.PrepareIcon(this.BuildingLabel2, this.BuildingIcon2, text2, sprite2);

		this.CurrencyLabel.text = string.Empty;
		this.CurrencyIcon.spriteName = string.Empty;
		// The available label shows with buildings and is hidden for a currency reward.
		this.AvailableLabel.cachedGameObject.SetActive(true);
		this.Grid.enabled = true;
		this.Grid.Reposition();
	}

	public void ShowCurrency(string title, string reward, string currency)
	{
		this.TitleLabel.text = title;
		this.SubtitleLabel.text = string.Empty;
		this.AvailableLabel.cachedGameObject.SetActive(false);
		// Null text and icon hide both building slots.
		this.PrepareIcon(this.BuildingLabel1, this.BuildingIcon1, null, null);
		this.PrepareIcon(this.BuildingLabel2, this.BuildingIcon2, null, null);
		
		this.CurrencyLabel.text = reward;
		this.CurrencyIcon.spriteName = currency;
		// Sizes the currency icon to its sprite's native pixel size.
		this.CurrencyIcon.MakePixelPerfect();
	}

	private void PrepareIcon(UILabel uilabel, UI2DSprite uisprite, string text, Sprite icon)
	{
		// The sprite's parent object is toggled as a whole, so the slot shows only when both
		// sprite and text are given.
		var flag = icon != null && !string.IsNullOrEmpty(text);
		uisprite.cachedTransform.parent.gameObject.SetActive(flag);
		if(flag)
		{
			uilabel.text = text;
			uisprite.sprite2D = icon;
			// Each sprite is fitted into the captured box and rounded to whole pixels.
			var rect = CIGUtilities.ScaleSprite(new Rect(0, 0, this.iconCanvas.x, this.iconCanvas.y), icon);
			uisprite.width = Mathf.RoundToInt(rect.width);
			uisprite.height = Mathf.RoundToInt(rect.height);
		}
	}
}
