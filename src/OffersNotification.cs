/*
 * On a "settings"/"login" message, stores the "offers" object in ConnectionManager. It reloads the
 * player's offers only when a player manager and player already exist; otherwise it stores the
 * offers and does nothing more.
 */
using UnityEngine;
using SimpleJSON;

public class OffersNotification : BaseServerNotification
{
	private const string ConfigChannel = "settings";
	private const string VersionType = "login";

	public OffersNotification ()
	{
	}
	
	protected override bool OnMessageInternal (JSONClass obj, string channel, string type, string data)
	{		
		if (channel == ConfigChannel && type == VersionType) 
		{
			ConnectionManager.Instance.offers = obj["data"].AsObject["offers"].AsObject;
			if (PlayerManager.Instance != null && PlayerManager.Instance.player != null)
			{
				PlayerManager.Instance.player.LoadOffers();
			}
			return true;
		}
		
		return false;
	}
}
