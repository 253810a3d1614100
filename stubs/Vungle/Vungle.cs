// Stand-in for Vungle (Vungle plugin): placements load a frame after init, a played video finishes at once; no network.
using System;
using System.Collections.Generic;
using UnityEngine;

public class Vungle
{
    private static readonly HashSet<string> s_available = new HashSet<string>();
    private static readonly List<KeyValuePair<int, Action>> s_later = new List<KeyValuePair<int, Action>>();

    public static event Action onInitializeEvent;

    /// <summary>Raised with (placement, true) when a placement's video has loaded and (placement, false) when it starts playing.</summary>
    public static event Action<string, bool> adPlayableEvent;

    public static event Action<string, AdFinishedEventArgs> onAdFinishedEvent;

    /// <summary>At the end of the next frame: onInitializeEvent, then each placement loads.</summary>
    public static void init(string appId, string[] placements)
    {
        Later(() =>
        {
            Action initialized = onInitializeEvent;
            if (initialized != null)
            {
                initialized();
            }
            foreach (string placement in placements)
            {
                Loaded(placement);
            }
        });
    }

    public static bool isAdvertAvailable(string placementId)
    {
        return s_available.Contains(placementId);
    }

    /// <summary>
    /// Plays a loaded video, which is watched to the end at once: adPlayableEvent(false) and
    /// onAdFinishedEvent are raised before this returns, and the next video loads a frame later.
    /// Does nothing when no video is loaded for the placement.
    /// </summary>
    public static void playAd(string placementId)
    {
        if (!s_available.Remove(placementId))
        {
            return;
        }
        Action<string, bool> playable = adPlayableEvent;
        if (playable != null)
        {
            playable(placementId, false);
        }
        Action<string, AdFinishedEventArgs> finished = onAdFinishedEvent;
        if (finished != null)
        {
            finished(placementId, new AdFinishedEventArgs { IsCompletedView = true });
        }
        Later(() => Loaded(placementId));
    }

    private static void Loaded(string placementId)
    {
        s_available.Add(placementId);
        Action<string, bool> playable = adPlayableEvent;
        if (playable != null)
        {
            playable(placementId, true);
        }
    }

    /// <summary>Runs the action at the end of the next frame.</summary>
    private static void Later(Action action)
    {
        if (s_later.Count == 0)
        {
            Engine.FrameEnded += OnFrameEnded;
        }
        s_later.Add(new KeyValuePair<int, Action>(Time.frameCount, action));
    }

    private static void OnFrameEnded()
    {
        List<KeyValuePair<int, Action>> due = s_later.FindAll(entry => entry.Key != Time.frameCount);
        s_later.RemoveAll(entry => entry.Key != Time.frameCount);
        if (s_later.Count == 0)
        {
            Engine.FrameEnded -= OnFrameEnded;
        }
        foreach (KeyValuePair<int, Action> entry in due)
        {
            entry.Value();
        }
    }
}
