/*
 * Queues analytics events as JSON strings, sends them one at a time, and keeps unsent events in a
 * text file across background periods. SendEvent builds a packet and enqueues it. Every
 * DispatchDelay seconds, Update calls Dispatch, which starts SendNextEvent when nothing is in
 * flight. SendNextEvent peeks the queue head and hands it to ConnectionManager. ParseResponse
 * drops that head and chains straight to the next event, while ParseError only clears _sending so
 * the same head is retried on a later tick. On background the queue is written to the file, and on
 * start or foreground it is read back from there.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;

public class CalvenoAnalytics : MonoBehaviour, IForegroundController
{
	public struct CalvenoAnalyticsPacket
	{
		public bool isFunnel;
		public string packet;
	}

	/// <summary>
	/// Seconds between dispatch attempts, measured against realtimeSinceStartup so Time.timeScale
	/// has no effect.
	/// </summary>
	private const float DispatchDelay = 10.0f;

	private static CalvenoAnalytics _instance;

	public static CalvenoAnalytics Instance
	{
		get { return _instance; }
		set { _instance = value; }
	}

	/// <summary>
	/// The queue head being sent; it is only peeked, so it stays queued until a response removes
	/// it.
	/// </summary>
	private KeyValuePair<string, CalvenoAnalyticsPacket> _currentPacket;
	private string _analyticsFile = string.Empty;

	private Queue<KeyValuePair<string, CalvenoAnalyticsPacket>> _packets = new Queue<KeyValuePair<string, CalvenoAnalyticsPacket>>();

	//No need to send more than one event at a time.
	private bool _sending;

	//The event in flight was written to the file before its response arrived.
	private bool _skipStoredHead;

	/// <summary>
	/// Stays zero until the first background, so the first OnForeground skips the session-gap
	/// check.
	/// </summary>
	private int _endSessionTs;

	private float _lastDispatchTime;

	void Start()
	{
		_instance = this;
		ApplicationPauseManager.Instance.Register(this);

		//Make filepath
		_analyticsFile = UnityEngine.Application.persistentDataPath + "/anal.txt";
		
		Init();
	}

	public void Init()
	{
		LoadPending();
	}

	public void Update()
	{
		// For example, a last dispatch at 5.0 and now 15.1 gives 10.1 > 10, so a dispatch runs and
		// the clock restarts at 15.1.
		if(Time.realtimeSinceStartup - _lastDispatchTime > DispatchDelay)
		{
			Dispatch();
			_lastDispatchTime = Time.realtimeSinceStartup;
		}
	}

	private void Dispatch()
	{
		if(!_sending)
		{
			SendNextEvent();
		}
	}

	public void SendEvent(string tracker, Dictionary<string, object> dic, bool isFunnel = false)
	{
		SimpleJSON.JSONClass obj = new SimpleJSON.JSONClass();
		// Every value becomes a JSON string and null becomes empty, so numbers are sent as
		// strings.
		foreach(KeyValuePair<string,object> kv in dic)
			obj[kv.Key] = kv.Value != null ? kv.Value.ToString() : string.Empty;
		
		// The common values go in first, so the uuid and os set next overwrite any keys of the
		// same name.
		ConnectionManager.Instance.SetCommonValues(obj);
		obj["uuid"] = ConnectionManager.DeviceIdentifier;
		obj["os"] = WWW.EscapeURL(SystemInfo.operatingSystem);
		
		CalvenoAnalyticsPacket calvenoPacket;
		calvenoPacket.isFunnel = isFunnel;
		calvenoPacket.packet = obj.ToString();

		KeyValuePair<string, CalvenoAnalyticsPacket> evt = new KeyValuePair<string, CalvenoAnalyticsPacket>(tracker, calvenoPacket);
		_packets.Enqueue(evt);
	}

	private void SendNextEvent()
	{
		if(ConnectionManager.Instance == null)
			return;
		if(_packets.Count > 0)
		{
			_sending = true;
			// Peek rather than Dequeue, so a failed send leaves the event in place for the retry.
			_currentPacket = _packets.Peek();
			
			bool needsRequest = ConnectionManager.Instance.SendEvent(_currentPacket.Key, _currentPacket.Value, ParseResponse, ParseError);
			// When no request is needed, the event counts as sent at once and the chain continues
			// synchronously.
			if (!needsRequest)
				ParseResponse(string.Empty);
		}
		else
		{
			_sending = false;
		}
	}
	
	private void ParseResponse(string response)
	{
		// The dequeue sits in try/finally so the chain to the next event continues even if
		// removing the head throws.
		try
		{
			//Remove the last event sent
			if(_packets.Count == 0)
				_skipStoredHead = true;
			else
				_packets.Dequeue();
		}
		catch(System.Exception)
		{

		}
		finally
		{
			//Send the next event 
			SendNextEvent();
		}
	}
	
	private void ParseError(string message)
	{
		// Nothing is dequeued, so the next Update tick resends the same head.
		_sending = false;
	}

	public void StorePending()
	{
		// An empty queue returns early and leaves any existing file as it is.
		if(_packets.Count == 0)
			return;

		// The file is overwritten with the whole queue in order, one "isFunnel|tracker|packet"
		// line per event, and the queue is then emptied.
		StreamWriter sw = new StreamWriter(_analyticsFile);
		
		foreach(KeyValuePair<string, CalvenoAnalyticsPacket> packets in _packets)
		{
			sw.WriteLine(packets.Value.isFunnel + "|" + packets.Key + "|" + packets.Value.packet);
		}
		
		sw.Close();
		
		_packets.Clear();
	}

	private void LoadPending()
	{
		// The queue is rebuilt from the file alone, so it is cleared first.
		_packets.Clear();
		if(File.Exists(_analyticsFile))
		{
			StreamReader sr = new StreamReader(_analyticsFile);
			while(sr.Peek() >= 0)
			{
				string line = sr.ReadLine();
				// When set, the first stored line is the event that was in flight at StorePending
				// and has since been acknowledged, so it is skipped once.
				if(_skipStoredHead)
				{
					_skipStoredHead = false;
					continue;
				}
				// A limit of 3 keeps any '|' inside the JSON in the third part, for example
				// "True|login|{..}" gives "True", "login" and "{..}".
				string[] splitted = line.Split(new char[] { '|' }, 3);
				KeyValuePair<string, CalvenoAnalyticsPacket> evt;
				bool funnel;
				if(splitted.Length == 3 && bool.TryParse(splitted[0], out funnel)){
					CalvenoAnalyticsPacket calvenoPacket;
					calvenoPacket.isFunnel = funnel;
					calvenoPacket.packet = splitted[2];
					evt = new KeyValuePair<string, CalvenoAnalyticsPacket>(splitted[1], calvenoPacket);
				}
				else{
					// A line without a boolean prefix is read as "tracker|packet" with isFunnel
					// false.
					splitted = line.Split(new char[] { '|' }, 2);
					CalvenoAnalyticsPacket calvenoPacket;
					calvenoPacket.isFunnel = false;
					calvenoPacket.packet = splitted[1];
					evt = new KeyValuePair<string, CalvenoAnalyticsPacket>(splitted[0], calvenoPacket);
				}
				_packets.Enqueue(evt);

			}
			sr.Close();
			// The file is deleted after reading so the same events are not loaded twice.
			File.Delete(_analyticsFile);
		}
	}

	public void OnBackground()
	{
		// Recorded for the gap check in OnForeground.
		_endSessionTs = Utils.GetTimestamp();
		StorePending();
	}

	public void OnForeground()
	{
		// Every return to the foreground gets a new session id and start time.
		ConnectionManager.ConstantRandomSessionId = Utils.GenerateRandomSessionId();
		ConnectionManager.sessionStart = Utils.GetTimestamp();
		
		if(_endSessionTs != 0)
		{
			if(UnityEngine.SceneManagement.SceneManager.GetActiveScene().name != "LoginScene")
			{
				int now = Utils.GetTimestamp();
				// A gap of more than 600 GetTimestamp units, outside LoginScene, is reported as a
				// new session.
				if(now - _endSessionTs > 600)
					AnalyticsManager.Instance.SessionStart(ConnectionManager.ConstantRandomSessionId, ConnectionManager.sessionStart, true);
			}
		}
		
		// Reloads the events that OnBackground stored.
		LoadPending();
	}
}
