/*
 * Drives the popup for a placed building: title, info text, scaled building image, and which
 * action buttons are visible. UpdateInfo stores the building that SetSpeedupState later reads, so
 * it has to run first. Button handlers ignore clicks once the popup state is closed and otherwise
 * forward to BuildingPopupState. After text changes, UpdateContainer re-enables and repositions
 * the centered container and every scaler so the layout follows the new content.
 */
using UnityEngine;

public class BuildingPopupView : PopupBaseView
{
	public UILabel InfoLabel;
	public UILabel TitleLabel;
	public UIButton ActivateButton;
	public UIButton UpgradeButton;
	public UIButton RelocateButton;
	public UIButton DestroyButton;			// Not to be confused .destroy()
	public UIButton SpeedupCashButton;		// Speedup popup
	public UIButton SpeedupGoldButton;		// Speedup popup
	public UI2DSprite BuildingSprite;
	public UICenteredContainer Container;
	public UIEncapsulate[] Scalers;
    public UIButton SpeedupVideoButton;

    private int iconWidth;
	private int iconHeight;
	private CIGBuilding building;
	
	public override void Init() 
	{
		base.Init ();
		
		// The sprite's designed size is kept as the bounding box that SetSprite scales each new
		// sprite into.
		iconWidth = BuildingSprite.width;
		iconHeight = BuildingSprite.height;
	}
	
	public void UpdateInfo(CIGBuilding building)
	{
		SetTitle(building.LocalName);
		
		ActivateButton.gameObject.SetActive(!building.Activated);
		UpgradeButton.gameObject.SetActive(building.Activated);

		this.building = building;

		UpdateContainer();
	}
	
	public void SetSpeedupState(bool speedupState)
	{
		// Outside speedup mode, activate shows for an activatable building that is not upgrading,
		// while upgrade and relocate show only once the building no longer needs activating.
		ActivateButton.gameObject.SetActive(!speedupState && building.CanActivate && !building.IsUpgrading);
		if(building is CIGTradingCenter)
		{
			// Trading centers decide whether they can upgrade by comparing CurrentLevel to
			// maximumLevel instead of using CanUpgrade.
			UpgradeButton.gameObject.SetActive(!speedupState && !building.CanActivate && building.CurrentLevel < building.maximumLevel);		
		}
		else
		{
			UpgradeButton.gameObject.SetActive(!speedupState && !building.CanActivate && building.CanUpgrade);			
		}
		RelocateButton.gameObject.SetActive(!speedupState && !building.CanActivate && building.movable);
		DestroyButton.gameObject.SetActive(!speedupState && building.destructible);
		
        // If the building has less than half an hour to go, and is quite cheap to speedup, then show the video button, and a '10 minute timewarp' message instead
        // Also check that the video reward is actually available (may not be due to video count, and may not be due to an error)

        if (speedupState && building.IsUpgrading && building.UpgradeTimeLeft <= (double)30 * 60 &&  building.SpeedupCostGold <= (decimal)0.1 
            && LanvoRix.Singleton<LanvoRix.Ads.VideoRewards2Manager>.Instance.CanGetVideoRewardNow()
	        && LanvoRix.Singleton<CrashWatchingVideoManager>.Instance.VideoAvailable)
        {
            // This branch runs only while upgrading, with UpgradeTimeLeft at most 30 * 60 = 1800,
            // a gold cost of at most 0.1, and a video reward ready; the video button then replaces
            // both paid speedup buttons.
            SpeedupGoldButton.gameObject.SetActive(false);
            SpeedupCashButton.gameObject.SetActive(false);
            SpeedupVideoButton.gameObject.SetActive(speedupState);
        }
        else
        {
            // In every other case, including speedupState false, the paid buttons follow
            // speedupState and the video button is hidden.
            SpeedupGoldButton.gameObject.SetActive(speedupState);
            SpeedupCashButton.gameObject.SetActive(speedupState);
            SpeedupVideoButton.gameObject.SetActive(false);
        }
    }
	
	public void SetTitle(string text)
	{
		TitleLabel.text = text;
	}
	
	public void SetInfo(string text)
	{
		InfoLabel.text = text;
		
		UpdateContainer();
	}
	
	public void SetSprite(Sprite sprite)
	{
		Rect spriteSize = CIGUtilities.ScaleSprite(new Rect(0.0f, 0.0f, (float)iconWidth, (float)iconHeight), sprite);
		
		BuildingSprite.sprite2D = sprite;
		// The scaled size is rounded because the widget's width and height are ints.
		BuildingSprite.width = Mathf.RoundToInt(spriteSize.width);
		BuildingSprite.height = Mathf.RoundToInt(spriteSize.height);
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
	
	public void OnDestroyClicked()
	{
		if(PopupState.Closed) return;
		
		((BuildingPopupState)State).DestroyBuilding();
	}
	
	public void OnRelocateClicked()
	{
		if(PopupState.Closed) return;
		
		((BuildingPopupState)State).RelocateBuilding();
	}
	
	public void OnUpgradeClicked()
	{
		if(PopupState.Closed) return;
		
		((BuildingPopupState)State).UpgradeBuilding();
	}
	
	public void OnSpeedupGoldClicked()
	{
		if(PopupState.Closed) return;
		
		((BuildingPopupState)State).SpeedupGold();
	}
	
	public void OnSpeedupCashClicked()
	{
		if(PopupState.Closed) return;
		
		((BuildingPopupState)State).SpeedupCash();
	}
    public void OnSpeedupVideoClicked()
    {
        if (PopupState.Closed) return;

        ((BuildingPopupState)State).SpeedupVideo();
    }
}
