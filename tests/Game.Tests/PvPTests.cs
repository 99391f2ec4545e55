/*
 * Exercises the player-versus-player features end to end: each test boots one or two players
 * against the test game server, builds only the panels and managers the feature needs with
 * TestGame.Make, calls the same handlers the UI would, and checks both the client's model and the
 * server's stored state. Server-side effects are awaited with TestGame.Run until the expected
 * command or request shows up in the player's record. Opponent registers a second player and keeps
 * the booted player's data folder in _data, so a test can boot that player again after changing
 * server state. Attack posts another player's result over HTTP, and Find opens the opponent list
 * to reach a given opponent. Dispose clears the static PvP and loading flags that scouting and
 * attacking leave set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class PvPTests : IDisposable
{
	/// <summary>
	/// Data folder of the player booted second in Opponent; null until Opponent runs, and passed to
	/// TestGame.Boot to restart that same player.
	/// </summary>
	private string _data;

	// The battle scene that a scout or attack loads takes the PvP map and loading flags over; no such scene is made here, so they are cleared.
	public void Dispose()
	{
		GlobalVariables.PvP.MAP_NAME = string.Empty;
		UILoadingPanelControl.SHOW_ON_LOAD = UILoadingPanelControl.DO_NOT_HIDE_ON_LOAD = false;
	}

	[Fact]
	public void TheRankingsListThePlayersByTrophiesShowTheTournamentsPrizesAndTimerAndAFinishedTournamentsPrizeIsClaimed()
	{
		TestGame.BootPastTutorial();
		// Set on the server after the boot, so the 1000 checked below can only reach the client
		// through a later server reply.
		TestGame.ServerPlayer.UpdateState(s => s["player"]["trophies"] = 1000);
		TopBar();
		// Ten ranking rows plus the player's own row; the prize tab prefab is made inactive so
		// that only its clones under pricesRoot are counted.
		RankingPanel panel = TestGame.Make<RankingPanel>(1, p =>
		{
			p.slots = Enumerable.Range(0, 10).Select(i => Slot()).ToArray();
			p.mySlot = Slot();
			p.PriceTabPrefab = TestGame.Make<PrizeSlot>(1, s => s.bgs = new Sprite[4]).gameObject;
			p.PriceTabPrefab.SetActive(false);
			p.scrollRect.viewport = p.scrollRect.GetComponent<RectTransform>();
			// With Hall of Fame on, Init loads the ranking list rather than the tournament view.
			p.toggleHallOfFame.isOn = true;
		});

		panel.Init();
		TestGame.Run(() => panel.loaded.gameObject.activeSelf);
		Assert.Equal(1000, PlayerManager.Instance.player.trophies);
		Assert.Equal("1000", panel.slots[0].lblTrophies.text);
		Assert.Equal(1, panel.pricesRoot.transform.childCount);
		Assert.Equal("100", panel.pricesRoot.transform.GetChild(0).GetComponent<PrizeSlot>().lblCredits.text);

		// Both toggles are set before ToggleChanged is called so that it sees the tournament view
		// chosen.
		panel.toggleHallOfFame.isOn = false;
		panel.toggleTournament.isOn = true;
		panel.ToggleChanged();
		TestGame.Run(() => panel.sliderTimer.gameObject.activeSelf && panel.lblTimer.text.Length > 0);
		Assert.True(panel.checkPricesButton.gameObject.activeSelf);
		ButtonGoToPvP button = TestGame.Make<ButtonGoToPvP>(1, b => b.onOffGraphics = new Image[0]);
		button.Init();
		// The button and the panel count down to the same tournament end, so their texts match
		// once both have refreshed in the same second; Run retries until they do.
		TestGame.Run(() => button.lblProgress.text == panel.lblTimer.text);

		// The tournament before the current one, e.g. a current ranking of "12" gives "11".
		string finished = (int.Parse(PVPCommunicationManager.currentRanking) - 1).ToString();
		// First place's prize is the 100 credits shown above, so the player's 50 starting credits
		// become 150 on the client and, after pvp_claim, on the server.
		TestGame.Make<RewardPanel>().Init(finished, 1);
		Assert.Equal(150, PlayerManager.Instance.player.GetCredits());
		TestGame.Run(() => TestGame.ServerPlayer.Commands.Any(c => (string)c["cmd"] == "pvp_claim" && (string)c["ranking"] == finished));
		Assert.Equal(150, (int)TestGame.ServerPlayer.CopyState()["resources"]["c"]);
	}

	[Fact]
	public void AFinishedTournamentsClaimFromAPlaceWithoutAPrizeGivesNothingAndIsStillSent()
	{
		TestGame.BootPastTutorial();
		TopBar();
		int credits = PlayerManager.Instance.player.GetCredits();
		string finished = (int.Parse(PVPCommunicationManager.currentRanking) - 1).ToString();
		// pvp.json's prizes reach place 10.
		TestGame.Make<RewardPanel>().Init(finished, 11);
		// No prize means no credits are added, but the claim command is still queued.
		Assert.Equal(credits, PlayerManager.Instance.player.GetCredits());
		TestGame.Run(() => TestGame.ServerPlayer.Commands.Any(c => (string)c["cmd"] == "pvp_claim" && (string)c["ranking"] == finished));
	}

	[Fact]
	public void ScoutingAFoundOpponentSpendsAScoutPointAndSendsPvpScoutAndWithNoPointLeftTheCodeRefuses()
	{
		// The booted player is the second one; the returned id belongs to the first.
		string opponent = Opponent();
		MakeSoundAndPopups();
		LoadingPanel();
		PVPOponentColony colony = Find(opponent);
		DefenseBuilding defense = (DefenseBuilding)PlayerManager.Instance.player.GetBuildingByBuildingType(BuildingType.DEFENSE);
		// A startTs of 0 means a very large elapsed time, so the points are full.
		Assert.Equal(0, defense.startTs);

		colony.ScoutPressed();
		Assert.Equal(PvPMode.SCOUT, GlobalVariables.PvP.PVP_MODE);
		Assert.Equal(opponent, GlobalVariables.PvP.ENEMY_USER_ID);
		int spent = defense.startTs;
		// Scout points come from the time elapsed since startTs divided by time2point, so spending
		// one moves startTs to leave four points' worth of time: with a time2point of 600, startTs
		// becomes about now − 2400.
		Assert.Equal(4, (Utils.GetTimestamp() - spent) / GameDataManager.Instance.scoutsPointData.time2point);
		TestGame.Run(() => TestGame.ServerPlayer.Commands.Any(c => (string)c["cmd"] == "pvp_scout"));
		// The server keeps the same start time that the client set.
		Assert.Equal(spent, (int)TestGame.ServerPlayer.CopyState()["maps"]["pvp"]["start"]);

		// No time has elapsed, so no scout point is available and ScoutPressed shows the alert
		// instead of scouting.
		defense.startTs = Utils.GetTimestamp();
		colony.ScoutPressed();
		Assert.True(PopupManager.Instance.popupAlert.gameObject.activeSelf);
		// The queue sends in order: once a later command is in, a second scout would be in too.
		CommandManager.Instance.AddCommand(new CheckPointCommand(99));
		TestGame.Run(() => TestGame.ServerPlayer.Commands.Any(c => (string)c["cmd"] == "funnel_checkpoint" && (int)c["id"] == 99));
		Assert.Single(TestGame.ServerPlayer.Commands, c => (string)c["cmd"] == "pvp_scout");
	}

	[Fact]
	public void BuyingScoutPointsRefillsThemForCreditsAndSendsScoutBuyAndWithTooFewCreditsTheCodeRefuses()
	{
		TestGame.BootPastTutorial();
		TopBar();
		MakeSoundAndPopups();
		Player player = PlayerManager.Instance.player;
		DefenseBuilding defense = (DefenseBuilding)player.GetBuildingByBuildingType(BuildingType.DEFENSE);
		// Zero elapsed time, hence the label "0".
		defense.startTs = Utils.GetTimestamp();
		SharedImagesManagerEx.Instance.flotingResources = TestGame.Make<UIFloatingResources>(0).gameObject;
		ScoutsPanel panel = TestGame.Make<ScoutsPanel>(1, p =>
		{
			p.gameObject.AddComponent<Canvas>();
			p.buyButton.gameObject.AddComponent<Button>();
		});
		Assert.Equal("0", panel.lblScouts.text);

		// Buying refills the points by resetting startTs to 0 and costs 5 credits: 50 → 45, on
		// both client and server.
		panel.BuyPressed();
		Assert.Equal(0, defense.startTs);
		Assert.Equal(45, player.GetCredits());
		TestGame.Run(() => TestGame.ServerPlayer.Commands.Any(c => (string)c["cmd"] == "scout_buy"));
		Assert.Equal(45, (int)TestGame.ServerPlayer.CopyState()["resources"]["c"]);

		defense.startTs = Utils.GetTimestamp();
		// 45 − 42 leaves 3 credits, fewer than a buy costs, so BuyPressed opens the store popup
		// and changes neither the points nor the credits.
		player.RemoveResources(0, 0, 42, "test", "pvp");
		panel.BuyPressed();
		Assert.True(PopupManager.Instance.popupStore.gameObject.activeSelf);
		Assert.NotEqual(0, defense.startTs);
		Assert.Equal(3, player.GetCredits());
	}

	[Fact]
	public void AnAttackPushedToTheOnlineDefenderIsSettledWithPvpEndDefenderAndTheBattleLogListsItWithItsReportAndRevenge()
	{
		string attacker = Opponent();
		MakeSoundAndPopups();
		LoadingPanel();
		Player player = PlayerManager.Instance.player;
		int titanium = player.GetTitanium();

		// The other player's win against this player arrives while it is online; settling it takes
		// 50 titanium, and the server's titanium must match the client's.
		Attack(attacker, ConnectionManager.userID);
		TestGame.Run(() => TestGame.ServerPlayer.Commands.Any(c => (string)c["cmd"] == "pvp_end_defender"));
		Assert.Equal(titanium - 50, player.GetTitanium());
		Assert.Equal(player.GetTitanium(), (int)TestGame.ServerPlayer.CopyState()["resources"]["t"]);

		BattleLogPanel log = TestGame.Make<BattleLogPanel>(1, p =>
		{
			p.BattleLogSlotPrefab = TestGame.Make<BattleLogSlot>().gameObject;
			p.BattleLogSlotPrefab.SetActive(false);
			// The defense toggle makes the log list attacks on this player.
			p.toggleDefense.isOn = true;
		});
		log.Init();
		TestGame.Run(() => log.loaded.gameObject.activeSelf);
		BattleLogSlot slot = log.slots.Single();
		Assert.True(slot.gameObject.activeSelf && slot.btnRevenge.gameObject.activeSelf);
		log.ShowBattleReport(slot.data);
		Assert.True(log.reportPanel.gameObject.activeSelf);
		Assert.Equal("50", log.reportPanel.lblTitanium.text);

		// Revenge needs the loading panel built above; it loads the BattleEditor scene against the
		// attacker.
		slot.RevengePressed();
		TestGame.Run(() => TestGame.Scene == "BattleEditor");
		Assert.Equal(PvPMode.ATTACK_BATTLE_REVANGE, GlobalVariables.PvP.PVP_MODE);
		Assert.Equal(attacker, GlobalVariables.PvP.ENEMY_PLAYER.UID);
	}

	[Fact]
	public void AnArtifactThatALostDefenseTakesFromSeveralOfItsRarityLeavesTheServerToo()
	{
		string attacker = Opponent();
		// Changed on the server, then the same player is booted again so that the client also
		// holds two poor artifacts before the attack.
		TestGame.ServerPlayer.UpdateState(s => s["artifacts"]["poor"] = 2);
		TestGame.Boot(_data);
		TopBar();
		MakeSoundAndPopups();
		LoadingPanel();

		Attack(attacker, ConnectionManager.userID);
		TestGame.Run(() => TestGame.ServerPlayer.Commands.Any(c => (string)c["cmd"] == "pvp_end_defender"));
		// The lost defense takes one of the two, and the server's count drops the same way.
		Assert.Equal(1, PlayerManager.Instance.player.artifacts["poor"]);
		Assert.Equal(1, (int)TestGame.ServerPlayer.CopyState()["artifacts"]["poor"]);
	}

	[Fact]
	public void AnAttackLeftUnfinishedIsSettledOnTheNextStartAsALossWithPvpEndAttackerAndTheResult()
	{
		string defender = Opponent();
		LoadingPanel();
		// AttackPressed fills GlobalVariables.PvP with the defender, map, ranking, level and
		// trophy bet that are stored next.
		Find(defender).AttackPressed();
		Titan titan = PlayerManager.Instance.player.completedTitans["1"];
		// What SelectTeamPopupControl_NEW.AttackPressedPvP stores as the battle starts.
		Utils.StorePVPInfo(GlobalVariables.PvP.ENEMY_USER_ID, GlobalVariables.PvP.MAP_NAME, new List<Titan> { titan }, GlobalVariables.PvP.RANKING, GlobalVariables.PvP.LEVEL, GlobalVariables.PvP.TROFIEZ_BET.lose);
		TestGame.ServerPlayer.UpdateState(s => s["player"]["trophies"] = 100);

		// Restarting with the stored battle still present is what makes the start settle it as a
		// loss.
		TestGame.Boot(_data);
		TopBar();
		Assert.True(Utils.CheckStoredPVP());
		Assert.False(PlayerPrefs.HasKey("stored_pvp"));
		// The lost battle leaves the titan's armor at 0.
		Assert.Equal(0f, PlayerManager.Instance.player.titans[titan.uid].armor);
		TestGame.Run(() => TestGame.ServerPlayer.Commands.Any(c => (string)c["cmd"] == "pvp_end_attacker" && !(bool)c["win"] && (int)c["defender"] == int.Parse(defender)));
		TestGame.Run(() => TestGame.ServerPlayer.Requests.Any(r => r.Path == "pvp/result" && r.Fields["result"] == "lose"));
		// The stake here moves 10 trophies: the attacker goes from 100 to 90 and the defender, a
		// new player with none, from 0 to 10.
		TestGame.Run(() => PlayerManager.Instance.player.trophies == 90);
		Assert.Equal(10, (int)TestGame.Server.Find(defender).CopyState()["player"]["trophies"]);
	}

	[Fact]
	public void AnOpponentsTitanHasTheLevelOfItsXp()
	{
		string opponent = Opponent();
		TestGame.Server.Find(opponent).UpdateState(s => s["titans"]["1"]["xp"] = 500);
		LoadingPanel();
		Find(opponent).AttackPressed();
		// The client derives the level from xp when it reads the opponent's data: 500 xp gives
		// level 3.
		Assert.Equal(500u, GlobalVariables.PvP.ENEMY_PLAYER.titans["1"].xp);
		Assert.Equal(3u, GlobalVariables.PvP.ENEMY_PLAYER.titans["1"].level);
	}

	/// <summary>
	/// Opens a PVPManager with three opponent slots, waits for it to connect, and returns the slot
	/// showing the given opponent; Single throws when no slot, or more than one, shows that
	/// opponent.
	/// </summary>
	private static PVPOponentColony Find(string opponent)
	{
		PVPManager pvp = TestGame.Make<PVPManager>(1, m => m.oponentColonies = new[] { TestGame.Make<PVPOponentColony>(), TestGame.Make<PVPOponentColony>(), TestGame.Make<PVPOponentColony>() });
		pvp.Open();
		TestGame.Run(() => pvp.connectedPanel.activeSelf);
		return pvp.oponentColonies.Single(c => c.mapData != null && c.mapData["player"].Value == opponent);
	}

	// The other player's device posts the result of its attack, as ConnectionManager.SendPVPResult posts it.
	private static void Attack(string attacker, string defender)
	{
		// Built from the game's own service URL, so the post reaches the same server that the
		// client talks to.
		string url = StandIn.ServerAddress.Rewrite("https://" + ConnectionManager.Instance.GetUrl(ConnectionManager.SERVICE.GAME) + "/pvp/result");
		Dictionary<string, string> form = new Dictionary<string, string> { ["player"] = attacker, ["defender"] = defender, ["result"] = "win", ["data"] = "{\"s\":7,\"l\":1,\"total_power\":40}" };
		using (HttpClient http = new HttpClient())
			Assert.True(http.PostAsync(url, new FormUrlEncodedContent(form)).Result.IsSuccessStatusCode);
	}

	// A second player, past the first tutorial, registered before the player that the test then boots.
	private string Opponent()
	{
		TestGame.BootPastTutorial();
		// Read before the second boot, which replaces ConnectionManager.userID with the new
		// player's id.
		string id = ConnectionManager.userID;
		_data = TestGame.BootPastTutorial();
		TopBar();
		return id;
	}

	// The scenes' loading doors (UILoadingPanelControl finds its panel and doors by name).
	private static void LoadingPanel()
	{
		GameObject loading = new GameObject("UILoadingPanel");
		// Kept inactive while the children are added, so UILoadingPanelControl's Awake runs only
		// when the object is activated and then finds the panel and both doors.
		loading.SetActive(false);
		loading.AddComponent<RectTransform>();
		GameObject panel = new GameObject("panel");
		panel.transform.SetParent(loading.transform);
		foreach (string door in new[] { "DoorRight", "DoorLeft" })
			new GameObject(door).AddComponent<RectTransform>().transform.SetParent(panel.transform);
		loading.AddComponent<UILoadingPanelControl>();
		loading.SetActive(true);
	}

	private static void TopBar()
	{
		// Puts a fresh top bar in MegaManager; MakeSoundAndPopups hands it to the store popup, so
		// TopBar has to be called first.
		MegaManager.Instance.topBar = TestGame.Make<TopBarController>(0, t =>
		{
			t.buildingInfo.gameObject.SetActive(false);
			TestGame.Fill(t.goalButton, 0);
			t.goalButton.notificationText.text = "0";
		});
	}

	internal static void MakeSoundAndPopups()
	{
		new GameObject("Main Camera") { tag = "MainCamera" }.AddComponent<Camera>();
		// Each audio array is sized to its enum so that every Sounds and Music value has an entry.
		int sounds = Enum.GetValues(typeof(Sounds)).Length;
		int musics = Enum.GetValues(typeof(Music)).Length;
		TestGame.Make<SoundManager>(0, s =>
		{
			s.musics = new AudioClip[musics];
			s.musicsVolume = new float[musics];
			s.sounds = new AudioClip[sounds];
			s.soundsVolume = new float[sounds];
			// Each sound's pitch pair is (1, 1).
			s.soundsRandomPitch = Enumerable.Repeat(Vector2.one, sounds).ToArray();
		});
		TestGame.Make<PopupManager>(0, p =>
		{
			TestGame.Fill(p.popupAlert.gameObject.AddComponent<PopupAlert>(), 0);
			PopupStore store = p.popupStore.gameObject.AddComponent<PopupStore>();
			TestGame.Fill(store, 0);
			// The store popup takes whatever top bar MegaManager holds at this moment.
			store.topBar = MegaManager.Instance.topBar;
		});
	}

	private static RankingSlot Slot()
	{
		// A ranking row with four badge images.
		return TestGame.Make<RankingSlot>(1, s => s.badges = new[] { TestGame.Make<Image>(), TestGame.Make<Image>(), TestGame.Make<Image>(), TestGame.Make<Image>() });
	}
}
