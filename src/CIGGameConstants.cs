/// <summary>
/// Store identity of the game and where its servers are. On Android the store knows an app by its
/// package name, so AppIdentifier and PackageName are the same.
/// </summary>
public static class CIGGameConstants
{
    public const string PackageName = "com.lanvorix.tropictown";
    public const string AppIdentifier = PackageName;
    public const string UpdateUrl = "market://details?id=" + PackageName;

    /// <summary>
    /// Base URL of the game's servers (no trailing slash): the web service, analytics and the crash
    /// reporter reach their endpoints below it. The host sets it from its --server argument.
    /// </summary>
    public static string ServerUrl { get; set; } = "http://127.0.0.1:8080";
}
