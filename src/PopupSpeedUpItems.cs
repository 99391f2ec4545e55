/*
 * A speed-up picker shown while a timer runs. Init copies the player's speed-up counts and fills
 * the item slots. UseSpeedUp records each choice in the static SPEED_UPS_USED and moves the end
 * timestamp earlier, and the player's stock is only consumed in Close. Update counts down and
 * closes the popup itself once the time is up or falls within the free threshold.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class PopupSpeedUpItems : MonoBehaviour
{
    /// <summary>
    /// Counts of each speed-up type chosen in this session, keyed by type; Close consumes them from
    /// the player and then clears them.
    /// </summary>
    public static ObmelorDictionary<int, int> SPEED_UPS_USED;

    public SpeedUpUIItem[] items;
    public Text lblWhatSpeedup;
    public Slider progressBar;
    public Text lblProgress;
    private int ts;
    private int totalTime;
    private System.Action callback;
    private System.Action unConditinalCallback;
    private bool anySpeedUpUsed;
    private bool callUncodintialnalCallback = true;

    /// <summary>
    /// Speed-up types that Refresh skips entirely.
    /// </summary>
    public List<int> usedInActive;

    /// <summary>
    /// Working copy of the player's speed-up counts, filled in Init.
    /// </summary>
    public ObmelorDictionary<int,int> currentQuantity;

    public void Init(SpeedUpType type, System.Action callback, int ts, int totalTime, System.Action unConditinalCallback)
    {
        currentQuantity = new ObmelorDictionary<int, int>();        
        usedInActive = new List<int>();       

        ResetSpeedUpsUsed();
        anySpeedUpUsed = false;
        callUncodintialnalCallback = true;

        foreach (KeyValuePair<int, int> pair in PlayerManager.Instance.player.speedUps)
            currentQuantity.Add(pair.Key, pair.Value);

        Refresh();

        this.ts = ts;
        this.totalTime = totalTime;
        this.callback = callback;
        this.unConditinalCallback = unConditinalCallback;
		lblWhatSpeedup.text = LocalizationManager.Instance.GetText("tid_" + type.ToString().ToLower() + "_finish_in");
	}

    /// <summary>
    /// Inactive speed-ups are skipped when the player owns none, or when they are the refreshed
    /// type and its working count is zero. Slots are indexed by order minus 1. For any type other
    /// than the refreshed one, a slot showing an inactive entry with stock left is not overwritten.
    /// </summary>
    public void Refresh(int type = 0)
    {
        foreach (KeyValuePair<int, SpeedUp> pair in GameDataManager.Instance.speedUps)
        {
            SpeedUp aSpeedUp = pair.Value;

            if (!aSpeedUp.active && (PlayerManager.Instance.player.speedUps[pair.Key] == 0 || (pair.Key == type && currentQuantity[pair.Key] == 0)))
                continue;
 
            bool used = false;
            foreach (int index in usedInActive)
            {
                if (index == pair.Key)
                {
                    used = true;
                    break;
                }
            }
            if (used)
                continue;

            if (pair.Key == type && currentQuantity[pair.Key] > 0)
            {
                items[aSpeedUp.order - 1].Init(this, aSpeedUp.order, pair.Key, currentQuantity[pair.Key], aSpeedUp.active);
            }
            else
            {
                if (!items[aSpeedUp.order - 1].active)
                {
                    if (items[aSpeedUp.order - 1].quantity > 0)
                        continue;
                }

                items[aSpeedUp.order - 1].Init(this, aSpeedUp.order, pair.Key, currentQuantity[pair.Key], aSpeedUp.active);
            }
        }
    }

    /// <summary>
    /// Keys run from 1 to the number of speed-up definitions, each starting at 0.
    /// </summary>
    private void ResetSpeedUpsUsed()
    {
        SPEED_UPS_USED = new ObmelorDictionary<int, int>();
        for (int i = 1; i <= GameDataManager.Instance.speedUps.Count; i++)
        {
            SPEED_UPS_USED.Add(i, 0);
        }
    }

    /// <summary>
    /// Each minute of the item's time moves ts 60 seconds earlier; a 15-minute item takes 900
    /// seconds off.
    /// </summary>
    public void UseSpeedUp(int type)
    {
        anySpeedUpUsed = true;            
        SPEED_UPS_USED[type]++;
        ts -= GameDataManager.Instance.speedUps[type].time*60;
    }

    /// <summary>
    /// The conditional callback fires only if something was used. The unconditional one is cleared
    /// after its first call, unless Update has already disabled it to hand it to an alert. Recorded
    /// uses are then consumed from the player one at a time.
    /// </summary>
    public void Close()
    {            
		if (callback != null && anySpeedUpUsed)
			callback();

        if (callUncodintialnalCallback && unConditinalCallback != null)
        {
            unConditinalCallback();
            unConditinalCallback = null;
        }
        foreach(KeyValuePair<int,int> use in SPEED_UPS_USED)
        {
            for(int i= 0 ; i < use.Value; i++)
            {
                PlayerManager.Instance.player.UseSpeedUp(use.Key);
            }
        }

        ResetSpeedUpsUsed();

		PopupManager.Instance.ClosePopup(GetComponent<RectTransform>(), true, false, true);
	}
	
	// Update is called once per frame
	void Update ()
	{
		// Remaining minutes are rounded up, so 61 seconds counts as 2. Once that is within the
		// free-speed-up global, the popup closes without the unconditional callback and passes it
		// to the alert instead.
		int timeLeft = ts - Utils.GetTimestamp();
		if (timeLeft > 0)
        {
            if (Mathf.CeilToInt(timeLeft / 60f) <= GameDataManager.Instance.GetGlobal(GLOBAL.SPEEDUP_FREE).AsInt)
            {
                callUncodintialnalCallback = false;
                Close();
                PopupManager.Instance.ShowAlertPopup(LocalizationManager.Instance.GetText("tid_speedup_now_free"), LocalizationManager.Instance.GetText("tid_speedup_now_free_desc"), unConditinalCallback, true, false);
            }
            lblProgress.text = Utils.SecondsToTimer(timeLeft);
            progressBar.maxValue = 1.12f;
            // The bar runs from 0 to 1.12, and 300 seconds left of 600 gives 1.12 - 0.5 = 0.62.
            progressBar.value = 1.12f - ((float) timeLeft / (float) totalTime);
        }
		else
        {
			lblProgress.text = Utils.SecondsToTimer(0);
            progressBar.maxValue = 1.12f;
            progressBar.value = 1.12f;
            callUncodintialnalCallback = false;
			Close();
            PopupManager.Instance.ShowAlertPopup(LocalizationManager.Instance.GetText("tid_speedup_complete"), LocalizationManager.Instance.GetText("tid_speedup_complete_desc"), unConditinalCallback, true, false);
        }
    }

    /// <summary>
    /// Type 1 never counts. Any other type counts when the time left is under half its duration:
    /// 1200 seconds left against a 60-minute item gives 0.33, so it returns true.
    /// </summary>
    public bool CheckIfIsBetterChoice(int type)
    {
        if (type == 1)
            return false;

        int timeLeft = ts - Utils.GetTimestamp();
        int duration = GameDataManager.Instance.speedUps[type].time * 60;
        if (((float)timeLeft / (float)duration) < 0.5f)
            return true;
        return false;
    }
}
