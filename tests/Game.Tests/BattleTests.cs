using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using GameServer;
using Xunit;

public class BattleTests
{
	[Fact]
	public void ATitanOfThePlayersModelHitsATurretOfTheLevelsGridForTheMeleeDamageOfItsStats()
	{
		TestGame.BootPastTutorial();
		UIAndCreationControl.CURRENT_LOADED_LEVEL = "1";
		GlobalVariables.SELECTED_TITANS = null;
		BattleScene();

		GridControl.instance.InitObjects();
		SaveLoadManager.loadScenarioXml(UIAndCreationControl.CURRENT_LOADED_LEVEL);
		SetStatsManager.instance.initSetStatsToAllObjects();

		GameObject turret = GridControl.instance.gridGameObjects[0, 10, 22];
		StatsControl turretStats = turret.GetComponent<StatsControl>();
		Assert.Equal(ObjectID.MORTAR_ID, turret.GetComponent<ObjectID>().myID);
		Assert.Equal(200f, turretStats.armor);

		Titan titan = PlayerManager.Instance.player.completedTitans["1"];
		GameObject prefab = BattlePrefab("titan", typeof(TitansPilotComponent), typeof(TitanTankAnimationControl));
		new GameObject("Pfb_FX_Dust_Loop").AddComponent<ParticleSystem>().transform.SetParent(prefab.transform);
		new GameObject("FX_Energy_Shield").transform.SetParent(prefab.transform);
		prefab.GetComponent<ObjectID>().myID = ObjectID.TANK_ID;
		GameObject titanObject = UnityEngine.Object.Instantiate(prefab, new Vector3(10, 0, 21), Quaternion.identity);
		titanObject.GetComponent<ObjectID>().titanClass = titan;
		SetStatsManager.instance.prepareArmsForTitan(titanObject, titan);
		SetStatsManager.instance.setStatsToThisTitan(titanObject.GetComponent<StatsControl>(), titan, false);
		BattleComponent battle = titanObject.GetComponent<BattleComponent>();

		battle.attackMelee(turret.transform);
		TestGame.Run(() => turretStats.getCurrentArmor() < 200f);

		float damage = titan.stats.meleeDamage * titan.baseStatsByClass.melee_cadency;
		Assert.Equal(200f - damage, turretStats.getCurrentArmor(), 3);
	}

	[Fact]
	public void RefillingTheAutoBattlePointsTakesTheirPriceInCreditsAndSendsAutobattleBuy()
	{
		TestGame.BootPastTutorial();
		Sound(new GameObject("Main Camera"));
		MegaManager.Instance.topBar = TestGame.Make<TopBarController>(0);
		Player player = PlayerManager.Instance.player;
		player.autoBattleTs = Utils.GetTimestamp();
		AutoBattleControl control = new GameObject("autoBattle").AddComponent<AutoBattleControl>();
		Text points = new GameObject("points").AddComponent<Text>();
		control.ManageSelectTeamButtons(null, points, new GameObject("refill").AddComponent<AutBattlePointsRefillButton>(), new GameObject("credits").AddComponent<Text>(), new GameObject("time").AddComponent<Text>(), new List<Titan>(), null);

		control.RefillPressed();

		Assert.Equal(45, player.GetCredits());
		TestGame.Run(() => points.text == "3");
		TestGame.Run(() => TestGame.ServerPlayer.Commands.Any(c => (string)c["cmd"] == "autobattle_buy"));
		Assert.Equal(45, (int)TestGame.ServerPlayer.CopyState()["resources"]["c"]);
	}

	[Fact]
	public void APointAddedToATurretsEvolutionIsSpentAndSentWhenThePopupCloses()
	{
		TestGame.BootPastTutorial();
		Sound(new GameObject("Main Camera"));
		_prefabs = new GameObject("prefabs");
		_prefabs.SetActive(false);
		DefenseEvolutionController popup = TestGame.Make<DefenseEvolutionController>(0);
		popup.upgradePanel = TestGame.Make<UIDefenseUpgradePanel>(0);
		popup.upgradePanel.controller = popup;
		popup.defensePrefab = TestGame.Make<UIDefense>(0).gameObject;
		popup.defensePrefab.AddComponent<Toggle>();
		UIDefenseUpgrade upgrade = TestGame.Make<UIDefenseUpgrade>(0);
		upgrade.gameObject.AddComponent<Toggle>();
		upgrade.transform.SetParent(popup.defensePrefab.transform);
		popup.defensePrefab.GetComponent<UIDefense>().upgrades = new[] { upgrade };
		popup.defensePrefab.transform.SetParent(_prefabs.transform);
		popup.Init();
		UIDefense canon = popup.rootDefenses.GetComponentInChildren<UIDefense>();

		canon.upgrades[0].Pressed();
		popup.upgradePanel.AddPointPressed();

		Assert.Equal(1, PlayerManager.Instance.player.defenses["canon"].evos[0]);
		Assert.Equal("2/3", popup.lblPoints.text);
		popup.SendDefensesUpgradeCommand();
		TestGame.Run(() => TestGame.ServerPlayer.Commands.Any(c => (string)c["cmd"] == "defense_upgrade"));
		Assert.Equal(1, (int)TestGame.ServerPlayer.CopyState()["buildings"]["defense"]["defenses"]["canon"][0]);
	}

