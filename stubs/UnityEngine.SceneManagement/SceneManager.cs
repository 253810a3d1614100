// Stand-in for UnityEngine.SceneManagement.SceneManager (Unity engine): loads the scenes the host registered.
using UnityEngine;

namespace UnityEngine.SceneManagement
{
    /// <summary>Scenes are built by what the host registered with Engine.RegisterScene.</summary>
    public static class SceneManager
    {
        /// <summary>At the end of the frame: every root object not kept by DontDestroyOnLoad goes, then the scene is built.</summary>
        public static void LoadScene(string sceneName)
        {
            Engine.pendingScene = sceneName;
        }

        /// <summary>progress climbs to 0.9 over three frames; the scene loads once allowSceneActivation is true.</summary>
        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            AsyncOperation operation = new AsyncOperation { scene = sceneName };
            Engine.pendingLoad = operation;
            return operation;
        }
    }
}
