/*
 * Reloads the LoadingScreen scene when the app resumes after a pause longer than
 * GameIdleResetTime, unless a critical process is registered.
 */
using System.Collections.Generic;
using IXBERO;
using IXBERO.Core;
using IXBERO.Scheduling;
using UnityEngine;
using UnityEngine.SceneManagement;

public class CIGSessionRestarter : SingletonMonobehaviour<CIGSessionRestarter>
{
    private double _pauseTime = 0;
    private List<object> _processList = new List<object>();



	/// <summary>
	/// A reload needs a recorded pause time, an empty process list and an idle time over the limit.
	/// </summary>
	private void OnApplicationPause(bool pause)
	{
		if(pause)
		{
			_pauseTime = Timing.UtcNow;
		}
		else if (_processList.Count == 0 && _pauseTime != 0 && (_pauseTime + GameIdleResetTime < Timing.UtcNow))
		{
            CIGLoadingScreen.MarkReturnToLoadingScreen();
            SceneManager.LoadScene("LoadingScreen");
		}
	}




    /// <summary>
    /// In seconds: 60 in debug builds and 900 otherwise.
    /// </summary>
    public double GameIdleResetTime
    {
        get {
            if (Debug.isDebugBuild)
            {
                return 60; // 1 min
            }
            
            else
            {
                return 60 * 15; // 15 mins            
            }
        }
    }



    public void RegisterCriticalProcess(object process)
	{
		_processList.Add(process);
	}
	/// <summary>
	/// List.Remove drops one entry, so each registration needs its own unregister.
	/// </summary>
	public void UnregisterCriticalProcess(object process)
	{
		_processList.Remove(process);
	}
}
