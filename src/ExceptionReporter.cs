/*
 * Listens to every Unity log message while this persistent singleton is alive and uploads the
 * configured log types to the server's error endpoint. HandleLog picks how to send: a JSON body
 * built by ParseCrashReport or a form built by ReportCrash. Both start from GetParams, which
 * gathers user, device and referrer fields. WaitForSend waits for the upload, and for crash types
 * it then schedules a notification and quits the app. After the first crash-type message the
 * handler unsubscribes itself, so later messages are neither reported nor passed on.
 */
using UnityEngine;
using System.Collections;
using System;
using IXBERO.Core;
using IXBERO.Storage;
using LanvoRix;
using CIG;
using Boomlagoon.JSON;

[PersistentManager]
public sealed class ExceptionReporter : SingletonMonobehaviour<ExceptionReporter>
{
	#region Serialized Fields

	public bool reportInEditorMode;
	/// <summary>
	/// A type in crashTypes but not in this list still unsubscribes the handler, yet it is neither
	/// sent nor ends the app.
	/// </summary>
	public LogType[] reportTypes = { LogType.Assert, LogType.Error, LogType.Exception };
	public LogType[] crashTypes = { LogType.Exception };
	public string crashNotificationKey = "notification.crashed";
	
	#endregion
	

	#region Timing

	private string ErrorUrl
	{
		get
		{
			return CIGGameConstants.ServerUrl + "/cig2-loc/error.php";
		}
	}

	#endregion

	#region MonoBehaviour

	protected override void Awake()
	{
		base.Awake();
		// OnDestroy removes this subscription, so the static event never calls back into a
		// destroyed instance.
		Application.logMessageReceived += HandleLog;
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		Application.logMessageReceived -= HandleLog;
	}
	#endregion
	
	#region Log

	private void HandleLog (string logString, string stackTrace, LogType type)
	{
		bool isCrash = Array.IndexOf(this.crashTypes, type) != -1;
		
		//skip the same exception several times if it happens very often
		if (isCrash)
		{
			// Unsubscribing before the upload starts means a crash produces one report and one
			// quit, even when the same exception repeats every frame.
			Application.logMessageReceived -= HandleLog;
		}

		bool report =  Array.IndexOf(this.reportTypes, type) != -1;
		// Messages starting with "[EGL]" are uploaded only when they are a crash type. Otherwise
		// they go to the web service, if one exists.
		bool eclError = logString.StartsWith("[EGL]");

		if (report)
		{
			if (isCrash || !eclError)
			{
				// Unity supplies a stack trace only for exceptions, so other types get the managed
				// stack at this point in the handler.
				if (type != LogType.Exception)
				{
					//for error logs we don't get stack trace, assign it
					stackTrace = Environment.StackTrace;
				}

				WWW www;

				if (ErrorUrl.Contains(".herokuapp.com/")) {
					www = ParseCrashReport(logString, stackTrace);
				}
				else {
					www = ReportCrash(logString, stackTrace, isCrash);
				}
				
				// Crash reports wait for the upload to finish before quitting, so the request is
				// not cut off by the exit.
				StartCoroutine(WaitForSend(www, isCrash));
				return;
			}
		}

		if (eclError) {
			var webService = CIGWebService.InstanceIfAvailable;

			if (webService != null) {
				webService.ReceivedEGLError();
			}
		}
	}

	public WWW ReportCrash(string logString, string stackTrace, bool IsException = false)
	{
		WWWForm paramsForm = GetParams();
		paramsForm.AddField("stacktrace", string.Format("{0}\n{1}", logString, stackTrace));
		// The caller passes isCrash here, so "exception" means the log type is in crashTypes.
		paramsForm.AddField("log", IsException ? "exception" : "error");

		return new WWW(ErrorUrl, paramsForm);
	}
	
	public static void ReportCrashIfAvailable(string logString, string stackTrace)
	{
	}
	#endregion
	
	IEnumerator WaitForSend(WWW www, bool notifyAndExit)
	{
		// Yielding a WWW resumes once the request completes, whether it succeeded or failed, and
		// the outcome is not inspected.
		yield return www;
		if (notifyAndExit)
		{
			NotifyAndExit(www);
		}
	}
	
