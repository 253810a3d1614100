using LanvoRix;
using UnityEngine;

public class LanguagePopupView : PopupBaseView
{
	public override void Open()
	{
		base.Open();

		// repositioning is needed because the container and the grid are not initialized in the right order
		UIGridPivot grid = base.GetComponentInChildren<UIGridPivot>();
		if(grid != null)
		{			
			grid.Reposition();
		}
	}

	public void OnLanguageSelected(GameObject go)
	{
		// Clicks from items without a LanguageItem are ignored.
		LanguageItem languageItem = go.GetComponent<LanguageItem>();
		if(languageItem != null)
		{
			(this.State as LanguagePopupState).SelectLanguage(CIGEnums.Language.Get(languageItem.language));
		}
	}
}
