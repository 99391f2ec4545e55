/*
 * Drives the store, profile, options and tool screens against the test server: each test boots a
 * player, builds the components it needs with TestGame.Make, presses their handlers and checks the
 * client's model together with the requests and commands the server records.
 * PopupStore.m_StoreController and StandInStore.AnswerPaid are static, so the purchase tests clear
 * the controller and reset the paid answer in finally blocks to keep later tests from inheriting
 * them. The tool tests reach the editor and loader helpers directly and compare their output with
 * the files that ship with the game.
 */
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

public class StoreAndToolsTests
{
	[Fact]
	public void TheMarketListsItsShowroomAndABuyTakesTheCostGivesTheResourcesAndSendsMarketClaim()
	{
		TestGame.BootPastTutorial();
		MegaManager.Instance.topBar = TestGame.Make<TopBarController>(1, t => t.buildingInfo.gameObject.SetActive(false));
		// The element prefab is destroyed after Init, so only the clones Init placed in tableRoot
		// are counted: a single showroom item.
		MarketController market = TestGame.Make<MarketController>(2);
		market.marketElementPrefab = TestGame.Make<UIMarketElement>(2).gameObject;
		market.Init();
		UnityEngine.Object.Destroy(market.marketElementPrefab);
		Assert.Equal(1, market.tableRoot.childCount);
		Player player = PlayerManager.Instance.player;
		int titanium = player.GetTitanium();

		market.ShowBuyPopup(market.tableRoot.GetChild(0).GetComponent<UIMarketElement>().data);
		market.marketBuyPopup.boughtSprite.AddComponent<CanvasGroup>();
		// The item costs 10 credits and gives 500 titanium: 50 → 40 credits, and market_claim
		// names item 1.
		market.marketBuyPopup.ConfirmPressed();

		Assert.Equal(40, player.GetCredits());
		Assert.Equal(titanium + 500, player.GetTitanium());
		TestGame.Run(() => TestGame.ServerPlayer.Commands.Any(c => (string)c["cmd"] == "market_claim" && (int)c["item"] == 1));
	}

	[Fact]
	public void ACreatedProfileSendsNameAndIconAndAnEmptyNameIsRefused()
	{
		TestGame.BootPastTutorial();
		MakeSoundAndPopups();
		PopupCreateProfile popup = TestGame.Make<PopupCreateProfile>();
		popup.pictureToggles = new[] { TestGame.Make<Toggle>(), TestGame.Make<Toggle>() };
		// The second toggle, index 1, is the icon that is expected to be saved.
		popup.pictureToggles[1].isOn = true;

		popup.nameField.text = "  ";
		// A name made of spaces is refused with the alert and sends nothing, which is why only one
		// player/settings request follows.
		popup.CreatePressed();
		Assert.True(PopupManager.Instance.popupAlert.gameObject.activeSelf);

		popup.nameField.text = "Nova Prime";
		popup.CreatePressed();
		TestGame.Run(() => PlayerPrefs.GetString("ProfileCreated") == "1");
		Assert.Equal("Nova Prime", PlayerManager.Instance.player.playerAllianceName);
		Assert.Equal(1, PlayerManager.Instance.player.playerAllianceIcon);
		Assert.Single(TestGame.ServerPlayer.Requests, r => r.Path == "player/settings");
		Assert.Equal("Nova Prime", (string)TestGame.ServerPlayer.CopyState()["player"]["name"]);
	}

	[Fact]
	public void TheProfileTheShowOffTooltipAndFeedbackAskTheServerAndTheRatePopupOpens()
	{
		TestGame.BootPastTutorial();
		PopupProfile profile = TestGame.Make<PopupProfile>();
		profile.Init();
		TestGame.Run(() => !profile.loading.activeSelf);
		Assert.Equal("0", profile.lblTrophies.text);
		Assert.True(profile.noAlliancePanel.activeSelf);

		ShowOfTooltip tooltip = TestGame.Make<ShowOfTooltip>();
		// The player's own id; a player past the tutorial shows defense level "1".
		tooltip.Init(int.Parse(ConnectionManager.userID), 0);
		TestGame.Run(() => tooltip.allPanel.activeSelf);
		Assert.Equal("1", tooltip.lblDefenseLevel.text);

		SendFeedbackController feedback = TestGame.Make<SendFeedbackController>();
		feedback.inputField.text = "More titans";
		feedback.SendPressed();
		TestGame.Run(() => feedback.inputField.text == string.Empty);
		// The message is sent form-encoded, so its space arrives as "+"; the field is cleared
		// after sending.
		Assert.Single(TestGame.ServerPlayer.Requests, r => r.Path == "player/feedback" && r.Fields["message"] == "More+titans");

		RatePopup rate = TestGame.Make<RatePopup>();
		rate.Init();
		Assert.True(rate.Panel01.activeSelf);
	}