	[Fact]
	public void TheDefenseEditorLaysOutTheDefaultMapAndSavesItToTheServer()
	{
		TestGame.BootPastTutorial();
		_prefabs = new GameObject("prefabs");
		_prefabs.SetActive(false);
		new GameObject("MainRoot");
		GameObject scene = new GameObject("DefenseEditor");
		Sound(scene);
		scene.AddComponent<CameraControl>();
		scene.AddComponent<GridControl>().isDefenseEditor = true;
		scene.AddComponent<SetStatsManager>();
		scene.AddComponent<OptimizationManager>();
		scene.AddComponent<UIManager>().panelBack = new GameObject("panelBack");
		UIAndCreationControl ui = scene.AddComponent<UIAndCreationControl>();
		ui.slotPrefab = Prefab("slot", typeof(SlotControl));
		new GameObject("mesh02").transform.SetParent(ui.slotPrefab.transform);
		new GameObject("SlotTurretsTarget").transform.SetParent(ui.slotPrefab.transform);
		ObjectCreationManager objects = scene.AddComponent<ObjectCreationManager>();
		objects.objects = new GameObject[24];
		objects.objects[ObjectCreationManager.DOOR_ID] = BattlePrefab("door", typeof(DoorsControl));
		Child(objects.objects[ObjectCreationManager.DOOR_ID].transform, "AddtitionalColliders");
		objects.doors = Enumerable.Repeat(objects.objects[ObjectCreationManager.DOOR_ID], 4).ToArray();
		DefenseEditorManager editor = scene.AddComponent<DefenseEditorManager>();
		editor.newDefensesPopupControl = Closed<NewOptionsDefensePopup>();
		editor.defensesEvoPopup = Closed<DefenseEvolutionController>();
		editor.turretsPerSlotPrefab = TestGame.Make<UISlotTurretsControl>(0).gameObject;
		editor.turretsPerSlotPrefab.AddComponent<RectTransform>();
		editor.turretsPerSlotPrefab.transform.SetParent(_prefabs.transform);
		TestGame.Make<DefensesBottomPanel>(0, p =>
		{
			p.titanButtonControl = TestGame.Make<DefenseIconControl>(0, c => c.titanIconButton = true);
			TestGame.Make<DefenseIconControl>(0, c => c.button.AddComponent<Button>()).transform.SetParent(Child(Child(Child(p.transform, "Scroll"), "Mask"), "Grid"));
		});
		scene.AddComponent<MegaManagerDefense>();
		TestGame.Run(() => DefenseEditorManager.SCENARIO_INITIATED);
		Assert.Single(objects.slotsObjects);

		bool saved = false;
		editor.SaveScenario(() => saved = true);

		TestGame.Run(() => saved);
		string map = BattleRoutes.Maps[TestGame.ServerPlayer.Id];
		Assert.Equal(100, SimpleJSON.JSON.Parse(map)["slots"][0]["z"].AsInt);
		Assert.Equal(map, PlayerPrefs.GetString(SaveLoadManager.DEFENCE_EDITOR_SAVE_NAME));
	}

	[Fact]
	public void ThePvPContextTutorialRunsItsStepToTheEndAndSendsTutorialEnd()
	{
		TestGame.BootPastTutorial();
		TestGame.ServerPlayer.UpdateState(s => s["funnels"]["tutorials"].AsArray().Remove(s["funnels"]["tutorials"].AsArray().First(t => (string)t == "pvp")));
		PlayerManager.Instance.player.contextTutorials.Remove("pvp");
		TutorialManager tutorial = TutorialPopups();
		GameObject button = tutorial.blocker.transform.Find("Button").gameObject;

		tutorial.StartPvpTut();
		Assert.True(tutorial.pilotPopupNewsControl.gameObject.activeSelf);
		button.GetComponent<Button>().onClick.Invoke();

		Assert.Equal(ContextTutorials.COUNT, tutorial.activeContextTutorial);
		Assert.Contains("pvp", PlayerManager.Instance.player.contextTutorials);
		TestGame.Run(() => TestGame.ServerPlayer.Commands.Any(c => (string)c["cmd"] == "tutorial_end" && (string)c["tutorial"] == "pvp"));
		Assert.Contains("pvp", TestGame.ServerPlayer.CopyState()["funnels"]["tutorials"].AsArray().Select(t => (string)t));
	}