	void NotifyAndExit(WWW www)
	{

		Notifier.ScheduleNotification(new NativeNotification(
			NativeNotification.DeliveryType.Immediate,
			"Tropic Town - Island City Bay",
			Localization.Get(crashNotificationKey, true),
			false, 
			0));
		Application.Quit();
	}
	
	WWWForm GetParams()
	{
		string unique_id = Singleton<MultiplatformManager>.Instance.NativeBindings.UniqueID;	
		
		string userId, userKey;
		string referrer = string.Empty;

		// When no web service is available, placeholder values still let a report be sent.
		if (CIGWebService.IsAvailable) {
			userId = CIGWebService.Instance.UserId.ToString();
			userKey = CIGWebService.Instance.UserKey.ToString();
		}
		else {
			userId = "0";
			userKey = "not-available";
		}
		
		Storage storage = Storage.Get(StorageLifecycle.Forever);
		if(storage != null && storage.Root != null) {

			// The referrer is stored in forever storage the first time it is missing or empty, and
			// later reports reuse the stored value.
			if(!storage.Root.ContainsKey("Referrer") ||
			   string.IsNullOrEmpty(storage.Root["Referrer"] as string)) {
				storage.Root["Referrer"] = Singleton<MultiplatformManager>.Instance.NativeBindings.Referrer;
			}
			referrer = (string) storage.Root["Referrer"];
		}
		
		WWWForm paramsForm = new WWWForm();
		paramsForm.AddField("uid", unique_id);
		paramsForm.AddField("userId", userId);
	    paramsForm.AddField("userKey", userKey);
		paramsForm.AddField("game_version", "1.2.9");
		paramsForm.AddField("version_release", Singleton<MultiplatformManager>.Instance.NativeBindings.DeviceOSVersion);
		paramsForm.AddField("referer", referrer);
		paramsForm.AddField("brand", "Unity");
		paramsForm.AddField("device", SystemInfo.deviceName);
		paramsForm.AddField("manufacturer", SystemInfo.graphicsDeviceVendor);
		paramsForm.AddField("model", SystemInfo.deviceModel);

		paramsForm.AddField("opengl_details", String.Format(
			"[device_id:{0}; device_name:{1}; version:{2}; memory:{3}; shaderlevel:{4}; max_texture_size:{5}]",
			SystemInfo.graphicsDeviceID,
			SystemInfo.graphicsDeviceName,
			SystemInfo.graphicsDeviceVersion,
			SystemInfo.graphicsMemorySize,
			SystemInfo.graphicsShaderLevel,
			SystemInfo.maxTextureSize));

		paramsForm.AddField("product", SystemInfo.deviceType.ToString());
		paramsForm.AddField("screen_width", Screen.width.ToString());
		paramsForm.AddField("screen_height", Screen.height.ToString());
		paramsForm.AddField("screen_dpi", Screen.dpi.ToString());
		
		return paramsForm;
	}

	static private string Base64encode(string data) {
		byte[] encbuff = System.Text.Encoding.UTF8.GetBytes (data);
		return System.Convert.ToBase64String(encbuff);
	}

	WWW ParseCrashReport(string logString, string stackTrace)
	{
		var postData = new JSONObject();
		postData.Add("stack_trace", new JSONValue(Base64encode(string.Format("{0}\n{1}", logString, stackTrace))));
		var paramsForm = GetParams();
		// paramsForm.data holds the encoded form body, so the JSON carries the same fields a form
		// report would send, wrapped in Base64.
		postData.Add("data", new JSONValue(System.Convert.ToBase64String(paramsForm.data)));

		var jsonValue = new JSONValue(postData);
		var uTFEncoding = new System.Text.UTF8Encoding();
		var header = new System.Collections.Generic.Dictionary<string, string>();
		header.Add("Content-Type", "application/json");

		// Passing raw bytes together with headers makes WWW send a POST with a JSON content type
		// instead of form encoding.
		return new WWW(ErrorUrl, uTFEncoding.GetBytes(jsonValue.ToString()), header);
	}

}
