/*
 * Handles "settings" messages from the socket and returns true only for the two types it knows.
 * For "ts" it stores the server time in CustomTime, and for "account" it passes the data object to
 * AccountsManager. Opening the socket sends a time request.
 */
using UnityEngine;
using BestHTTP.WebSocket;
using SimpleJSON;
using System;

public class InitServerNotification : BaseServerNotification
{
	private const string ConfigChannel = "settings";
	private const string TimeType = "ts";
	private const string AccountType = "account";
	
	protected override bool OnMessageInternal (JSONClass obj, string channel, string type, string data)
	{		
		if (channel == ConfigChannel && type == TimeType) {
			// Read with AsInt, so any fractional part is dropped before it is converted to double.
			int time = obj ["data"].AsObject [TimeType].AsInt;
			CustomTime.serverTime = Convert.ToDouble(time);
			return true;
		}
		else if (channel == ConfigChannel && type == AccountType) {
			AccountsManager.Instance.BackendKongResponse(obj ["data"].AsObject);
			return true;
		}
		
		return false;
	}
	
	public override void OnOpen (WebSocket ws)
	{
		CommandManager.Instance.SendTimeRequest();
	}	
}
