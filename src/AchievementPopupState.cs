/*
 * Shows one achievement in a popup and offers two follow-ups from it: watching a video, which
 * reports the watch to the achievement manager before the video starts, or sharing a random line
 * with an image. Init must run before the Achievement setter, because the setter reads the manager
 * that Init finds on /Island.
 */
using UnityEngine;
using LanvoRix;

public class AchievementPopupState : PopupBaseState
{
	private CIGAchievementManager achievements;

	public override void Init()
	{
		base.Init();

		achievements = GameObject.Find("/Island").GetComponent<CIGAchievementManager>();
		LoadIconFile();
	}

	public CIGEnums.AchievementType Achievement
	{
		set
		{
			// The lookup key is the enum member's name, so an achievement is found only when its
			// key matches that name exactly.
			AchievementDefinition achievement = achievements.AchievementsByKey[value.ToString()];
			achievement.Shown = true;
			((AchievementPopupView)View).UpdateValues(achievement);
		}
	}

	private static string[] _shareStrings = null;
	private static string[] ShareStrings
	{
		get
		{
			// The lines are loaded once and kept in a static field, so every instance shares them.
			if (_shareStrings == null)
			{

				TextAsset file = Resources.Load("share_lines") as TextAsset;
				if (file != null)
				{
					string contents = file.text;
					// Splitting on '\n' alone leaves any '\r' on each line, and a trailing newline
					// becomes an empty last entry.
					_shareStrings = contents.Split('\n');
				}
				else
				{
					Debug.LogError("Unable to load asset at path share_lines.txt");
					// The fallback keeps the array non-empty, so Random.Range in InviteFriends
					// always has at least one index to pick.
					_shareStrings = new string[]{ "Tropic Town - Island City Bay" };
				}
			}

			return _shareStrings;
		}
	}

	public void PlayVideo()
	{
		ClosePopup();
		achievements.RegisterVideoWatchedEvent();
		LanvoRix.Singleton<CrashWatchingVideoManager>.Instance.ShowVideo();
	}

	public void InviteFriends()
	{
		ClosePopup();
		HUDState hud = GameObject.FindObjectOfType<HUDState>();
		if (hud != null)
		{
			hud.SetInviteButtonState(false);
		}
		else
		{
			Debug.LogWarning("HUDState not found.");
		}
		// One of the share lines and the image; a share that was made counts as an invite.
		string line = ShareStrings[Random.Range(0, ShareStrings.Length)];
		// The image bytes are read again for each share. SetShared runs only when the callback
		// reports that the share was made.
		Singleton<MultiplatformManager>.Instance.SocialBindings.Share(line, LoadIconFile(), shared =>
		{
			if (shared)
			{
				CIGSharingManager.Instance.SetShared();
			}
		});
	}
	private byte[] LoadIconFile()
	{
		TextAsset file = Resources.Load("share_image_png") as TextAsset;
		return file.bytes;
	}
}
