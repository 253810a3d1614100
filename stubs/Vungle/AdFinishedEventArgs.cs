// Stand-in for AdFinishedEventArgs (Vungle plugin): how a played video ended.
using System;

public class AdFinishedEventArgs : EventArgs
{
    /// <summary>True when the video was watched to the end (always, here).</summary>
    public bool IsCompletedView { get; internal set; }
}
