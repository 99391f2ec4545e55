/*
 * Claims "mailbox" messages of type "player" or "alliance" by returning true without reading them;
 * it returns false for any other channel or type.
 */
using UnityEngine;
using SimpleJSON;

public class MailboxServerNotification : BaseServerNotification
{
	private const string MailboxChannel = "mailbox";
	private const string PlayerType = "player";
	private const string AllianceType = "alliance";
	
	protected override bool OnMessageInternal (JSONClass obj, string channel, string type, string data)
	{
		if (channel == MailboxChannel)
		{
			if (type == PlayerType || type == AllianceType)
			{
				return true;
			}
		}
		
		return false;
	}
}
