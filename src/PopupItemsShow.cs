/*
 * Fills one popup either with a battle report or with a gift or reward list, and lets the player
 * collect the gift or reward. Init first hides every section and the collect button. It then
 * branches: a non-null PVPResultData goes to ProcessLog, otherwise ProcessRewardOrGift runs. That
 * path stores the pieces, artifacts, pilots, resource amounts and hash in fields that
 * CollectPressed reads later, so collecting depends on that path having run first. Both paths fill
 * fixed arrays of slot objects, one slot per item, and hide the rest; UpdateContentSize then
 * shifts the layout by the number of visible sections.
 */
#pragma warning disable 0219

using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using SimpleJSON;

public class PopupItemsShow : MonoBehaviour
{
	public Text lblTitle;
	public VerticalLayoutGroup content;

	public GameObject battleLogContent;
	public GameObject piecesContent;
	public GameObject artifactsContent;
	public GameObject pilotsContent;
	public GameObject resourcesContent;

	public GameObject[] titans;
	public GameObject[] pieces;
	public GameObject[] artifacts;
	public GameObject[] pilots;
	public GameObject[] resources;

	public Text lblPower;
	public Text lblUranium;
	public Text lblTitanium;
	public Text lblCredits;

	public Button btnCollect;

	private List<PlayerTitanPart> partsClaimed;
    private List<string> piecesIds;
    
	private List<Artifact> artifctsClaimed;
	private List<KeyValuePair<string,int>> pilotsClaimed;
	/// <summary>
	/// Resource amounts from the reward array: u is index 0, t index 1 and c index 2. AddResources
	/// later takes them in the order t, u, c.
	/// </summary>
	private int t, u, c;

	private string hash;


	public void Init(PVPResultData data, RewardType rewardType, List<PlayerTitanPart> pieces, List<Artifact> artifacts, List<KeyValuePair<string,int>> pilots, int[] resources, string hash, bool claimed)
	{
		battleLogContent.SetActive (false);
		piecesContent.SetActive (false);
		artifactsContent.SetActive (false);
		pilotsContent.SetActive (false);
		resourcesContent.SetActive (false);
		btnCollect.gameObject.SetActive (false);
		// Interactability comes from claimed here, but the button only becomes visible in the
		// reward or gift path; ProcessLog keeps it hidden.
		btnCollect.interactable = !claimed;

		if (data != null)
		{
			lblTitle.text = LocalizationManager.Instance.GetText("tid_battle_report_title");
			ProcessLog(data);
		}
		else
		{
			// Reward types other than GIFT and REWARD leave the title text as it was.
			switch (rewardType) {
			case RewardType.GIFT:
				lblTitle.text = LocalizationManager.Instance.GetText("tid_popup_gifts");
				break;
			case RewardType.REWARD:
				lblTitle.text = LocalizationManager.Instance.GetText("tid_popup_reward");
				break;
			}

			ProcessRewardOrGift (rewardType, pieces, artifacts, pilots, resources, hash);
		}

		UpdateContentSize ();
	}

	private void ProcessRewardOrGift(RewardType rewardType, List<PlayerTitanPart> pieces, List<Artifact> artifacts, List<KeyValuePair<string,int>> pilots, int[] resources, string hash)
	{
		btnCollect.gameObject.SetActive (true);
		battleLogContent.SetActive (false);

		// resources needs at least three entries, and any positive amount among them shows the
		// resources section.
		resourcesContent.SetActive (resources [0] > 0 || resources [1] > 0 || resources [2] > 0);
		artifactsContent.SetActive (artifacts.Count != 0);
		piecesContent.SetActive (pieces.Count != 0);
		pilotsContent.SetActive (pilots.Count > 0);

		partsClaimed = pieces;
		artifctsClaimed = artifacts;
		pilotsClaimed = pilots;
		this.hash = hash;

		u = resources [0];
		t = resources [1];
		c = resources [2];

		this.resources [0].SetActive (u > 0);
		this.resources [1].SetActive (t > 0);
		this.resources [2].SetActive (c > 0);

        
        // Gives each piece a uid not already taken by an earlier piece in this list. When a uid
        // repeats, GetNextPieceID receives the uids collected so far. The inner loop only reads
        // piecesIds, so changing ptp.uid inside it does not disturb the enumeration. Example: uids
        // A, A, B keep the first A, replace the second, and keep B.
        piecesIds = new List<string>();
        foreach (PlayerTitanPart ptp in partsClaimed)
        {
           foreach ( string id in piecesIds)
            {
                if (id == ptp.uid)
                {
                    ptp.uid = PlayerManager.Instance.player.GetNextPieceID(piecesIds);
                }
            }
            piecesIds.Add(ptp.uid);
        }
        

		// Slots are filled up to this.pieces.Length. Pieces beyond the slot count are not shown,
		// but CollectPressed still adds them.
		for (int i = 0; i < this.pieces.Length; i++)
		{
			GameObject o = this.pieces [i];
			if (i < pieces.Count)
			{
				o.gameObject.SetActive (true);
				o.transform.GetChild (0).GetComponent<FullCardPiece> ().Init (pieces [i], null, false, false, 0.3f, 0f);
			}
			else
			{
				o.gameObject.SetActive (false);
			}
		}

		for (int i = 0; i < this.artifacts.Length; i++)
		{
			GameObject o = this.artifacts [i];
			if (i < artifacts.Count)
			{
				o.gameObject.SetActive (true);
				o.transform.GetChild (0).GetComponent<FullCardArtifact> ().Init (artifacts [i], false, false, 0.3f, 0f);
			}
			else
			{
				o.gameObject.SetActive (false);
			}
		}

		for (int i = 0; i < this.pilots.Length; i++)
		{
			GameObject o = this.pilots [i];
			if (i < pilots.Count)
			{
				o.gameObject.SetActive (true);
				o.transform.GetChild (0).GetComponent<UIPilotCard> ().Init (pilots [i].Key, pilots [i].Value, false);
			}
			else
			{
				o.gameObject.SetActive (false);
			}
		}

		lblTitanium.text = Tools.GetFormatedNumberString(t);
		lblUranium.text = Tools.GetFormatedNumberString(u);
		lblCredits.text = Tools.GetFormatedNumberString(c);
	}

