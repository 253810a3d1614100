/*
 * Lists all achievements. The view is filled once in Init and redrawn from the manager's sorted
 * list on Enter and whenever the manager reports a change in order or active state. Handlers are
 * attached in Enter and removed in Leave, so updates reach the view only while the popup is open.
 */
using UnityEngine;
using System.Collections;
using LanvoRix;

public class AchievementsListPopupState : PopupBaseState
{
	private CIGAchievementManager achievementManager;

	#region Private

	public override void Init()
	{
		base.Init();
		
		achievementManager = GameObject.Find("/Island").GetComponent<CIGAchievementManager>();
		((AchievementsListPopupView)View).Populate(achievementManager.SortedAchievements);
	}
	
	public override void Enter(State oldState)
	{
		base.Enter(oldState);

		((AchievementsListPopupView)View).UpdateValues(achievementManager.SortedAchievements);

		// Each Enter adds the handlers again. The matching removal in Leave keeps them from
		// stacking up across reopenings.
		achievementManager.AchievementOrderChanged += AchievementOrderChanged;
		achievementManager.AchievementsActiveChanged += AchievementsActiveChanged;
	}

	public override void Leave(State newState, bool closeView)
	{
		achievementManager.AchievementOrderChanged -= AchievementOrderChanged;
		achievementManager.AchievementsActiveChanged -= AchievementsActiveChanged;

		base.Leave(newState, closeView);
	}

	private void AchievementOrderChanged()
	{
		((AchievementsListPopupView)View).UpdateValues(achievementManager.SortedAchievements);
	}

	/// <summary>
	/// The set of changed achievements is ignored, and the whole sorted list is redrawn.
	/// </summary>
	private void AchievementsActiveChanged(System.Collections.Generic.IEnumerable<AchievementDefinition> changedAchievements)
	{
		((AchievementsListPopupView)View).UpdateValues(achievementManager.SortedAchievements);
	}
	#endregion
}
