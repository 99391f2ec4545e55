/*
 * Shows an alliance gift as a closed chest, then its contents, and grants them on collect. Init
 * turns the JSON into lists of titan parts and artifacts and fills the slot arrays. OpenPressed
 * swaps the chest panel for the items panel. CollectPressed adds everything to the player, saves,
 * tells the server which gift hash and piece ids were claimed, and appends the hash to a list in
 * PlayerPrefs before closing. Init must run first because it creates the lists and sets the hash.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using SimpleJSON;

public class PopupGiftsClaim : MonoBehaviour 
{
	public GameObject chestPanel;
	public GameObject itemsPanel;
	public AllianceCentralPiecesSlot[] pieces;
	public AllianceCentralArtifactSlot[] artifacts;
	public Text lblTitanium;
	public Text lblUranium;

	private List<PlayerTitanPart> partsClaimed;
	/// <summary>
	/// Uids are captured in Init, before CollectPressed may reassign a part's uid, so the server
	/// receives the ids as they came in the gift.
	/// </summary>
	private List<string> piecesIds;
	private List<Artifact> artifctsClaimed;

	/// <summary>
	/// Titanium and uranium amounts, assigned only when Init gets a non-null resourcesJson.
	/// </summary>
	private int t;
	private int u;

	private string hash;

	public void Init(JSONArray piecesJson, JSONClass artifactsJson, JSONClass resourcesJson, string aHash)
	{
		hash = aHash;
		partsClaimed = new List<PlayerTitanPart>();
		artifctsClaimed = new List<Artifact> ();
		piecesIds = new List<string>();

		chestPanel.SetActive(true);
		itemsPanel.SetActive(false);

		if(pieces != null)
		{
			int i=0;
			// Parts fill the pieces slots in JSON order, one slot per part.
			foreach (JSONNode titanPart in piecesJson)
			{
				PlayerTitanPart PTP = new PlayerTitanPart(titanPart.AsObject);
				pieces[i].gameObject.SetActive(true);
				pieces[i].card.gameObject.SetActive(true);
				pieces[i].card.Init(PTP, null, false, 0.3f, 0.0f);
				i++;
				
				partsClaimed.Add(PTP);
				piecesIds.Add(PTP.uid);
			}
		}

		if(artifactsJson != null)
		{
			int j=0;
			// The text of each key before its first '_' is uppercased and parsed as an
			// ArtifactRarity, and the value is a count. For example, key "x_2" with value 3 parses
			// "X" and fills three slots.
			foreach (KeyValuePair<string, JSONNode> item in artifactsJson)
			{
				int amt = item.Value.AsInt;
				var rarityS = item.Key.Split(new char[]{ '_'});
				Artifact art = new Artifact((ArtifactRarity)System.Enum.Parse(typeof(ArtifactRarity), rarityS[0].ToUpper()));
				// The same Artifact object is added amt times, and each copy takes the next slot
				// j, which runs on across keys.
				for (int i=0; i<amt;i++)
				{
					this.artifacts[j].gameObject.SetActive(true);
					this.artifacts[j].icon.sprite = SharedImagesManagerEx.Instance.GetArtifactIcon(art.name);
					artifctsClaimed.Add(art);
					j++;
				}
			}
		}

		if(resourcesJson != null)
		{
			t = resourcesJson["t"].AsInt;
			u = resourcesJson["u"].AsInt;
			this.lblTitanium.text = t.ToString();
			this.lblUranium.text = u.ToString();
		}else
		{
			this.lblTitanium.text = "0";
			this.lblUranium.text = "0";
		}
	}

	public void Close()
	{
		PopupManager.Instance.ClosePopup(this.gameObject.GetComponent<RectTransform>());
	}

	/**
	 * Cuando esta la cajita cerrada muestra los items que tiene
	 */
	public void OpenPressed()
	{
		chestPanel.SetActive(false);
		itemsPanel.SetActive(true);
	}

	/**
	 * Le da al jugador los recursos de la caja y sus items
	 */
	public void CollectPressed()
	{
		foreach (PlayerTitanPart PTP in partsClaimed) //me fijo si hay alguno que tenga el mismo id que alguno que ya tenia
		{
			// When the player already owns a part with this uid, the part gets a new id from
			// GetNextPieceID before it is added. The ref flag from AddTitanPart is ignored.
			if(PlayerManager.Instance.player.GetTitanParts().ContainsKey(PTP.uid))
			{
				PTP.uid = PlayerManager.Instance.player.GetNextPieceID(); //generate new id in case pieces from alliance were already collected previously
			}
			bool dummy = false;
			PlayerManager.Instance.player.AddTitanPart(PTP, ref dummy);
		}

		foreach(Artifact art in artifctsClaimed)
		{
			PlayerManager.Instance.player.AddArtifact(art);
		}

		PlayerManager.Instance.player.AddResources(t, u, 0, false, "message", "alliance", false);
		PlayerManager.Instance.player.SaveData();
		MegaManager.Instance.UpdateTopBar();

		//send request telling the server the player is claiming a gift
		#region claim gift to db
		CommandManager.Instance.SendClaimGiftAlliance(hash, piecesIds);
		#endregion

		#region guardar claimidico en player prefs
		// Claimed hashes are stored as a JSON array string under "MessagesClaimed". The hash is
		// appended to the array, or a new array is created on the first claim.
		if(PlayerPrefs.HasKey("MessagesClaimed")) //if contains key
		{
			//get list of hashes
			JSONArray messagesClaimed = JSON.Parse(PlayerPrefs.GetString("MessagesClaimed")).AsArray;
			messagesClaimed.Add(new JSONData(hash));

			PlayerPrefs.SetString("MessagesClaimed", messagesClaimed.ToString());
		}
		else
		{
			JSONArray messagesClaimed = new JSONArray();
			messagesClaimed.Add(new JSONData(hash));
			PlayerPrefs.SetString("MessagesClaimed", messagesClaimed.ToString());
		}
		// The messages controller is re-initialized after the hash is recorded.
		ChatManager.Instance.messagesController.Init();
		#endregion
		this.Close();
	}
}