	[Fact]
	public void TheStoreListsItsPacksAndAnUnpaidPurchaseGrantsNothingWhileAPaidOneGivesTheCredits()
	{
		TestGame.BootPastTutorial();
		// Cleared so that Init sets up a fresh store controller.
		PopupStore.m_StoreController = null;
		PopupStore store = TestGame.Make<PopupStore>(1, s =>
		{
			s.elements = new[] { TestGame.Make<StoreElement>() };
			s.topBar.buildingInfo.gameObject.SetActive(false);
		});
		bool? paid = null;
		store.Init(ok => paid = ok, null);
		TestGame.Run(() => !store.loadingPanel.activeSelf);
		Assert.Equal("credits_100", store.elements[0].id);
		Player player = PlayerManager.Instance.player;

		store.elements[0].Pressed();
		TestGame.Run(() => paid.HasValue);
		// An unpaid answer reports false and grants nothing: credits stay at 50.
		Assert.False(paid.Value);
		Assert.Equal(50, player.GetCredits());

		paid = null;
		StandInStore.AnswerPaid = true;
		try
		{
			store.elements[0].Pressed();
			TestGame.Run(() => paid.HasValue);
		}
		finally
		{
			// Reset even if the wait fails, so that later tests get unpaid answers again.
			StandInStore.AnswerPaid = false;
		}
		Assert.True(paid.Value);
		// credits_100 adds 100: 50 → 150.
		Assert.Equal(150, player.GetCredits());
		PopupStore.m_StoreController = null;
	}

	[Fact]
	public void AnOfferThatReachesThePlayerShowsOnItsBarAndInTheStoreAndAPaidOneGivesItsContentAndSendsPurchaseClaim()
	{
		TestGame.BootPastTutorial();
		Player player = PlayerManager.Instance.player;
		// This start's own offers reply (an empty set; only it sets the new ConnectionManager's offers) is handled before the offer is pushed, so it can't overwrite it.
		TestGame.Run(() => ConnectionManager.Instance.offers != null);
		MegaManager.Instance.topBar = TestGame.Make<TopBarController>(1, t => t.buildingInfo.gameObject.SetActive(false));
		MakeSoundAndPopups();
		PopupManager popups = PopupManager.Instance;
		PopupStore.m_StoreController = null;
		popups.popupStore = TestGame.Make<PopupStore>(1, s => s.topBar.buildingInfo.gameObject.SetActive(false)).GetComponent<RectTransform>();
		OfferInStore offer = TestGame.Make<OfferInStore>(0, o => TestGame.Fill(o.gameObject.AddComponent<StoreManager>(), 0));
		popups.popupOffer = offer.GetComponent<RectTransform>();
		MainMenuController menu = new GameObject("MainMenu").AddComponent<MainMenuController>();
		menu.enabled = false;
		menu.buildingButtons = new BuildingButton[0];
		menu.offerBar = TestGame.Make<OfferBar>(0, b => b.images = new Sprite[1]);
		menu.offerBar.gameObject.SetActive(false);
		menu.forgeBar = TestGame.Make<MainMenuBar>(0);
		menu.timeBoxBar = TestGame.Make<TimeBoxBar>(0);
		menu.rootForgeBadge = new GameObject("ForgeBadge");
		menu.lblForgeBadge = TestGame.Make<Text>();

		// The offer started an hour ago and lasts 86400 s, so 82800 s remain at the push.
		int start = Utils.GetTimestamp() - 3600;
		// The time left, as a frame at most a second ago showed it.
		Func<string, bool> timeLeft = text => new[] { 0, 1 }.Any(s => text == Utils.SecondsToDHMS(start + 86400 - Utils.GetTimestamp() + s));
		Assert.True(GameServer.Server.Push(TestGame.ServerPlayer.Id, "settings", "login", "{\"offers\":{\"offers\":{\"player_levelup\":{\"2\":" + start + "}}}}"));
		TestGame.Run(() => menu.offerBar.gameObject.activeSelf);
		// One more frame lets the bar fill in its title and timer.
		StandIn.EngineLoop.RunFrame();
		// store.json player_levelup "2": 20 credits, a speed-up, a nova card and a tank body, for 86400 s
		Assert.Equal(LocalizationManager.Instance.GetText("tid_static_title_starter_pack"), menu.offerBar.lblTitle.text);
		Assert.True(timeLeft(menu.offerBar.lblTimer.text));

		// Before the store controller has loaded, the offer shows the loading text in place of a
		// price; the second press, made after it loads, shows the product's localized price.
		menu.offerBar.Pressed();
		Assert.Equal(LocalizationManager.Instance.GetText("tid_loading_price"), offer.lblPrice.text);
		TestGame.Run(() => PopupStore.m_StoreController != null);
		menu.offerBar.Pressed();
		StandIn.EngineLoop.RunFrame();
		Assert.Equal(PopupStore.m_StoreController.products.WithID(BundleVersionBindings.BundleIdentifier + ".offer_levelup_2").metadata.localizedPriceString, offer.lblPrice.text);
		Assert.True(timeLeft(offer.lblTimer.text));
		Assert.Equal("20", offer.lblCreditsNumber.text);
		Assert.Equal("1", offer.speedUpsNumber.text);
		Assert.Equal("Nova", offer.lblPilotName.text);
		Assert.NotNull(offer.titanPlaceStarter.GetComponentInChildren<Mech>());

		int credits = player.GetCredits();
		int speedUps = player.speedUps[1];
		int cards = ((AcademyBuilding)player.GetBuildingByBuildingType(BuildingType.ACADEMY)).GetPilotsCards("nova");
		StandInStore.AnswerPaid = true;
		try
		{
			offer.BuyPressed();
			// A paid purchase closes the offer popup.
			TestGame.Run(() => !offer.gameObject.activeSelf);
		}
		finally
		{
			StandInStore.AnswerPaid = false;
			PopupStore.m_StoreController = null;
		}
		Assert.Equal(credits + 20, player.GetCredits());
		Assert.Equal(speedUps + 1, player.speedUps[1]);
		Assert.Equal(cards + 1, ((AcademyBuilding)player.GetBuildingByBuildingType(BuildingType.ACADEMY)).GetPilotsCards("nova"));
		// The bought offer is removed, which also hides its bar, and the claim carries one piece.
		Assert.Empty(player.offers[OfferTypes.PLAYER_LEVEL_UP]);
		Assert.False(menu.offerBar.gameObject.activeSelf);
		TestGame.Run(() => TestGame.ServerPlayer.Commands.Any(c => (string)c["cmd"] == "purchase_claim" && (string)c["id"] == BundleVersionBindings.BundleIdentifier + ".offer_levelup_2" && c["pieces"].AsArray().Count == 1));
	}

