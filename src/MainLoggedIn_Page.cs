/*
 * Logged-in home page. On each activation it shows either the create-strategy or the buy-builder
 * button, depending on the server's permission. Its other buttons open account web pages in the
 * browser or move the FSM to strategy creation.
 */
using UnityEngine;

public class MainLoggedIn_Page : FSMPage<KatanaBuilderFSM> {

	public GameObject btnCreateStrategy;
	public GameObject btnBuyBuilder;

	public PMServer server;

	public bool isBuilderAllowed = true;

	void Start() {

	}
	
	void Update() {

	}
	/// <summary>
	/// Rechecked on every activation, so a permission change shows the next time the page opens;
	/// exactly one of the two buttons is visible.
	/// </summary>
	void OnEnable() {
		isBuilderAllowed = server.isBuilderUsable;

		btnCreateStrategy.SetActive(isBuilderAllowed);
		btnBuyBuilder.SetActive(!isBuilderAllowed);
	}

	[FSMButtonEvent]
	void OnFSM_Button_BuyBuilder() {
		Application.OpenURL("http://strategy-app.example/app/fe/en/subscribe");
	}


	[FSMButtonEvent]
	void OnFSM_Button_Account() {
		Application.OpenURL("http://strategy-app.example/app/fe/en/profile/me");
	}
	[FSMButtonEvent]
	void OnFSM_Button_MyStrategy() {
		Application.OpenURL("http://strategy-app.example/app/fe/en/my_strategies");
	}
	[FSMButtonEvent]
	void OnFSM_Button_Lobby() {
		Application.OpenURL("http://strategy-app.example/app/fe/en/my_strategies");
	}
	[FSMButtonEvent]
	void OnFSM_Button_Playbook() {
		Application.OpenURL("http://strategy-app.example/app/fe/en/playbooks");
	}
	[FSMButtonEvent]
	void OnFSM_Button_Marketplace() {
		Application.OpenURL("http://strategy-app.example/app/fe/en/marketplace");
	}
	[FSMButtonEvent]
	void OnFSM_Button_Logout() {
		// Logout opens the web logout page and returns the FSM to the login page at the same time.
		Application.OpenURL("http://strategy-app.example/app/fe/en/logout");
		fsmHierarchy.App.pages.Start.Login.node.TraverseHereNonPersistent(fsm);
	}
	[FSMButtonEvent]
	void OnFSM_Button_CreateNewStartegy() {
		fsmHierarchy.App.pages.Start.CreateNew.node.TraverseHereNonPersistent(fsm);
	}
}