	[Fact]
	public void TheStepOfABattleTutorialThatIsACheckpointRecordsItWithFunnelCheckpoint()
	{
		TestGame.BootPastTutorial();
		TutorialManager tutorial = TutorialPopups();
		tutorial.canvas = new GameObject("TutorialCanvas");
		tutorial.canvas.AddComponent<Canvas>();

		tutorial.StartMainMenuBattleTutorial(4, 1);

		Assert.True(tutorial.pilotPopupNewsControl.gameObject.activeSelf);
		TestGame.Run(() => TestGame.ServerPlayer.Commands.Any(c => (string)c["cmd"] == "funnel_checkpoint" && (int)c["id"] == 2));
		Assert.Equal(2, (int)TestGame.ServerPlayer.CopyState()["funnels"]["checkpoint"]);
	}

	private static GameObject _prefabs;

	// The battle scene's managers, with the prefabs that the scene's fields hold.
	private static void BattleScene()
	{
		_prefabs = new GameObject("prefabs");
		_prefabs.SetActive(false);
		ChatManager.Instance.chatPanel = new GameObject("chatPanel");
		ChatManager.Instance.allPanel = new GameObject("allPanel");
		ChatManager.Instance.messagesController = new GameObject("messages").AddComponent<MessagesController>();
		GameObject scene = new GameObject("Battle");
		Sound(scene);
		scene.AddComponent<CameraControl>();
		scene.AddComponent<MegaManagerBattle>();
		scene.AddComponent<GridControl>();
		scene.AddComponent<SetStatsManager>();
		EffectsManager effects = scene.AddComponent<EffectsManager>();
		effects.meleeHit = Prefab("meleeHit");
		effects.lineForDragging = Prefab("line", typeof(LineRenderer));
		UIAndCreationControl ui = scene.AddComponent<UIAndCreationControl>();
		ui.slotPrefab = Prefab("slot", typeof(SlotControl));
		new GameObject("mesh02").transform.SetParent(ui.slotPrefab.transform);
		ui.unwalkablePrefab = Prefab("unwalkable");
		ObjectCreationManager objects = scene.AddComponent<ObjectCreationManager>();
		objects.objects = new GameObject[24];
		objects.objects[ObjectID.MORTAR_ID] = BattlePrefab("mortar", typeof(DefensesAnimationControl));
		GameObject door = BattlePrefab("door", typeof(DoorsControl));
		objects.objects[ObjectCreationManager.DOOR_ID] = door;
		objects.doors = new[] { door, door, door, door };
	}

	// The main camera with the sound manager and its sounds, as each scene holds them.
	private static void Sound(GameObject camera)
	{
		camera.tag = "MainCamera";
		camera.AddComponent<Camera>();
		SoundManager sound = camera.AddComponent<SoundManager>();
		int sounds = Enum.GetValues(typeof(Sounds)).Length;
		sound.sounds = new AudioClip[sounds];
		sound.soundsVolume = new float[sounds];
		sound.soundsRandomPitch = Enumerable.Repeat(Vector2.one, sounds).ToArray();
		sound.musics = new AudioClip[Enum.GetValues(typeof(Music)).Length];
		sound.musicsVolume = new float[sound.musics.Length];
	}

	// The tutorial's arrow, pilot popups and see-through button, as the scene holds them.
	private static TutorialManager TutorialPopups()
	{
		TutorialManager tutorial = TutorialManager.instance;
		tutorial.blocker.transform.Find("Button").gameObject.AddComponent<ButtonThroughControl>();
		tutorial.arrowControl = TestGame.Make<ArrowControl>(0);
		tutorial.pilotPopupControl = TestGame.Make<PilotPopupControl>(0);
		tutorial.pilotPopupLowControl = TestGame.Make<PilotPopupControl>(0);
		tutorial.pilotPopupNewsControl = TestGame.Make<PilotPopupNewsControl>(0);
		return tutorial;
	}

	// A popup the scene holds closed.
	private static T Closed<T>() where T : Component
	{
		GameObject go = new GameObject(typeof(T).Name);
		go.SetActive(false);
		return go.AddComponent<T>();
	}

	private static Transform Child(Transform parent, string name)
	{
		Transform child = new GameObject(name).transform;
		child.SetParent(parent);
		return child;
	}

	private static GameObject BattlePrefab(string name, params Type[] components)
	{
		GameObject g = Prefab(name, components);
		g.transform.Find("mesh").gameObject.AddComponent<DragControl>();
		g.AddComponent<MoveAndSelectComponent>();
		g.AddComponent<BattleComponent>();
		return g;
	}

	// A prefab as the scene's fields hold it: kept under an inactive holder, so only its copies wake.
	private static GameObject Prefab(string name, params Type[] components)
	{
		GameObject g = new GameObject(name);
		g.transform.SetParent(_prefabs.transform);
		new GameObject("mesh").AddComponent<BoxCollider>().transform.SetParent(g.transform);
		g.AddComponent<ObjectID>();
		g.AddComponent<StatsControl>();
		foreach (Type t in components)
			g.AddComponent(t);
		return g;
	}
}
