/*
 * Shows a game's promo image at its pixel size and passes clicks to the promo state. A null game
 * or image keeps the current texture.
 */
using IXBERO.Promo;
using UnityEngine;

public class PromoPopupView : PopupBaseView
{
	[SerializeField]
	private UITexture promoImage;

	public void SetPromoGame(QuanoTroGame game)
	{
		if (game != null && game.PromoImage != null)
		{
			this.promoImage.mainTexture = game.PromoImage;
			this.promoImage.MakePixelPerfect();
		}
	}

	public void OnPromoClicked()
	{
		((PromoPopupState)this.State).OpenPromoInStore();
	}
}
