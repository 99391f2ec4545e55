/*
 * Samples Unity Profiler memory figures at intervals and hands them, as string fields of a JSON
 * trace, to ConnectionManager for the server. A sample goes out on Start, again after
 * initialDelaySeconds, then every generalDelaySeconds from Update, and once more in OnDestroy.
 * CollectData must run before Send each time, because Send only formats the fields CollectData
 * last filled.
 */
using UnityEngine;

using Debug = UnityEngine.Debug;

public class MemoryLogger : MonoBehaviour
{
#region Constants

	const string TraceKey = "trace";

	const string MonoHeapSizeKey = "mhs";
	const string MonoUsedSizeKey = "mus";
	const string TotalAllocatedMemoryKey = "tam";
	const string TotalReservedMemoryKey = "trm";
	const string TotalUnusedMemoryKey = "tum";
	const string RuntimeMemoryKey = "rm";

#endregion

#region Fields

	uint _monoHeapSize;
	uint _monoUsedSize;

	uint _totalAllocatedMemory;
	uint _totalReservedMemory;
	uint _totalUnusedMemory;

	float _triggerDelay;
	float _lastTriggerTime;

	public float initialDelaySeconds = 0.2f;
	public float generalDelaySeconds = 30f;

	readonly SimpleJSON.JSONClass _data = new SimpleJSON.JSONClass();

	readonly SimpleJSON.JSONClass _paramsData = new SimpleJSON.JSONClass();

	readonly SimpleJSON.JSONClass _traceData = new SimpleJSON.JSONClass();

#endregion

#region Methods

	void Awake()
	{
		_triggerDelay = initialDelaySeconds;
		_lastTriggerTime = Time.time;

		// The params node is attached once here, so the writes Send makes to _paramsData later
		// show up through _data without rebuilding it.
		_data["params"] = _paramsData;
	}

	private void Start()
	{
		CollectData();
		Send();
	}

	void OnDestroy()
	{
		CollectData();
		Send();
	}

	void Update()
	{
		float realTime = Time.time;
		if(realTime - _lastTriggerTime >= _triggerDelay)
		{
			// After the first interval the delay switches for good, e.g. 0.2 s for the first send
			// and then 30 s between sends. Time.time is scaled time, so a timeScale of 0 stops the
			// sends.
			_triggerDelay = generalDelaySeconds;
			_lastTriggerTime = realTime;

			CollectData();
			Send();
		}
	}
	void CollectData()
	{
		_monoHeapSize = Profiler.GetMonoHeapSize();
		_monoUsedSize = Profiler.GetMonoUsedSize();
		
		_totalAllocatedMemory = Profiler.GetTotalAllocatedMemory();
		_totalReservedMemory = Profiler.GetTotalReservedMemory();
		_totalUnusedMemory = Profiler.GetTotalUnusedReservedMemory();
	}

	void Send()
	{
		_traceData[MonoHeapSizeKey] = _monoHeapSize.ToString();
		_traceData[MonoUsedSizeKey] = _monoUsedSize.ToString();

		_traceData[TotalAllocatedMemoryKey] = _totalAllocatedMemory.ToString();
		_traceData[TotalReservedMemoryKey] = _totalReservedMemory.ToString();
		_traceData[TotalUnusedMemoryKey] = _totalUnusedMemory.ToString();

		_traceData[RuntimeMemoryKey] = WKCrashRepoterMethods.iOSApplicationRuntimeMemory().ToString();

		_paramsData[TraceKey] = _traceData.ToString();
		
		// Without a ConnectionManager instance the figures are still built but not sent anywhere.
		if(ConnectionManager.Instance != null)
		{
			ConnectionManager.Instance.SendMemoryStats(_data, _paramsData);
		}

	}

#endregion

}
