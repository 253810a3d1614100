/*
 * Startup steps that run when the scene loads. Awake asks Android's UI thread to load a Java
 * class, resets the formatter to the configured locale, keeps the screen awake and creates the
 * persistent manager prefabs. Start then moves old rating-popup data out of the saved game state.
 * The static dictionary is shared by every instance, so loading the same scene name again skips
 * creating its managers.
 */
using System.Collections.Generic;
using LanvoRix;
using UnityEngine;

public class CIGFirst : MonoBehaviour
{
    /// <summary>
    /// Keyed by _currentSceneName; set to true once that scene's prefabs have been created.
    /// </summary>
    private static Dictionary<string, bool> _persistentManagerPrefabsLoaded =
        new Dictionary<string, bool>();

    [SerializeField]
    private GameObject[] _persistentManagerPrefabs;

    [SerializeField]
    private string _currentSceneName;

    void Awake()
    {
        try
        {
            var unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            var currentActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
            var runnable = new AndroidJavaRunnable(() =>
            {
                // https://stackoverflow.com/questions/9671546/asynctask-fail-how-resolve-it
                var cls = new AndroidJavaClass("java.lang.Class");
                cls.CallStatic<AndroidJavaObject>("forName", "android.os.AsyncTask");
            });
            // Errors raised while setting this up are logged, and startup continues.
            currentActivity.Call("runOnUiThread", runnable);
        }
        catch (System.Exception e)
        {
            Debug.LogError(e);
        }

        Formatter.Instance.Reset(CIGSettings.Instance.Language.LocaleIdentifier);

        Screen.sleepTimeout = SleepTimeout.NeverSleep;

        if (_persistentManagerPrefabs != null)
        {
            // A missing key and a false entry both count as not yet loaded.
            if (!_persistentManagerPrefabsLoaded.ContainsKey(_currentSceneName)
                || !_persistentManagerPrefabsLoaded[_currentSceneName])
            {
                var prefabCount = _persistentManagerPrefabs.Length;
                for (var i = 0; i < prefabCount; ++i)
                {
                    var prefab = _persistentManagerPrefabs[i];
                    if (prefab != null)
                    {
                        var instance = Instantiate(prefab);
                        // Copying the prefab name drops the "(Clone)" suffix Unity adds to
                        // instances.
                        instance.name = prefab.name;
                    }
                    else
                    {
                        Debug.LogWarning("Null prefab in CIGFirst");
                    }
                }

                // Set even when some entries were null, so those prefabs are not tried again.
                _persistentManagerPrefabsLoaded[_currentSceneName] = true;
            }
        }
    }

    void Start()
    {
        ManageMigrations();
    }

    private void ManageMigrations()
    {
        var storage = IXBERO.Storage.Storage.Get(IXBERO.Storage.StorageLifecycle.Game);
        var gameKey = "GameState";
        if (!storage.Root.ContainsKey(gameKey))
        {
            return;
        }
        var game = (Dictionary<string, object>) storage.Root[gameKey];
        object lastRatingPopupTime;
        if (game.TryGetValue("lastRatingPopupTime", out lastRatingPopupTime))
        {
            // The stored value is seconds as a double; times 10,000,000 gives DateTime ticks, so
            // 1.5 becomes 15,000,000 ticks.
            System.DateTime time = new System.DateTime((long) ((double) lastRatingPopupTime*10000000));
            // The time is stored under a root key as DateTime.ToBinary, then the four old rating
            // fields are removed.
            storage.Root.Add("_lastpopupDismissedTime_persistentkey", time.ToBinary());
            game.Remove("lastRatingPopupVersion");
            game.Remove("shownRatingPopupVersion");
            game.Remove("lastRatingPopupTime");
            game.Remove("ratingPopupCount");
        }
    }

    private static AndroidJavaRunnable rc;
}
