/*
 * Each test starts the program anew from the constructor and checks through App.Run and App.Active
 * what the home screens do: the offline start, email login with its field and password checks, the
 * absent builder entries, website login through links, the website links of the online home, and
 * the update page.
 */
using UnityEngine;
using Xunit;

public class StartTests
{
	const string offline = "Katana/main/Home/Offline";
	const string online = "Katana/main/Home/Online";

	public StartTests()
	{
		App.Start();
	}

	[Fact]
	public void StartShowsTheOfflineHomeWithEveryOtherRegionAtNone()
	{
		// show returns the UI tree as text, which the asserts search.
		string shown = App.Run("show UI");

		Assert.Contains("Login_Page", shown);
		Assert.DoesNotContain("MainLoggedIn_Page", shown);
		Assert.True(App.Active(offline));
		// The second argument names the region in a failure message.
		foreach (var region in new[] { "dialogs", "popups", "overlays", "menus", "floaters", "topmost" })
			Assert.True(App.Active("Katana/" + region + "/None"), region);
	}

	[Fact]
	public void LoginWithEmailChecksItsFieldsAndThePasswordThenGoesOnlineWithoutTheBuilder()
	{
		// Without a password the login dialog stays open.
		App.Run("click UI/Login_Page/OnFSM_Button_LoginEmail", "type UI/DialogLogin_Page/email player@example.com", "click UI/DialogLogin_Page/OnFSM_Button_Login");
		Assert.True(App.Active("DialogLogin_Page"));

		// A wrong password shows InfoLoginFailed and keeps the offline home.
		App.Run("type UI/DialogLogin_Page/password wrong", "click UI/DialogLogin_Page/OnFSM_Button_Login");
		App.WaitFor(() => App.Active("Katana/popups/Popup/InfoLoginFailed"));
		Assert.True(App.Active("Katana/popups/Popup/InfoLoginFailed"));
		Assert.True(App.Active(offline));

		App.Run("click UI/Login_Page/OnFSM_Button_LoginEmail", "type UI/DialogLogin_Page/email player@example.com", "type UI/DialogLogin_Page/password katana", "click UI/DialogLogin_Page/OnFSM_Button_Login");
		App.WaitFor(() => App.Active(online));
		// Started without the builder, the online home offers to buy it and has no create button.
		Assert.True(App.Active("MainLoggedIn_Page/btnBuyBuilder"));
		Assert.False(App.Active("MainLoggedIn_Page/btnCreateStrategy"));
	}

	[Fact]
	public void WithoutTheBuilderTheHomeScreensHoldNoWidgetThatOpensIt()
	{
		Assert.False(App.Active("ServerDispatcher/OnLoginSuccessful"));
		Assert.False(App.Active("UIMasterController/debug_panel/StartUIEditorBuilder"));
		Assert.False(App.Active("EditorBuilder_Page/SwitchBuilderToPath"));

		// Continuing offline and asking to create shows only the not-allowed popup's button.
		App.Run("click UI/Login_Page/OnFSM_Button_Continue", "frame 2");
		Assert.True(App.Active("CreateNew_Page/popupNotAllowed/OnFSM_Button_Notnow"));
		Assert.False(App.Active("CreateNew_Page/popupAllowed/OnFSM_Button_CreateStrategy"));

		App.Run("click UI/CreateNew_Page/popupNotAllowed/OnFSM_Button_Notnow", "click UI/Login_Page/OnFSM_Button_LoginEmail", "type UI/DialogLogin_Page/email player@example.com", "type UI/DialogLogin_Page/password katana", "click UI/DialogLogin_Page/OnFSM_Button_Login");
		App.WaitFor(() => App.Active(online));
		Assert.True(App.Active("MainLoggedIn_Page/btnBuyBuilder/OnFSM_Button_BuyBuilder"));
		Assert.False(App.Active("MainLoggedIn_Page/btnCreateStrategy/OnFSM_Button_CreateNewStartegy"));
	}

	[Fact]
	public void LoginThroughTheWebsiteWaitsForTheLinkThatBringsTheSession()
	{
		// The LoginSteam button opens the website's login page, as the OpenURL line in the output
		// shows, and waits for the server.
		string shown = App.Run("click UI/Login_Page/OnFSM_Button_LoginSteam");
		Assert.Contains("OpenURL http://strategy-app.example/app/fe/login/steam", shown);
		Assert.True(App.Active("Katana/overlays/Overlay/WaitForServer"));

		// A link with an unknown session shows LoggedOut; one with the session App.LoggedInSession
		// gives goes online.
		App.SendLink("katana://unknown-session/loginsuccess");
		App.WaitFor(() => App.Active("Katana/overlays/Overlay/LoggedOut"));
		Assert.True(App.Active("Katana/overlays/Overlay/LoggedOut"));

		App.SendLink("katana://" + App.LoggedInSession() + "/loginsuccess");
		App.WaitFor(() => App.Active(online));
		Assert.True(App.Active(online));
	}

	[Fact]
	public void OnlineHomeLinksOpenTheWebsiteAndLogoutReturnsOffline()
	{
		App.SendLink("katana://" + App.LoggedInSession() + "/loginsuccess");
		App.WaitFor(() => App.Active(online));

		// Logout is clicked last, so the other three links open while online.
		string shown = App.Run("click UI/MainLoggedIn_Page/OnFSM_Button_Account", "click UI/MainLoggedIn_Page/OnFSM_Button_Marketplace", "click UI/MainLoggedIn_Page/btnBuyBuilder/OnFSM_Button_BuyBuilder", "click UI/MainLoggedIn_Page/OnFSM_Button_Logout");

		Assert.Contains("OpenURL http://strategy-app.example/app/fe/en/profile/me", shown);
		Assert.Contains("OpenURL http://strategy-app.example/app/fe/en/marketplace", shown);
		Assert.Contains("OpenURL http://strategy-app.example/app/fe/en/subscribe", shown);
		Assert.Contains("OpenURL http://strategy-app.example/app/fe/en/logout", shown);
		Assert.True(App.Active(offline));
	}

	[Fact]
	public void ANewerServerVersionShowsTheUpdatePage()
	{
		Assert.False(App.Active("Katana/topmost/UpdateAvailable"));

		// The scene is rebuilt and the local version set to 0.9 right after, so the server's newer
		// version brings up the update page.
		Scene.Reset();
		Program.BuildScene();
		UIDataAccess.instance.versionNumber = 0.9f;
		App.WaitFor(() => App.Active("Katana/topmost/UpdateAvailable"));
		Assert.True(App.Active("Katana/topmost/UpdateAvailable"));
	}
}
