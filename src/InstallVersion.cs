/*
 * Records which game build and version name the player first installed, in a dictionary in storage
 * that lasts forever, and reads them back. Initialise runs once at startup: a new install stores
 * the current GameVersion values, and an older install with no record stores the unknown markers.
 * The two properties read the same dictionary and return those markers when a key is absent.
 */
using UnityEngine;
using IXBERO.Storage;

public class InstallVersion
{
    public const int VIDEO2_INITIAL_BUILD = 74;
    
    /// <summary>
    /// Only the first call to Initialise does any work; later calls log a warning and return.
    /// </summary>
    private static bool _initialised = false;
    public const string StorageKey = "InstallVersion";
    public const string InstallBuildKey = "InstallBuild";
    public const string InstallVersionNameKey = "InstallVersionName";

    public const int UNKNOWN_BUILD_NO = -1;
    public const string UNKNOWN_VERSION_NAME = "?";

    public static void Initialise(bool isnewinstall)
    {
        if (_initialised == true)
        {
            Debug.LogWarning("Already initialised");
            return;
        }

        _initialised = true;
        var storage = Storage.Get(StorageLifecycle.Forever);

        var d = storage.GetDictionary(StorageKey);
        if (isnewinstall == true)
        {
            Debug.Log($"Install version: {GameVersion.Version} ({GameVersion.Build})");
            d[InstallBuildKey] = GameVersion.Build;
            d[InstallVersionNameKey] = GameVersion.Version;
        }
        else
        {
            // An existing complete record is kept as it is. An older install gets -1 and "?"
            // rather than the current build, which would be wrong.
            if (d.ContainsKey(InstallBuildKey) == false || d.ContainsKey(InstallVersionNameKey) == false)
            {
                Debug.Log($"Unknown install version");
                d[InstallBuildKey] = UNKNOWN_BUILD_NO;
                d[InstallVersionNameKey] = UNKNOWN_VERSION_NAME;
            }
        }
    }

    public static int InstallBuild
    {
        get
        {
            var storage = Storage.Get(StorageLifecycle.Forever);
            var d = storage.GetDictionary(StorageKey);

            if(d.ContainsKey(InstallBuildKey) == false)
            {
                return UNKNOWN_BUILD_NO;
            }

            // Initialise writes an int here, either GameVersion.Build or -1.
            return (int) d[InstallBuildKey];
        }
    }
    public static string InstallVersionName
    {
        get
        {
            var storage = Storage.Get(StorageLifecycle.Forever);
            var d = storage.GetDictionary(StorageKey);

            if(d.ContainsKey(InstallVersionNameKey) == false)
            {
                return UNKNOWN_VERSION_NAME;
            }

            return (string) d[InstallVersionNameKey];
        }
    }
}
