/*
 * Page handlers that quit the application or open the profile menu.
 */
using UnityEngine;

public class InfoPage : FSMPage<KatanaBuilderFSM> {

	[FSMButtonEvent]
	void OnCloseApp() {
		Application.Quit();
	}

	[FSMButtonEvent]
	void OnFSM_Button_User() {
		fsmHierarchy.App.pages.Main.None.ProfileMenu.node.TraverseHereNonPersistent(fsm);
	}

}
