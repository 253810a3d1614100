using System;
using IXBERO.Core;

/// <summary>
/// The phone's social platform. The device is not rebuilt here, so a share is a printed line,
/// and it counts as made.
/// </summary>
public class SocialAndroidBindings : ISocialBindings
{
    public void Share(string text, byte[] image, Action<bool> shared)
    {
        Console.WriteLine("Share: " + text);
        shared(true);
    }
}