	private void UpdateContentSize()
	{
		// Each visible section counts 1 and resources counts 0.5. The total times -140 becomes the
		// top padding. Example: pieces and resources visible gives f = 1.5 and a top padding of
		// -210.
		float f = 0f;
		if (battleLogContent.activeSelf)
		{
			f += 1f;
		}

		if (piecesContent.activeSelf)
		{
			f += 1f;
		}

		if (artifactsContent.activeSelf)
		{
			f += 1f;
		}

		if (pilotsContent.activeSelf)
		{
			f += 1f;
		}

		if (resourcesContent.activeSelf)
		{
			f += 0.5f;
		}

		content.padding = new RectOffset(0, 0, Mathf.RoundToInt(-140*f),0);
	}

	private void ProcessLog(PVPResultData data)
	{
		btnCollect.gameObject.SetActive (false);
		battleLogContent.SetActive (true);

		// The pilots section stays hidden from Init in this path. The credits slot is always
		// hidden below, so only u and t decide whether resources show.
		resourcesContent.SetActive (data.u > 0 || data.t > 0);
		artifactsContent.SetActive (data.artifacts.Count != 0);
		piecesContent.SetActive (data.titanParts.Count != 0);

		for (int i = 0; i < artifacts.Length; i++)
		{
			GameObject o = artifacts [i];
			if (i < data.artifacts.Count)
			{
				o.gameObject.SetActive (true);
				o.transform.GetChild (0).GetComponent<FullCardArtifact> ().Init (data.artifacts [i], false, false, 0.3f, 0f);
			}
			else
			{
				o.gameObject.SetActive (false);
			}
		}

		for (int i = 0; i < pieces.Length; i++)
		{
			GameObject o = pieces [i];
			if (i < data.titanParts.Count)
			{
				o.gameObject.SetActive (true);
				o.transform.GetChild (0).GetComponent<FullCardPiece> ().Init (data.titanParts [i], null, false, false, 0.3f, 0f);
			}
			else
			{
				o.gameObject.SetActive (false);
			}
		}

		// Titan result slots are filled only for battle reports; the reward path never touches
		// them.
		for (int i = 0; i < titans.Length; i++)
		{
			GameObject o = titans [i];
			if (i < data.titanData.Count)
			{
				o.gameObject.SetActive (true);
				o.GetComponent<BattleResultTitan> ().Init (data.titanData [i]);
			}
			else
			{
				o.gameObject.SetActive (false);
			}
		}

		resources [0].SetActive (data.u > 0);
		resources [1].SetActive (data.t > 0);
		resources [2].SetActive (false);

		lblTitanium.text = Tools.GetFormatedNumberString(data.t);
		lblUranium.text = Tools.GetFormatedNumberString(data.u);
		lblPower.text = Tools.GetFormatedNumberString(data.total_power);
	}

	public void ClosePressed()
	{
		PopupManager.Instance.ClosePopup (GetComponent<RectTransform> (), true, false, true);
	}

	/// <summary>
	/// Pieces whose uid already exists among the player's titan parts get a new id before being
	/// added. The final uids are sent with the hash, so the ids sent match the ids stored locally.
	/// </summary>
	public void CollectPressed()
	{
        piecesIds = new List<string>();
        

        foreach (PlayerTitanPart ptp in partsClaimed)
        {
            if (PlayerManager.Instance.player.GetTitanParts().ContainsKey(ptp.uid))
            {
                ptp.uid = PlayerManager.Instance.player.GetNextPieceID();
            }
            piecesIds.Add(ptp.uid);
            bool addResult = false;
            PlayerManager.Instance.player.AddTitanPart(ptp, ref addResult);
        }

		foreach (Artifact a in artifctsClaimed)
		{
			PlayerManager.Instance.player.AddArtifact (a, 1);
		}
		foreach (KeyValuePair<string,int> kvp in pilotsClaimed)
		{
			PlayerManager.Instance.player.AddCards (kvp.Key, kvp.Value);
		}
		// Everything is added to the player before SaveData, and the top bar refreshes after the
		// save.
		PlayerManager.Instance.player.AddResources (t, u, c, false, "message", "alliance", false);
		PlayerManager.Instance.player.SaveData ();
		
		MegaManager.Instance.UpdateTopBar();
		
		CommandManager.Instance.SendClaimGiftAlliance (hash, piecesIds);

		// The hash is appended to a JSON array stored under MessagesClaimed; the array is created
		// when the key is absent.
		if (PlayerPrefs.HasKey ("MessagesClaimed"))
		{
			JSONArray a = JSON.Parse (PlayerPrefs.GetString ("MessagesClaimed")).AsArray;
			a.Add (new JSONData (hash));
			PlayerPrefs.SetString ("MessagesClaimed", a.ToString ());
		}
		else
		{
			JSONArray a = new JSONArray ();
			a.Add (new JSONData (hash));
			PlayerPrefs.SetString ("MessagesClaimed", a.ToString ());
		}
		// The messages list is rebuilt only after the hash is recorded, and the popup closes last.
		ChatManager.Instance.messagesController.Init (false);
		ClosePressed ();
	}
}
