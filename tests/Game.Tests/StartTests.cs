/*
 * Covers the start of a game: a new data folder registers a player, who lands in BattleEditor with
 * the starting model (500 titanium, 50 credits, a complete titan, the nova pilot), and a second
 * boot from the same folder logs in as the same player without a second server record. The other
 * test has a line another player says during the start appear in the global chat room.
 */
using System.Linq;
using System.Text.Json.Nodes;
using Xunit;

public class StartTests
{
	[Fact]
	public void ANewPlayerRegistersGetsTheStartingModelAndLogsInAgainUnderTheSameId()
	{
		string data = TestGame.NewDataFolder();
		TestGame.Boot(data);

		Assert.Equal("BattleEditor", TestGame.Scene);
		Player player = PlayerManager.Instance.player;
		Assert.Equal(500, player.GetTitanium());
		Assert.Equal(50, player.GetCredits());
		Assert.False(player.titans["1"].HasOneMissingPart());
		Assert.True(player.pilots.ContainsKey("nova"));
		string id = ConnectionManager.userID;
		GameServer.PlayerRecord record = TestGame.Server.Find(id);
		// The uuid saved in the folder is the one the server holds; reusing it is what brings the
		// second boot back to the same id.
		Assert.Equal(UnityEngine.PlayerPrefs.GetString("uuid"), record.Uuid);

		TestGame.Boot(data);

		Assert.Equal(id, ConnectionManager.userID);
		Assert.Single(TestGame.Server.Players, p => p.Uuid == record.Uuid);
		Assert.Equal(500, PlayerManager.Instance.player.GetTitanium());
	}

	[Fact]
	public void ALineThatAnotherPlayerSaysAtTheStartIsShownInItsRoom()
	{
		TestGame.BootPastTutorial();
		ChatManager chat = ChatManager.Instance;
		// The start's own logs come first: the line said after them can only come by its push.
		TestGame.Run(() => chat.messages.ContainsKey("global") && chat.messages.ContainsKey("alliance"));
		GameServer.PlayerRecord eve = TestGame.Server.Login(System.Guid.NewGuid().ToString());
		eve.UpdateState(s => s["player"]["name"] = "Eve");

		// Eve's line enters through the server's chat route, exactly as if she had sent it.
		GameServer.AllianceRoutes.Chat(TestGame.Server, eve, new JsonObject { ["channel"] = "chat", ["type"] = "global", ["data"] = new JsonObject { ["msg"] = "Welcome" } });

		RoomChatPanel room = chat.chatController.globalRoom;
		TestGame.Run(() => room.rootLines.GetComponentsInChildren<ChatLine>(true).Any(l => l.lblMessage.text == "Welcome" && l.lblName.text == "Eve"));
	}
}
