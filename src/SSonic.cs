/*
 * Hooks logging handlers onto the Supersonic rewarded-video events, then in Start validates the
 * integration, starts the agent and registers with ApplicationPauseManager so that app pause and
 * resume reach the agent through OnBackground and OnForeground. Init sets up rewarded video once,
 * using appKey and ConnectionManager.userID. ShowVideo asks the agent whether a video is ready and
 * shows it only then. Every event handler here only writes a log line, so rewards, closes and
 * failures change no game state in this class.
 */
using UnityEngine;

public class SSonic : MonoBehaviour, IForegroundController
{
	/// <summary>
	/// Assigned in Awake with no check for an existing instance, so the most recently awakened
	/// component replaces any earlier one; it is null until some Awake has run.
	/// </summary>
	private static SSonic   _instance;
	/// <summary>
	/// Keeps initRewardedVideo to at most one call per component instance.
	/// </summary>
	private bool initialized;

    private string appKey = "YOUR_APP_KEY";   // Application Key

	void RewardedVideoInitSuccessEvent()
	{
		Debug.LogFormat("<color=magenta>RewardedVideoInitSuccessEvent</color>");
	}
	
	void RewardedVideoInitFailEvent(SupersonicError error)
	{
		Debug.LogFormat("<color=magenta>RewardedVideoInitFailEvent: {0} {1} {2}</color>",
			error.getCode(), error.getDescription(),error.getErrorCode());
	}
	
	void VideoShowFail(SupersonicError error)
	{
		Debug.LogFormat("<color=magenta>RewardedVideoInitFailEvent: {0} {1} {2}</color>",
			error.getCode(), error.getDescription(),error.getErrorCode());
	}
	
	// Invoked when the RewardedVideo ad view has opened.
	void RewardedVideoAdOpenedEvent()
	{
		Debug.LogFormat("<color=magenta>RewardedVideoAdOpenedEvent</color>");
	}
	
	// Invoked when the user is about to return to the application after closing the RewardedVideo ad.
	void RewardedVideoAdClosedEvent()
	{
		Debug.LogFormat("<color=magenta>RewardedVideoAdClosedEvent</color>");
	}

	// Invoked when there is a change in the ad availability status.
	//@param - available - value will change to true when rewarded videos are available. 
	//You can then show the video by calling showRewardedVideo().
	// Value will change to false when no videos are available.
	void VideoAvailabilityChangedEvent(bool available) 
	{
		Debug.LogFormat("<color=magenta>VideoAvailabilityChangedEvent {0}</color>",available);
	}

	void VideoStartEvent()
	{
		Debug.LogFormat("<color=magenta>VideoStartEvent</color>");
	}
	void VideoEndEvent()
	{
		Debug.LogFormat("<color=magenta>VideoEndEvent</color>");
	}

	// Invoked when the user completed the video and should be rewarded.
	void RewardedVideoAdRewardedEvent (SupersonicPlacement placement)
	{
		Debug.LogFormat("<color=magenta>RewardedVideoAdRewardedEvent</color>");
	}

	public static SSonic Instance 
   {
        get
        {
            return _instance;
        }
    }


	/// <summary>
	/// Runs before any Start, so other scripts can read Instance in their own Start.
	/// </summary>
	void  Awake (){
		_instance = this;
	}


    // Use this for initialization
    void Start()
    {
        Debug.LogFormat("<color=magenta>Start</color>");

		// Handlers are attached before the agent is started so that events raised during startup
		// are already logged.
		SupersonicEvents.onRewardedVideoInitSuccessEvent += RewardedVideoInitSuccessEvent;
		SupersonicEvents.onRewardedVideoInitFailEvent += RewardedVideoInitFailEvent;	
		SupersonicEvents.onRewardedVideoAdOpenedEvent += RewardedVideoAdOpenedEvent;
		SupersonicEvents.onRewardedVideoAdRewardedEvent += RewardedVideoAdRewardedEvent;
		SupersonicEvents.onRewardedVideoAdClosedEvent += RewardedVideoAdClosedEvent;
		SupersonicEvents.onVideoAvailabilityChangedEvent += VideoAvailabilityChangedEvent;
		SupersonicEvents.onVideoStartEvent += VideoStartEvent;
		SupersonicEvents.onVideoEndEvent += VideoEndEvent;
		SupersonicEvents.onRewardedVideoShowFailEvent += VideoShowFail;

        Supersonic.Agent.validateIntegration();
        Supersonic.Agent.start();
		// From here on, OnForeground and OnBackground are driven by the pause manager, which is
		// expected to call them as the app gains or loses focus.
		ApplicationPauseManager.Instance.Register(this);
    }

	public void OnForeground ()
	{
		Supersonic.Agent.onResume();
	}

	public void OnBackground ()
	{
		Supersonic.Agent.onPause ();
	}

	public void Init ()
	{
		// Repeat calls return early; the flag is set only after initRewardedVideo returns, so an
		// exception there leaves Init retryable.
		if (initialized)
			return;
		
		Supersonic.Agent.initRewardedVideo(appKey, ConnectionManager.userID);
		initialized = true;
	}

	public void ShowVideo()
	{
		Supersonic.Agent.validateIntegration();
		Debug.LogFormat("<color=magenta>ShowVideo</color>");
		// When no video is ready, nothing is shown and no event fires; only the log records the
		// attempt.
		bool available = Supersonic.Agent.isRewardedVideoAvailable();
		Debug.LogFormat("<color=magenta>available {0}</color>", available);
		if(available)
		{
			Debug.LogFormat("<color=magenta>ShowVideo inside</color>");
			Supersonic.Agent.showRewardedVideo();
		}
	}
}
