/*
 * Login buttons: the social sign-in buttons open an external login page in the browser and move
 * the FSM to WaitForServer, one of them showing an alert instead. Email login opens an in-app
 * dialog. The trouble and sign-up buttons only open a web page, and Continue goes to strategy
 * creation.
 */
using UnityEngine;

public class Login_Page : FSMPage<KatanaBuilderFSM> {

	[FSMButtonEvent]
	void OnFSM_Button_LoginFB() {
		Application.OpenURL("http://strategy-app.example/app/fe/login/facebook");
		fsmHierarchy.App.pages.Start.WaitForServer.node.TraverseHereNonPersistent(fsm);
	}
	[FSMButtonEvent]
	void OnFSM_Button_LoginTwitch() {
		Application.OpenURL("http://strategy-app.example/app/fe/login/twitch");
		fsmHierarchy.App.pages.Start.WaitForServer.node.TraverseHereNonPersistent(fsm);
		
	}
	[FSMButtonEvent]
	void OnFSM_Button_LogingPlus() {
		AlertsPage.instance.showErrorNotImplementedMW();
		fsmHierarchy.App.pages.Start.WaitForServer.node.TraverseHereNonPersistent(fsm);
		
	}
	[FSMButtonEvent]
	void OnFSM_Button_LoginSteam() {
		Application.OpenURL("http://strategy-app.example/app/fe/login/steam");
		fsmHierarchy.App.pages.Start.WaitForServer.node.TraverseHereNonPersistent(fsm);
		
	}
	[FSMButtonEvent]
	void OnFSM_Button_LoginEmail() {
		fsmHierarchy.Katana.dialogs.Dialog.Login.node.TraverseHereNonPersistent(fsm);
	}
	[FSMButtonEvent]
	void OnFSM_Button_LoginTrouble() {
		Application.OpenURL("http://strategy-app.example/app/fe/en/login_trouble");

	}
	[FSMButtonEvent]
	void OnFSM_Button_LoginSignUp() {		
		Application.OpenURL("http://strategy-app.example/app/fe/en/signup");
	}
	[FSMButtonEvent]
	void OnFSM_Button_Continue() {
		fsmHierarchy.App.pages.Start.CreateNew.node.TraverseHereNonPersistent(fsm);


	}
}
