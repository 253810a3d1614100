/*
 * Builds a scrolling list of achievement items from a list of definitions and later refreshes
 * those items in place. Populate instantiates one item per definition under the grid and stores
 * it. UpdateValues matches items to definitions by index, so it expects the same list order and no
 * more entries than Populate received.
 */
using UnityEngine;
using System.Collections.Generic;
using CIG.Extensions;
using LanvoRix;

public class AchievementsListPopupView : PopupBaseView 
{
	public UIScrollView Scrollview;
	public UIGrid Grid;
	public GameObject AchievementItemPrefab;
    private List<AchievementItem> items = new List<AchievementItem>();

	public void Populate(List<AchievementDefinition> achievements)
	{
		Scrollview.ResetPosition();
		for(int n = 0; n < achievements.Count; n++) {
			GameObject o = GameObject.Instantiate(AchievementItemPrefab) as GameObject;
			AchievementItem item = o.GetComponent<AchievementItem>();
			item.UpdateValues(achievements[n]);
			o.transform.parent = Grid.transform;
			o.transform.localScale = Vector3.one;
			// Items whose achievement is inactive stay in the grid but are hidden; SetActive is
			// called only when the state differs.
			if(achievements[n].IsActive != o.activeSelf) {
				o.SetActive(achievements[n].IsActive);
			}

			items.Add(item);
		}
		Grid.enabled = true;
		Grid.Reposition();
		Scrollview.ResetPosition();
	}
	
	public void UpdateValues(List<AchievementDefinition> achievements)
	{
        if(gameObject.activeInHierarchy)
        {
            // While the view is active, the refresh runs one frame later through InvokeNextFrame;
            // otherwise it runs at once.
            this.InvokeNextFrame(() => InternalUpdateValues(achievements));
        }
        else
        {
            InternalUpdateValues(achievements);
        }
    }

    private void InternalUpdateValues(List<AchievementDefinition> achievements)
    {
        Scrollview.ResetPosition();
        for (int n = 0; n < achievements.Count; n++)
        {
            AchievementItem item = items[n];
            item.UpdateValues(achievements[n]);
            if (achievements[n].IsActive != item.gameObject.activeSelf)
            {
                item.gameObject.SetActive(achievements[n].IsActive);
            }
        }
        Grid.enabled = true;
        Grid.Reposition();
        Scrollview.ResetPosition();
    }
}
