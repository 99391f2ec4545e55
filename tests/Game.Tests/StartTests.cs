using System.Linq;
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
		Assert.Equal(UnityEngine.PlayerPrefs.GetString("uuid"), record.Uuid);

		TestGame.Boot(data);

		Assert.Equal(id, ConnectionManager.userID);
		Assert.Single(TestGame.Server.Players, p => p.Uuid == record.Uuid);
		Assert.Equal(500, PlayerManager.Instance.player.GetTitanium());
	}

	[Fact]
	public void AfterTheFirstTutorialSentInitStateTheNextStartLoadsTheMainMenu()
	{
		TestGame.BootPastTutorial();

		Assert.False(TutorialManager.instance.active);
		Assert.NotEqual(0, ConnectionManager.Instance.objData["state"]["buildings"]["extractor_t"]["start"].AsInt);
	}
}