	[Fact]
	public void ChoosingALanguageKeepsItInTheOptionsAndTheNextLoginAsksForItAndShowsItsTexts()
	{
		string data = TestGame.BootPastTutorial();
		OptionsController options = TestGame.Make<OptionsController>(1, o => o.languageChooser.flagPrefab = TestGame.Make<OptionsLanguageFlag>().gameObject);
		options.Init();
		Assert.Equal("English", options.lblLanguage.text);
		Assert.Equal("Needs Hangar level 2", LocalizationManager.Instance.GetText("tid_building_requirement", "Hangar", 2));

		options.languageChooser.rootFlags.GetComponentsInChildren<OptionsLanguageFlag>(true).Single(f => f.lang == "es").Pressed();
		options.languageChooser.SetPressed();
		// Pressing a flag only selects it; SetPressed saves the choice in the options and starts a
		// reload.
		Assert.Equal("es", SimpleJSON.JSON.Parse(PlayerPrefs.GetString("options"))["lang"].Value);
		TestGame.Run(() => ConnectionManager.reloading);
		TestGame.Boot(data);
		// The next login sends the saved language, and the texts then come from the Spanish table.
		Assert.Equal("es", TestGame.ServerPlayer.Requests.Last(r => r.Path == "login").Fields["lang"]);
		Assert.Equal("Necesita Hangar nivel 2", LocalizationManager.Instance.GetText("tid_building_requirement", "Hangar", 2));
	}

	[Fact]
	public void NotificationsRegisterSendTheTokenAndAreScheduledWhenPausedAndCancelledOnResume()
	{
		TestGame.BootPastTutorial();
		AndroidNotificationManager notifications = TestGame.Make<AndroidNotificationManager>();
		StandIn.EngineLoop.RunFrame();
		notifications.InitializeNotifications();
		// Registering sends the push token, which the server stores under this player's id.
		TestGame.Run(() => GameServer.ProfileRoutes.PushTokens.ContainsKey(TestGame.ServerPlayer.Id));

		UTNotifications.Manager service = UTNotifications.Manager.Instance;
		ApplicationPauseManager.Instance.SendMessage("OnApplicationPause", true);
		Assert.Equal("tid_notification_reminder_1", service.Scheduled[6]);
		ApplicationPauseManager.Instance.SendMessage("OnApplicationPause", false);
		// Resuming cancels every scheduled notification.
		Assert.Empty(service.Scheduled);
	}

