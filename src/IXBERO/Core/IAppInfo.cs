/*
 * Gives the app's identifier, URL scheme, version text and build number.
 */
namespace IXBERO.Core
{
    public interface IAppInfo
    {
        string GetApplicationId();

        string GetApplicationUrlScheme();

        string GetApplicationVersion();

        int GetApplicationBuildNumber();
    }
}
