using System;
using System.Linq;
using System.Text.Json.Nodes;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class HangarJobsTests
{
	[Fact]
	public void FusingAMaterialRaisesTheTitanXpByTheFuserRuleRemovesItAndSendsFuserFuse()
	{
		Player player = BootWith(s => { s["pieces"]["5"] = Piece("body", 300); s["pieces"]["6"] = Piece("legs", 49); });
		FusionController fuser = Fuser(player, "5", "6");
		uint xp = player.titans["1"].xp;

		fuser.Fuse();

		// xp2base basic_basic: divisor 1, 10 titanium a material
		Assert.Equal(xp + 300 + 49, player.titans["1"].xp);
		Assert.Equal(2u, player.titans["1"].level);
		Assert.False(player.GetTitanParts().ContainsKey("5") || player.GetTitanParts().ContainsKey("6"));
		Assert.Equal(480, player.GetTitanium());
		TestGame.Run(() => Sent("fuser_fuse", c => (int)c["titan"] == 1 && c["material"].AsArray().Count == 2));
	}

	[Fact]
	public void AFuseCostingMoreTitaniumThanThePlayerHasIsRefused()
	{
		Player player = BootWith(s => { s["pieces"]["5"] = Piece("body", 300); s["resources"]["t"] = 5; });
		FusionController fuser = Fuser(player, "5");
		PopupManager popups = PopupManager.Instance;

		fuser.Fuse();

		Assert.Equal(1u, player.titans["1"].xp);
		Assert.Equal(5, player.GetTitanium());
		Assert.True(player.GetTitanParts().ContainsKey("5"));
		Assert.True(popups.popupNoResources.gameObject.activeSelf);
	}

	[Fact]
	public void ATitanAtItsRanksLastLevelRanksUpForTheCostAndArtifactsAndSendsFuserRankup()
	{
		// xp 500 is level 3, rank 1's last (rank_1_max 3)
		Player player = BootWith(s => { s["titans"]["1"]["xp"] = 500; s["artifacts"]["poor"] = 2; });
		FusionController fuser = Fuser(player);
		fuser.artifactsPanel.artifacts = new[] { TestGame.Make<FusionArtifact>(2, a => a.back.AddComponent<RectTransform>()) };
		fuser.artifactsPanel.btnRankUp.gameObject.AddComponent<PayResourcesButton>();
		fuser.RefreshArtifacts();
		fuser.rankAnimation.glows = Glows(1);
		fuser.rankAnimation.paths = new[] { new GameObject() };
		fuser.statsTable.gameObject.AddComponent<CanvasGroup>().gameObject.AddComponent<CanvasGroupFader>();
		// the titan that the fuser's Init shows
		fuser.InstantiateTitan();

		fuser.RankUp();

		// fuser rank_2 tank_basic: 200 titanium and one poor artifact (slot_1)
		Assert.Equal(2, player.titans["1"].rank);
		Assert.Equal(300, player.GetTitanium());
		Assert.Equal(1, player.artifacts["poor"]);
		TestGame.Run(() => Sent("fuser_rankup"));
		// The animation's end refreshes the titan in place of the old one.
		TestGame.Run(() => !fuser.rankAnimation.animating);
		Assert.Single(fuser.rootTitan.GetComponentsInChildren<Mech>());
	}

	[Fact]
	public void AFullSetIsAssembledSpedUpAndClaimedWithFullArmour()
	{
		Player player = BootWith(s => NewTitan(s, "2", new JsonObject { ["collect"] = "" }));
		Titan titan = player.titans["2"];
		HangarTitanVisualizer hangar = Hangar(titan);

		hangar.AssembleButtonPressed();

		// hangar assembler_cost "0": 100 titanium, 60 s
		Assert.Equal(400, player.GetTitanium());
		Assert.False(titan.collected);
		Assert.InRange(titan.collect - Utils.GetTimestamp(), 59, 60);
		hangar.SpeedupAssemblePressed();
		Assert.True(titan.collect <= Utils.GetTimestamp());
		// the main menu's bars that a claim refreshes (its own start left out) and the claim's effect
		TestGame.Make<MainMenuController>(2).enabled = false;
		TestGame.Make<SharedEffectsManager>(2).titanAssembledFx = new GameObject("AssembledFx");
		new GameObject("Titan").AddComponent<Animator>().transform.SetParent(hangar.rootNode);
		hangar.ClaiMAssemblePressed();
		Assert.True(titan.collected);
		Assert.Equal(titan.stats.armor, titan.armor);
		TestGame.Run(() => Sent("collection_start", c => (int)c["id"] == 2) && Sent("collection_speedup") && Sent("collection_claim"));
	}

	[Fact]
	public void ADamagedTitanIsRepairedAtOnceAndADestroyedOneRepairsOverTimeOrBySpeedUp()
	{
		Player player = BootWith(s =>
		{
			s["titans"]["1"]["armor"] = 1;
			NewTitan(s, "2", new JsonObject { ["end"] = "" });
		});
		Titan damaged = player.titans["1"], destroyed = player.titans["2"];
		int[] cost = damaged.repairCost, cost2 = destroyed.repairCost;

		Hangar(damaged).RepairPressed();
		HangarTitanVisualizer hangar = Hangar(destroyed);
		hangar.RepairPressed();

		// repair_cost "0": titanium from 10 (whole) to 50 (destroyed) by the armour lost
		Assert.Equal(damaged.stats.armor, damaged.armor);
		Assert.Equal(50, cost2[0]);
		Assert.Equal(500 - cost[0] - cost2[0], player.GetTitanium());
		Assert.Equal(0u, destroyed.armor);
		Assert.Equal(Utils.GetTimestamp() + 60, destroyed.endRepairTs);
		hangar.SpeedupRepairPressed();
		Assert.Equal(destroyed.stats.armor, destroyed.armor);
		TestGame.Run(() => Sent("titan_repair") && Sent("titan_start_repair") && Sent("titan_regenerate_speedup"));
	}

	[Fact]
	public void RepairAllRepairsEveryDamagedTitanOfTheHangarForTheirCostsTogether()
	{
		Player player = BootWith(s => { s["titans"]["1"]["armor"] = 1; NewTitan(s, "2", new JsonObject { ["armor"] = 1 }); });
		Titan first = player.titans["1"], second = player.titans["2"];
		HangarController hangar = HangarScreen();
		int cost = first.repairCost[0] + second.repairCost[0];

		hangar.RepairAllPressed();

		Assert.Equal(first.stats.armor, first.armor);
		Assert.Equal(second.stats.armor, second.armor);
		Assert.Equal(500 - cost, player.GetTitanium());
		TestGame.Run(() => Sent("titan_repair", c => (int)c["titan"] == 1) && Sent("titan_repair", c => (int)c["titan"] == 2));
	}

	[Fact]
	public void ASkillIsLevelledWithResourcesAndAPointAndThePointsAreRefilledWithCredits()
	{
		// a pilot above level 1 (xp_min 100) with its first skill at level 1
		Player player = BootWith(s => { s["pilots"]["nova"]["xp"] = 1000; s["pilots"]["nova"]["skills"]["shield_wall"] = 1; });
		AcademyBuilding academy = (AcademyBuilding)player.GetBuildingByBuildingType(BuildingType.ACADEMY);
		AcademyController screen = TestGame.Make<AcademyController>(2);
		screen.skillsPointPanel.buyButton.gameObject.AddComponent<RectTransform>().SetParent(new GameObject("Canvas").AddComponent<Canvas>().transform);
		UIAcademySkill skill = TestGame.Make<UIAcademySkill>(2, k =>
		{
			k.gameObject.AddComponent<RectTransform>();
			k.btnLevelUp.gameObject.AddComponent<RectTransform>();
			k.notMaxColorsGradient = new Color[2];
		});
		screen.skillsPanel.skills = new UISkill[] { skill };
		StandIn.EngineLoop.RunFrame();
		screen.PilotSelected(TestGame.Make<UINewAcademyPilot>(2, p => p.pilot = "nova"));
		Assert.True(skill.btnLevelUp.gameObject.activeSelf);

		skill.LevelUpPressed();

		// shield_wall at level 1 costs t_min 100, u_min 0; a full academy (start 0) then counts one point used
		Assert.Equal(2, player.pilots["nova"].skills["shield_wall"]);
		Assert.Equal(400, player.GetTitanium());
		Assert.NotEqual(0, academy.startTs);
		screen.skillsPointPanel.BuyPressed();
		Assert.Equal(0, academy.startTs);
		Assert.Equal(45, player.GetCredits());
		TestGame.Run(() => Sent("skill_upgrade", c => (string)c["pilot"] == "nova") && Sent("skillpoint_buy"));
	}

	[Fact]
	public void KeptPilotCardsReachingTheUnlockCountUnlockThePilotOnAFreeTitanOfItsClass()
	{
		// nova's medal_2 is 10 cards (medal_1 is 0): the first count that unlocks it
		Player player = BootWith(s =>
		{
			((JsonObject)s["pilots"]).Remove("nova");
			s["buildings"]["academy"]["pilot_cards"]["nova"] = 10;
		});

		Assert.Equal(2, player.pilots["nova"].medals);
		Assert.Equal("nova", player.titans["1"].pilot.name);
		TestGame.Run(() => Sent("pilot_unlock", c => (string)c["pilot"] == "nova"));
	}

	[Fact]
	public void AFreeForgeBoxAddsWhatItRollsStartsTheForgeTimerWhichCreditsSpeedUp()
	{
		Player player = BootWith(s => { });
		int pieces = player.GetTitanParts().Count;
		NewForgeController forge = Forge();

		forge.buttons[0].ClaimPressed();

		// forge box 1: free once (then 100 titanium), three rolls, one roll a wait of 3600 s
		Assert.Equal(500, player.GetTitanium());
		Assert.False(player.forge.HasFree(1));
		Assert.NotEqual(0, player.forge.startTs);
		// back on the boxes once the box's closing tween is over, the box opened and its content's speed-up pressed
		forge.HomePressed();
		StandIn.EngineLoop.RunFrame();
		forge.buttons[0].Pressed();
		forge.buttons[0].boxContentController.SpeedupPressed();
		// wait_c: 5 credits end the wait
		Assert.Equal(0, player.forge.startTs);
		Assert.Equal(45, player.GetCredits());
		// a roll of no piece sends no "pieces"
		TestGame.Run(() => Sent("forge_package", c => (int)c["package"] == 1 && (c["pieces"]?.AsArray().Count ?? 0) == player.GetTitanParts().Count - pieces) && Sent("forge_recharge"));
	}

	[Fact]
	public void APaidForgeBoxTakesItsCostAndTheNextIsRefusedWhenThePlayerCannotPay()
	{
		Player player = BootWith(s => s["resources"]["t"] = 300);
		NewForgeController forge = Forge();

		forge.buttons[1].ClaimPressed();

		// forge box 2: 200 titanium, one roll
		Assert.Equal(100, player.GetTitanium());
		TestGame.Run(() => Sent("forge_package", c => (int)c["package"] == 2));
		forge.BuyNextPressed();
		Assert.Equal(100, player.GetTitanium());
		Assert.True(PopupManager.Instance.popupNoResources.gameObject.activeSelf);
	}

	// The forge screen as the scene holds it (its box button and reward card prefabs), opened.
	private static NewForgeController Forge()
	{
		TestGame.Make<SharedEffectsManager>(2);
		NewForgeController forge = TestGame.Make<NewForgeController>(2, f =>
		{
			f.snap = TestGame.Make<SimpleRectSnap>(2);
			f.boxButtonPrefab = TestGame.Make<ForgeTypeButton>(3, b =>
			{
				b.bgs = new Sprite[1];
				b.imgs = new Sprite[1];
				b.boxContentController.backs = new Sprite[1];
				b.boxContentController.controller = b;
				b.boxContentController.transform.SetParent(b.transform);
				Table(b.boxContentController.piece);
				foreach (Component card in new Component[] { b.boxContentController.piece, b.boxContentController.pilotTuntable, b.boxContentController.artifactTuntable })
				{
					card.gameObject.AddComponent<RectTransform>();
				}
				b.lblFree.gameObject.AddComponent<UILocalization>();
				b.boxContentController.lblFree.gameObject.AddComponent<UILocalization>();
			}).gameObject;
			f.pieceRoot = Card<FullCardPiece>(c =>
			{
				Table(c.card);
				c.infoFrameObj.AddComponent<RectTransform>();
			});
			f.pilotRoot = Card<FullPilotCard>(c => c.infoFrameObj.AddComponent<RectTransform>());
			f.artifactRoot = Card<FullCardArtifact>(c => c.infoFrameObj.AddComponent<RectTransform>());
			new GameObject("Text").AddComponent<Text>().gameObject.AddComponent<UILocalization>().transform.SetParent(f.btnBuyNext.transform);
		});
		forge.Init();
		return forge;
	}

	// A piece card's stats table: its five stars and the damage icon under its attack root.
	private static void Table(CardPiece card)
	{
		card.pieceTable.stars = Enumerable.Range(0, 5).Select(i => new GameObject().AddComponent<Image>()).ToArray();
		new GameObject("ico_damage").AddComponent<RectTransform>().SetParent(card.pieceTable.attackRoot.transform);
	}

	// A forge reward card prefab, with its "btn" child.
	private static GameObject Card<T>(Action<T> set = null) where T : Component
	{
		GameObject card = TestGame.Make(2, set).gameObject;
		new GameObject("btn").transform.SetParent(card.transform);
		return card;
	}

	private static bool Sent(string cmd, Func<JsonObject, bool> match = null)
	{
		return TestGame.ServerPlayer.Commands.Any(c => (string)c["cmd"] == cmd && (match == null || match(c)));
	}

	private static JsonObject Piece(string part, int xp, string titan = null)
	{
		JsonObject piece = new JsonObject { ["class"] = "tank", ["part"] = part, ["cat"] = "basic", ["mod"] = titan == null ? "x" : "y", ["rarity"] = "poor", ["xp"] = xp };
		if (titan != null) piece["titan"] = titan;
		return piece;
	}

	// The tank titan of collection 2 (mod y), pieces 5 to 8, with the given titan fields.
	private static void NewTitan(JsonObject state, string id, JsonObject titan)
	{
		string[] parts = { "body", "legs", "arm_melee", "arm_melee" }, keys = { "body", "legs", "arml", "armr" };
		for (int i = 0; i < 4; i++)
		{
			state["pieces"][(5 + i).ToString()] = Piece(parts[i], 1, id);
			titan[keys[i]] = (5 + i).ToString();
		}
		titan["xp"] = 1;
		state["titans"][id] = titan;
	}

	// A hangar card as the scene holds it, its three stars, its repair button on a canvas, the speed-up buttons with their icon, credits and text children.
	private static HangarTitanVisualizer Hangar(Titan titan)
	{
		return TestGame.Make<HangarTitanVisualizer>(2, v =>
		{
			v.titan = titan;
			for (int i = 0; i < 3; i++) new GameObject("star").AddComponent<Image>().transform.SetParent(v.stars.transform);
			v.repairButton.gameObject.AddComponent<RectTransform>().SetParent(new GameObject("Canvas").AddComponent<Canvas>().transform);
			foreach (Component button in new Component[] { v.assembleSpeedUp, v.speedButton })
			{
				foreach (string name in new[] { "icon_cr", "credits", "Text" })
				{
					new GameObject(name).transform.SetParent(button.transform);
				}
				button.transform.Find("Text").gameObject.AddComponent<RectTransform>().gameObject.AddComponent<Text>();
			}
		});
	}

	// The hangar screen as the scene holds it, a card a collection under its centre in front of the camera, opened (the main menu hides its loading panel).
	private static HangarController HangarScreen()
	{
		GameObject center = new GameObject("center");
		foreach (TitanCollectionData data in GameDataManager.Instance.titanTypesPlain)
		{
			Hangar(null).transform.SetParent(center.transform);
		}
		center.transform.position = new Vector3(0, 0, 10);
		TestGame.Make<MainMenuController>(2).enabled = false;
		HangarController hangar = TestGame.Make<HangarController>(2, h =>
		{
			h.center = center;
			h.snap = TestGame.Make<SimpleRectSnap>(2);
			h.mainPanel.AddComponent<RectTransform>();
		});
		hangar.Init();
		return hangar;
	}

	// A player past the first tutorial whose kept state the server changed before the next start, with the scene's sound and popup managers, top bar and the shared prefabs that payments show.
	private static Player BootWith(Action<JsonObject> change)
	{
		string data = TestGame.BootPastTutorial();
		TestGame.ServerPlayer.UpdateState(change);
		TestGame.Boot(data);
		new GameObject("Main Camera") { tag = "MainCamera" }.AddComponent<Camera>();
		TestGame.Make<SoundManager>(2, s =>
		{
			s.sounds = new AudioClip[Enum.GetValues(typeof(Sounds)).Length];
			s.soundsVolume = new float[s.sounds.Length];
			s.soundsRandomPitch = new Vector2[s.sounds.Length];
		});
		MegaManager.Instance.topBar = TestGame.Make<TopBarController>(2);
		TestGame.Make<PopupManager>(2, p => p.popupNoResources = TestGame.Make<PopupNoResources>(2).gameObject.AddComponent<RectTransform>());
		SharedImagesManagerEx.Instance.flotingResources = TestGame.Make<UIFloatingResources>(2).gameObject.AddComponent<RectTransform>().gameObject;
		GameObject floatingText = new GameObject("FloatingText");
		floatingText.AddComponent<RectTransform>().gameObject.AddComponent<Text>().gameObject.AddComponent<UIFloatingText>();
		SharedImagesManagerEx.Instance.floatingText = floatingText;
		return PlayerManager.Instance.player;
	}

	// The fuser screen as the scene holds it, with the titan picked and the materials dropped in its slots.
	private static FusionController Fuser(Player player, params string[] materials)
	{
		FusionController fuser = TestGame.Make<FusionController>(2, f => f.materialSlots = materials.Select(m => TestGame.Make<PieceButtonController>(2, s =>
		{
			s.gameObject.AddComponent<Button>();
			s.ptp = player.GetTitanParts()[m];
		})).ToArray());
		fuser.baseTitan = player.titans["1"];
		fuser.subStatus = FusionController.FusionSubStatus.PIECES;
		fuser.fuseButton.gameObject.AddComponent<PayResourcesButton>().gameObject.AddComponent<RectTransform>().SetParent(new GameObject("Canvas").AddComponent<Canvas>().transform);
		fuser.fusionAnimation.glows = Glows(materials.Length);
		fuser.fusionAnimation.paths = materials.Select(m => new GameObject()).ToArray();
		fuser.fusionAnimation.glowSliderImg.gameObject.AddComponent<ImageFader>();
		fuser.RefreshStats();
		return fuser;
	}

	// The glow images of a fuse or rank animation, one a slot.
	private static Image[] Glows(int slots)
	{
		return Enumerable.Range(0, slots).Select(i => TestGame.Make<ImageFader>(2).gameObject.AddComponent<Image>()).ToArray();
	}

	[Fact]
	public void TheAssemblerAssignsAFreePilotToItsTitanAndSendsPilotAssign()
	{
		Player player = BootWith(s => { NewTitan(s, "2", new JsonObject()); ((JsonObject)s["pilots"]["nova"]).Remove("titan"); });
		Titan titan = player.titans["2"];
		NewAssemblerController assembler = Assembler(null, titan);
		Assert.NotNull(assembler.rootTitan.GetComponentInChildren<Mech>());

		assembler.PilotSelected(TestGame.Make<UINewAcademyPilot>(2, p => p.pilot = "nova"));
		assembler.PilotAssigned();

		Assert.Same(titan, player.pilots["nova"].titan);
		TestGame.Run(() => Sent("pilot_assign", c => (string)c["pilot"] == "nova" && (int)c["titan"] == 2));
	}

	[Fact]
	public void APieceOfTheAssemblersTitanShowsItsTooltipWhoseFuseButtonOpensTheFuserOnThatTitan()
	{
		Player player = BootWith(s => { NewTitan(s, "2", new JsonObject()); s["unlocked"]["fuser"] = true; });
		Titan titan = player.titans["2"];
		HangarController hangar = HangarScreen();
		// the fuser screen, with its inventory's one piece button, pieces toggle and rank-up button
		FusionController fuser = hangar.fusionController = Fuser(player);
		fuser.inventory.twoButtonsRoot.SetParent(new GameObject().transform);
		TestGame.Make<InventoryPiece>(2, p => p.gameObject.AddComponent<RectTransform>()).transform.SetParent(fuser.inventory.twoButtonsRoot);
		fuser.togglePieces = TestGame.Make<SwitchableButton>(2).gameObject;
		fuser.artifactsPanel.artifacts = new FusionArtifact[0];
		fuser.artifactsPanel.btnRankUp.gameObject.AddComponent<PayResourcesButton>();
		NewAssemblerController assembler = Assembler(hangar, titan);
		// the popup manager's first piece tooltip, closed: its stars, the set's part and bonus texts with their gradients, the set's images
		PopupPieceTooltip tooltip = TestGame.Make<PopupPieceTooltip>(2, t =>
		{
			t.changingColor = new Image[0];
			t.stars = Enumerable.Range(0, 5).Select(i => new GameObject()).ToArray();
			Text[] texts = Enumerable.Range(0, 6).Select(i => new GameObject().AddComponent<Gradient>().gameObject.AddComponent<Text>()).ToArray();
			t.eachBodySetPart = texts.Take(4).ToArray();
			t.bonuses = texts.Skip(4).ToArray();
			t.eachPieceImage = Enumerable.Range(0, 4).Select(i => new GameObject().AddComponent<Image>()).ToArray();
			PopupManager.Instance.popupPieceTolltip = t.gameObject.AddComponent<RectTransform>();
		});
		tooltip.gameObject.SetActive(false);

		assembler.PiecePressed(assembler.bodyPiece);

		Assert.True(tooltip.gameObject.activeSelf);
		// no text in data: the collection's name key and the level key show as they are
		Assert.Equal("tid_collections_name_2", tooltip.lblTitle.text);
		Assert.Equal("tid_level " + titan.body.level, tooltip.pieceLevel.text);
		Assert.Equal(titan.body.armor.GetFormatedNumberString(), tooltip.pieceValue.text);
		Assert.True(tooltip.fuseButton.gameObject.activeSelf);
		tooltip.GoToFuserPressed();
		Assert.False(tooltip.gameObject.activeSelf);
		Assert.True(fuser.gameObject.activeSelf);
		Assert.Same(titan, fuser.baseTitan);
	}

	// The assembler as the scene holds it (its piece cards' tables, pilot prefab and a skill), opened on the titan.
	private static NewAssemblerController Assembler(HangarController hangar, Titan titan)
	{
		NewAssemblerController assembler = TestGame.Make<NewAssemblerController>(2, a =>
		{
			foreach (CardPiece card in new[] { a.bodyPiece, a.legsPiece, a.armLPiece, a.armRPiece }) Table(card);
			a.pilotsPanel.pilotPrefab = TestGame.Make<UINewAcademyPilot>(2, p => p.gameObject.AddComponent<RectTransform>()).gameObject;
			a.skills = new[] { TestGame.Make<UIAssemblerSkill>(2) };
		});
		assembler.Init(hangar, titan.titanData, true);
		return assembler;
	}
}
