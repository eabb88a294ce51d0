/*
 * Static gateway for JSON requests over Unity's WWW, run as coroutines on the Server instance
 * recorded in Awake. The public SendRequest variants start SendRequestEx with different popup,
 * silence and progress flags. SendRequestEx lets preCheck abort, opens a busy or progress popup
 * through FSM states, serializes the request, and waits for the response while honoring OnCancel.
 * It then fills data.response and calls postCheck, and it shows the error popup when no response
 * arrived. Callers yield on the returned Coroutine and then read data.response.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using FullSerializer;

public class Server : PSMonoBehaviour
{
	public FSMNodeReference popupClosed;
	public FSMNodeReference networkBusyPopup;
	public FSMNodeReference networkError;
	public FSMNodeReference mustLoginPopup;
	public FSMNodeReference networkProgressPopup;
	public Slider networkProgressSlider;
	/// <summary>
	/// One static flag serves every request: it is set by OnCancel and cleared when each request
	/// starts.
	/// </summary>
	static bool cancelInitiated;

	static Server instance {get; set;}
	
	#region MonoBehaviour
	protected override void Awake() {
		base.Awake();
		// The static instance is whichever Server ran Awake last.
		instance = this;
	}
	#endregion

	#region Helper Classes
	/// <summary>
	/// After the coroutine ends, response holds the parsed reply, or null after an error, a cancel,
	/// a precheck abort or a parse failure.
	/// </summary>
	public class ServerRequestData<Tin, Tout>
	where Tin : class
	where Tout : class {
		public string url;
		public Tin request;
		public Tout response;

		public ServerRequestData(string url, Tin request) {
			this.url = url;
			this.request = request;
		}
	}

	/// <summary>
	/// Opening and closing are both FSM state traversals: the constructor enters the progress or
	/// busy popup state, and Dispose enters the popupClosed state.
	/// </summary>
	public class PopupHelper : IDisposable {
		public PopupHelper(bool progress) {
			if (progress)
				instance.networkProgressPopup.state.TraverseHereNonPersistent();
			else
				instance.networkBusyPopup.state.TraverseHereNonPersistent();
		}
		public void Dispose() {
			instance.popupClosed.state.TraverseHereNonPersistent();
		}
	}

	/// <summary>
	/// Lets the using block below run the same way when no popup is shown.
	/// </summary>
	public class DummyDisposable : IDisposable {
		public void Dispose() {}
	}
	#endregion
	
	public void OnCancel() {
		cancelInitiated = true;
	}

	#region static helpers
	public static Coroutine SendRequestWithoutLoginPopup<Tin, Tout>(ServerRequestData<Tin, Tout> data)
	where Tin : class
	where Tout : class
	{
		return instance.StartCoroutine(SendRequestEx<Tin, Tout>(data, false));
	}

	public static Coroutine SendRequestSilent<Tin, Tout>(ServerRequestData<Tin, Tout> data)
	where Tin : class
	where Tout : class
	{
		return instance.StartCoroutine(SendRequestEx<Tin, Tout>(data, false, true));
	}

	public static Coroutine SendRequest<Tin, Tout>(ServerRequestData<Tin, Tout> data)
	where Tin : class
	where Tout : class
	{
		return instance.StartCoroutine(SendRequestEx<Tin, Tout>(data));
	}

	public static Coroutine SendRequestWithProgress<Tin, Tout>(ServerRequestData<Tin, Tout> data)
	where Tin : class
	where Tout : class
	{
		return instance.StartCoroutine(SendRequestEx<Tin, Tout>(data, true, false, true));
	}

	static void Log(string message) {
	}

	static IEnumerator SendRequestEx<Tin, Tout>(ServerRequestData<Tin, Tout> data, bool loginPopup = true, bool isSilent = false, bool showProgress = false)
	where Tin : class
	where Tout : class
	{
		Log("url request: " + data.url);
		if (instance == null) {
			Debug.LogError("Server instance is null, please instantiate a Server component!");
			yield break;
		}

		// When the popupClosed state exists but is not active, the request runs silently: it shows
		// no popup and no error popup.
		if (instance.popupClosed.state != null)
		if (!instance.popupClosed.state.isActive) isSilent = true;

		// precheck
		if (preCheck != null) if (preCheck(data.request)) yield break;

		// Make a popup
		IDisposable popupHelper;
		// Both popup kinds require the busy popup state to be set.
		if (!isSilent && instance.networkBusyPopup.state != null) {
			if (showProgress)
			{
				Log("progress popup");
				instance.networkProgressSlider.value = 0;
				popupHelper = ShowPopup(true);
			}
			else
			{
				Log("busy popup");
				popupHelper = ShowPopup(false);
			}
		} else {
			popupHelper = new DummyDisposable();
		}

		using (popupHelper) {
			// sendrequest
			Log("serializing");
			// These FullSerializer settings are global. They are switched on only around this
			// call, and the finally block restores them even if serialization throws; there is no
			// yield in between.
			fsConfig.Serialize64BitIntegerAsString = true;
			fsConfig.CustomDateTimeFormatString = "yyyy-MM-dd HH:mm:ss";
			fsConfig.SerializeEnumsAsInteger = true;
			string requestJson;
			try {
				requestJson = fsSerializerHelper.Serialize(data.request);
			} finally {
				fsConfig.Serialize64BitIntegerAsString = false;
				fsConfig.CustomDateTimeFormatString = null;
				fsConfig.SerializeEnumsAsInteger = false;
			}
	    	Log("www");
			// The JSON is encoded as UTF-8 without a BOM; passing a body makes WWW send a POST.
			WWW www = new WWW(data.url, PSEncoding.utf8WithoutBom.GetBytes(requestJson));
			// The flag is cleared after creating the request, so a cancel from an earlier request
			// does not abort this one.
			cancelInitiated = false;
	    	if (showProgress && !isSilent)
	    	{
		    	// The loop polls once per frame. A cancel disposes the request and leaves the
		    	// loop, and the slider shows upload progress only.
		    	while (!www.isDone)
		    	{
		    		if (cancelInitiated)
		    		{
		    			www.Dispose();
		    			break;
		    		}
		        	instance.networkProgressSlider.value = www.uploadProgress;
		        	Log("www progress " + www.uploadProgress + " / " + www.progress);
		        	yield return null;
		    	}
	    	}
	    	else
	    	{
		    	yield return www;
	    	}
			Log("www done");
	 
			// Process
			data.response = null;
			// A reply is parsed only after a transfer that was not cancelled and had no error.
			// Parse failures are logged and leave response null, and postCheck still runs.
			if (!cancelInitiated && string.IsNullOrEmpty(www.error)) {
				Log("deserializing");
				try {
					string resString = PSEncoding.utf8WithoutBom.GetString(www.bytes);
					fsConfig.Serialize64BitIntegerAsString = true;
					fsConfig.SerializeEnumsAsInteger = true;
					try {
						data.response = fsSerializerHelper.Deserialize<Tout>(resString);
					} finally {
						fsConfig.Serialize64BitIntegerAsString = false;
						fsConfig.SerializeEnumsAsInteger = false;
					}
				} catch (Exception ex) {
					Debug.LogError("deserializing error " + ex.Message + " ||| " + PSEncoding.utf8WithoutBom.GetString(www.bytes) + " in " + data.url);
				}

				if (postCheck != null) postCheck(data.request);
			} else if (!cancelInitiated) {
				Debug.LogWarning("WWW error " + www.error + " in " + data.url);
			}
			www.Dispose();
 			Log("all done");
		}

		// Check return
		if (data.response == null) {
			if (!isSilent && instance.networkError.state != null) {
				Log("network error popup");
				instance.networkError.state.TraverseHereNonPersistent();
			}
		}
	}

	// Convenience methods for the popups
	public static IDisposable ShowPopup(bool progress) {
		return new PopupHelper(progress);
	}

	/// <summary>
	/// Does nothing when no login popup state is set.
	/// </summary>
	public static void ShowMustLoginPopup() {
		if(instance.mustLoginPopup.state != null)
			instance.mustLoginPopup.state.TraverseHereNonPersistent();
	}

	// Callbacks to the main app where different conditions must be checked
	public static Func<object, bool> preCheck;
	/// <summary>
	/// preCheck returns true to abort a request before anything is sent; both callbacks receive the
	/// request object, not the response.
	/// </summary>
	public static Action<object> postCheck;
	#endregion
}
