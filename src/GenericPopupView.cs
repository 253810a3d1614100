/*
 * Fills and lays out a generic popup with an optional title, icon, body text, up to two labelled
 * buttons and a close button, and passes button and overlay clicks to the GenericPopupState held
 * in State. UpdateInfo sets each element's content and visibility and fits icons into a 220 by 220
 * box. It then redoes layout with the grid first, the body container next and the background
 * scaler last. The Dismissable flag it stores decides both whether the close button shows and
 * whether overlay clicks can close the popup.
 */
using UnityEngine;

public class GenericPopupView : PopupBaseView
{
	public UIButton greenButton;
	public UIButton redButton;
	public UIButton closeButton;

	public UILabel bodyLabel;
	public UILabel titleLabel;

	public UI2DSprite iconSprite;
	public UISprite nguiSprite;

	/// <summary>
	/// Fit box of 220 by 220 passed to the CIGUtilities sizing helpers for both kinds of icon.
	/// </summary>
	private Rect maxSize = new Rect(0, 0, 220, 220);

	public UIGridPivot Grid;
	public UICenteredContainer BodyContainer;
	public UIEncapsulate BackgroundScaler;

	public bool Dismissable { get; private set; }
	
	public override void OnBlackOverlayClicked()
	{
		// An overlay click closes the popup only when UpdateInfo marked it dismissable and the
		// state also allows overlay dismissal; otherwise the click does nothing.
		if (this.Dismissable && (this.State as GenericPopupState).overlayDismisses)
		{
			base.OnBlackOverlayClicked();
		}
	}
	
	public void OnGreenButtonClicked()
	{
		// The state's handler runs only while the popup is not marked closed.
		if(!PopupState.Closed)
		{
			(this.State as GenericPopupState).GreenButton();
		}
	}

	public void OnRedButtonClicked()
	{
		if(!PopupState.Closed)
		{
			(this.State as GenericPopupState).RedButton();
		}
	}

	public override void OnCloseClicked ()
	{
		(this.State as GenericPopupState).CloseButton();
		// The state's close handler runs before the base close.
		base.OnCloseClicked();
	}

	public void UpdateInfo(string nguiIcon, Sprite icon, string title, string bodytext, string greentext, string redtext, bool dismissable)
	{		
		Dismissable = dismissable;
		
		// optional per content title
		titleLabel.cachedGameObject.SetActive(!string.IsNullOrEmpty(title));
		titleLabel.text = title;
		
		bodyLabel.text = bodytext;
		// The body is centred when neither icon is passed and left-pivoted when one is.
		bodyLabel.pivot = string.IsNullOrEmpty(nguiIcon) && icon == null ? UIWidget.Pivot.Center : UIWidget.Pivot.Left;

		// optional per content NGUI icon
        if(!string.IsNullOrEmpty(nguiIcon))
        {
			nguiSprite.spriteName = nguiIcon;
			// GetAtlasSprite gives null for a name missing from the atlas; the name is then
			// cleared, which hides the atlas sprite object below.
			if(this.nguiSprite.GetAtlasSprite() != null)
			{
				var rect = CIGUtilities.KeepRectInsideBoundsWhileKeepingAspectRatio(this.maxSize, new Rect(0,0,this.nguiSprite.GetAtlasSprite().width, this.nguiSprite.GetAtlasSprite().height));
				// Casting drops any fraction, whereas the 2D icon path below rounds.
				this.nguiSprite.width = (int)rect.width;
				this.nguiSprite.height = (int)rect.height;
			}
			else
			{
				Debug.LogError("Could not find a sprite with key \"" + nguiIcon +"\"");
				nguiIcon = string.Empty;
			}
        }
		
		this.nguiSprite.cachedGameObject.SetActive(!string.IsNullOrEmpty(nguiIcon));

		// optional per content icon
        if (icon != null)
        {
            this.iconSprite.sprite2D = icon;
			var rect = CIGUtilities.ScaleSprite(this.maxSize, icon);
			this.iconSprite.width = Mathf.RoundToInt(rect.width);
			this.iconSprite.height = Mathf.RoundToInt(rect.height);
        }
		
		this.iconSprite.cachedGameObject.SetActive(icon != null);

		// Each button shows only when it has text, and its first child label receives that text.
		greenButton.gameObject.SetActive(!string.IsNullOrEmpty(greentext));
		if(!string.IsNullOrEmpty(greentext))
		{			
			UILabel label = greenButton.GetComponentInChildren<UILabel>();
			label.text = greentext;
		}

		redButton.gameObject.SetActive(!string.IsNullOrEmpty(redtext));
		if(!string.IsNullOrEmpty(redtext))
		{
			UILabel label = redButton.GetComponentInChildren<UILabel>();
			label.text = redtext;
		}

		// Layout is redone only after every element's visibility and size is final; the grid and
		// container are enabled before repositioning, and the background scaler goes last.
		closeButton.gameObject.SetActive(Dismissable);
		this.Grid.enabled = true;
		this.Grid.Reposition();
		this.BodyContainer.enabled = true;
		this.BodyContainer.Reposition();
		this.BackgroundScaler.Reposition();
	}
}
