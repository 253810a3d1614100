/*
 * Fills an information popup with an optional title, body text and one optional icon, either an
 * atlas sprite chosen by name or a 2D sprite, each fitted into a 220 by 220 box. The close click
 * is passed to the InfoSpritePopupState in State before the base close runs. UpdateInfo hides the
 * back icon on every call and ends by repositioning the background scaler.
 */
using UnityEngine;

public class InfoSpritePopupView : PopupBaseView
{
    [SerializeField] private UILabel bodyLabel;
    [SerializeField] private UILabel titleLabel;
    [SerializeField] private UI2DSprite frontIconSprite;
    [SerializeField] private UI2DSprite backIconSprite;
    [SerializeField] private UISprite nguiSprite;
    [SerializeField] private UICenteredContainer BodyContainer;
    [SerializeField] private UIEncapsulate BackgroundScaler;
    private Rect maxSize = new Rect(0, 0, 220, 220);

    public override void OnCloseClicked()
    {
        (this.State as InfoSpritePopupState).CloseButton();
        base.OnCloseClicked();
    }

    public void UpdateInfo(string nguiIcon, Sprite icon, string title, string bodytext)
    {
        titleLabel.cachedGameObject.SetActive(!string.IsNullOrEmpty(title));
        titleLabel.text = title;
        bodyLabel.text = bodytext;
        // The body is centred only when no icon of either kind is passed; otherwise it is
        // left-pivoted.
        bodyLabel.pivot = string.IsNullOrEmpty(nguiIcon) && icon == null ? UIWidget.Pivot.Center : UIWidget.Pivot.Left;

        // optional per content NGUI icon
        if(!string.IsNullOrEmpty(nguiIcon))
        {
			nguiSprite.spriteName = nguiIcon;
			// A name missing from the atlas is logged and cleared, which hides the atlas sprite
			// below.
			if(this.nguiSprite.GetAtlasSprite() != null)
			{
				var rect = CIGUtilities.KeepRectInsideBoundsWhileKeepingAspectRatio(this.maxSize, new Rect(0,0,this.nguiSprite.GetAtlasSprite().width, this.nguiSprite.GetAtlasSprite().height));
				// The fitted size is truncated to whole pixels, whereas the 2D sprite path rounds.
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
            this.frontIconSprite.sprite2D = icon;
			var rect = CIGUtilities.ScaleSprite(this.maxSize, icon);
			this.frontIconSprite.width = Mathf.RoundToInt(rect.width);
			this.frontIconSprite.height = Mathf.RoundToInt(rect.height);
        }

        this.frontIconSprite.cachedGameObject.SetActive(icon != null);
        // The back icon is disabled on every update; only the front icon receives content.
        this.backIconSprite.enabled = false;
        // The background scaler is repositioned after all visibility and size changes above.
        this.BackgroundScaler.Reposition();
    }
}
