/*
 * Turns game commands into signed JSON packets, queues them, and sends them over a websocket one
 * at a time. A packet leaves the queue only when the server acknowledges its packet number.
 * AddCommand builds and enqueues the packet text. Update calls Dispatch, which at most once per
 * configured delay calls SendNextCommand, provided the socket is online and no packet is in
 * flight. ParseResponse matches each reply to the head of the queue, removes it and sends the next
 * one straight away. On pause the queue is written to a file and read back on unpause or Init, so
 * packets survive a suspend; each Send* method builds one command type and hands it to AddCommand.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using SimpleJSON;
using BestHTTP.WebSocket;
using System;
using System.Security.Cryptography;
using System.Text;
using System.Linq;

public class CommandManager : MonoBehaviour, IRemoteDataSubscriber
{
	/// <summary>
	/// Assigned in Start. OnDestroy clears it only if it still refers to this object, so destroying
	/// an older instance does not wipe a newer one.
	/// </summary>
	private static CommandManager _instance;
	/// <summary>
	/// Dispatch sends only while this is true. OnOpen sets it true; errors, lost internet and
	/// Paused set it false; UnPaused copies it from the socket's actual state.
	/// </summary>
	private static bool _online = false;

	/// <summary>
	/// Filled in Init from ConnectionManager. It is also the key under which this object subscribes
	/// to and unsubscribes from WebsocketsManager.
	/// </summary>
	private string _realUrl = string.Empty;
	/// <summary>
	/// Set in Start. The file holds one serialized packet per line between Paused and the next
	/// LoadPending.
	/// </summary>
	private string _cmdsFile = string.Empty;
	/// <summary>
	/// Turns true after the first OnOpen, so a reconnect never calls ConnectedCallback from OnOpen
	/// again.
	/// </summary>
	private bool _alreadyConnected = false;

	/// <summary>
	/// Text of the packet that was sent and is waiting for a reply. It is peeked, not dequeued, so
	/// it is still the queue head; it is null when nothing is in flight.
	/// </summary>
	private string _currentPacket;

	/// <summary>
	/// FIFO of serialized packets. The head stays in place until a matching success reply arrives;
	/// a mismatched reply or an unhandled message clears the whole queue.
	/// </summary>
	private Queue<string> _packets = new Queue<string>();

	/// <summary>
	/// Key of the single command inside each packet's "cmds" object. Both counters are static, so
	/// they are shared by every instance and Init does not reset them.
	/// </summary>
	public static int numCommand = 1;
	/// <summary>
	/// Value of the "pack" field. ParseResponse compares it with the pack number in the server's
	/// reply.
	/// </summary>
	public static int numPacket = 1;

	/// <summary>
	/// True from the moment a packet is sent until its reply is processed, which stops Dispatch
	/// from sending a second packet meanwhile.
	/// </summary>
	private bool _sending = false;

	/// <summary>
	/// Called from OnOpen on the first connection when the queue is empty. After errors, or once
	/// restored packets have drained, it is handed to ConnectionManager.actionCallback instead.
	/// </summary>
	private System.Action<string> ConnectedCallback;
	/// <summary>
	/// Cleared after its first use in the error paths and after OnOpen, so it fires at most once
	/// per Init.
	/// </summary>
	private System.Action<string> ErrorCallback;

	private bool _showStatus = false;

	/// <summary>
	/// True when packets were pending at connect or unpause. While it is set, OnOpen keeps
	/// ConnectedCallback, and ParseResponse passes it on once the queue is empty.
	/// </summary>
	public bool mustSentInitial = false;

	/// <summary>
	/// The time and delay start at 0, so the first Dispatch after _isDispatchReady is set passes
	/// the timer check immediately.
	/// </summary>
	private float _dispatchLastTime;
	private float _dispatchDelay;
	/// <summary>
	/// Stays false until InternetAvailable runs, so Update never dispatches before a connection
	/// check has succeeded.
	/// </summary>
	private bool _isDispatchReady;

	/// <summary>
	/// If set, the next successful acknowledgement of any packet calls ProceedWithEndTutorial on it
	/// and then clears the reference.
	/// </summary>
	public StatsControl waitForCommandResponce;

	public static bool IsOnline
	{
		get { return _online; }
		set
		{
			_online = value;
		}
	}

	public static CommandManager Instance
	{
		get{ return _instance; }
		set{ _instance = value; }
	}

	void OnDestroy()
	{
		// Unsubscribes first so the socket stops calling into this object before its callbacks and
		// queue are released.
		WebsocketsManager.UnSubscribe(_realUrl, this);
		ErrorCallback = null;
		ConnectedCallback = null;
		this._packets = null;

		if (_instance == this)
		{
			_instance = null;
		}
	}
			
	void Start()
	{
		_instance = this;
		// Path of the pending-packet file, which lives under Unity's persistent data folder.
		_cmdsFile = Application.persistentDataPath + "/cmds.txt";
	}

	/// <summary>
	/// Success callback of the connection check started in Init. It enables dispatching, records
	/// whether restored packets are waiting, and then opens the socket.
	/// </summary>
	public void InternetAvailable()
	{
		this._isDispatchReady = true;

		// When packets were restored from disk, this flag makes OnOpen keep ConnectedCallback so
		// it runs only after those packets are acknowledged.
		this.mustSentInitial = this._packets.Count > 0;

		Debug.LogFormat("<color=yellow>InternetAvailable</color>");

		WebsocketsManager.OpenWebsocket(_realUrl, this);
	}

	/// <summary>
	/// Failure callback of the connection check. It reports once through the error callback and
	/// then drops it, so later failures fall through to the popup flag in CallErrorCallback.
	/// </summary>
	public void InternetNotAvailable()
	{
		IsOnline = false;
		CallErrorCallback();
		this.ErrorCallback = null;
	}

	public void ConnectionLost()
	{
		
	}

	/// <summary>
	/// Order matters: the URL must be set before the connection check can call InternetAvailable,
	/// and LoadPending must run first so that InternetAvailable sees any restored packets.
	/// </summary>
	public void Init(System.Action<string> aConnectedCallback, System.Action<string> aErrorConnectionCallback)
	{
		IsOnline = false;
		ConnectedCallback = aConnectedCallback;
		ErrorCallback = aErrorConnectionCallback;

		this._realUrl = ConnectionManager.Instance.GetCommandsWebSocketUrl();
		this.LoadPending();
		StartCoroutine(Utils.CheckConnection(InternetAvailable, InternetNotAvailable));
	}

	public void ResetCallbacks ()
	{
		ConnectedCallback = null;
		ErrorCallback = null;
	}

	/// <summary>
	/// With a registered callback it invokes that with an empty string. Otherwise, if
	/// ConnectionManager exists, it sets the connection-lost popup flag.
	/// </summary>
	public void CallErrorCallback()
	{
		if (ErrorCallback != null)
		{
			ErrorCallback(string.Empty);
		} else if (ConnectionManager.Instance != null) 
		{
			ConnectionManager.Instance.showPopupConnectionLost = true;
		}
	}

	void Update()
	{
		// Runs every frame once the connection has been confirmed; Dispatch does its own
		// throttling.
		if (this._isDispatchReady)
		{	
			this.Dispatch();
		}
	}

	public bool OnOpen(WebSocket ws)
	{
		IsOnline = true;

		// On the first open with an empty queue the callback fires at once. If packets are pending
		// it is deferred until ParseResponse sees the queue drain.
		if (!_alreadyConnected && _packets.Count == 0 && ConnectedCallback != null)
		{
			ConnectedCallback(string.Empty);
		}

		// With no pending packets the callback is released so a later reopen cannot run it again.
		if (!mustSentInitial)
		{
			this.ConnectedCallback = null;
		}
		this.ErrorCallback = null;

		_alreadyConnected = true;

		return false;
	}


	public bool OnClosed(WebSocket ws, ushort code, string message)
	{
		return false;
	}


	/// <summary>
	/// Returns true only when the reply's status is success.
	/// </summary>
	public bool OnMessage(WebSocket ws, string message)
	{
		return this.ParseResponse(message);
	}


	/// <summary>
	/// Marks the socket offline so Dispatch stops sending, and fires the error path at most once.
	/// </summary>
	public bool OnError(WebSocket ws, Exception ex)
	{
		IsOnline = false;
		CallErrorCallback();
		this.ErrorCallback = null;

		return false;
	}

	/// <summary>
	/// Drops the in-flight packet and every queued one, then raises a command-error popup through
	/// ConnectionManager. The invalid-timestamp flag is OR-ed, so once it is set it stays set here.
	/// </summary>
	public bool OnMessageNotHandled(WebSocket ws, string message)
	{				
		Debug.LogError("Failed: " + message);
		this._sending = false;
		this._currentPacket = null;
		this._packets.Clear();
		ConnectionManager.Instance.errorIsInvalidtimestamp |= message.Contains("invalid timestamp");
		ConnectionManager.Instance.showPopupCommandError = true;
		// Lets ConnectionManager run the pending connected callback after the error popup.
		ConnectionManager.Instance.actionCallback = ConnectedCallback;

		return true;
	}

	/// <summary>
	/// While a tutorial is active, commands are silently dropped unless the caller passes true.
	/// </summary>
	public void AddCommand(Command cmd, bool sendWhileTutorial = false)
	{
		if (TutorialManager.instance.active && !sendWhileTutorial)
		{
			return;
		}

		// Builds {"pack":P,"session":S,"cmds":{"N":command},"sign":H}. For example, with numPacket
		// 7 and numCommand 12 the packet has pack 7 and cmds key "12", and afterwards the counters
		// stand at 8 and 13.
		JSONClass c = cmd.ToJSON();
		JSONClass j = new JSONClass();
		j["pack"] = new JSONData(numPacket);
		// UInt32.Parse throws on a non-numeric session id. The exception reaches the calling Send*
		// method's catch, and no packet is enqueued.
		j["session"] = new JSONData(UInt32.Parse(ConnectionManager.Instance.sessionID));
		JSONClass _c = new JSONClass();
		_c.Add(numCommand.ToString(), c);
		numCommand++;
		j["cmds"] = _c;
		// The signature reads ConnectionManager.sessionID, so it must be computed before that
		// value is replaced below; the "session" field and the signature then use the same id.
		j["sign"] = new JSONData(this.GenerateSignature(_c));

		numPacket++;

		this._packets.Enqueue(j.ToString());

		// The session id is swapped for the random manager's seed after every packet, so the next
		// packet carries and is signed with the new value.
		ConnectionManager.Instance.sessionID = ObmelorRandomManager.Instance.seed;
	}

	private void Dispatch()
	{
		// Example: with a delay of 5 and the last run at 100.0, nothing happens at 104.9 and a
		// send is attempted at 105.0.
		if (Time.realtimeSinceStartup - this._dispatchLastTime >= this._dispatchDelay)
		{
			if (_online && !this._sending)	
			{
				this.SendNextCommand();
			}

			// The delay is re-read on every run from the COMMANDS_DELAY global, falling back to 5
			// seconds before game data is loaded. The timer restarts even when nothing was sent.
			this._dispatchDelay = GameDataManager.Instance != null && GameDataManager.Instance.globals != null ? GameDataManager.Instance.GetGlobal(GLOBAL.COMMANDS_DELAY).AsFloat : 5f;
			this._dispatchLastTime = Time.realtimeSinceStartup;
		}
	}

	/// <summary>
	/// Peeks rather than dequeues, so the packet stays at the head for ParseResponse to match. With
	/// an empty queue it just clears _sending.
	/// </summary>
	private void SendNextCommand()
	{
		if (_packets.Count > 0)
		{			
			this._sending = true;
			this._currentPacket = this._packets.Peek();
			WebsocketsManager.Send(_realUrl, this._currentPacket);
		}
		else
		{
			this._sending = false;
		}
	}

	/// <summary>
	/// Sent directly on the socket; it bypasses the queue, the packet counters and the signature.
	/// </summary>
	public void SendTimeRequest()
	{
		JSONClass j = new JSONClass();
		j["channel"] = "settings";
		j["type"] = "ts";
		j["data"] = new JSONClass();

		WebsocketsManager.Send(this._realUrl, j.ToString());
	}

	bool ParseResponse(string data)
	{
		bool parsed = false;

		// Replies without a success status skip the block below and leave the in-flight packet and
		// _sending unchanged.
		JSONClass obj = JSON.Parse(data).AsObject;

		if (obj["status"].Value == "success")
		{
			int idPack = obj["data"].AsObject["pack"].AsInt;

			JSONClass packet = JSON.Parse(this._currentPacket).AsObject;

			// Compares the acknowledged pack number with the one stored in the in-flight packet's
			// own JSON.
			if (idPack == packet["pack"].AsInt)
			{
				// Checked before _currentPacket is cleared on the next line.
				bool resetPlayerCommand = _currentPacket.Contains("player_reset");

				this._currentPacket = null;
				this._packets.Dequeue();
				// The next packet goes out at once instead of waiting for the Dispatch delay.
				this.SendNextCommand();

				if (resetPlayerCommand)
				{
					ConnectionManager.Instance.backToMainmenu = true;
				}

				if (waitForCommandResponce != null)
				{
					waitForCommandResponce.ProceedWithEndTutorial();
					waitForCommandResponce = null;
				}

				Debug.Log (string.Format ("Packet {0} success", idPack));
			}
			else
			{
				// A success reply for a different pack number is treated as a desync: everything
				// queued is discarded and the command-error popup is raised.
				this._sending = false;
				this._currentPacket = null;
				this._packets.Clear();
				ConnectionManager.Instance.showPopupCommandError = true;
				ConnectionManager.Instance.actionCallback = ConnectedCallback;
				this.mustSentInitial = false;
			}

			parsed = true;
		}

		// Runs for every reply, whatever its status. Once the queue is empty, the callback
		// deferred by mustSentInitial is handed to ConnectionManager.
		if (mustSentInitial && _packets.Count == 0)
		{
			ConnectionManager.Instance.actionCallback = ConnectedCallback;
			mustSentInitial = false;
		}

		return parsed;
	}

	/// <summary>
	/// Copies the commands into a new object in sorted key order. It then hashes salt + release +
	/// userID + sessionID + the JSON text with all spaces removed, as UTF-8, using xxHash.
	/// </summary>
	public UInt32 GenerateSignature(JSONClass obj)
	{
		List<string> _keys = new List<string>();

		foreach (string key in obj.Keys)
		{
			_keys.Add(key);
		}

		// Keys are numeric strings, so string sorting applies: for example "10" sorts before "9".
		// With one command per packet, the order has no effect.
		_keys.Sort();

		JSONClass _cmds = new JSONClass();

		foreach (string key in _keys)
		{
			_cmds[key] = obj[key].AsObject;
		}

		string toSign = Constants.SaltCommands;
		toSign += Constants.Release;
		toSign += ConnectionManager.userID;
		toSign += ConnectionManager.Instance.sessionID;
		// Removing spaces also strips the spaces inside string values, not just the formatting
		// spaces.
		toSign += _cmds.ToString().Replace(" ", string.Empty);

		UInt32 signHash = xxHash.CalculateHash(Encoding.UTF8.GetBytes(toSign), -1, 0);

		return signHash;
	}

	void StorePending()
	{
		// An empty queue returns without creating or touching the file.
		if (_packets.Count == 0)
		{
			return;
		}

		// Overwrites any existing file with the whole queue, one packet per line, and then empties
		// the in-memory queue.
		var stream = new System.IO.StreamWriter(_cmdsFile);
        foreach (string item in _packets)
		{
            stream.WriteLine(item);
		}
		stream.Close();
		_packets.Clear();
	}

	void LoadPending()
	{
		// Anything still in memory is discarded and replaced by the file contents.
		_packets.Clear();

		if (System.IO.File.Exists(_cmdsFile))
		{
			var stream = new System.IO.StreamReader(_cmdsFile);
			while (stream.Peek () >= 0)
			{
				var line = stream.ReadLine();
				_packets.Enqueue(line);
			}

			stream.Close();
			// The file is deleted after reading, so the same packets are never restored twice.
			System.IO.File.Delete(_cmdsFile);
		}
	}

	/// <summary>
	/// Clears the in-flight state before saving, so the unacknowledged head packet is written to
	/// disk and resent after UnPaused.
	/// </summary>
	public void Paused()
	{
		this._sending = false;
		IsOnline = false;
		this._currentPacket = null;
		this.StorePending();
	}

	public void UnPaused()
	{
		this._sending = false;
		LoadPending();

		// Restored packets defer the connected action until they are acknowledged; ParseResponse
		// then hands CallCheckJSONVersion to ConnectionManager.
		this.mustSentInitial = this._packets.Count > 0;

		if (mustSentInitial)
		{
			this.ConnectedCallback = ConnectionManager.Instance.CallCheckJSONVersion;
		}

		// Online status follows the socket's real state, because the socket may have stayed open
		// during the pause.
		IsOnline = WebsocketsManager.IsOpen(_realUrl);
	}

	// Sending Methods

	public void SendTutorialEndCommand(string tutId)
	{
		// Every Send* wrapper follows this pattern: a failure while building or queuing the
		// command is reported through SendError and not rethrown.
		try {
			TutorialEndCommand command = new TutorialEndCommand(tutId);
			this.AddCommand(command);
		} catch (Exception e) {
			ConnectionManager.Instance.SendError("Command: ", e + ":" + Environment.StackTrace);
		}
	}

	public void SendCheckPointCommand(int checkPoint)
	{
		try {
			CheckPointCommand command = new CheckPointCommand(checkPoint);
			this.AddCommand(command);
		} catch (Exception e) {
			ConnectionManager.Instance.SendError("Command: ", e + ":" + Environment.StackTrace);
		}
	}

	public void SendOfferPurchaseCommand(string idStore, List<int> pieces)
	{
		try {
			OfferPurchaseCommand command = new OfferPurchaseCommand(idStore, pieces);
			this.AddCommand(command);
		} catch (Exception e) {
			ConnectionManager.Instance.SendError("Command: ", e + ":" + Environment.StackTrace);
		}
	}

	public void SendOfferClaimCommand(string type, int titanId, List<int> pieces)
	{
		try {
			OfferClaimCommand command = new OfferClaimCommand(type, titanId, pieces);
			this.AddCommand(command);
		} catch (Exception e) {
			ConnectionManager.Instance.SendError("Command: ", e + ":" + Environment.StackTrace);
		}
	}

	public void SendTimeBoxClaimCommand(int boxId, PlayerTitanPart ptp)
	{
		try {
			TimeBoxClaimCommand command = new TimeBoxClaimCommand(boxId, ptp);
			this.AddCommand(command);
		} catch (Exception e) {
			ConnectionManager.Instance.SendError("Command: ", e + ":" + Environment.StackTrace);
		}
	}

	public void SendPlayerLevelUpCommand(string[] ptpsUids)
	{
		try {
			PlayerLevelUpCommand command = new PlayerLevelUpCommand(ptpsUids);
			this.AddCommand(command);
		} catch (Exception e) {
			ConnectionManager.Instance.SendError("Command: ", e + ":" + Environment.StackTrace);
		}
	}

	public void SendAllianceEditCommand()
	{
		try {
			AllianceEditCommand command = new AllianceEditCommand();
			this.AddCommand(command);
		} catch (Exception e) {
			ConnectionManager.Instance.SendError("Command: ", e + ":" + Environment.StackTrace);
		}
	}

	public void SendTitansDefendingCommand(List<int> titans)
	{
		try {
			TitansDefendingCommand command = new TitansDefendingCommand(titans);
			this.AddCommand(command);
		} catch (Exception e) {
			ConnectionManager.Instance.SendError("Command: ", e + ":" + Environment.StackTrace);
		}
	}

	public void SendPilotPromoteCommand(string aPilot)
	{
		try {
			PilotPromoteCommand command = new PilotPromoteCommand(aPilot);
			this.AddCommand(command);
		} catch (Exception e) {
			ConnectionManager.Instance.SendError("Command: ", e + ":" + Environment.StackTrace);
		}
	}

	public void SendAlliancePVPWonderRepairEndCommand (string turrets)
	{
		try {
			AlliancePVPWonderRepairEndCommand command = new AlliancePVPWonderRepairEndCommand(turrets);
			this.AddCommand(command);
		} catch (Exception e) {
			ConnectionManager.Instance.SendError("Command: ", e + ":" + Environment.StackTrace);
		}
		// SaveData sits outside the try block, so it runs even when the command could not be
		// built.
		PlayerManager.Instance.player.SaveData();
	}

	public void SendAlliancePVPWonderAttackEndCommand (List<BattleObject> titans, string turrets)
	{
		try {
			List<GameObject> allTitanObj = new List<GameObject>();

			// The command takes GameObjects, so each BattleObject is reduced to its obj field.
			foreach (BattleObject _obj in titans)
			{	
				allTitanObj.Add(_obj.obj);
			}

			AlliancePVPWonderAttackEndCommand command = new AlliancePVPWonderAttackEndCommand(allTitanObj, turrets);
			this.AddCommand(command);
		} catch (Exception e) {
			ConnectionManager.Instance.SendError("Command: ", e + ":" + Environment.StackTrace);
		}
		PlayerManager.Instance.player.SaveData();
	}

	public void SendAllianceWonderStart (List<Titan> titans)
	{
		try {
			AlliancePVPWonderStartCommand command = new AlliancePVPWonderStartCommand(titans);
			this.AddCommand(command);
		} catch (Exception e) {
			ConnectionManager.Instance.SendError("Command: ", e + ":" + Environment.StackTrace);
		}
	}

	public void SendAllianceWarTitanEditMapCommand (JSONClass json)
	{
		try {
			AllianceWarSendTitanEditMapCommand command = new AllianceWarSendTitanEditMapCommand(json);
			this.AddCommand(command);
		} catch (Exception e) {
			ConnectionManager.Instance.SendError("Command: ", e + ":" + Environment.StackTrace);
		}
		PlayerManager.Instance.player.SaveData();
	}

	public void SendAlliancePVPEndCommand(string ruinID, ObmelorDictionary<string, int> turretsDestroyed, List<GameObject> allTitans, bool aWin, bool retreat)
	{
		try {
			AlliancePVPEndCommand command = new AlliancePVPEndCommand(ruinID, turretsDestroyed, allTitans, aWin, retreat);
			this.AddCommand(command);
		} catch (Exception e) {
			ConnectionManager.Instance.SendError("Command: ", e + ":" + Environment.StackTrace);
		}
		PlayerManager.Instance.player.SaveData();
	}

	public void SendAlliancePVPStartCommand(string defender, string map, List<Titan> titans)
	{
		try {
			AlliancePVPStartCommand command = new AlliancePVPStartCommand(defender, map, titans);
			this.AddCommand(command);
		} catch (Exception e) {
			ConnectionManager.Instance.SendError("Command: ", e + ":" + Environment.StackTrace);
		}
	}

	public void DonateAlliance(int t, int u)
	{
		try {
			DonateAllianceCommand command = new DonateAllianceCommand(t, u);
			this.AddCommand(command);
		} catch (Exception) {
			// This catch does not capture the exception, so only the current stack trace is
			// reported.
			ConnectionManager.Instance.SendError("Command: ", Environment.StackTrace);
		}
	}

	public void SendClaimGiftAlliance(string hash, List<string> pieces)
	{
		try {
			ClaimAllianceGiftCommand command = new ClaimAllianceGiftCommand(hash, pieces);
			this.AddCommand(command);
		} catch (Exception) {
			ConnectionManager.Instance.SendError("Command: ", Environment.StackTrace);
		}
	}

	public void SendPlayerMessageAlliance(string to, string text, List<KeyValuePair<string, PlayerTitanPart>> pieces, List<Artifact> artifacts, int t, int u)
	{
		try {
			SendAlliancePlayerMessageCommand command = new SendAlliancePlayerMessageCommand(to, text, pieces, artifacts, t, u);
			this.AddCommand(command);
		} catch (Exception e) {
			ConnectionManager.Instance.SendError("Command: ", e + ":" + Environment.StackTrace);
		}
	}

	public void SendForgeRandomCommand(string ptpUid, int forgeType)
	{
		try {
			ForgeRandomCommand command = new ForgeRandomCommand(ptpUid, forgeType);
			this.AddCommand(command);
		} catch (Exception e) {
			ConnectionManager.Instance.SendError("Command: ", e + ":" + Environment.StackTrace);
		}
	}

	public void SendForgePackageCommand(List<PlayerTitanPart> ptps, int packageId)
	{
		try {
			ForgePackageCommand command = new ForgePackageCommand(ptps, packageId);
			this.AddCommand(command);
		} catch (Exception e) {
			ConnectionManager.Instance.SendError("Command: ", e + ":" + Environment.StackTrace);
		}
	}

	public void SendForgeSelectedCommand(PlayerTitanPart ptp)
	{
	}

	public void SendForgeSpeedupCommand(int forgeType)
	{
		try {
			ForgeSpeedupCommand command = new ForgeSpeedupCommand(forgeType);
			this.AddCommand(command);
		} catch (Exception e) {
			ConnectionManager.Instance.SendError("Command: ", e + ":" + Environment.StackTrace);
		}
	}

	public void SendUpgradeStartCommand(BuildingType aBuildingType)
	{
		try {
			UpgradeStartCommand command = new UpgradeStartCommand(aBuildingType);
			this.AddCommand(command);
		} catch (Exception e) {
			ConnectionManager.Instance.SendError("Command: ", e + ":" + Environment.StackTrace);
		}
	}

	public void SendUpgradeNowCommand(BuildingType aBuildingType)
	{
		try {
			UpgradeNowCommand command = new UpgradeNowCommand(aBuildingType);
			this.AddCommand(command);
		} catch (Exception e) {
			ConnectionManager.Instance.SendError("Command: ", e + ":" + Environment.StackTrace);
		}
	}

	public void SendUpgradeFinishCommand(BuildingType aBuildingType)
	{
		try {
			UpgradeFinishCommand command = new UpgradeFinishCommand(aBuildingType);
			this.AddCommand(command);
		} catch (Exception e) {
			ConnectionManager.Instance.SendError("Command: ", e + ":" + Environment.StackTrace);
		}
	}

	public void SendUpgradeDoneCommand(BuildingType aBuildingType)
	{
		try {
			UpgradeDoneCommand command = new UpgradeDoneCommand(aBuildingType);
			this.AddCommand(command);
		} catch (Exception e) {
			ConnectionManager.Instance.SendError("Command: ", e + ":" + Environment.StackTrace);
		}
	}

	public void SendAssembleStartCommand(Titan t)
	{
		try {
			AssembleStartCommand command = new AssembleStartCommand(t);
			this.AddCommand(command);
		} catch (Exception e) {
			ConnectionManager.Instance.SendError("Command: ", e + ":" + Environment.StackTrace);
		}
	}

	public void SendAssembleUpdateCommand(Titan t, Titan original)
	{
		try {
			AssembleUpdateCommand command = new AssembleUpdateCommand(t, original);
			this.AddCommand(command);
		} catch (Exception e) {
			ConnectionManager.Instance.SendError("Command: ", e + ":" + Environment.StackTrace);
		}
	}

	public void SendAssembleSpeedupCommand()
	{
		try {
			AssemblerSpeedupCommand command = new AssemblerSpeedupCommand();
			this.AddCommand(command);
		} catch (Exception e) {
			ConnectionManager.Instance.SendError("Command: ", e + ":" + Environment.StackTrace);
		}
	}

	public void SendAssembleClaimCommand(Titan t)
	{
		try {
			AssembleClaimCommand command = new AssembleClaimCommand(t);
			this.AddCommand(command);
		} catch (Exception e) {
			ConnectionManager.Instance.SendError("Command: ", e + ":" + Environment.StackTrace);
		}
	}

	public void SendAdminResetPlayer(string uid)
	{
		try {
			AdminResetPlayerCommand command = new AdminResetPlayerCommand(uid);
			// Passes true so the command is queued even while a tutorial is active.
			this.AddCommand(command, true);
		} catch (Exception e) {
			ConnectionManager.Instance.SendError("Command: ", e + ":" + Environment.StackTrace);
		}
	}

	public void SendPVEStartCommand(int pve, List<Titan> titans, bool sendWhileTutorial = false)
	{
		try {
			PVEStartCommand command = new PVEStartCommand(pve, titans);
			// Forwards the caller's tutorial flag, which defaults to false.
			this.AddCommand(command, sendWhileTutorial);
		} catch (Exception e) {
			ConnectionManager.Instance.SendError("Command: ", e + ":" + Environment.StackTrace);
		}
	}

	public void SendPieceRankCommand(Titan aBase)
	{
		try {
			RankPieceCommand command = new RankPieceCommand(aBase);
			this.AddCommand(command);
		} catch (Exception e) {
			ConnectionManager.Instance.SendError("Command: ", e + ":" + Environment.StackTrace);
		}
	}

	public void SendPieceFuseCommand(Titan aBase, List<PlayerTitanPart> materials)
	{
		try {
			FusePieceCommand command = new FusePieceCommand(aBase, materials);
			this.AddCommand(command);
		} catch (Exception e) {
			ConnectionManager.Instance.SendError("Command: ", e + ":" + Environment.StackTrace);
		}
	}

	public void SendPilotUnlockCommand(string pilot)
	{
		try {
			PilotUnlockCommand command = new PilotUnlockCommand(pilot);
			this.AddCommand(command);
		} catch (Exception e) {
			ConnectionManager.Instance.SendError("Command: ", e + ":" + Environment.StackTrace);
		}
	}

	public void SendPilotAssignCommand(string pilot, Titan t)
	{
		try {
			PilotAssignCommand command = new PilotAssignCommand(pilot, t);
			this.AddCommand(command);
		} catch (Exception e) {
			ConnectionManager.Instance.SendError("Command: ", e + ":" + Environment.StackTrace);
		}
	}

	public void SendSkillUpgradeCommand(string pilot, string skill)
	{
		try {
			SkillUpgradeCommand command = new SkillUpgradeCommand(pilot, skill);
			this.AddCommand(command);
		} catch (Exception e) {
			ConnectionManager.Instance.SendError("Command: ", e + ":" + Environment.StackTrace);
		}
	}

	public void SendSkillPointsBuyCommand()
	{
		try {
			SkillPointsCommand command = new SkillPointsCommand();
			this.AddCommand(command);
		} catch (Exception e) {
			ConnectionManager.Instance.SendError("Command: ", e + ":" + Environment.StackTrace);
		}
	}

	public void SendPVEEndCommand(int ruinID, ObmelorDictionary<string, int> turretsDestroyed, List<GameObject> allTitans, bool win, bool retreat)
	{
		// AUTOBATTLE is cleared before the try block, so it is reset even if building the command
		// throws.
		GlobalVariables.AUTOBATTLE = false;
		try {
			PVEEndCommand command = new PVEEndCommand(ruinID, allTitans, turretsDestroyed, win, retreat);
			this.AddCommand(command);
		} catch (Exception e) {
			ConnectionManager.Instance.SendError("Command: ", e + ":" + Environment.StackTrace);
		}
		PlayerManager.Instance.player.SaveData();
	}

	public void SendPVPEndCommand(string enemyId, string ruinID, ObmelorDictionary<string, int> turretsDestroyed, List<GameObject> allTitans, PVPResultData resultData, bool aWin, int totalXP, ObmelorDictionary<Artifact, int> artifacts, List<PlayerTitanPart> parts, bool retreat)
	{
		// As in SendPVEEndCommand, AUTOBATTLE is cleared and the player is saved whether or not
		// the command is queued.
		GlobalVariables.AUTOBATTLE = false;
		try {
			PVPEndCommand command = new PVPEndCommand(enemyId, ruinID, turretsDestroyed, allTitans, resultData, aWin, totalXP, artifacts, parts, retreat);
			this.AddCommand(command);
		} catch (Exception e) {
			ConnectionManager.Instance.SendError("Command: ", e + ":" + Environment.StackTrace);
		}
		PlayerManager.Instance.player.SaveData();
	}

	public void SendPVPKilledCommand(string enemyId, string ruinID, List<string> allTitans)
	{
		try {
			// Uses the shorter PVPEndCommand constructor, which takes only the enemy, the ruin and
			// the titan ids.
			PVPEndCommand command = new PVPEndCommand(enemyId, ruinID, allTitans);
			this.AddCommand(command);
		} catch (Exception e) {
			ConnectionManager.Instance.SendError("Command: ", e + ":" + Environment.StackTrace);
		}
		PlayerManager.Instance.player.SaveData();
	}

	public void SendResourcesConvertCommand(int b2c)
	{
		try {
			ResourcesConvertCommand command = new ResourcesConvertCommand(b2c);
			this.AddCommand(command);
		} catch (Exception e) {
			ConnectionManager.Instance.SendError("Command: ", e + ":" + Environment.StackTrace);
		}
		// The player is saved after queuing, whatever the outcome of the try block.
		PlayerManager.Instance.player.SaveData();
	}

	public void SendPVELoseCommand(string ruinID, List<GameObject> allTitans, int turrets)
	{
		try {
			PVELoseCommand command = new PVELoseCommand(ruinID, allTitans, turrets);
			this.AddCommand(command);
		} catch (Exception e) {
			ConnectionManager.Instance.SendError("Command: ", e + ":" + Environment.StackTrace);
		}
	}

	public void SendExtractorsCollectCommand(string r, bool minRequired)
	{
		try {
			ExtractorsCollectCommand command = new ExtractorsCollectCommand(r, minRequired);
			this.AddCommand(command);
		} catch (Exception e) {
			ConnectionManager.Instance.SendError("Command: ", e + ":" + Environment.StackTrace);
		}
	}

	public void SendTitanStartRepairCommand(Titan titan)
	{
		try {
			TitanStartRepairCommand command = new TitanStartRepairCommand(titan);
			this.AddCommand(command);
		} catch (Exception e) {
			ConnectionManager.Instance.SendError("Command: ", e + ":" + Environment.StackTrace);
		}
	}

	public void SendTitanRepairCommand(Titan titan)
	{
		try {
			TitanRepairCommand command = new TitanRepairCommand(titan);
			this.AddCommand(command);
		} catch (Exception e) {
			ConnectionManager.Instance.SendError("Command: ", e + ":" + Environment.StackTrace);
		}
	}

	public void SendTitanRepairAll()
	{
		try {
			RepairAllCommand command = new RepairAllCommand();
			// Passes true so the repair is queued even during a tutorial.
			this.AddCommand(command, true);
		} catch (Exception e) {
			ConnectionManager.Instance.SendError("Command: ", e + ":" + Environment.StackTrace);
		}
	}

	public void SendInitStateCommand()
	{
		try {
			InitStateCommand command = new InitStateCommand();
			// Passes true so the initial state command can be queued while a tutorial is active.
			this.AddCommand(command, true);
		} catch (Exception e) {
			ConnectionManager.Instance.SendError("Command: ", e + ":" + Environment.StackTrace);
		}
	}

	public void SendTitanSpeedupRepairCommand(Titan t)
	{
		try {
			TitanRegenerateSpeedupCommand command = new TitanRegenerateSpeedupCommand(t);
			this.AddCommand(command);
		} catch (Exception e) {
			ConnectionManager.Instance.SendError("Command: ", e + ":" + Environment.StackTrace);
		}
	}

	public void SendAdminResourcesSetCommand(int t, int u, int c)
	{
		try {
			AdminResourcesSetCommand command = new AdminResourcesSetCommand(t, u, c);
			this.AddCommand(command);
		} catch (Exception e) {
			ConnectionManager.Instance.SendError("Command: ", e + ":" + Environment.StackTrace);
		}
	}

	public void SendTitanDisassembleTitanCommand(Titan t)
	{
		try {
			TitanDisassembleCommand command = new TitanDisassembleCommand(t);
			this.AddCommand(command);
		} catch (Exception e) {
			ConnectionManager.Instance.SendError("Command: ", e + ":" + Environment.StackTrace);
		}
	}

	public void SendPVEAutoBattleCommand(int pveId, List<GameObject> titans, int turrets, bool win)
	{
		// AUTOBATTLE is cleared before the command is built, as in the other battle-end senders.
		GlobalVariables.AUTOBATTLE = false;
		try {
			PVEAutoBattleCommand command = new PVEAutoBattleCommand(pveId, titans, turrets, win);
			this.AddCommand(command);
		} catch (Exception e) {
			ConnectionManager.Instance.SendError("Command: ", e + ":" + Environment.StackTrace);
		}
	}

	public void SendPVEAutoBattleBuyCommand()
	{
		try {
			AutoBattleBuyCommand command = new AutoBattleBuyCommand();
			this.AddCommand(command);
		} catch (Exception e) {
			ConnectionManager.Instance.SendError("Command: ", e + ":" + Environment.StackTrace);
		}
	}

	public void SendPVPStartCommand(string defender, string map, List<Titan> titans)
	{
		try {
			PVPStartCommand command = new PVPStartCommand(defender, map, titans);
			this.AddCommand(command);
		} catch (Exception e) {
			ConnectionManager.Instance.SendError("Command: ", e + ":" + Environment.StackTrace);
		}
	}

	public void SendPVPDefenderCommand(PVPResultData resultData)
	{
		try {
			PVPReceivedCommand command = new PVPReceivedCommand(resultData);
			this.AddCommand(command);
		} catch (Exception e) {
			ConnectionManager.Instance.SendError("Command: ", e + ":" + Environment.StackTrace);
		}
	}

	public void SendScoutCommand()
	{
		try {
			ScoutCommand command = new ScoutCommand();
			this.AddCommand(command);
		} catch (Exception e) {
			ConnectionManager.Instance.SendError("Command: ", e + ":" + Environment.StackTrace);
		}
	}

	public void SendScoutBuyCommand()
	{
		try {
			ScoutBuyCommand command = new ScoutBuyCommand();
			this.AddCommand(command);
		} catch (Exception e) {
			ConnectionManager.Instance.SendError("Command: ", e + ":" + Environment.StackTrace);
		}
	}

	public void SendPVPClaimCommand(string ranking, PlayerTitanPart ptp)
	{
		try {
			PVPClaimCommand command = new PVPClaimCommand(ranking, ptp);
			this.AddCommand(command);
		} catch (Exception e) {
			ConnectionManager.Instance.SendError("Command: ", e + ":" + Environment.StackTrace);
		}
	}

	public void SendGoalClaim(string group, int goal)
	{
		try {
			GoalClaimCommand command = new GoalClaimCommand(group, goal);
			this.AddCommand(command);
		} catch (Exception e) {
			ConnectionManager.Instance.SendError("Command: ", e + ":" + Environment.StackTrace);
		}
	}

	public void SendMarketClaim(int item, int piece)
	{
		try {
			MarketClaimCommand command = new MarketClaimCommand(item, piece);
			this.AddCommand(command);
		} catch (Exception e) {
			ConnectionManager.Instance.SendError("Command: ", e + ":" + Environment.StackTrace);
		}
	}

	public void SendDefenseBuyCommand()
	{
		try {
			DefenseBuyCommand command = new DefenseBuyCommand();
			this.AddCommand(command);
		} catch (Exception e) {
			ConnectionManager.Instance.SendError("Command: ", e + ":" + Environment.StackTrace);
		}
	}

	public void SendDefensesUpgradeCommand(Dictionary<string, Dictionary<int, int>> dic)
	{
		try {
			// The nested dictionary is passed to the command unchanged; the command turns it into
			// JSON when AddCommand calls ToJSON.
			DefensesUpgradeCommand command = new DefensesUpgradeCommand(dic);
			this.AddCommand(command);
		} catch (Exception e) {
			ConnectionManager.Instance.SendError("Command: ", e + ":" + Environment.StackTrace);
		}
	}

	public void SendCollectionStartCommand(Titan t)
	{
		try {
			CollectionStartCommand command = new CollectionStartCommand(t);
			this.AddCommand(command);
		} catch (Exception e) {
			ConnectionManager.Instance.SendError("Command: ", e + ":" + Environment.StackTrace);
		}
	}

	public void SendCollectionUpdateCommand(Titan t)
	{
		try {
			CollectionUpdateCommand command = new CollectionUpdateCommand(t);
			this.AddCommand(command);
		} catch (Exception e) {
			ConnectionManager.Instance.SendError("Command: ", e + ":" + Environment.StackTrace);
		}
	}

	public void SendCollectionSpeedupCommand(Titan t)
	{
		Debug.Log("aqui 3");
		try {
			CollectionSpeedupCommand command = new CollectionSpeedupCommand(t);
			this.AddCommand(command);
		} catch (Exception e) {
			ConnectionManager.Instance.SendError("Command: ", e + ":" + Environment.StackTrace);
		}
	}

	public void SendCollectionClaimCommand(Titan t)
	{
		try {
			// Like the other collection senders, it passes only the titan to the command's
			// constructor.
			CollectionClaimCommand command = new CollectionClaimCommand(t);
			this.AddCommand(command);
		} catch (Exception e) {
			ConnectionManager.Instance.SendError("Command: ", e + ":" + Environment.StackTrace);
		}
	}
}