	[Fact]
	public void AnalyticsEventsAndFunnelsGoThroughTheQueueAndErrorsArePosted()
	{
		TestGame.BootPastTutorial();
		AnalyticsManager.Instance.MarketClaim("t_500_u_0");
		ConnectionManager.Instance.SendError("TestError", "at nowhere");

		// True once the server's stats hold a post to the path with a field that contains the
		// text.
		Func<string, string, bool> posted = (path, text) => TestGame.Server.Stats.Any(p => p.Path == path && p.Fields.Values.Any(v => v.Contains(text)));
		// The queue is dispatched every ten seconds.
		Assert.True(StandIn.EngineLoop.RunUntil(() => posted("client/event/log", "t_500_u_0") && posted("client/funnel/log", "login_v2") && posted("client/error/log", "TestError"), 6000));
	}

	[Fact]
	public void TheLoaderKeeperInstantiatesItsObjectsPastMissingArtAndItsEndDestroysThem()
	{
		TestGame.BootPastTutorial();
		// An earlier test's scene, built without its keeper, may have left the loader with prefabs that its end destroyed.
		GenericSingleton<CachingLoader>.CleanupInstance();
		LoaderKeeper keeper = TestGame.Make<LoaderKeeper>(0, k => k.objectsToLoad = new[] { new GameObjectHolder { uri = "Prefabs/Hangar" }, new GameObjectHolder { uri = "turrets/models/canon" } });
		// Unity names an instance "<prefab>(Clone)", so finding it shows the keeper instantiated
		// the canon model.
		GameObject canon = GameObject.Find("canon(Clone)");
		Assert.True(canon != null);

		UnityEngine.Object.Destroy(keeper.gameObject);
		// Destroy takes effect at the end of a frame, so Run waits; a destroyed object compares
		// equal to null.
		TestGame.Run(() => canon == null);
	}

	[Fact]
	public void ATitanTheLoaderKeeperPrecachesAsynchronouslyIsInstantiatedFromItsPrefab()
	{
		TestGame.BootPastTutorial();
		// Cleared so that the titan's prefab must come through this keeper's preload.
		GenericSingleton<CachingLoader>.CleanupInstance();
		TitanCollectionData titan = PlayerManager.Instance.player.titans["1"].titanData;
		TestGame.Make<LoaderKeeper>(0, k => { k.precachePrefabsAsynch = true; k.prefabsToPreload = new[] { new GameObjectHolder { uri = Utils.GetTitanUri(titan, true) } }; });
		// The request is done by the next frame.
		StandIn.EngineLoop.RunFrame();

		Utils.InstantiateTitan(null, titan, out GameObject model, out string uri);
		Assert.NotNull(model.GetComponent<Mech>());
	}

	[Fact]
	public void TheMapToolsConvertAnXmlScenarioListTheShippedOnesAndSaveTheEditorsOne()
	{
		TestGame.BootPastTutorial();
		string json = XML_ToJSONTools.XML_ToJSON_BattleMap("<map><grid><c x=\"3\" z=\"4\">778</c><c x=\"5\" z=\"6\">777</c><c x=\"12\" z=\"40\">778</c></grid></map>");
		// The two cells holding 778 become grid entries with id 0 and the cell holding 777 is
		// dropped; spaces are removed before comparing.
		Assert.Equal("{\"grid\":[{\"x\":3,\"z\":4,\"id\":0},{\"x\":12,\"z\":40,\"id\":0}],\"slots\":[],\"obstacles\":[]}", json.Replace(" ", string.Empty));

		TestGame.Make<ObjectCreationManager>(0);
		TestGame.Make<UIAndCreationControl>(0);
		// The editor's save/load and slots windows list what ships in src/Resources.
		Assert.Equal(new[] { "1", "1a_1", "alliancemap" }, SaveLoadManager.getAllScenariosSavesFileNames());
		Assert.Equal(new[] { "0 1" }, SaveLoadManager.getAllSlotsPrefabsNames());
		GridControl grid = TestGame.Make<GridControl>(0, g => g.isDefenseEditor = true);
		// A defense editor grid, which is what makes saveScenarioXml write its grid to
		// PlayerPrefs.
		grid.InitObjects();
		// The editor's paint mode leaves an unwalkable object on each painted tile.
		grid.customUnwalkablesObjects.Add(new GameObject("unwalkable") { transform = { position = new Vector3(3, 0, 4) } });
		grid.customUnwalkablesObjects.Add(new GameObject("unwalkable") { transform = { position = new Vector3(12, 0, 40) } });
		// The tiles at (3, 4) and (12, 40) give the same JSON as the converted XML, both as the
		// returned string and as the value stored under DEFENCE_EDITOR_SAVE_NAME.
		Assert.Equal(json, SaveLoadManager.saveScenarioXml("editor", true));
		Assert.Equal(json, PlayerPrefs.GetString(SaveLoadManager.DEFENCE_EDITOR_SAVE_NAME));
	}

