/*
 * One list entry for another game: Init shows its title and icon, and the download button opens
 * its store page.
 */
using IXBERO.Promo;
using UnityEngine;

public class OtherGameItem : MonoBehaviour
{
	[SerializeField]
	private UITexture icon;
	[SerializeField]
	private UILabel titleLabel;

	private QuanoTroGame game;

	public void OnDownloadButtonClick()
	{
		game.OpenInAppStore();
	}
	
	public void Init(QuanoTroGame item)
	{
		game = item;
		titleLabel.text = item.DisplayName;
		icon.mainTexture = item.AppIcon;
	}
}
