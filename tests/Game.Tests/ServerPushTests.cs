/*
 * Checks that messages the game server pushes to a player reach the client code that handles them,
 * and that a send on a socket that was only subscribed is dropped. The first test waits for the
 * start's own replies so they cannot overwrite a push, then pushes a clock setting, a battle log
 * and a login offer, and finally runs the account check, waiting on each handler's visible effect
 * in turn.
 */
using System.Linq;
using Xunit;

public class ServerPushTests
{
	[Fact]
	public void EachPushReachesItsHandler()
	{
		TestGame.BootPastTutorial();
		int me = int.Parse(ConnectionManager.userID);
		Player player = PlayerManager.Instance.player;
		// The replies to the start's own requests (time, offers, the chat rooms' logs) come first.
		TestGame.Run(() => player.offers != null && ChatManager.Instance.messages.ContainsKey("global") && ChatManager.Instance.messages.ContainsKey("alliance"));

		// Thirty seconds ahead of the server's clock; the client's server time must land within 2
		// seconds of it.
		int ahead = GameServer.ServerState.Now() + 30;
		Assert.True(GameServer.Server.Push(me, "settings", "ts", "{\"ts\":" + ahead + "}"));
		TestGame.Run(() => System.Math.Abs(CustomTime.serverTime - ahead) < 2);

		Assert.True(GameServer.Server.Push(me, "battle", "log", "{\"id\":\"b1\",\"ts\":100,\"result\":\"win\",\"attacker\":5,\"defender\":" + me + ",\"data\":{\"l\":1,\"s\":9,\"total_power\":40}}"));
		// The result is keyed by attacker, defender and the data's "s" value: attacker 5, this
		// player and 9 give "5_<id>_9".
		TestGame.Run(() => player.battleResults.ContainsKey("5_" + me + "_9"));
		Assert.Equal(1, PVPCommunicationManager.Instance.currentAttacks);

		Assert.True(GameServer.Server.Push(me, "settings", "login", "{\"offers\":{\"offers\":{\"player_levelup\":{\"2\":77}}}}"));
		TestGame.Run(() => player.offers[OfferTypes.PLAYER_LEVEL_UP].ContainsKey("2"));
		Assert.Equal(77, player.offers[OfferTypes.PLAYER_LEVEL_UP]["2"]);

		// A new account: the check answers no player, the client binds it with "set", and the reply names this player.
		AccountsManager.Instance.OtherLogged();
		GameServer.PlayerRecord record = TestGame.ServerPlayer;
		TestGame.Run(() => record.Messages.Any(m => (string)m["type"] == "account" && (string)m["data"]["action"] == "set") && AccountsManager.Instance.userId == ConnectionManager.userID);
	}

	[Fact]
	public void ALineSentOnASocketThatIsOnlySubscribedIsDroppedWithoutAFault()
	{
		TestGame.BootPastTutorial();
		// The suffix makes an address that no socket has opened.
		string uri = ConnectionManager.Instance.GetCommandsWebSocketUrl() + "_unopened";
		WebsocketsManager.Subscribe(uri, CommandManager.Instance);
		WebsocketsManager.Send(uri, "{}");
		Assert.False(WebsocketsManager.IsOpen(uri));
	}
}
