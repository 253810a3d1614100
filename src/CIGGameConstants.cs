/// <summary>
/// Store identity of the game. On Android the store knows an app by its package name, so
/// AppIdentifier and PackageName are the same.
/// </summary>
public static class CIGGameConstants
{
    public const string PackageName = "com.lanvorix.tropictown";
    public const string AppIdentifier = PackageName;
    public const string UpdateUrl = "market://details?id=" + PackageName;
}
