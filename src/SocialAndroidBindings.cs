using IXBERO.Core;

/// <summary>
/// The phone's social platform; the game asks nothing of it yet.
/// </summary>
public class SocialAndroidBindings : ISocialBindings
{
}
