using System.IO;
using System.Linq;
using SimpleJSON;
using Xunit;

public class CommandQueueTests
{
	[Fact]
	public void AddCommandSignsAndQueuesThePacketThatPausedKeepsInCmdsTxt()
	{
		string data = TestGame.NewDataFolder();
		ConnectionManager connection = TestGame.Boot(data);
		CommandManager commands = CommandManager.Instance;
		TestGame.Run(() => CommandManager.IsOnline);
		commands.Paused();

		commands.AddCommand(new CheckPointCommand(7));
		commands.Paused();

		string line = File.ReadAllLines(Path.Combine(data, "cmds.txt")).Last();
		JSONClass packet = JSON.Parse(line).AsObject;
		JSONClass cmds = packet["cmds"].AsObject;
		JSONClass cmd = cmds[0].AsObject;
		Assert.Equal("funnel_checkpoint", cmd["cmd"].Value);
		Assert.Equal(7, cmd["id"].AsInt);
		connection.sessionID = packet["session"].Value;
		Assert.Equal(commands.GenerateSignature(cmds).ToString(), packet["sign"].Value);
	}
}
