/*
 * Boots the game on a kept data folder and drives main-menu features through their controllers.
 * The features are saving, the titanium extractor, building upgrades, daily goals, speed-up items,
 * the upgrade and closed-building popups, level-up rewards and the info panel. Most tests first
 * change the server's state for the player and boot so the start loads it. They then build only
 * the scene objects a controller reads, with TestGame.Make and the Scene and StatsRow helpers.
 * Server-side effects are checked by waiting in TestGame.Run until a command or state change shows
 * up. Booting again on the same folder then checks what the next start restores.
 */
using System;
using System.Linq;
using System.Text.Json.Nodes;
using SimpleJSON;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MainMenuJobsTests
{
	[Fact]
	public void ASavedPlayerComesBackTheSameOnTheNextStart()
	{
		string data = TestGame.BootPastTutorial();
		// 600 s ahead keeps the main base upgrade running through both starts, so its end time
		// must come back unchanged.
		int end = GameServer.ServerState.Now() + 600;
		TestGame.ServerPlayer.UpdateState(s =>
		{
			s["buildings"]["up"]["main_base"] = end;
			s["titans"]["1"]["xp"] = 40;
			s["goals"]["daily_params"]["pvp_win"] = 1;
		});
		TestGame.Boot(data);
		// Saved waits for the save to land in PlayerPrefs, so first is the model as written after
		// this start.
		JSONClass first = Saved();

		TestGame.Boot(data);

		JSONClass second = Saved();
		// Each part is compared as its JSON text. Any field that differs between the two starts,
		// including key order, fails the test.
		foreach (string part in new[] { "resources", "buildings", "titans", "pieces", "pilots", "goals" })
		{
			Assert.Equal(first[part].ToString(), second[part].ToString());
		}
		Assert.Equal(40u, PlayerManager.Instance.player.titans["1"].xp);
		Assert.Equal(end, PlayerManager.Instance.player.upgradeInfo["main_base"].upgradeTime);
	}

	[Fact]
	public void TheTitaniumExtractorFillsByItsRateUpToItsMaxAndIsCollected()
	{
		string data = TestGame.BootPastTutorial();
		TestGame.ServerPlayer.UpdateState(s =>
		{
			// An hour ago at level 1's rate of 100 an hour gives about 100 gathered. The range up
			// to 102 allows for the seconds the boot takes.
			s["buildings"]["extractor_t"]["start"] = GameServer.ServerState.Now() - 3600;
			// 4500 titanium sits near the storage maximum, so collecting the extractor's 1000
			// overflows it.
			s["resources"]["t"] = 4500;
		});
		TestGame.Boot(data);
		Scene();
		Player player = PlayerManager.Instance.player;
		IExtractorBuilding extractor = (IExtractorBuilding)player.GetBuildingByBuildingType(BuildingType.EXTRACTOR_T);
		Assert.InRange(extractor.gathered(), 100, 102);

		// Ten more hours would add 1000 over the first 100, but gathered stops at the extractor's
		// maximum of 1000.
		CustomTime.serverTime = GameServer.ServerState.Now() + 36000;
		Assert.Equal(1000, extractor.gathered());
		int titanium = player.GetTitanium();
		NewExtractorTitaniumController screen = TestGame.Make<NewExtractorTitaniumController>(2, c =>
		{
			c.extractorType = ExtractorType.TITANIUM;
			// The controller reads two stats rows here, each with Prod and Max labels from
			// StatsRow.
			c.statsTexts = new[] { StatsRow(), StatsRow() };
			c.sockets = Enumerable.Range(0, 9).Select(i => new GameObject()).ToArray();
			c.glows = new GameObject[0];
		});
		screen.collectPressed();

		// The main base's storage holds what the extractor gathered past it.
		Assert.Equal(player.GetMaximumTitaniumStorage(), player.GetTitanium());
		// Storage caps the collection: the player ends below titanium + 1000, and the part past
		// the cap is not kept.
		Assert.True(titanium + 1000 > player.GetTitanium());
		Assert.Equal(0, extractor.gathered());
		GameServer.PlayerRecord record = TestGame.ServerPlayer;
		// Both conditions are needed. The command arrives before the server's state moves off
		// 4500, and the reboot below must load the changed state.
		TestGame.Run(() => record.Commands.Any(c => (string)c["cmd"] == "extractor_collect" && (string)c["resource"] == "t") && (int)record.CopyState()["resources"]["t"] != 4500);
		TestGame.Boot(data);
		Assert.Equal(player.GetTitanium(), PlayerManager.Instance.player.GetTitanium());
	}

	[Fact]
	public void TheTitaniumExtractorsCollectButtonIsOffUntilItHoldsItsMinimum()
	{
		string data = TestGame.BootPastTutorial();
		// A start at the current time means the extractor holds nothing when the screen first
		// refreshes.
		TestGame.ServerPlayer.UpdateState(s => s["buildings"]["extractor_t"]["start"] = GameServer.ServerState.Now());
		TestGame.Boot(data);
		Scene();
		NewExtractorTitaniumController screen = TestGame.Make<NewExtractorTitaniumController>(2, c =>
		{
			c.extractorType = ExtractorType.TITANIUM;
			c.statsTexts = Enumerable.Range(0, 9).Select(i => StatsRow()).ToArray();
			c.sockets = Enumerable.Range(0, 9).Select(i => new GameObject()).ToArray();
			c.glows = new GameObject[0];
		});
		// The frame lets the screen refresh its collect button from the extractor's state.
		StandIn.EngineLoop.RunFrame();

		// extractors.json: level 1 fills 100 an hour and collects from 10
		Assert.False(screen.collectButton.interactable);
		// 360 s at 100 an hour is 100 × 360 / 3600 = 10, exactly the minimum. The next frame turns
		// the button on.
		CustomTime.serverTime = GameServer.ServerState.Now() + 360;
		StandIn.EngineLoop.RunFrame();
		Assert.True(screen.collectButton.interactable);
	}

	[Fact]
	public void ARunningUpgradeEndsByItsTimerOrBySpeedUpAndRaisesTheBuildingGoal()
	{
		string data = TestGame.BootPastTutorial();
		int end = GameServer.ServerState.Now() + 600;
		// Both upgrades are given the same end. The main base ends through its timer path and the
		// extractor through speed-up, so the two server commands can be told apart.
		TestGame.ServerPlayer.UpdateState(s => s["buildings"]["up"] = new JsonObject { ["main_base"] = end, ["extractor_t"] = end });
		TestGame.Boot(data);
		Player player = PlayerManager.Instance.player;
		Assert.Equal(end, player.upgradeInfo["main_base"].upgradeTime);
		// Runs the daily goals' interval check before the two finishes. The building count
		// asserted below then counts only them.
		GoalsManager.instance.CheckDeleteProgressDaily();

		// The timer path sends upgrade_done and the speed-up path sends upgrade_finish. Either
		// raises the level from 1 to 2, and each counts once toward the daily building goal.
		player.upgradeInfo["main_base"].UpgradeFinished();
		player.upgradeInfo["extractor_t"].SpeedupUpgrade();

		Assert.Equal(2, player.GetBuildingLevelByBuildingType(BuildingType.MAIN_BASE));
		Assert.Equal(2, player.GetBuildingLevelByBuildingType(BuildingType.EXTRACTOR_T));
		Assert.Equal(2, player.goals.dailyData.building);
		GameServer.PlayerRecord record = TestGame.ServerPlayer;
		// The last condition waits until the server has applied the extractor's level. Without it,
		// the reboot could load the old level.
		TestGame.Run(() => record.Commands.Any(c => (string)c["cmd"] == "upgrade_done" && (string)c["building"] == "main_base")
			&& record.Commands.Any(c => (string)c["cmd"] == "upgrade_finish" && (string)c["building"] == "extractor_t")
			&& (int)record.CopyState()["buildings"]["extractor_t"]["level"] == 2);
		TestGame.Boot(data);
		Assert.Equal(2, PlayerManager.Instance.player.GetBuildingLevelByBuildingType(BuildingType.MAIN_BASE));
		// After the reboot no upgrade is left running, since both ended.
		Assert.Empty(PlayerManager.Instance.player.upgradeInfo);
	}

	[Fact]
	public void AWonBattleReadiesTheDailyGoalWhichIsClaimedAndResetWithTheInterval()
	{
		string data = TestGame.BootPastTutorial();
		Scene();
		Player player = PlayerManager.Instance.player;
		GoalsManager goals = GoalsManager.instance;
		goals.CheckDeleteProgressDaily();
		Assert.Equal(0, goals.GetNumberOfReadyToClaimGoals(GoalCategory.DAILY));
		// One PvP win is what the daily goal with id 1 needs, so it becomes the only claimable
		// daily goal.
		player.goals.PVP_WIN();
		Assert.Equal(1, goals.GetNumberOfReadyToClaimGoals(GoalCategory.DAILY));

		Canvas canvas = new GameObject("Canvas").AddComponent<Canvas>();
		SharedImagesManagerEx.Instance.flotingResources = TestGame.Make<UIFloatingResources>(2, f => f.gameObject.AddComponent<RectTransform>()).gameObject;
		goals.popupAllGoals = TestGame.Make<PopupAllGoalsControl>(2, p =>
		{
			p.currentCategory = GoalCategory.DAILY;
			p.goalPrefab = TestGame.Make<GoalUIElementControl>(2, g => g.gameObject.AddComponent<Image>()).gameObject;
		}, false);
		// The row's reward button is put under a canvas before Init, with the row and goal prefab
		// given Image components.
		GoalUIElementControl row = TestGame.Make<GoalUIElementControl>(2, g =>
		{
			g.gameObject.AddComponent<Image>();
			g.buttonReward.AddComponent<RectTransform>();
			g.buttonReward.transform.SetParent(canvas.transform);
		});
		// The row is set up for daily goal 1, the one readied above, and owned by the goals popup.
		row.Init(GameDataManager.Instance.goals[GoalCategory.DAILY][1], goals.popupAllGoals);
		int titanium = player.GetTitanium();
		row.ClaimPressed();

		// Daily goal 1 pays 100 titanium on claim, and claiming leaves no daily goal claimable.
		Assert.Equal(titanium + 100, player.GetTitanium());
		Assert.Equal(0, goals.GetNumberOfReadyToClaimGoals(GoalCategory.DAILY));
		GameServer.PlayerRecord record = TestGame.ServerPlayer;
		// The check for titanium + 100 in the server's state ensures the reboot below loads the
		// paid reward.
		TestGame.Run(() => record.Commands.Any(c => (string)c["cmd"] == "goal_claim" && (string)c["group"] == "daily" && (int)c["goal"] == 1) && (int)record.CopyState()["resources"]["t"] == titanium + 100);

		// The next start: the goal stays claimed once, in the interval that it was claimed in.
		TestGame.Boot(data);
		player = PlayerManager.Instance.player;
		goals = GoalsManager.instance;
		goals.CheckDeleteProgressDaily();
		// The reboot's interval check keeps the claim, since the interval has not passed: goal 1
		// is still listed as claimed once.
		Assert.Equal(new[] { 1 }, player.goals.claimed[GoalCategory.DAILY]);
		Assert.Equal(titanium + 100, player.GetTitanium());

		// Moving the last reset back one day (86400 s) makes the interval look expired.
		// RefreshGoals then clears the PvP count and the claimed list.
		player.goals.goalsLastDeletedTs -= 86400;
		goals.RefreshGoals();
		Assert.Equal(0, player.goals.dailyData.pvpWin);
		Assert.Empty(player.goals.claimed[GoalCategory.DAILY]);
	}

	[Fact]
	public void SpeedUpItemsUsedAndBoughtShortenARunningUpgradeAndAreSpent()
	{
		string data = TestGame.BootPastTutorial();
		// Two hours leaves room for both speed-ups without the upgrade ending, so the level stays
		// 1 after the reboot.
		int end = GameServer.ServerState.Now() + 7200;
		TestGame.ServerPlayer.UpdateState(s => s["buildings"]["up"] = new JsonObject { ["hangar"] = end });
		TestGame.Boot(data);
		Scene();
		Player player = PlayerManager.Instance.player;
		// The top bar's building info is hidden before the popups show.
		MegaManager.Instance.topBar = TestGame.Make<TopBarController>(2, t => t.buildingInfo.gameObject.SetActive(false));
		PopupSpeedUpItems items = TestGame.Make<PopupSpeedUpItems>(2, p => p.items = new[] { TestGame.Make<SpeedUpUIItem>(2), TestGame.Make<SpeedUpUIItem>(2) }, false);
		TestGame.Make<PopupManager>(2, p => p.popupSpeedUp = items.gameObject.AddComponent<RectTransform>());
		PopupBuildingUpgrade upgrade = TestGame.Make<PopupBuildingUpgrade>(2, p =>
		{
			p.gameObject.AddComponent<RectTransform>();
			p.requirements = new[] { TestGame.Make<BuildingRequirement>(2) };
			p.btn.gameObject.AddComponent<Button>();
			p.deactiveOnProgress = new GameObject[0];
		});
		upgrade.Init(null, BuildingType.HANGAR);
		// SpeedUp opens the speed-up items popup, which PopupManager holds as popupSpeedUp.
		upgrade.SpeedUp();

		// The first item is one the player holds and just uses. The second is bought with credits
		// and used. Together they take 5 × 60 + 60 × 60 = 3900 s off the end.
		items.items[0].UsePressed();
		items.items[1].GetAndUsePressed();
		items.Close();

		Assert.Equal(end - 5 * 60 - 60 * 60, player.upgradeInfo["hangar"].upgradeTime);
		// The held item of index 1 is used up, and the bought one costs 5 credits, leaving 45.
		Assert.Equal(0, player.speedUps[1]);
		Assert.Equal(45, player.GetCredits());
		GameServer.PlayerRecord record = TestGame.ServerPlayer;
		// A speed-up that leaves time on the upgrade still sends upgrade_finish. The wait ends
		// once the server's credits reach 45.
		TestGame.Run(() => record.Commands.Any(c => (string)c["cmd"] == "upgrade_finish" && (string)c["building"] == "hangar") && (int)record.CopyState()["resources"]["c"] == 45);
		TestGame.Boot(data);
		player = PlayerManager.Instance.player;
		Assert.Equal(end - 5 * 60 - 60 * 60, player.upgradeInfo["hangar"].upgradeTime);
		Assert.Equal(1, player.GetBuildingLevelByBuildingType(BuildingType.HANGAR));
		Assert.Equal(0, player.speedUps[1]);
		Assert.Equal(45, player.GetCredits());
	}

	[Fact]
	public void TheUpgradePopupOfTheMainBaseAndAnExtractorAtLevel3ShowsTheirTablesOfLevels1To9()
	{
		string data = TestGame.BootPastTutorial();
		TestGame.ServerPlayer.UpdateState(s =>
		{
			s["buildings"]["main_base"]["level"] = 3;
			s["buildings"]["extractor_t"]["level"] = 3;
		});
		TestGame.Boot(data);
		Scene();
		PopupBuildingUpgrade upgrade = TestGame.Make<PopupBuildingUpgrade>(2, p =>
		{
			p.requirements = new[] { TestGame.Make<BuildingRequirement>(2) };
			p.btn.gameObject.AddComponent<Button>();
			p.deactiveOnProgress = new GameObject[0];
			// 30 cells fill a ten-row table of three columns: a header row, then row i for level
			// i. Level 3 is cells 9 to 11 and level 9 is cells 27 to 29.
			for (int i = 0; i < 30; i++)
			{
				new GameObject("Cell").AddComponent<Text>().transform.SetParent(p.table3content.transform);
			}
		});
		Func<int, string> cell = i => upgrade.table3content.transform.GetChild(i).GetComponent<Text>().text;

		upgrade.Init(null, BuildingType.MAIN_BASE);
		Assert.True(upgrade.table3.activeSelf);
		Assert.Equal(new[] { "3", "15000", "15000" }, Enumerable.Range(9, 3).Select(cell));
		Assert.Equal(new[] { "9", "45000", "45000" }, Enumerable.Range(27, 3).Select(cell));
		// The marker starts at x = -280 for level 1 and moves 199.3 a level. Level 3 is 2 steps
		// on: -280 + 398.6 = 118.6.
		Assert.Equal(-280 + 2 * 199.3f, upgrade.currentLevelMarker3.anchoredPosition.x, 3);

		upgrade.Init(null, BuildingType.EXTRACTOR_T);
		// The same cells are rewritten for the extractor, with its own level values in the second
		// and third columns.
		Assert.Equal(new[] { "3", "300", "3000" }, Enumerable.Range(9, 3).Select(cell));
		Assert.Equal(new[] { "9", "900", "9000" }, Enumerable.Range(27, 3).Select(cell));
	}

	[Fact]
	public void AClosedBuildingOpensForItsLevelCostAndNotWithTooFewResources()
	{
		string data = TestGame.BootPastTutorial();
		TestGame.ServerPlayer.UpdateState(s =>
		{
			// Level 0 makes the defense a closed building. 299 titanium is one short of its 300
			// opening cost.
			s["buildings"]["defense"]["level"] = 0;
			s["resources"]["t"] = 299;
		});
		TestGame.Boot(data);
		Scene();
		Player player = PlayerManager.Instance.player;
		PopupManager popups = TestGame.Make<PopupManager>(2, p => p.popupNoResources = TestGame.Make<PopupNoResources>(2).gameObject.AddComponent<RectTransform>());
		// The main menu is disabled and given no building buttons.
		MainMenuController menu = new GameObject("MainMenu").AddComponent<MainMenuController>();
		menu.enabled = false;
		menu.buildingButtons = new BuildingButton[0];
		PopupBuildingClosed popup = TestGame.Make<PopupBuildingClosed>(2, p =>
		{
			p.gameObject.AddComponent<RectTransform>();
			p.requirements = new BuildingRequirement[0];
			p.btn.gameObject.AddComponent<Button>();
			for (int i = 0; i < 30; i++)
			{
				new GameObject("Cell").AddComponent<Text>().transform.SetParent(p.table3content.transform);
			}
		});
		popup.Init(BuildingType.DEFENSE);

		// Refused for lack of titanium: the no-resources popup shows and the level stays 0.
		popup.Open();
		Assert.True(popups.popupNoResources.gameObject.activeSelf);
		Assert.Equal(0, player.GetBuildingLevelByBuildingType(BuildingType.DEFENSE));

		// One more titanium makes exactly 300, so the next Open spends it all.
		player.AddResources(1, 0, 0, false, "test", "test", false);
		popup.Open();
		Assert.Equal(1, player.GetBuildingLevelByBuildingType(BuildingType.DEFENSE));
		Assert.Equal(0, player.GetTitanium());
		Assert.Equal(100, player.GetUranium());
		GameServer.PlayerRecord record = TestGame.ServerPlayer;
		TestGame.Run(() => record.Commands.Any(c => (string)c["cmd"] == "upgrade_done" && (string)c["building"] == "defense"));
		// Opening sends upgrade_start and then upgrade_done, so the done is last and the start
		// right before it.
		Assert.Equal("upgrade_start", (string)record.Commands[record.Commands.Count - 2]["cmd"]);
		TestGame.Boot(data);
		Assert.Equal(1, PlayerManager.Instance.player.GetBuildingLevelByBuildingType(BuildingType.DEFENSE));
		Assert.Equal(100, PlayerManager.Instance.player.GetUranium());
	}

	[Fact]
	public void ReachingALevelsXpGivesThatLevelsRewardsAndSendsTheLevelUp()
	{
		string data = TestGame.BootPastTutorial();
		Scene();
		Player player = PlayerManager.Instance.player;
		MegaManager.Instance.topBar = TestGame.Make<TopBarController>(2, t => t.buildingInfo.gameObject.SetActive(false));
		PopupLevelUpRewards popup = TestGame.Make<PopupLevelUpRewards>(2, p =>
		{
			p.content = new GameObject("Content").AddComponent<RectTransform>();
			GameObject slot = new GameObject("Slot");
			slot.transform.SetParent(p.content);
			p.resources.transform.SetParent(slot.transform);
			FullResourcesCard card = TestGame.Make<FullResourcesCard>(2, c =>
			{
				c.infoFrameObj.AddComponent<RectTransform>();
				c.card.titaniumObjs = new[] { new GameObject(), new GameObject() };
				c.card.uraniumObjs = new[] { new GameObject(), new GameObject() };
				c.card.creditsObjs = new[] { new GameObject(), new GameObject() };
			});
			card.gameObject.name = "FullResources";
			card.transform.SetParent(slot.transform);
			GameObject buildingSlot = new GameObject("BuildingSlot");
			buildingSlot.transform.SetParent(p.content);
			p.building = TestGame.Make<FullBuildingCard>(2, c => c.infoFrameObj.AddComponent<RectTransform>()).gameObject;
			p.building.name = "FullBuildingCard";
			p.building.transform.SetParent(buildingSlot.transform);
		}, false);
		TestGame.Make<PopupManager>(2, p => p.popupLevelUpRewards = popup.gameObject.AddComponent<RectTransform>());
		// Waits for the player's offers to load before gaining XP.
		TestGame.Run(() => player.offers != null);
		int titanium = player.GetTitanium();
		int uranium = player.GetUranium();

		// 50 XP crosses no level and AddXP returns 0. The next 100 reaches level 2 and returns the
		// old level, 1.
		Assert.Equal(0, player.AddXP(50, null));
		int oldLevel = player.AddXP(100, null);
		Assert.Equal(1, oldLevel);
		// Shows the rewards from the new level, counting the levels gained since oldLevel.
		PopupManager.Instance.ShowLevelUpReward(player.Level, player.Level - oldLevel, null);

		// The level pays 200 titanium and 100 uranium.
		Assert.Equal(titanium + 200, player.GetTitanium());
		Assert.Equal(uranium + 100, player.GetUranium());
		// The level's building reward: the academy's upgrade to level 2 runs.
		int upgradeEnd = player.upgradeInfo["academy"].upgradeTime;
		Assert.Equal(1, player.GetBuildingLevelByBuildingType(BuildingType.ACADEMY));
		GameServer.PlayerRecord record = TestGame.ServerPlayer;
		// The collect button is waited on along with the server's command and titanium, since it
		// may not be interactable at once.
		TestGame.Run(() => record.Commands.Any(c => (string)c["cmd"] == "player_levelup") && (int)record.CopyState()["resources"]["t"] == titanium + 200 && popup.btnCollect.interactable);
		popup.CollectPressed();
		Assert.False(popup.gameObject.activeSelf);
		TestGame.Boot(data);
		Assert.Equal(upgradeEnd, PlayerManager.Instance.player.upgradeInfo["academy"].upgradeTime);
		Assert.Equal(1, PlayerManager.Instance.player.GetBuildingLevelByBuildingType(BuildingType.ACADEMY));
	}

	// The player model as Player.SaveData writes it.
	private static JSONClass Saved()
	{
		// The start's chat logs first: a room's refresh takes MegaManager's one delayed call, which a pending save waits in.
		TestGame.Run(() => ChatManager.Instance.messages.ContainsKey("global") && ChatManager.Instance.messages.ContainsKey("alliance"));
		// The key is deleted first, so the HasKey wait passes only once this SaveData call has
		// written it.
		PlayerPrefs.DeleteKey("userData");
		PlayerManager.Instance.player.SaveData();
		TestGame.Run(() => PlayerPrefs.HasKey("userData"));
		return JSON.Parse(PlayerPrefs.GetString("userData")).AsObject;
	}

	// What the main menu scene holds beside the managers: the camera and the sound manager.
	private static void Scene()
	{
		new GameObject("Main Camera") { tag = "MainCamera" }.AddComponent<Camera>();
		TestGame.Make<SoundManager>(2, s =>
		{
			// Every array is sized by its enum, so each Sounds and Music value has a slot.
			s.sounds = new AudioClip[Enum.GetValues(typeof(Sounds)).Length];
			s.soundsVolume = new float[s.sounds.Length];
			s.soundsRandomPitch = new Vector2[s.sounds.Length];
			s.musics = new AudioClip[Enum.GetValues(typeof(Music)).Length];
			s.musicsVolume = new float[s.musics.Length];
		});
	}

	private static Transform StatsRow()
	{
		// A stats row: a RectTransform named Level with Prod and Max Text children.
		GameObject row = new GameObject("Level");
		row.AddComponent<RectTransform>();
		foreach (string name in new[] { "Prod", "Max" })
		{
			GameObject label = new GameObject(name);
			label.AddComponent<Text>();
			label.transform.SetParent(row.transform);
		}
		return row.transform;
	}

	[Fact]
	public void TheInfoPanelShowsOnlyTheLastPanelAskedFor()
	{
		// Both panels are switched off before asking, so only ShowMenu's choice can turn one on.
		InfoPanelManager info = TestGame.Make<InfoPanelManager>(0);
		info.forgeNomal.SetActive(false);
		info.hangarNormal.SetActive(false);
		info.ShowMenu(InfoPanelType.FORGE_NORMAL);
		// Asking for the hangar panel after the forge panel must hide the forge one again.
		info.ShowMenu(InfoPanelType.HANGAR_NORMAL);
		Assert.False(info.forgeNomal.activeSelf);
		Assert.True(info.hangarNormal.activeSelf);
	}
}
