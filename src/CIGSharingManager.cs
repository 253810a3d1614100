/*
 * Tracks when the player last shared and keeps the HUD invite button enabled unless a share was
 * recorded less than two hours ago. The constructor runs the first availability check, and that
 * check sets up a 20-second clock timer whose callback is the check itself. SetShared disables the
 * button at once and adds one to the invite-friends achievement. It records the share time only
 * when the achievement manager is found. That time lives in the persistent field, which is stored
 * under a fixed key with a per-player lifecycle.
 */
using System;
using IXBERO.Core;
using IXBERO.Storage;
using LanvoRix;
using UnityEngine;
public class CIGSharingManager :
    StatefulSingleton<CIGSharingManager>
{
    private const string StorageKey = "CIGSharingManager";
    [Persistent]
    private long _lastShareTime;

    private Timer _timer;
    private bool _shareEventsRegistered;

    /// <summary>
    /// The first check starts the timer that repeats it.
    /// </summary>
    public CIGSharingManager()
    {
        CheckShareAvailable();
    }


    protected override void OnNewGameState()
    {
    }
    protected override string GetStorageKey()
    {
        return StorageKey;
    }

    protected override StorageLifecycle GetLifecycle()
    {
        return StorageLifecycle.Player;
    }

    private void CheckShareAvailable()
    {
        if (_timer == null)
        {
            // The timer is created only while the field is null, so later calls from the timer
            // reuse it instead of stacking new timers.
            _timer = TimerManager.Instance.CreateClockTimer(DateTimeKind.Unspecified, TimeSpan.FromSeconds(20),CheckShareAvailable);
        }

        if (!_shareEventsRegistered)
        {
        }

        var state = true;
        // Zero means no share has been recorded, so the button stays enabled. For example, with a
        // share at 10:00 UTC, a check at 11:30 gives 1.5 hours and disables the button, while a
        // check at 12:01 re-enables it.
        if (_lastShareTime > 0L)
        {
            var lastShareTime = DateTime.FromFileTimeUtc(_lastShareTime);
            var lastShare = DateTime.UtcNow.Subtract(lastShareTime);
            if (lastShare.TotalHours < 2)
            {
                state = false;
            }
        }

        HUDState hudControl = GameObject.FindObjectOfType<HUDState>();
        if (hudControl != null)
        {
            hudControl.SetInviteButtonState(state);
        }
        else
        {
            Debug.LogWarning("HUDState not found.");
        }


    }

    public void SetShared()
    {
        HUDState hudControl = GameObject.FindObjectOfType<HUDState>();
        if (hudControl != null)
        {
            hudControl.SetInviteButtonState(false);
        }
        else
        {
            Debug.LogWarning("HUDState not found.");
        }


        CIGAchievementManager achievementManager = UnityEngine.Object.FindObjectOfType<CIGAchievementManager>();
        if (achievementManager != null)
        {
            achievementManager.InviteFriends.Add(1);
            UnityEngine.Debug.Log("AddNumberOfFriendsInvited(1)");

            // The time is stored as a UTC file time to match the FromFileTimeUtc read in
            // CheckShareAvailable.
            _lastShareTime = DateTime.UtcNow.ToFileTimeUtc();
        }
        else
        {
            UnityEngine.Debug.LogWarning("Unable to find object of type CIGAchievementManager.");
        }
    }
}