	[Fact]
	public void TheMapCreatorBuildsItsRuinsFromTheToolsServersSourceAndUploadsTheMap()
	{
		TestGame.BootPastTutorial();
		GameObject ruin = new GameObject("ruin");
		// The ruin prefab stays inactive, and its clones are counted under rootNode.
		ruin.SetActive(false);
		ruin.AddComponent<RectTransform>();
		ruin.AddComponent<RuinInfo>();
		SingleMapCreator creator = TestGame.Make<SingleMapCreator>(0, c => c.ruinPrefab = ruin);
		// data/tools/single_map.json: 6 ruins
		TestGame.Run(() => Loaded(creator));

		creator.CreateRandomMap();
		creator.GenerateArtifacts();

		// One ruin for each of the six in the source.
		Assert.Equal(6, creator.rootNode.transform.childCount);
		creator.StartCoroutine(creator.UploadMap(new SimpleJSON.JSONClass { { "ruins", new SimpleJSON.JSONData(6) } }));
		// Uploads are keyed by the path the map was posted to.
		TestGame.Run(() => GameServer.ToolsRoutes.Uploads.ContainsKey("config-generator/tw/single_map"));
		Assert.Equal("6", SimpleJSON.JSON.Parse(GameServer.ToolsRoutes.Uploads["config-generator/tw/single_map"])["ruins"].Value);
	}

	private static bool Loaded(SingleMapCreator creator)
	{
		// Reads the creator's private objData field, which is non-null once its source has loaded;
		// GetField returns null if the field is missing, and GetValue on that throws.
		return typeof(SingleMapCreator).GetField("objData", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(creator) != null;
	}

	[Fact]
	public void TheAdminPanelsCheatsSetResourcesAndResetThePlayerWhoStartsOver()
	{
		string data = TestGame.BootPastTutorial();
		AdminPanel admin = TestGame.Make<AdminPanel>(0, a => a.toShowOnDebug = new GameObject[0]);
		admin.UnlockRanged();
		Assert.Contains(TitanClass.RANGED, PlayerManager.Instance.player.allowedClasses);
		admin.Set0Resources();
		// Zeroing is awaited on the server because it arrives there through a queued command.
		TestGame.Run(() => (int)TestGame.ServerPlayer.CopyState()["resources"]["t"] == 0);

		MakeSoundAndPopups();
		// Reset needs the popups built above; it starts a reload, and the server puts the player's
		// buildings back to their start.
		admin.ResetUser();
		TestGame.Run(() => ConnectionManager.reloading);
		Assert.Equal(0, (int)TestGame.ServerPlayer.CopyState()["buildings"]["extractor_t"]["start"]);
		TestGame.Boot(data);
		Assert.Equal("BattleEditor", TestGame.Scene);
		// The player starts over as new: in BattleEditor with 500 titanium.
		Assert.Equal(500, PlayerManager.Instance.player.GetTitanium());
	}

	// What the main menu scene holds beside the game's screens: the main camera, the sound manager and the popups.
	private static void MakeSoundAndPopups()
	{
		new GameObject("Main Camera") { tag = "MainCamera" }.AddComponent<Camera>();
		int sounds = Enum.GetValues(typeof(Sounds)).Length;
		int musics = Enum.GetValues(typeof(Music)).Length;
		TestGame.Make<SoundManager>(0, s =>
		{
			s.musics = new AudioClip[musics];
			s.musicsVolume = new float[musics];
			s.sounds = new AudioClip[sounds];
			s.soundsVolume = new float[sounds];
			s.soundsRandomPitch = Enumerable.Repeat(Vector2.one, sounds).ToArray();
		});
		// Unlike the PvP version, it adds no store popup, so it does not need a top bar made
		// first.
		TestGame.Make<PopupManager>(0, p => TestGame.Fill(p.popupAlert.gameObject.AddComponent<PopupAlert>(), 0));
	}
}
