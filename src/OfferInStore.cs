/*
 * Shows a time-limited starter-pack offer built from a JSON payload and grants its contents after
 * purchase. Init stores the offer, clears any earlier 3D titan, fills the pack display and passes
 * a store entry to the StoreManager on the same GameObject. Update counts down to the offer's end
 * and hides the panel once it passes. BuyPressed hands the purchase to StoreManager, and
 * GiveProducts then adds credits, speed-ups, a pilot card, forge packages and titan parts, reports
 * the new part uids and removes the offer. GiveProducts reads titanDataStored, which only
 * CreateStarterPackOffer sets, so Init has to run before any purchase.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using SimpleJSON;

public class OfferInStore : MonoBehaviour, IOfferUI {
	[Header("Common")]
	public Text lblTimer;
	public Text lblPrice;
	public Sprite[] images;
	public Text lblStaticTitle;
	public Text lblPilotName;
	public Text lblTitanName;

	[Header("Starter Pack")]
	public GameObject objStarterPack;
	public Transform titanPlaceStarter;
	/// <summary>
	/// One card per forge_packages entry, filled in JSON order, so the array needs at least as many
	/// slots as the payload has entries.
	/// </summary>
	public ForgeTypeSmall[] forgeCardsStarter;
	public Text lblCreditsNumber;
	public Text speedUpsNumber;
	public Image imgPilot;
	/// <summary>
	/// Tooltip slots filled by InfoButtonDown; slots beyond the payload's speed-up count are
	/// hidden.
	/// </summary>
	public SpeedUpUIItemTooltip[] speedups;
	public GameObject tooltip;
	
	/// <summary>
	/// Absolute end time, startTs plus the payload's "time", compared against Utils.GetTimestamp.
	/// </summary>
	int endTs;
	SimpleJSON.JSONClass data;
	OfferTypes offerType;
	int startTs;
	object additinalData;

	/// <summary>
	/// Cache key for the titan model, unique per GameObject, used both when instantiating and when
	/// destroying it.
	/// </summary>
	string IKey;
	string titanObjUri;
	GameObject titanObj;
	string key;
	/// <summary>
	/// Set when the display is built; GiveProducts takes class, category and modification for every
	/// granted part from it.
	/// </summary>
	TitanCollectionData titanDataStored;

	public void Init(OfferTypes offerType, string key, SimpleJSON.JSONClass data, int startTs, object additinalData) {
		GetComponent<StoreManager>().loadingPanel.SetActive(false);

		this.key = key;
		this.data = data;
		// For example startTs 1000 and time 3600 give endTs 4600.
		this.endTs = startTs + data["time"].AsInt;
		this.offerType = offerType;
		this.startTs = startTs;
		this.additinalData = additinalData;

		// Releases the model from any earlier Init, so a reused panel does not keep a stale titan
		// under titanPlaceStarter.
		CleanupTitan();

		tooltip.SetActive(false);

		switch(offerType) {
			case OfferTypes.PLAYER_LEVEL_UP:
				objStarterPack.SetActive(true);
				lblStaticTitle.text = LocalizationManager.Instance.GetText("tid_static_title_starter_pack");
				IKey = "OfferTitan" + gameObject.GetInstanceID();
				CreateStarterPackOffer(additinalData);
				// key must parse as an int; the store entry is looked up by that index and then by
				// the lowercased bundle identifier.
				GetComponent<StoreManager>().Init(GameDataManager.Instance.storeGeneralData[int.Parse(key)][BundleVersionBindings.BundleIdentifier.ToLower()].Value);
				break;
			case OfferTypes.DOLLARS_SPENT:
				objStarterPack.SetActive(true);
				lblStaticTitle.text = LocalizationManager.Instance.GetText("tid_static_title_starter_pack");
				IKey = "OfferTitan" + gameObject.GetInstanceID();
				CreateStarterPackOffer(additinalData);
				GetComponent<StoreManager>().Init(GameDataManager.Instance.storeGeneralData[int.Parse(key)][BundleVersionBindings.BundleIdentifier.ToLower()].Value);
				break;
		}
	}

	void Update() {
		int ts = Utils.GetTimestamp();

		lblTimer.text = Utils.SecondsToDHMS(endTs - ts);
		// At exactly zero the offer still shows; it closes from the first negative difference,
		// e.g. endTs 4600 and ts 4601.
		if (endTs - ts < 0) {
			if (MainMenuController.Instance != null) {
				MainMenuController.Instance.RefreshBars();
			}

			Close();
		}
	}

	void CreateStarterPackOffer(object additinalData) {
		lblPrice.gameObject.SetActive(true);
		// Placeholder text until SetPrice supplies the real price.
		lblPrice.text = LocalizationManager.Instance.GetText("tid_loading_price");

		int counter = 0;
		foreach(KeyValuePair<string, JSONNode> item in data["forge_packages"].AsObject) {
			forgeCardsStarter[counter].gameObject.SetActive(true);
			forgeCardsStarter[counter].Init(int.Parse(item.Key), item.Value.AsInt, true);
			counter ++;
		}
		lblCreditsNumber.text = data["c"].Value;
		int total = 0;
		// Shows the sum of all speed-up counts, e.g. {"1":2,"3":1} displays 3.
		foreach(KeyValuePair<string, JSONNode> item in data["items"].AsObject["speedups"].AsObject) {
			total += item.Value.AsInt;
		}
		speedUpsNumber.text = total.ToString();
		string pilotStr = string.Empty;
		// Only the first pilot card is shown because of the break; with no entries pilotStr stays
		// empty and the name key becomes "tid_pilot__name".
		foreach(KeyValuePair<string, JSONNode> item in data["pilot_cards"].AsObject) {
			imgPilot.gameObject.SetActive(true);
			imgPilot.sprite = SharedImagesManagerEx.Instance.GetPilotPhoto(item.Key, true);
			pilotStr = item.Key;
			break;
		}

		// These stay at COUNT when the payload string matches none of the branches below.
		TitanClass tclass = TitanClass.COUNT;
		TitanCategory tcat = TitanCategory.COUNT;
		AttackType attackType = AttackType.COUNT;

		TitanPartModification tmod = TitanPartModification.COUNT;
		string[] info = null;
		// Picks the first piece whose part splits into exactly two halves; if none does, info
		// holds the split of the last piece, and with an empty pieces array info stays null.
		foreach(JSONNode item in data["pieces"].AsArray) {
			info = item.AsObject["part"].Value.Split('_');
			if (info.Length == 2) {
				break;
			}
		}

		// Class, category and modification are always read from the first piece, while info may
		// come from a later one.
		string str_tclass = data["pieces"].AsArray[0].AsObject["class"].Value;
		string type = string.Empty;
		string str_tcat = string.Empty;
		string str_tmod = string.Empty;
		string str_trarity = string.Empty;
		// A part like "gun_ranged" splits into type "gun" and attack string "ranged"; a part
		// without an underscore gives an empty attack string and so AttackType.NONE below.
		if (info.Length == 2) {
			type = info[0];
			str_tcat = data["pieces"].AsArray[0].AsObject["cat"].Value;
			str_tmod = data["pieces"].AsArray[0].AsObject["mod"].Value;
			str_trarity = info[1];
		}
		else {
			type = data["pieces"].AsArray[0].AsObject["part"].Value;
			str_tcat = data["pieces"].AsArray[0].AsObject["cat"].Value;
			str_tmod = data["pieces"].AsArray[0].AsObject["mod"].Value;
			str_trarity = string.Empty;
		}

		// Both "ranged" and "range" map to RANGED, for class here and for attack type further
		// down.
		if (str_tclass == "ranged" || str_tclass == "range") tclass = TitanClass.RANGED;
		else if (str_tclass == "tank") tclass = TitanClass.TANK;
		else if (str_tclass == "support") tclass = TitanClass.SUPPORT;
		else if (str_tclass == "healer") tclass = TitanClass.HEALER;

		// Check for titan category.
		if (str_tcat == "basic") tcat = TitanCategory.BASIC;
		else if (str_tcat == "pro") tcat = TitanCategory.PRO;
		else if (str_tcat == "elite") tcat = TitanCategory.ELITE;
		
		// Check for titan mods.
		if (str_tmod == "x") tmod = TitanPartModification.X;
		else if (str_tmod == "y") tmod = TitanPartModification.Y;
		else if (str_tmod == "z") tmod = TitanPartModification.Z;
		
		// Check attack type.
		if (str_trarity == string.Empty) attackType = AttackType.NONE;
		else if (str_trarity == "ranged" || str_trarity == "range") attackType = AttackType.RANGED;
		else if (str_trarity == "melee") attackType = AttackType.MELEE;
		
		// The four parsed values pick the collection entry that is shown and later used for every
		// granted part.
		TitanCollectionData titanData = GameDataManager.Instance.GetTitanCollectionData(tclass, tcat, attackType, tmod);
		titanDataStored = titanData;
		// Fills titanObj and titanObjUri under IKey; CleanupTitan needs both to release the model.
		Utils.InstantiateTitan(null, titanData, out titanObj, out titanObjUri, IKey);
		titanObj.transform.SetParent(titanPlaceStarter.transform);
		// Turned 180 degrees about Y and placed at the anchor's origin.
		titanObj.transform.localRotation = Quaternion.Euler(new Vector3(0f, 180.0f, 0f));
		titanObj.transform.localPosition = Vector3.zero;
		// Healer and support titans are scaled by 55, all other classes by 80.
		titanObj.transform.localScale = Vector3.one * (titanData.titanClass == TitanClass.HEALER || titanData.titanClass == TitanClass.SUPPORT ? 55f : 80f);
		lblPilotName.text = LocalizationManager.Instance.GetText("tid_pilot_" + pilotStr + "_name");
		lblTitanName.text = LocalizationManager.Instance.GetText("tid_collections_name_" + titanData.id);
	}

	/// <summary>
	/// Replaces the loading placeholder set in CreateStarterPackOffer.
	/// </summary>
	public void SetPrice(string p) {
		lblPrice.text = p;
	}

	/// <summary>
	/// Both offer types grant the same contents; only the key used to remove the offer differs.
	/// Other offer types grant nothing but still refresh the bars and close the panel.
	/// </summary>
	public void GiveProducts() {
		Debug.Log("GiveProducts");
		switch(offerType) {
			case OfferTypes.PLAYER_LEVEL_UP:
				Debug.Log("Giving all things here");

				PlayerManager.Instance.player.AddResources(0, 0, data["c"].AsInt, false, "offer_purchase", "offer", false);

				foreach(KeyValuePair<string, JSONNode> item in data["items"].AsObject["speedups"].AsObject) {
					PlayerManager.Instance.player.AddSpeedUp(int.Parse(item.Key), item.Value.AsInt);
				}

				// Only the first pilot card entry is granted, matching the single pilot shown.
				foreach(KeyValuePair<string, JSONNode> item in data["pilot_cards"].AsObject) {
					PlayerManager.Instance.player.AddCards(item.Key, item.Value.AsInt);
					break;
				}

				foreach(KeyValuePair<string, JSONNode> item in data["forge_packages"].AsObject) {
					PlayerManager.Instance.player.forge.AddFree(int.Parse(item.Key), item.Value.AsInt);
				}

				List<int> piecesIds = new List<int>();
				foreach(JSONNode part in data["pieces"].AsArray) {

					string[] info = part.AsObject["part"].Value.Split('_');
					string str_tclass = part.AsObject["class"].Value;
					string type = string.Empty;
					string str_tcat = string.Empty;
					string str_tmod = string.Empty;
					string str_trarity = string.Empty;
					if (info.Length == 2) {
						type = part.AsObject["part"].Value.Split('_')[0];
						str_tcat = part.AsObject["cat"].Value;
						str_tmod = part.AsObject["mod"].Value;
						str_trarity = part.AsObject["part"].Value.Split('_')[1];
					}
					else {
						type = part.AsObject["part"].Value;
						str_tcat = part.AsObject["cat"].Value;
						str_tmod = part.AsObject["mod"].Value;
						str_trarity = string.Empty;
					}

					/////////////////// PART CLASS ///////////////////
					TitanClass titanClass = titanDataStored.titanClass;

					/////////////////// PART TYPE ///////////////////
					TitanPartType titanPartType = TitanPartType.BODY;

					/////////////////// ATTACK TYPE ///////////////////
					AttackType attackType = AttackType.NONE;
					// Part type and attack type come from the full part string; class, category
					// and modification come from titanDataStored rather than from the piece's own
					// fields.
					Utils.GetBodyPartByString(part.AsObject["part"].Value, out titanPartType, out attackType);

					/////////////////// CATEGORY ///////////////////
					TitanCategory category = titanDataStored.category;

					/////////////////// MODIFICATION ///////////////////
					TitanPartModification modification = titanDataStored.modification;

					/////////////////// SUB CATEGORY ///////////////////
					TitanSubCategory subCategory = (TitanSubCategory) Enum.Parse(typeof(TitanSubCategory), part.AsObject["rarity"].Value.ToUpper());
					
					modification = titanDataStored.modification;
					// The built id must exist in partInfo; the rarity field above is upper-cased
					// and parsed as a TitanSubCategory name, so an unknown rarity throws before
					// this point.
					string id = TitanPart.DataToId(attackType, category, titanPartType, titanDataStored.modification, titanClass);
					TitanPart titanPart = GameDataManager.Instance.partInfo[id];

					PlayerTitanPart playerTitanPart = new PlayerTitanPart(titanPart, subCategory, string.Empty, true, false, false);
					bool starter = false;
					PlayerManager.Instance.player.AddTitanPart(playerTitanPart, ref starter);
					// Each new part's uid has to be numeric; the collected ids go to the server
					// with the purchase command.
					piecesIds.Add(int.Parse(playerTitanPart.uid));
				}

				string bundle = BundleVersionBindings.BundleIdentifier.ToLower();
				// The store entry is looked up with the lowercased bundle identifier, but the
				// offer id is prefixed with it in its original case.
				string offerId = BundleVersionBindings.BundleIdentifier + "." + GameDataManager.Instance.storeGeneralData[int.Parse(key)][bundle].Value;
				CommandManager.Instance.SendOfferPurchaseCommand(offerId, piecesIds);
				break;
			case OfferTypes.DOLLARS_SPENT:
				Debug.Log("Giving all things here");

				PlayerManager.Instance.player.AddResources(0, 0, data["c"].AsInt, false, "offer_purchase", "offer", false);

				foreach(KeyValuePair<string, JSONNode> item in data["items"].AsObject["speedups"].AsObject) {
					PlayerManager.Instance.player.AddSpeedUp(int.Parse(item.Key), item.Value.AsInt);
				}

				foreach(KeyValuePair<string, JSONNode> item in data["pilot_cards"].AsObject) {
					PlayerManager.Instance.player.AddCards(item.Key, item.Value.AsInt);
					break;
				}

				foreach(KeyValuePair<string, JSONNode> item in data["forge_packages"].AsObject) {
					PlayerManager.Instance.player.forge.AddFree(int.Parse(item.Key), item.Value.AsInt);
				}

				List<int> piecesIds2 = new List<int>();
				// Same per-piece grant as the PLAYER_LEVEL_UP branch.
				foreach(JSONNode part in data["pieces"].AsArray) {

					string[] info = part.AsObject["part"].Value.Split('_');
					string str_tclass = part.AsObject["class"].Value;
					string type = string.Empty;
					string str_tcat = string.Empty;
					string str_tmod = string.Empty;
					string str_trarity = string.Empty;
					if (info.Length == 2) {
						type = part.AsObject["part"].Value.Split('_')[0];
						str_tcat = part.AsObject["cat"].Value;
						str_tmod = part.AsObject["mod"].Value;
						str_trarity = part.AsObject["part"].Value.Split('_')[1];
					}
					else {
						type = part.AsObject["part"].Value;
						str_tcat = part.AsObject["cat"].Value;
						str_tmod = part.AsObject["mod"].Value;
						str_trarity = string.Empty;
					}

					/////////////////// PART CLASS ///////////////////
					TitanClass titanClass = titanDataStored.titanClass;
					
					/////////////////// PART TYPE ///////////////////
					TitanPartType titanPartType = TitanPartType.BODY;
					
					/////////////////// ATTACK TYPE ///////////////////
					AttackType attackType = AttackType.NONE;
					Utils.GetBodyPartByString(part.AsObject["part"].Value, out titanPartType, out attackType);
					
					/////////////////// CATEGORY ///////////////////
					TitanCategory category = titanDataStored.category;
					
					/////////////////// MODIFICATION ///////////////////
					TitanPartModification modification = titanDataStored.modification;
					
					/////////////////// SUB CATEGORY ///////////////////
					TitanSubCategory subCategory = (TitanSubCategory) Enum.Parse(typeof(TitanSubCategory), part.AsObject["rarity"].Value.ToUpper());
					
					modification = titanDataStored.modification;
					string id = TitanPart.DataToId(attackType, category, titanPartType, titanDataStored.modification, titanClass);
					TitanPart titanPart = GameDataManager.Instance.partInfo[id];
					
					PlayerTitanPart playerTitanPart = new PlayerTitanPart(titanPart, subCategory, string.Empty, true, false, false);
					bool starter = false;
					PlayerManager.Instance.player.AddTitanPart(playerTitanPart, ref starter);
					piecesIds2.Add(int.Parse(playerTitanPart.uid));
				}
				
				string bundle2 = BundleVersionBindings.BundleIdentifier.ToLower();
				string offerId2 = BundleVersionBindings.BundleIdentifier + "." + GameDataManager.Instance.storeGeneralData[int.Parse(key)][bundle2].Value;
				CommandManager.Instance.SendOfferPurchaseCommand(offerId2, piecesIds2);
				break;
		}

		switch(offerType) {
			case OfferTypes.PLAYER_LEVEL_UP:
				// Level-up offers are removed by their "level" value, dollars-spent offers by
				// their "type" value.
				PlayerManager.Instance.player.offers[OfferTypes.PLAYER_LEVEL_UP].Remove(data["level"].Value);
				break;
			case OfferTypes.DOLLARS_SPENT:
				PlayerManager.Instance.player.offers[OfferTypes.DOLLARS_SPENT].Remove(data["type"].Value);
				break;
		}

		// Refreshes the main menu, the shared top bar and the store popup's own top bar so the new
		// balances show.
		MainMenuController.Instance.RefreshBars();
		MegaManager.Instance.topBar.UpdateTopBar();
		PopupManager.Instance.popupStore.GetComponent<PopupStore>().topBar.UpdateTopBar();

		// Closes first, then stops the platform activity indicator and shows the completion alert.
		Close();
		Handheld.StopActivityIndicator();
		PopupManager.Instance.ShowAlertPopup(LocalizationManager.Instance.GetText("tid_offer_purchase_complete"), LocalizationManager.Instance.GetText("tid_offer_purchase_complete_desc"), null);
	}

	/// <summary>
	/// The model is released through CachingLoader only when one exists and the loader is alive;
	/// the last argument is true whenever IKey is set. The uri is cleared either way.
	/// </summary>
	public void CleanupTitan() {
		if (titanObj != null && GenericSingleton<CachingLoader>.Instance != null) {
			GenericSingleton<CachingLoader>.Instance.Destroy(titanObjUri, IKey, null, false, false, !string.IsNullOrEmpty(IKey));
			titanObj = null;
			titanObjUri = string.Empty;
		}
		titanObjUri = string.Empty;
	}

	/// <summary>
	/// For example two speed-up entries and four slots show slots 0 and 1 and hide 2 and 3.
	/// </summary>
	public void InfoButtonDown() {
		tooltip.SetActive(true);
		int counter = 0;
		foreach(KeyValuePair<string, JSONNode> item in data["items"].AsObject["speedups"].AsObject) {
			speedups[counter].gameObject.SetActive(true);
			speedups[counter].Init(int.Parse(item.Key), item.Value.AsInt);
			counter ++;
		}
		for(; counter < speedups.Length; counter ++) {
			speedups[counter].gameObject.SetActive(false);
		}
	}
	
	public void InfoButtonUp() {
		tooltip.SetActive(false);
	}

	/// <summary>
	/// Only deactivates the panel; the titan model stays until the next Init or an explicit
	/// CleanupTitan.
	/// </summary>
	public void Close() {
		gameObject.SetActive(false);
	}

	public void ShowBackPopup() {
	}

	/// <summary>
	/// Both offer types hand the purchase to the StoreManager set up in Init; other types do
	/// nothing.
	/// </summary>
	public void BuyPressed() {
		switch(offerType) {
			case OfferTypes.PLAYER_LEVEL_UP:
				GetComponent<StoreManager>().ElementPressed();
				break;
			case OfferTypes.DOLLARS_SPENT:
				GetComponent<StoreManager>().ElementPressed();
				break;
		}
	}
}
