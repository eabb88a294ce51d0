using System.Net.Http;
using System.Reflection;
using System.Text;
using System.Text.Json.Nodes;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class BuilderTests
{
	const string dialog = "UI/DialogStrategy_Page/";

	public BuilderTests()
	{
		App.Start(builderBought: true);
		App.Run("click UI/Login_Page/OnFSM_Button_LoginEmail", "type UI/DialogLogin_Page/email player@example.com", "type UI/DialogLogin_Page/password katana", "click UI/DialogLogin_Page/OnFSM_Button_Login");
		App.WaitFor(() => App.Active("Katana/main/Home/Online"));
	}

	// The strategy data the server holds for the strategy the program made last.
	static string ServerData()
	{
		int id = (int)typeof(PMServer).GetField("strategyId", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
		using (var http = new HttpClient())
		{
			string api = "http://127.0.0.1:" + App.port + "/v1.0/";
			var session = JsonNode.Parse(http.GetStringAsync(api + "users/session").Result)["body"][0]["session_token"].ToString();
			http.PostAsync(api + "users/login?session_token=" + session, new StringContent("{\"email\":\"player@example.com\",\"password\":\"katana\"}", Encoding.UTF8)).Result.EnsureSuccessStatusCode();
			return http.GetStringAsync(api + "strategies/" + id + "/data?session_token=" + session).Result;
		}
	}

	[Fact]
	public void TheCreateButtonOpensTheStrategyDialogWhichNeedsANameThenMakesTheStrategyOnTheChosenMapAndSide()
	{
		string shown = App.Run("click UI/MainLoggedIn_Page/btnCreateStrategy", "frame 2", "show " + dialog.TrimEnd('/'));
		Assert.Contains("strategyname [InputField \"\"]", shown);
		Assert.Contains("strategycomment [InputField \"\"]", shown);
		Assert.Equal(10, GameObject.Find(dialog + "mapSelectDropdown").GetComponent<Dropdown>().options.Count);

		App.Run("click " + dialog + "OnFSM_Button_Create", "frame 2");
		Assert.NotEqual(Color.white, GameObject.Find(dialog + "strategyNameImage").GetComponent<Image>().color);
		Assert.True(App.Active("Katana/main/Home/CreateNew"));
		Assert.Null(GameObject.Find("Map"));

		App.Run("type " + dialog + "strategyname Rush B", "type " + dialog + "strategycomment Fast", "select " + dialog + "mapSelectDropdown 9", "select " + dialog + "teamSelect 1", "click " + dialog + "OnFSM_Button_Create");
		App.WaitFor(() => App.Active("Katana/main/Editor/Builder/Path"));
		Assert.NotNull(GameObject.Find("Map/Hostages/Hostage"));
		Assert.Equal(PlayerSide.Terrorist, StrategyManager.instance.strategy.side);
		string data = ServerData();
		Assert.Contains("Rush B", data);
		Assert.Contains("cs_italy", data);
	}
}
