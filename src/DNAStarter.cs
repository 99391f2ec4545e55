/*
 * Starts the DeltaDNA analytics SDK on Awake with the environment key and the collect and engage
 * endpoints, first turning off the automatic game-started event and setting the client version
 * from Constants.Release.
 */
using UnityEngine;
using DeltaDNA;

public class DNAStarter : MonoBehaviour
{
	public const string ENVIRONMENT_KEY = "YOUR_ENVIRONMENT_KEY";
	
	public const string COLLECT_URL    = "http://collect.analytics.example/collect/api";
	public const string ENGAGE_URL     = "http://engage.analytics.example";
	
	/**
	 * Initialise the DDNA singleton
	 */
	void Awake()
	{
		Singleton<DDNA>.Instance.Settings.OnInitSendGameStartedEvent = false;

		Singleton<DDNA>.Instance.ClientVersion = Constants.Release;

		Singleton<DDNA>.Instance.StartSDK(
			ENVIRONMENT_KEY,
			COLLECT_URL,
			ENGAGE_URL
			);
		Debug.Log("DNA Initialized");
	}
}
