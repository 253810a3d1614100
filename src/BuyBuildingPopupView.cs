/*
 * Shows the purchase popup for a building. SetInfo sets the title and body, scales the icon into
 * the size the sprite widget had at Init, and repositions the layout; the build button asks
 * BuyBuildingPopupState to buy.
 */
using UnityEngine;

public class BuyBuildingPopupView : PopupBaseView 
{
	public UILabel TitleLabel;
	public UILabel InfoLabel;
	public UI2DSprite BuildingSprite;
	public UICenteredContainer Container;
	public UIEncapsulate[] Scalers;
	
	private CIGBuilding building;
	private int iconWidth;
	private int iconHeight;
	
	public override void Init()
	{
		base.Init ();
		
		iconWidth = BuildingSprite.width;
		iconHeight = BuildingSprite.height;
	}
	
	public void SetInfo(string title, string body, Sprite icon)
	{
		TitleLabel.text = title;
		InfoLabel.text = body;
		
		// ScaleSprite receives the bounds saved at Init every time, so repeated calls never scale
		// from an already shrunken size.
		Rect spriteSize = CIGUtilities.ScaleSprite(new Rect(0.0f, 0.0f, (float)iconWidth, (float)iconHeight), icon);
		
		BuildingSprite.sprite2D = icon;
		BuildingSprite.width = Mathf.RoundToInt(spriteSize.width);
		BuildingSprite.height = Mathf.RoundToInt(spriteSize.height);
		
		UpdateContainer();
	}
	
	private void UpdateContainer()
	{
		Container.enabled = true;
		Container.Reposition();
		for(int n = 0; n < Scalers.Length; n++) {
			Scalers[n].enabled = true;
			Scalers[n].Reposition();
		}
	}
	
	public void OnBuildClicked()
	{
		((BuyBuildingPopupState)State).BuyBuilding();
	}
}
