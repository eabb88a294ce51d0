/*
 * A singleton FSM page that turns login, session, strategy, lobby and playbook outcomes into the
 * matching UIMasterController entry points and popups. The instance is assigned in Awake, so calls
 * made before then find it null.
 */
using UnityEngine;

public class ServerDispatcher : FSMPage<KatanaBuilderFSM>
{
	public static ServerDispatcher instance{ get; private set; }
	protected override void Awake()
	{
		base.Awake();
		instance = this;
	}
	
	public void OnLoginSuccessful()
	{
		UIMasterController.instance.StartUIHomeOnline();
	}
	
	public void OnLoginFailed()
	{
		UIMasterController.instance.StartUIHomeOffline();
		UIPopupController.instance.ShowInfoLoginFailed();
	}
	
	/// <summary>
	/// Only edit mode with a usable builder opens the builder editor. Editing without the builder
	/// and plain viewing both fall back to the viewer.
	/// </summary>
	public void OpenStrategy(bool edit, bool isBuilderUsable)
	{
		if (edit)
		{
			if (isBuilderUsable)
			{
				Debug.Log("KATANA START-builder ok");
				UIMasterController.instance.StartUIEditorBuilder();
			}
			else
			{
				Debug.Log("KATANA START-no builder");
				UIMasterController.instance.StartUIEditorViewer();
			}
		}
		else
		{
			Debug.Log("KATANA START-view");
			UIMasterController.instance.StartUIEditorViewer();
		}
	}

	/// <summary>
	/// Opens the first strategy, at index 0, when the playbook has any. With a count of zero it
	/// only logs.
	/// </summary>
	internal void OnPlaybookOpened(int count)
	{
		Debug.Log("playbook opened, count: "+count);
		if (count>0)
		{
			PMServer.OpenPlaybookStrategy(0);
		}
	}

	internal void OnPlaybookStrategyLoaded()
	{
		UIMasterController.instance.StartUIEditorPlaybook();
	}

	/// <summary>
	/// Opens lobby strategy 0 under the same rule as playbooks: only when count is above zero.
	/// </summary>
	internal void OnLobbyOpened(int count)
	{
		Debug.Log("lobby opened, count: "+count);
		if (count>0)
		{
			PMServer.OpenLobbyStrategy(0);
		}
	}
	
	/// <summary>
	/// The timeline is positioned before the preview is unpaused, so playback resumes from the
	/// given time.
	/// </summary>
	internal void OnLobbyStart(float time)
	{
		UIDataAccess.instance.timelineSlider.value = time;
		PreviewManager.instance.Pause(false);
	}
	
	internal void OnLobbyStrategyLoaded(bool isCaptain)
	{
		UIMasterController.instance.StartUIEditorLobby(isCaptain);
	}
	
	internal void OnURLLoginSuccess()
	{
		UIMasterController.instance.StartUIHomeOnline();
	}
	
	internal void OnURLCreateStrategy()
	{
		UIMasterController.instance.StartUIHomeOnlineCreateNew();
	}
	
	internal void OnVerifySessionFailed()
	{
		UIMasterController.instance.StartUIHomeOffline();
		UIOverlayController.instance.ShowLoggedOut();
	}
}
