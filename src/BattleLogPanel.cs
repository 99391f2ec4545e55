/*
 * Fetches the player's PvP battle log from the game service and shows it as a scrollable list of
 * slots. Init resets the view and starts the GetBattleLog coroutine, which requests the log. On a
 * "success" status, GetBattleLog hands the parsed response to FillData to rebuild the slots. A
 * connection or parse failure goes to HandleError, whose popup choice either restarts Init or
 * stops the request through ClosePressed. The attack and defense toggles filter which slots are
 * visible, both when slots are built and on ToggleChanged.
 */
using System.Collections;
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;
using UnityEngine.UI;

public class BattleLogPanel : MonoBehaviour {
	public Transform root;
	public Text lblWaiting;
	public Transform loaded;
	public GameObject BattleLogSlotPrefab;

	/// <summary>
	/// True only while GetBattleLog is between starting its request and finishing; ClosePressed
	/// checks it before stopping the stored coroutine.
	/// </summary>
	bool loading;
	Coroutine coroutine;
	
	public Toggle toggleAttack;
	public Toggle toggleDefense;
	public ScrollRect scrollRect;
	public List<BattleLogSlot> slots;

	public BattleReportPanel reportPanel;
	
	private void OnDestroy() {
		root = null;
		lblWaiting = null;
		loaded = null;
		BattleLogSlotPrefab = null;
		coroutine = null;
		
		toggleAttack = null;
		toggleDefense = null;
		scrollRect = null;

		reportPanel = null;
		CleanUpUtils.CleanUp(ref slots);
	}

	public void Init()
	{
		loaded.gameObject.SetActive(false);
		lblWaiting.gameObject.SetActive(true);
		// Sets the loaded container's bottom and top edges 10 units inside its parent, keeping the
		// horizontal offsets as they were.
		loaded.GetComponent<RectTransform>().offsetMin = new Vector2(loaded.GetComponent<RectTransform>().offsetMin.x, 10);
		loaded.GetComponent<RectTransform>().offsetMax = new Vector2(loaded.GetComponent<RectTransform>().offsetMax.x, -10);
		coroutine = StartCoroutine (GetBattleLog ());

		reportPanel.gameObject.SetActive(false);
	}

	void FillData(JSONClass objResponse)
	{
		// Old slots are destroyed before rebuilding, so repeated loads do not stack rows.
		foreach (Transform child in root) {
			Destroy(child.gameObject);
		}

		slots = new List<BattleLogSlot>();
		for (int i = 0; i < objResponse ["data"].AsObject["log"].AsArray.Count; i++) {

			JSONClass t =  objResponse ["data"].AsObject["log"].AsArray[i].AsObject;

			// Entries where the current user is the attacker are skipped. i still counts skipped
			// entries, so the position passed to Init can have gaps: skipping entry 0 gives the
			// first slot position 2.
			if(t["attacker"].AsObject["id"].Value == ConnectionManager.userID)
				continue;

			int myTrophies = objResponse ["data"].AsObject["trophies"].AsInt;
			string ranking = objResponse["data"].AsObject["ranking"].Value;

			GameObject go = ObjectsInstantiator.LoadObject(BattleLogSlotPrefab);
			go.GetComponent<BattleLogSlot> ().Init (i+1, t, null, myTrophies, ranking);
			go.transform.SetParent(root);
			go.transform.localScale = Vector3.one;
			go.transform.localPosition = Vector3.zero;
			go.transform.localRotation = Quaternion.identity;

			BattleLogSlot slot = go.GetComponent<BattleLogSlot>();
			slots.Add(slot);
			// A slot is visible when its side matches an enabled toggle: attacks need toggleAttack
			// on and defenses need toggleDefense on; ToggleChanged applies the same rule later.
			slot.gameObject.SetActive( (toggleAttack.isOn && slot.attacker) || (toggleDefense.isOn && !slot.attacker) );
		}

		// Scrolls the rebuilt list back to the top.
		scrollRect.verticalNormalizedPosition = 1;
	}

	public IEnumerator GetBattleLog()
	{
		loading = true;
		lblWaiting.gameObject.SetActive(true);
		loaded.gameObject.SetActive(false);
		string url = "https://" + ConnectionManager.Instance.GetUrl( ConnectionManager.SERVICE.GAME) + "/pvp/log?" + ConnectionManager.Instance.GetCommonParams();
		WWW w = new WWW (url);
		yield return w;
		
		if (!string.IsNullOrEmpty (w.error)) {
			HandleError("battlelog_error_connecting");
		} else {
			JSONClass objResponse = JSON.Parse (w.text).AsObject;
			// Casting to object compares the reference itself, so any overloaded equality on the
			// JSON type is not used for the null check.
			if ( (object)objResponse != null && objResponse ["status"].Value == "success") {
				FillData(objResponse);
				loaded.gameObject.SetActive(true);
				lblWaiting.gameObject.SetActive(false);
			} else {
				HandleError("battlelog_parsing_data");
			}
		}
		loading = false;
	}

	public void HandleError(string error)
	{
		string title = LocalizationManager.Instance.GetText("tid_battle_log_error_searching_title");
		string desc = LocalizationManager.Instance.GetText("tid_battle_log_error_searching_desc");
		string c1 = LocalizationManager.Instance.GetText("tid_battle_log_error_searching_c1");
		string c2 = LocalizationManager.Instance.GetText("tid_battle_log_error_searching_c2");
		// The user's choice comes back to ErrorHandled; the same localized texts are shown
		// whatever error key was passed.
		PopupManager.Instance.ShowPopupChoice(title, desc, c1, c2,ErrorHandled);
	}

	public void ErrorHandled(bool res)
	{
		// True restarts the whole load through Init; false stops any request still running.
		if (res) {
			Init();
		}
		else{
			ClosePressed();
		}
	}

	public void ClosePressed()
	{
		if (loading) {
			// Stopping the coroutine ends the request before FillData can run, so loading is reset
			// here because the coroutine's own reset is never reached.
			StopCoroutine (coroutine);
			loading = false;
		}
	}

	public void ToggleChanged()
	{
		foreach (BattleLogSlot slot in slots) {
			slot.gameObject.SetActive( (toggleAttack.isOn && slot.attacker) || (toggleDefense.isOn && !slot.attacker) );
		}
	}

	public void ShowBattleReport(JSONClass data)
	{
		Debug.Log (data);

		// The key joins attacker id, defender id and the battle's s value with underscores; for
		// example, 12, 34 and 5 give "12_34_5". It must match the key
		// BattleLogSlot.BattleReportPressed stores under.
		string k = string.Format(
			"{0}_{1}_{2}", 
			data["attacker"].AsObject["id"].Value,
			data["defender"].AsObject["id"].Value,
			data["data"].AsObject["s"].AsInt
		);

		// Only a result already cached on the player opens the report; otherwise a no-data alert
		// is shown.
		if (PlayerManager.Instance.player.battleResults.ContainsKey (k)) {
			PVPResultData pvprs = PlayerManager.Instance.player.battleResults[k];
			reportPanel.gameObject.SetActive(true);
			reportPanel.Init(pvprs);
		}
		else{
			PopupManager.Instance.ShowAlertPopup(LocalizationManager.Instance.GetText("tid_battle_report_no_data_title"), LocalizationManager.Instance.GetText("tid_battle_report_no_data_desc"), null, true, false);
		}
	}

	public void ReportClosePressed()
	{
		reportPanel.gameObject.SetActive(false);
	}

	
}
