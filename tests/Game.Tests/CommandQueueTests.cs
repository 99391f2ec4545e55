/*
 * Checks that a command queued while the command manager is paused is written to cmds.txt as one
 * signed packet, and is delivered to the test server once unpaused. After delivery the file is
 * gone. The stored signature is recomputed under the packet's own session ID.
 */
using System.IO;
using System.Linq;
using SimpleJSON;
using Xunit;

public class CommandQueueTests
{
	[Fact]
	public void APacketSignedAndKeptWhilePausedIsSentAgainAndAcknowledged()
	{
		string data = TestGame.NewDataFolder();
		ConnectionManager connection = TestGame.Boot(data);
		CommandManager commands = CommandManager.Instance;
		TestGame.Run(() => CommandManager.IsOnline);

		// The second Paused call follows AddCommand, so the assertions below see the pending
		// command as it stands in cmds.txt.
		commands.Paused();
		commands.AddCommand(new CheckPointCommand(7), true);
		commands.Paused();

		string cmdsFile = Path.Combine(data, "cmds.txt");
		// Single throws unless the file holds exactly one line, so the one command must sit in one
		// packet.
		JSONClass packet = JSON.Parse(File.ReadAllLines(cmdsFile).Single()).AsObject;
		JSONClass cmds = packet["cmds"].AsObject;
		Assert.Equal("funnel_checkpoint", cmds[0]["cmd"].Value);
		Assert.Equal(7, cmds[0]["id"].AsInt);
		string session = connection.sessionID;
		// The packet keeps the session it was signed under. The live session is swapped in only
		// for GenerateSignature, then restored.
		connection.sessionID = packet["session"].Value;
		Assert.Equal(commands.GenerateSignature(cmds).ToString(), packet["sign"].Value);
		connection.sessionID = session;

		commands.UnPaused();
		GameServer.PlayerRecord player = TestGame.Server.Find(ConnectionManager.userID);
		// Waits until the server's record for this user holds the checkpoint command with id 7.
		TestGame.Run(() => player.Commands.Any(c => (string)c["cmd"] == "funnel_checkpoint" && (int)c["id"] == 7));
		Assert.False(File.Exists(cmdsFile));
	}
}
