/*
 * Drives the game's alliance screens end to end. Each test boots past the tutorial with TestGame,
 * seeds players, alliances and war state straight through GameServer's routes, and builds the
 * alliance scene with AllianceScene. It then calls the game's own button handlers and checks the
 * outcome twice: on the game's objects, and on the server records through CopyState, Commands,
 * Requests and Messages. TestGame.Run and RunFor advance EngineLoop frames until a condition
 * holds, so most asserts wait first for a blocker to hide or a panel to show. Fill, SceneObjects
 * and AllianceMapScene wire the fields and managers that scene files would otherwise supply.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Text.Json.Nodes;
using StandIn;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Fields = System.Collections.Generic.Dictionary<string, string>;

public class AllianceTests : IDisposable
{
	// The war's step and wonder on the server stand-in, and the flags that the war's scenes leave set, back as a new test expects them.
	public void Dispose()
	{
		// War is static and shared by every test, so it must be reset here. The peace-time tests
		// rely on step 1, while the battle tests set step 2 and WarMap sets step 3; the wonder
		// tests store an alliance id in it.
		GameServer.AllianceRoutes.War["step"] = 1;
		GameServer.AllianceRoutes.War["wonder"] = 0;
		// The war-scene tests leave these statics set; for example, the wonder attack asserts that
		// ALLIANCE_WAR_BATTLE is true after entering the battle editor.
		GlobalVariables.Defense.GO_TO_ALLIANCES = GlobalVariables.PvP.ALLIANCE_WAR_BATTLE = GlobalVariables.PvP.IS_ALLIANCE_WARS = false;
		GlobalVariables.PvP.EXIT_TARGET = PvPExitTarget.NULL;
	}

	/// <summary>
	/// Creates an alliance through the UI, then checks the cost, the alliance_edit command, the
	/// created popup, the stored motto and captain rank, and the alliance id in the game.
	/// </summary>
	[Fact]
	public void CreatingAnAllianceWithAUniqueNameTakesTheCostSendsAllianceEditAndOpensIt()
	{
		TestGame.BootPastTutorial();
		MegaManagerAlliance scene = AllianceScene();
		AllianceCreateFindScreen createFind = scene.controller.createFindPScreen;
		// The find panel shows first, with its blocker up while the list loads, so pressing create
		// any earlier would act on a screen that is still loading.
		TestGame.Run(() => createFind.findPanel.gameObject.activeSelf && !createFind.blocker.gameObject.activeSelf);
		createFind.CreatePressed();
		AllianceCreatePanel panel = createFind.createPanel;
		// Six hex characters from a new Guid keep the name unique across tests that share the
		// server; a name that is already taken is rejected, as the third test shows.
		string name = "Iron " + Guid.NewGuid().ToString("N").Substring(0, 6);
		// The trailing space is typed on purpose: the asserts below expect the popup and the panel
		// to show the name without it.
		panel.nameInput.text = name + " ";
		panel.mottoInput.text = "Hold the line";
		int titanium = PlayerManager.Instance.player.GetTitanium();

		panel.CreatePressed();

		GameServer.PlayerRecord record = TestGame.ServerPlayer;
		// Both conditions are needed: the command reaching the server and the game switching to
		// its own alliance panel.
		TestGame.Run(() => record.Commands.Any(c => (string)c["cmd"] == "alliance_edit") && scene.controller.myAlliancePanel.gameObject.activeSelf);
		// Creating an alliance costs editAllianceCost[0], the same cost the edit test expects.
		Assert.Equal(titanium - GameDataManager.Instance.allianceData.editAllianceCost[0], PlayerManager.Instance.player.GetTitanium());
		Assert.Equal(name, PopupManager.Instance.popupAllianceCreated.GetComponent<PopupAllianceCreated>().lblAllianceName.text);
		// The player's alliance id is read from the server's copy of the player state, then used
		// to look up the alliance itself.
		JsonObject alliance = GameServer.AllianceRoutes.Find((int)record.CopyState()["player"]["alliance"]);
		Assert.Equal("Hold the line", (string)alliance["motto"]);
		// rank_1 lists the captains by id as strings; the founder is the first one.
		Assert.Equal(record.Id.ToString(), (string)alliance["rank_1"][0]);
		Assert.Equal(name, scene.controller.myAlliancePanel.panelMy.lblAllianceName.text);
		Assert.Equal((int)alliance["alliance"], PlayerManager.Instance.player.allianceId);
	}

	/// <summary>
	/// Edits the flag colour and language of an alliance the player already leads, then checks the
	/// saved flag, language and titanium spent.
	/// </summary>
	[Fact]
	public void ACaptainChangesTheFlagColourAndLanguageOfHisAllianceAtTheEditCost()
	{
		TestGame.BootPastTutorial();
		GameServer.PlayerRecord record = TestGame.ServerPlayer;
		// The alliance is made directly on the server with NewAlliance's flag "1_12_0_0_3_8", so
		// the scene only has to load it.
		int id = NewAlliance(record, "Edit");
		MegaManagerAlliance scene = AllianceScene();
		MyAllianceScreen my = scene.controller.myAlliancePanel.panelMy;
		TestGame.Run(() => my.lblAllianceName.text.StartsWith("Edit"));
		int titanium = PlayerManager.Instance.player.GetTitanium();

		my.EditAlliancePressed();
		AllianceCreatePanel panel = scene.controller.createFindPScreen.createPanel;
		panel.ChangeFlagPressed();
		// ChangeColorPressed(2) chooses which flag part to colour; the toggle picked next is the
		// sixth one under the picker's row, and the flag stored afterwards is expected to carry
		// colour 5.
		panel.ChangeColorPressed(2);
		panel.colorPicker.OnValueChangeColorToggle(panel.colorPicker.colorPrefab.transform.parent.GetComponentsInChildren<Toggle>()[5].GetComponent<Image>());
		panel.SetFlagColorPressed();
		panel.SetFlagPressed();
		panel.ChangeLanguagePressed();
		// ScrollRect here only stores its position and raises no event, so the handler is called
		// by hand after scrolling halfway (3 / 6 = 0.5); the asserts expect this to select
		// language 4.
		panel.languagePanelController.scroll.horizontalNormalizedPosition = 3 / 6f;
		panel.languagePanelController.OnScrollChanged(Vector2.zero);
		panel.languagePanelController.SetPressed();
		panel.CreatePressed();

		// Waits until the edit has reached the server and the panel has reloaded the alliance
		// name.
		TestGame.Run(() => record.Commands.Any(c => (string)c["cmd"] == "alliance_edit") && my.lblAllianceName.text.StartsWith("Edit"));
		JsonObject alliance = GameServer.AllianceRoutes.Find(id);
		Assert.Equal(5, new FlagAlliance((string)alliance["flag"]).color);
		Assert.Equal(4, (int)alliance["lang"]);
		// An edit costs editAllianceCost[0], the same as creating an alliance.
		Assert.Equal(titanium - GameDataManager.Instance.allianceData.editAllianceCost[0], PlayerManager.Instance.player.GetTitanium());
	}

	/// <summary>
	/// Runs three failing create attempts in a row on one panel: an empty motto, too little
	/// titanium and a taken name. None of them may cost titanium or reach the server.
	/// </summary>
	[Fact]
	public void AnEmptyMottoTooLittleTitaniumOrATakenNameCreatesNoAllianceAndCostsNothing()
	{
		TestGame.BootPastTutorial();
		GameServer.PlayerRecord other = TestGame.Server.Login(Guid.NewGuid().ToString());
		// Another player founds an alliance first, so its generated name is already taken when the
		// third attempt reuses it.
		string taken = (string)GameServer.AllianceRoutes.Find(NewAlliance(other, "Taken"))["name"];
		MegaManagerAlliance scene = AllianceScene();
		AllianceCreateFindScreen createFind = scene.controller.createFindPScreen;
		TestGame.Run(() => createFind.findPanel.gameObject.activeSelf && !createFind.blocker.gameObject.activeSelf);
		createFind.CreatePressed();
		AllianceCreatePanel panel = createFind.createPanel;
		Player player = PlayerManager.Instance.player;
		RectTransform alert = PopupManager.Instance.popupAlert;

		panel.nameInput.text = "Lone " + Guid.NewGuid().ToString("N").Substring(0, 6);
		// A motto of a single space is treated as empty. The alert is checked without running any
		// frames, so this check happens locally.
		panel.mottoInput.text = " ";
		panel.CreatePressed();
		Assert.True(alert.gameObject.activeSelf);

		alert.gameObject.SetActive(false);
		panel.mottoInput.text = "Motto";
		int titanium = player.GetTitanium();
		// This leaves exactly 1 titanium, so the attempt fails on cost as long as the creation
		// cost is above 1.
		player.RemoveResources(titanium - 1, 0, 0, "test", "test");
		panel.CreatePressed();
		Assert.True(PopupManager.Instance.popupNoResources.gameObject.activeSelf);
		// The titanium is restored, so the third attempt can fail only on its name.
		player.AddResources(titanium - 1, 0, 0, false, "test", "test");

		panel.nameInput.text = taken;
		panel.CreatePressed();
		// The taken name is refused only after a server round trip, so frames must run before the
		// alert appears.
		TestGame.Run(() => alert.gameObject.activeSelf);
		Assert.Equal(titanium, player.GetTitanium());
		Assert.DoesNotContain(TestGame.ServerPlayer.Commands, c => (string)c["cmd"] == "alliance_edit");
		// An alliance id of 0 in the server state means the player belongs to no alliance.
		Assert.Equal(0, (int)TestGame.ServerPlayer.CopyState()["player"]["alliance"]);
	}

	/// <summary>
	/// Applies to a closed alliance and joins an open one from the find list, then leaves it.
	/// </summary>
	[Fact]
	public void APlayerAppliesToAClosedAllianceJoinsAnOpenOneFromTheListAndLeavesIt()
	{
		TestGame.BootPastTutorial();
		GameServer.PlayerRecord record = TestGame.ServerPlayer;
		GameServer.PlayerRecord captain = TestGame.Server.Login(Guid.NewGuid().ToString());
		int open = NewAlliance(captain, "Open");
		// open = false makes a closed alliance, founded by a third player.
		int closed = NewAlliance(TestGame.Server.Login(Guid.NewGuid().ToString()), "Closed", false);
		MegaManagerAlliance scene = AllianceScene();
		AllianceFindPanel find = scene.controller.createFindPScreen.findPanel;
		// Bar matches list rows by the alliance name and returns null until the row exists, so the
		// wait covers both rows.
		TestGame.Run(() => Bar(find, closed) != null && Bar(find, open) != null);

		// On the closed alliance the same button sends an application and shows an alert instead
		// of joining.
		Bar(find, closed).ButtonJpoinOrAbblyPressed();
		TestGame.Run(() => PopupManager.Instance.popupAlert.gameObject.activeSelf);
		Bar(find, open).ButtonJpoinOrAbblyPressed();
		MyAllianceScreen my = scene.controller.myAlliancePanel.panelMy;
		TestGame.Run(() => my.lblAllianceName.text == (string)GameServer.AllianceRoutes.Find(open)["name"]);

		Assert.Equal(open, PlayerManager.Instance.player.allianceId);
		// Counts filled member rows: the captain and the player who just joined. The inactive
		// template row is not found by this search.
		Assert.Equal(2, my.memberSlot.transform.parent.GetComponentsInChildren<AllianceMemberSlot>().Count(s => s.all.activeSelf));
		// New members enter at rank 4.
		Assert.Equal(record.Id.ToString(), (string)GameServer.AllianceRoutes.Find(open)["rank_4"][0]);
		// The closed alliance's messages are read with the alliance field; the application appears
		// there as body "apply" from the player.
		JsonNode applied = GameServer.AllianceRoutes.Messages(TestGame.Server, captain, new Fields { ["alliance"] = closed.ToString() })["data"][0];
		Assert.Equal("apply", (string)applied["body"]);
		Assert.Equal(record.Id, (int)applied["from"]);

		// true stands for the confirm dialog's yes.
		my.ConfirmedLeaveAlliance(true);
		TestGame.Run(() => scene.controller.createFindPScreen.gameObject.activeSelf);
		Assert.Equal(0, PlayerManager.Instance.player.allianceId);
		// Leaving removes the player from rank_4 on the server too.
		Assert.Empty(GameServer.AllianceRoutes.Find(open)["rank_4"].AsArray());
	}

	/// <summary>
	/// Promotes Ann twice, from rank 4 to 3 and then to 2, and checks that a third promotion is
	/// refused. Then Bob is kicked and a third player is invited by name.
	/// </summary>
	[Fact]
	public void TheCaptainPromotesAMemberUpToTheRankLimitKicksAnotherAndInvitesAPlayerByName()
	{
		TestGame.BootPastTutorial();
		int id = NewAlliance(TestGame.ServerPlayer, "Ranks");
		GameServer.PlayerRecord ann = Named("Ann"), bob = Named("Bob"), cid = Named("Cid");
		Join(ann, id);
		Join(bob, id);
		MegaManagerAlliance scene = AllianceScene();
		MyAllianceScreen my = scene.controller.myAlliancePanel.panelMy;
		// Slot returns null until the member's row is listed.
		TestGame.Run(() => Slot(my, ann) != null && Slot(my, bob) != null);

		Slot(my, ann).UpPressed();
		GameObject blocker = scene.controller.myAlliancePanel.blocker.gameObject;
		// The panel's blocker covers it while a rank request runs, so its hiding marks that the
		// request finished.
		TestGame.Run(() => !blocker.activeSelf);
		Assert.Equal(3, GameServer.AllianceRoutes.RankOf(id, ann));
		Slot(my, ann).UpPressed();
		TestGame.Run(() => !blocker.activeSelf);
		Assert.Equal(2, GameServer.AllianceRoutes.RankOf(id, ann));
		Slot(my, ann).UpPressed();
		// The third promotion is refused at once, with no frames run, and rank_1 still holds only
		// the captain.
		Assert.True(PopupManager.Instance.popupAlert.gameObject.activeSelf);
		Assert.Single(GameServer.AllianceRoutes.Find(id)["rank_1"].AsArray());

		// true stands for the confirm dialog's yes; rank 0 afterwards means Bob is no longer in
		// the alliance.
		Slot(my, bob).ConfirmedKick(true);
		TestGame.Run(() => PopupManager.Instance.popupPlayerKicked.gameObject.activeSelf);
		Assert.Equal(0, GameServer.AllianceRoutes.RankOf(id, bob));
		Assert.Equal(0, (int)bob.CopyState()["player"]["alliance"]);

		// The only active row whose "all" part is hidden is an empty seat, and that is where the
		// invite button lives.
		my.memberSlot.transform.parent.GetComponentsInChildren<AllianceMemberSlot>().Single(s => !s.all.activeSelf).InvitePressed();
		PopupInvitePlayer invite = PopupManager.Instance.popupInvitePlayer.GetComponent<PopupInvitePlayer>();
		invite.nameField.text = (string)cid.CopyState()["player"]["name"];
		invite.SendPressed();
		// This is a Func so that the inbox is read again on every frame of the wait.
		Func<JsonNode> received = () => GameServer.AllianceRoutes.Messages(TestGame.Server, cid, new Fields())["data"].AsArray().FirstOrDefault();
		TestGame.Run(() => received() != null);
		Assert.Equal("invite", (string)received()["body"]);
		Assert.Equal(TestGame.ServerPlayer.Id, (int)received()["from"]);
	}

	/// <summary>
	/// Invites a player whose name contains '&amp;', a character that separates fields in a form
	/// body unless it is escaped; the test only waits for any message to reach him.
	/// </summary>
	[Fact]
	public void TheCaptainInvitesAPlayerWhoseNameHasAnAmpersand()
	{
		TestGame.BootPastTutorial();
		NewAlliance(TestGame.ServerPlayer, "Guests");
		GameServer.PlayerRecord guest = Named("Rock & Roll");
		MyAllianceScreen my = AllianceScene().controller.myAlliancePanel.panelMy;
		TestGame.Run(() => my.lblAllianceName.text.StartsWith("Guests"));

		my.memberSlot.transform.parent.GetComponentsInChildren<AllianceMemberSlot>().Single(s => !s.all.activeSelf).InvitePressed();
		PopupInvitePlayer invite = PopupManager.Instance.popupInvitePlayer.GetComponent<PopupInvitePlayer>();
		invite.nameField.text = (string)guest.CopyState()["player"]["name"];
		invite.SendPressed();
		TestGame.Run(() => GameServer.AllianceRoutes.Messages(TestGame.Server, guest, new Fields())["data"].AsArray().Any());
	}

	/// <summary>
	/// Donates titanium, then uranium, to the alliance funds, and checks that level up unlocks only
	/// after both, then raises the alliance to level 2.
	/// </summary>
	[Fact]
	public void MembersDonateToTheFundsUntilTheCaptainCanLevelTheAllianceUp()
	{
		TestGame.BootPastTutorial();
		int id = NewAlliance(TestGame.ServerPlayer, "Funds");
		GameServer.PlayerRecord ann = Named("Ann");
		ann.UpdateState(s => s["player"]["power"] = 1000);
		Join(ann, id);
		MyAlliancePanel alliance = AllianceScene().controller.myAlliancePanel;
		TestGame.Run(() => alliance.panelMy.lblAllianceName.text.StartsWith("Funds"));
		alliance.FundPressed();
		AllianceFundsPanel funds = alliance.panelFunds;
		TestGame.Run(() => funds.allObj.activeSelf);
		// Level up starts disabled for a new alliance with empty funds.
		Assert.False(funds.btnLevelUp.interactable);
		Player player = PlayerManager.Instance.player;
		int titanium = player.GetTitanium(), uranium = player.GetUranium();

		// Titanium alone, then uranium: the panel shows each new total.
		funds.titaniumSlider.value = funds.titaniumSlider.maxValue;
		// Uranium is set to 0 so the first donation is titanium only; the label's 300 is the
		// titanium slider's maximum here.
		funds.uraniumSlider.value = 0;
		funds.DonatePressed();
		// RunFor is used instead of TestGame.Run because of the panel's polling.
		RunFor(() => funds.allObj.activeSelf && funds.lblTitaniumCurrent.text == "300");
		// 300 titanium alone is not enough to level up.
		Assert.False(funds.btnLevelUp.interactable);
		funds.uraniumSlider.value = funds.uraniumSlider.maxValue;
		funds.DonatePressed();
		// With 300 titanium and 100 uranium (both sliders at maximum) in the funds, the level up
		// button unlocks.
		RunFor(() => funds.allObj.activeSelf && funds.btnLevelUp.interactable);
		Assert.Equal(titanium - 300, player.GetTitanium());
		Assert.Equal(uranium - 100, player.GetUranium());
		Assert.Equal(300, (int)GameServer.AllianceRoutes.Find(id)["resources"]["t"]);
		// The server-side player state loses the same 300 titanium as the game.
		Assert.Equal(titanium - 300, (int)TestGame.ServerPlayer.CopyState()["resources"]["t"]);

		funds.LevelUpPressed();
		// Waits for the funds panel to reload with the new level.
		TestGame.Run(() => funds.allObj.activeSelf && funds.lblLevel.text == "2");
		Assert.Equal(2, (int)GameServer.AllianceRoutes.Find(id)["level"]);
	}

	/// <summary>
	/// Sends a private letter, an alliance letter and a support message, then checks what the
	/// server stored for each.
	/// </summary>
	[Fact]
	public void AMemberWritesToAnotherMemberToHisAllianceAndToSupport()
	{
		TestGame.BootPastTutorial();
		int id = NewAlliance(TestGame.ServerPlayer, "Mail");
		GameServer.PlayerRecord ann = Named("Ann");
		Join(ann, id);
		MyAllianceScreen my = AllianceScene().controller.myAlliancePanel.panelMy;
		TestGame.Run(() => Slot(my, ann) != null);
		GameObject blocker = my.controller.blocker.gameObject;

		Slot(my, ann).SendPressed();
		TestGame.Run(() => !blocker.activeSelf);
		my.alliancePlayerMessage.message.text = "2+2 = 100% sure";
		my.alliancePlayerMessage.SendPressed();
		TestGame.Run(() => !blocker.activeSelf);
		my.WriteAllianceMessagePressed();
		my.allianceMessage.inputMsg.text = "All to the wonder";
		my.allianceMessage.SendPressed();
		TestGame.Run(() => !blocker.activeSelf);
		// The support popup is opened from the chat's message centre.
		ChatManager.Instance.messagesController.Feedback2Pressed();
		PopupSendMessage support = PopupManager.Instance.popupSendMessage.GetComponent<PopupSendMessage>();
		support.messageField.text = "My titan is stuck";
		support.SendPressed();
		TestGame.Run(() => !support.blocker.gameObject.activeSelf);

		Fields none = new Fields();
		JsonNode toAnn = GameServer.AllianceRoutes.Messages(TestGame.Server, ann, none)["data"][0];
		Assert.Equal("2+2 = 100% sure", WWW.UnEscapeURL((string)toAnn["text"]));
		Assert.Equal(TestGame.ServerPlayer.Id, (int)toAnn["from"]);
		// The alliance message list is read by passing the alliance id, here through Ann's record.
		JsonNode toAlliance = GameServer.AllianceRoutes.Messages(TestGame.Server, ann, new Fields { ["alliance"] = id.ToString() })["data"][0];
		Assert.Equal("All to the wonder", WWW.UnEscapeURL((string)toAlliance["text"]));
		// Support mail is not a stored message: it shows up only as a "message" request whose head
		// is "p2w".
		Assert.Contains(TestGame.ServerPlayer.Requests, r => r.Path == "message" && r.Fields["head"] == "p2w" && WWW.UnEscapeURL(r.Fields["text"]) == "My titan is stuck");
	}

	/// <summary>
	/// Puts a letter and an application on the server, reboots, and checks that the captain's
	/// message centre lists both and accepts the application.
	/// </summary>
	[Fact]
	public void TheMessageCentreListsAMembersLetterAndAnApplicationThatTheCaptainAccepts()
	{
		// The boot data is kept so that Boot can restart the game later, after messages have been
		// put on the server.
		string data = TestGame.BootPastTutorial();
		GameServer.PlayerRecord captain = TestGame.ServerPlayer;
		int id = NewAlliance(captain, "Centre");
		GameServer.PlayerRecord ann = Named("Ann"), bob = Named("Bob");
		Join(ann, id);
		// The '+' signs decode to spaces, which is why the slot is expected to show "Ready for
		// war".
		GameServer.AllianceRoutes.Send(TestGame.Server, ann, new Fields { ["head"] = "p2p", ["to"] = captain.Id.ToString(), ["body"] = "text", ["text"] = "Ready+for+war" });
		GameServer.AllianceRoutes.Send(TestGame.Server, bob, new Fields { ["head"] = "p2a", ["to"] = id.ToString(), ["body"] = "apply" });
		TestGame.Boot(data);
		TestGame.Run(() => PlayerManager.Instance.player.allianceId == id);
		// The message centre's popups and images come from SceneObjects, which must be active
		// first.
		SceneObjects().SetActive(true);
		MessagesController centre = ChatManager.Instance.messagesController;
		centre.gameObject.SetActive(true);

		centre.Init(true);
		TestGame.Run(() => !centre.blocker.gameObject.activeSelf);
		centre.OnTogglePressed(centre.privateToggle);
		Func<MessageSlot[]> slots = () => centre.privateController.GetComponentsInChildren<MessageSlot>();
		// Two slots are expected: Ann's letter and Bob's application.
		TestGame.Run(() => slots().Length == 2 && !centre.blocker.gameObject.activeSelf);
		Assert.Contains(slots(), m => m.lblMessage.text == "Ready for war");

		// Only the application's slot shows an accept button.
		slots().Single(m => m.btnAccept.gameObject.activeSelf).AcceptPressed();
		// An accepted applicant enters at rank 4, like a member who joined.
		TestGame.Run(() => GameServer.AllianceRoutes.RankOf(id, bob) == 4);
		Assert.Equal(id, (int)bob.CopyState()["player"]["alliance"]);
	}

	/// <summary>
	/// Sends 100 titanium with a letter and then collects 40 titanium that Ann sent. This proves
	/// the gift leaves the sender at once and the collected items reach both the game and the
	/// server.
	/// </summary>
	[Fact]
	public void ResourcesSentWithALetterLeaveTheSenderAndTheReceiverCollectsThem()
	{
		string data = TestGame.BootPastTutorial();
		GameServer.PlayerRecord me = TestGame.ServerPlayer;
		int id = NewAlliance(me, "Gifts");
		GameServer.PlayerRecord ann = Named("Ann");
		Join(ann, id);
		// Ann's letter carries 40 titanium; its text decodes to "For you", the text the slot
		// search below looks for.
		GameServer.AllianceRoutes.MessageSend(TestGame.Server, ann, new JsonObject { ["cmd"] = "message_send", ["to"] = me.Id, ["text"] = "For+you", ["resources"] = new JsonObject { ["t"] = 40 } });
		// The server state is changed before the reboot, so the game loads the player's alliance
		// building at level 1.
		me.UpdateState(s => s["buildings"]["alliance"]["level"] = 1);
		TestGame.Boot(data);
		TestGame.Run(() => PlayerManager.Instance.player.allianceId == id);
		MyAllianceScreen my = AllianceScene().controller.myAlliancePanel.panelMy;
		TestGame.Run(() => Slot(my, ann) != null);
		Player player = PlayerManager.Instance.player;
		int titanium = player.GetTitanium();

		Slot(my, ann).SendPressed();
		TestGame.Run(() => !my.controller.blocker.gameObject.activeSelf);
		AlliancePlayerSendMessagePanel letter = my.alliancePlayerMessage;
		letter.AddItemsPressed();
		PopupResourcesModule module = PopupManager.Instance.popupResourcesModule.GetComponent<PopupResourcesModule>();
		module.centralPage.sliderT.value = 100;
		module.SendPressed();
		letter.message.text = "Take these";
		letter.SendPressed();
		// The titanium leaves the player as soon as the letter is sent, with no frames run.
		Assert.Equal(titanium - 100, player.GetTitanium());
		Func<JsonNode> gift = () => GameServer.AllianceRoutes.Messages(TestGame.Server, ann, new Fields())["data"].AsArray().FirstOrDefault();
		TestGame.Run(() => gift() != null);
		Assert.Equal(100, (int)gift()["resources"]["t"]);
		Assert.Equal(titanium - 100, (int)me.CopyState()["resources"]["t"]);

		MessagesController centre = ChatManager.Instance.messagesController;
		centre.gameObject.SetActive(true);
		centre.Init(true);
		TestGame.Run(() => !centre.blocker.gameObject.activeSelf);
		centre.OnTogglePressed(centre.privateToggle);
		Func<MessageSlot> slot = () => centre.privateController.GetComponentsInChildren<MessageSlot>().FirstOrDefault(m => m.lblMessage.text == "For you");
		TestGame.Run(() => slot() != null && !centre.blocker.gameObject.activeSelf);
		slot().SeeItemsPressed();
		PopupManager.Instance.popupItemsShow.GetComponent<PopupItemsShow>().CollectPressed();
		// 100 titanium sent and 40 collected give titanium - 100 + 40 = titanium - 60.
		Assert.Equal(titanium - 60, player.GetTitanium());
		TestGame.Run(() => (int)me.CopyState()["resources"]["t"] == titanium - 60);
	}

	/// <summary>
	/// Chats in the alliance room with a member on a second socket. It checks the mute list, the
	/// flood notice that holds back a fourth quick line, and a report reaching the server.
	/// </summary>
	[Fact]
	public void AllianceChatLinesReachTheRoomWhileTheFloodLimitTheMuteListAndReportsHold()
	{
		TestGame.BootPastTutorial();
		GameServer.PlayerRecord eve = Named("Eve");
		int id = NewAlliance(TestGame.ServerPlayer, "Chat");
		Join(eve, id);
		SceneObjects().SetActive(true);
		System.Net.WebSockets.ClientWebSocket socket = new System.Net.WebSockets.ClientWebSocket();
		// The URL follows ServerAddress's layout: the game server's base, then the original host
		// as the first path part, then Eve's id. Replace turns http into ws and https into wss.
		socket.ConnectAsync(new Uri(Environment.GetEnvironmentVariable("GAME_SERVER").Replace("http", "ws") + "/tw-commands.games.example/" + eve.Id), default(System.Threading.CancellationToken)).Wait();
		// The text is pasted into the JSON without escaping, so it must not contain quotes or
		// backslashes.
		Action<string> eveSays = text => socket.SendAsync(System.Text.Encoding.UTF8.GetBytes("{\"channel\":\"chat\",\"type\":\"alliance\",\"data\":{\"msg\":\"" + text + "\"}}"), System.Net.WebSockets.WebSocketMessageType.Text, true, default(System.Threading.CancellationToken)).Wait();
		ChatManager chat = ChatManager.Instance;
		RoomChatPanel room = chat.chatController.allianceRoom;
		// true includes inactive chat lines in the search.
		Func<string, bool> shown = text => room.rootLines.GetComponentsInChildren<ChatLine>(true).Any(l => l.lblMessage.text == text);
		// heard looks at the chat frames the game sent for the player, not at what the room shows.
		Func<string, bool> heard = text => TestGame.ServerPlayer.Messages.Any(m => (string)m["channel"] == "chat" && (string)m["data"]["msg"] == text);

		// Sending before the room has joined "alliance" would go nowhere.
		TestGame.Run(() => room.roomName == "alliance");
		room.input.text = "Hello all";
		room.SendPressed();
		eveSays("Hi there");
		TestGame.Run(() => shown("Hello all") && shown("Hi there"));
		chat.AddMuted(eve.Id);
		eveSays("Buy gold");
		room.input.text = "Quiet now";
		room.SendPressed();
		// "Buy gold" goes out before "Quiet now", so by the time "Quiet now" shows there has been
		// room for it to arrive; its absence is therefore down to the mute.
		TestGame.Run(() => shown("Quiet now"));
		Assert.False(shown("Buy gold"));
		room.input.text = "Three";
		room.SendPressed();
		room.input.text = "Four";
		room.SendPressed();
		// The player's fourth quick line trips the flood limit: "Three" reaches the server, "Four"
		// does not, and the flooder notice is shown.
		TestGame.Run(() => heard("Three") && shown(LocalizationManager.Instance.GetText("tid_chat_flooder")));
		Assert.False(heard("Four"));
		chat.AddReported(eve.Id);
		// A report ends up in the server's Reported list.
		TestGame.Run(() => GameServer.AllianceRoutes.Reported.Contains(eve.Id));
		socket.Dispose();
	}

	/// <summary>
	/// In peace time (step 1), joins the coming war, opens the defence editor under the map lock,
	/// saves a map and exits back to the alliance scene.
	/// </summary>
	[Fact]
	public void DuringThePeaceTheCaptainJoinsTheComingWarAtTheJoinCostTakesTheDefenceMapLockAndSavesTheMap()
	{
		TestGame.BootPastTutorial();
		GameServer.PlayerRecord me = TestGame.ServerPlayer;
		int id = NewAlliance(me, "War");
		// 150 titanium in the funds, minus the join cost, leaves the 50 asserted below; the join
		// therefore costs 100, which is the amount War funds.
		GameServer.AllianceRoutes.FundSend(TestGame.Server, me, new JsonObject { ["cmd"] = "fund_send", ["t"] = 150 });
		GameServer.AllianceRoutes.War["step"] = 1;
		MyAlliancePanel alliance = AllianceScene().controller.myAlliancePanel;
		TestGame.Run(() => alliance.panelMy.lblAllianceName.text.StartsWith("War"));

		alliance.WarPressed();
		AllianceWarsPrepareToWarPanel prepare = alliance.panelWars.preparePanel;
		TestGame.Run(() => prepare.gameObject.activeInHierarchy && !alliance.blocker.gameObject.activeSelf);
		Assert.True(prepare.btnJoin.gameObject.activeSelf);
		prepare.JoinPressed();
		TestGame.Run(() => prepare.lblJoinedObj.activeSelf);
		Assert.Equal(50, (int)GameServer.AllianceRoutes.Find(id)["resources"]["t"]);
		Assert.True((bool)GameServer.AllianceRoutes.Find(id)["joined_war"]);

		prepare.EditDefensesPressed();
		// Joining does not move scenes; the editor opens from EditDefensesPressed.
		TestGame.Run(() => TestGame.Scene == "AllianceDefenseEditor");
		Assert.True(MegaManagerAllianceDefense.INITIAL_EDITING);
		// The lock taken on entry carries the timestamp TS_START_LOCK.
		Assert.Equal(GlobalVariables.PvP.TS_START_LOCK, (int)GameServer.AllianceRoutes.GetLock(TestGame.Server, me, null)["data"]["ts"]);

		// AllianceMapScene builds the editor's managers inactive; activating the root starts them
		// after this scene switch.
		AllianceMapScene(true).SetActive(true);
		// The editor saves a map on the server as soon as it starts, which gives the alliance a
		// non-empty map name.
		TestGame.Run(() => DefenseEditorManager.SCENARIO_INITIATED && (string)GameServer.AllianceRoutes.Find(id)["map"] != string.Empty);
		// An exit button flagged for the defence editor sends titan_send and returns to
		// AllianceScene.
		UIButtonExit exit = new GameObject("Exit").AddComponent<UIButtonExit>();
		exit.defenseEditor = true;
		exit.OnClick();
		TestGame.Run(() => me.Commands.Any(c => (string)c["cmd"] == "titan_send") && TestGame.Scene == "AllianceScene");
		JsonNode map = GameServer.AllianceRoutes.GetMap(TestGame.Server, me, new Fields { ["map"] = (string)GameServer.AllianceRoutes.Find(id)["map"] })["data"];
		// The saved map's first slot is expected at z 380.
		Assert.Equal(380, (int)map["map"]["slots"][0]["z"]);
	}

	/// <summary>
	/// Joins the war and then ends the countdown, checking that the waiting screen moves on to
	/// matchmaking.
	/// </summary>
	[Fact]
	public void AnAllianceThatJoinsTheWarOnTheWaitingScreenStartsMatchmakingWhenTheCountdownEnds()
	{
		TestGame.BootPastTutorial();
		NewAlliance(TestGame.ServerPlayer, "Match");
		GameServer.AllianceRoutes.FundSend(TestGame.Server, TestGame.ServerPlayer, new JsonObject { ["cmd"] = "fund_send", ["t"] = 150 });
		MyAlliancePanel alliance = AllianceScene().controller.myAlliancePanel;
		TestGame.Run(() => alliance.panelMy.lblAllianceName.text.StartsWith("Match"));
		alliance.WarPressed();
		AllianceWarsPrepareToWarPanel prepare = alliance.panelWars.preparePanel;
		TestGame.Run(() => prepare.gameObject.activeInHierarchy && !alliance.blocker.gameObject.activeSelf);
		prepare.JoinPressed();
		TestGame.Run(() => prepare.lblJoinedObj.activeSelf);

		// The countdown's end time sits in a private field; setting it to now lets a single frame
		// end the countdown.
		typeof(AllianceWarsPrepareToWarPanel).GetField("ts", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(prepare, Utils.GetTimestamp());
		EngineLoop.RunFrame();
		Assert.True(prepare.gameObject.activeInHierarchy);
		// "0 of 6" is the matchmaking text the panel is expected to show while it stays open.
		Assert.Equal("0 of 6", prepare.lblTime.text);
	}

	/// <summary>
	/// With the war at step 2, attacks the foe's member, loses the battle, and checks the
	/// apvp_start and apvp_end commands.
	/// </summary>
	[Fact]
	public void OnceTheWarBeginsAMemberAttacksAnEnemyMemberOnHisMapAndTheLostBattleSendsApvpStartAndApvpEnd()
	{
		TestGame.BootPastTutorial();
		GameServer.PlayerRecord me = TestGame.ServerPlayer, foe = Named("Foe");
		int mine = War(me, "Home"), theirs = War(foe, "Enemy");
		// The foe's battle map has a single slot, which is what the battle scene loads.
		GameServer.BattleRoutes.Maps[foe.Id] = "{\"grid\":[],\"slots\":[{\"w\":15,\"h\":6,\"x\":8,\"z\":100}],\"obstacles\":[]}";
		GameServer.AllianceRoutes.War["step"] = 2;
		MegaManagerAlliance scene = AllianceScene();
		MyAlliancePanel alliance = scene.controller.myAlliancePanel;
		TestGame.Run(() => alliance.panelMy.lblAllianceName.text.StartsWith("Home"));
		alliance.WarPressed();
		AllianceWarMapManager map = alliance.panelWars.mapManagerPanel;
		TestGame.Run(() => map.gameObject.activeInHierarchy && !alliance.blocker.gameObject.activeSelf);
		// The player's own alliance fills the first country.
		Assert.Equal((string)GameServer.AllianceRoutes.Find(mine)["name"], map.countires[0].lblName.text);
		map.countires.Single(c => c.lblName.text == (string)GameServer.AllianceRoutes.Find(theirs)["name"]).AttackPressed();
		AllianceWarAttackPopup attack = scene.controller.attackPopup;
		TestGame.Run(() => attack.gameObject.activeSelf && !attack.blocker.gameObject.activeSelf);
		int attacks = PlayerManager.Instance.player.allianceWarAttacks;

		// The enemy alliance has only the foe, so exactly one row exists besides the template.
		attack.memberSlot.transform.parent.GetComponentsInChildren<AllianceWarMemberSlot>().Single(m => m.gameObject != attack.memberSlot).AttackPressed();
		TestGame.Run(() => TestGame.Scene == "BattleEditor");
		// One war attack is used up when the battle starts.
		Assert.Equal(attacks - 1, PlayerManager.Instance.player.allianceWarAttacks);
		AllianceMapScene(false).SetActive(true);
		TestGame.Run(() => ObjectCreationManager.instance.slotsObjects.Count > 0);
		PlayModeUIControl.instance.LoseGame();

		TestGame.Run(() => me.Commands.Any(c => (string)c["cmd"] == "apvp_end"));
		JsonObject start = me.Commands.Single(c => (string)c["cmd"] == "apvp_start"), end = me.Commands.Single(c => (string)c["cmd"] == "apvp_end");
		Assert.Equal(foe.Id, (int)start["defender"]);
		Assert.Equal(foe.Id, (int)end["defender"]);
		// The lost battle reports win = false for the same defender that apvp_start named.
		Assert.False((bool)end["win"]);
	}

	/// <summary>
	/// The wonder's owner, in the war's last step, opens its map in the defence editor rather than
	/// in battle, and exiting sends pva_end_defense and posts the map.
	/// </summary>
	[Fact]
	public void InTheWarsLastStepTheWondersOwnerTakesItsLockRepairsItsMapAndSendsPvaEndDefense()
	{
		TestGame.BootPastTutorial();
		GameServer.PlayerRecord me = TestGame.ServerPlayer;
		int mine = War(me, "Owner"), theirs = War(Named("Foe"), "Enemy");
		// The player's map on the server has one slot, which the editor must load.
		GameServer.AllianceRoutes.SaveMap(TestGame.Server, me, new Fields { ["map"] = "{\"grid\":[],\"slots\":[{\"w\":15,\"h\":6,\"x\":8,\"z\":380}],\"obstacles\":[],\"barrier\":0}", ["titans"] = "[]" });
		GameServer.AllianceRoutes.War["wonder"] = mine;
		AllianceWarMapManager map = WarMap("Owner");

		// The map opens with a wonder-occupied popup that has to be closed first.
		map.HideWonderOccupiedPopup();
		map.wonderCountry.AttackPressed();
		TestGame.Run(() => TestGame.Scene == "AllianceDefenseEditor");
		// Unlike joining in peace time, this editor session is not an initial edit.
		Assert.False(MegaManagerAllianceDefense.INITIAL_EDITING);
		// The lock taken on the wonder holds the owner's alliance id.
		Assert.Equal(mine, (int)GameServer.AllianceRoutes.GetLock(TestGame.Server, me, null)["data"]["alliance"]);
		AllianceMapScene(true).SetActive(true);
		TestGame.Run(() => DefenseEditorManager.SCENARIO_INITIATED);
		Assert.Single(ObjectCreationManager.instance.slotsObjects);
		UIButtonExit exit = new GameObject("Exit").AddComponent<UIButtonExit>();
		exit.defenseEditor = true;
		exit.OnClick();

		TestGame.Run(() => me.Commands.Any(c => (string)c["cmd"] == "pva_end_defense") && TestGame.Scene == "AllianceScene");
		// The map is posted to alliance/map with an empty result list.
		Assert.Contains(me.Requests, r => r.Method == "POST" && r.Path == "alliance/map" && r.Fields["result"] == "[]");
	}

	/// <summary>
	/// A rival alliance attacks the wonder, choosing one titan and then quitting the battle. The
	/// test checks the lock, the pva_start titan list, pva_end_attack and the posted map.
	/// </summary>
	[Fact]
	public void AnAttackerTakesTheWondersLockSendsPvaStartOnItsOwnersMapAndItsEndSendsPvaEndAttack()
	{
		TestGame.BootPastTutorial();
		GameServer.PlayerRecord me = TestGame.ServerPlayer, foe = Named("Foe");
		int mine = War(me, "Raider"), theirs = War(foe, "Owner");
		GameServer.AllianceRoutes.SaveMap(TestGame.Server, foe, new Fields { ["map"] = "{\"grid\":[],\"slots\":[{\"w\":15,\"h\":6,\"x\":8,\"z\":380}],\"obstacles\":[],\"barrier\":0}", ["titans"] = "[]" });
		GameServer.AllianceRoutes.War["wonder"] = theirs;
		AllianceWarMapManager map = WarMap("Raider");

		map.HideWonderOccupiedPopup();
		map.wonderCountry.AttackPressed();
		TestGame.Run(() => TestGame.Scene == "AllianceBattleEditor");
		Assert.True(GlobalVariables.PvP.ALLIANCE_WAR_BATTLE);
		// The lock is stored with the foe, the wonder's owner, and names the attacking alliance.
		Assert.Equal(mine, (int)GameServer.AllianceRoutes.GetLock(TestGame.Server, foe, null)["data"]["alliance"]);
		AllianceMapScene(false).SetActive(true);
		TestGame.Run(() => ObjectCreationManager.instance.slotsObjects.Count > 0);
		Assert.True(GlobalVariables.IN_PLAY_MODE && MegaManagerBattle.instance.isPvP);
		SelectTeamPopupControl_NEW team = BattleTests.SelectTeam();
		// The team popup is opened with the titan limit of the current PvP level.
		team.Init(null, new GameObject[0], false, GameDataManager.Instance.pvpStartData[GlobalVariables.PvP.LEVEL].maxTitans);
		// This picks the first titan in the hangar grid; pva_start is expected to list titan 1.
		team.gridTitansFromHangar.GetComponentInChildren<TitanSelectTeamPopupControl_NEW>().TitanPressed();
		team.AttackPressedPvP();
		TestGame.Run(() => me.Commands.Any(c => (string)c["cmd"] == "pva_start"));
		Assert.Equal(1, (int)me.Commands.Single(c => (string)c["cmd"] == "pva_start")["titans"][0]);
		// Quitting ends the attack, which sends pva_end_attack and returns to AllianceScene.
		MegaManagerBattle.instance.Quit();

		TestGame.Run(() => me.Commands.Any(c => (string)c["cmd"] == "pva_end_attack") && TestGame.Scene == "AllianceScene");
		Assert.Contains(me.Requests, r => r.Method == "POST" && r.Path == "alliance/map");
	}

	/// <summary>
	/// Opens the wonder's rewards popup for a new alliance and checks that it shows only credits,
	/// taken from warRewards[1][1], and that Close removes it.
	/// </summary>
	[Fact]
	public void TheWonderShowsTheRewardsOfTheComingWarForTheAlliancesLevel()
	{
		TestGame.BootPastTutorial();
		NewAlliance(TestGame.ServerPlayer, "Prize");
		MyAlliancePanel alliance = AllianceScene().controller.myAlliancePanel;
		TestGame.Run(() => alliance.panelMy.lblAllianceName.text.StartsWith("Prize"));
		alliance.WarPressed();
		AllianceWarsPrepareToWarPanel prepare = alliance.panelWars.preparePanel;
		TestGame.Run(() => prepare.gameObject.activeInHierarchy && !alliance.blocker.gameObject.activeSelf);
		// The popup is loaded from the loader's prefab cache, so a blank prefab registered under
		// its uri is enough to open it.
		PopupManager.Instance.popupAllianceWarsRewardPrefabRef = Placeholder<PopupAllianceWarsRewards>("PopupAllianceWarsRewards");

		prepare.WonderPressed();

		AllianceWarRewardPanel rewards = PopupManager.Instance.canvas.GetComponentInChildren<AllianceWarRewardPanel>();
		Assert.Equal(GameDataManager.Instance.allianceData.warRewards[1][1].c.ToString(), rewards.lblCredits.text);
		Assert.True(rewards.creditsRoot.activeSelf);
		Assert.False(rewards.pieceRoot.activeSelf || rewards.pilotsRoot.activeSelf || rewards.titaniumRoot.activeSelf);
		rewards.GetComponentInParent<PopupAllianceWarsRewards>().Close();
		// Close destroys the panel instead of hiding it, so it is no longer found under the
		// canvas.
		Assert.Null(PopupManager.Instance.canvas.GetComponentInChildren<AllianceWarRewardPanel>());
	}

	// An alliance of the player's that joined the coming war.
	private static int War(GameServer.PlayerRecord captain, string prefix)
	{
		int id = NewAlliance(captain, prefix);
		// 100 titanium covers exactly the war's join cost, the amount the peace-time test sees
		// taken (150 → 50).
		GameServer.AllianceRoutes.FundSend(TestGame.Server, captain, new JsonObject { ["cmd"] = "fund_send", ["t"] = 100 });
		GameServer.AllianceRoutes.JoinWar(TestGame.Server, captain, null);
		return id;
	}

	// The war map in the war's third step, opened from the alliance's war button.
	private static AllianceWarMapManager WarMap(string alliance)
	{
		// Step 3 is the war's last step, when the wonder can be attacked.
		GameServer.AllianceRoutes.War["step"] = 3;
		MyAlliancePanel panel = AllianceScene().controller.myAlliancePanel;
		TestGame.Run(() => panel.panelMy.lblAllianceName.text.StartsWith(alliance));
		panel.WarPressed();
		AllianceWarMapManager map = panel.panelWars.mapManagerPanel;
		// The wonder's attack button showing is the sign that the map has finished loading the war
		// state.
		TestGame.Run(() => map.gameObject.activeInHierarchy && !panel.blocker.gameObject.activeSelf && map.wonderCountry.btnAttack.gameObject.activeSelf);
		return map;
	}

	// Runs frames for up to ten seconds of real time: the donation's polling makes frames too quick for TestGame.Run's frame count.
	private static void RunFor(Func<bool> done)
	{
		System.Diagnostics.Stopwatch watch = System.Diagnostics.Stopwatch.StartNew();
		while (!done() && watch.Elapsed.TotalSeconds < 10)
		{
			EngineLoop.RunFrame();
		}
		// If the time runs out, done is checked once more so the failure carries the message.
		Assert.True(done(), "the time ran out before the condition held");
	}

	// A blank placeholder for a prefab the art left out, kept in the loader's prefab cache under the holder's uri as a precache keeps it.
	private static GameObjectHolder Placeholder<T>(string uri) where T : Component
	{
		GameObject prefabs = new GameObject("prefabs");
		// An inactive parent keeps the prefab out of the active hierarchy.
		prefabs.SetActive(false);
		GameObject prefab = new GameObject(uri);
		prefab.transform.SetParent(prefabs.transform);
		prefab.AddComponent<RectTransform>();
		Fill(prefab.AddComponent<T>());
		// The loader's private _cachedPrefabs dictionary is reached by reflection and filled by
		// uri, as a precache would fill it.
		object cache = typeof(CachingLoader).GetField("_cachedPrefabs", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(CachingLoader.Instance);
		((System.Collections.Generic.Dictionary<string, UnityEngine.Object>)cache)[uri] = prefab;
		// Only the uri is set on the holder, because the cache is looked up by it.
		return new GameObjectHolder { uri = uri };
	}

	private static void Join(GameServer.PlayerRecord member, int alliance)
	{
		GameServer.AllianceRoutes.JoinRoute(TestGame.Server, member, new Fields { ["alliance"] = alliance.ToString() });
	}

	private static GameServer.PlayerRecord Named(string name)
	{
		GameServer.PlayerRecord player = TestGame.Server.Login(Guid.NewGuid().ToString());
		// The id suffix keeps names unique, so Slot can match a member's row by exact label text.
		player.UpdateState(s => s["player"]["name"] = name + " " + player.Id);
		return player;
	}

	private static AllianceMemberSlot Slot(MyAllianceScreen my, GameServer.PlayerRecord member)
	{
		string name = (string)member.CopyState()["player"]["name"];
		// Returns null while the row is missing, which lets tests wait on it inside TestGame.Run.
		return my.memberSlot.transform.parent.GetComponentsInChildren<AllianceMemberSlot>().FirstOrDefault(s => s.lblName.text == name);
	}

	private static AllianceFindGridBar Bar(AllianceFindPanel find, int alliance)
	{
		string name = (string)GameServer.AllianceRoutes.Find(alliance)["name"];
		return find.barAlliancePrefab.transform.parent.GetComponentsInChildren<AllianceFindGridBar>().FirstOrDefault(b => b.lblName.text == name);
	}

	// An alliance made on the server stand-in by the player, as POST alliance/state makes it.
	private static int NewAlliance(GameServer.PlayerRecord founder, string prefix, bool open = true)
	{
		string name = prefix + " " + Guid.NewGuid().ToString("N").Substring(0, 6);
		// Every field is a form string: lang as a number, the flag in the game's underscore
		// format, and open as "true" or "false".
		Fields fields = new Fields { ["name"] = name, ["motto"] = "m", ["lang"] = "1", ["flag"] = "1_12_0_0_3_8", ["open"] = open ? "true" : "false" };
		return (int)GameServer.AllianceRoutes.Create(TestGame.Server, founder, fields)["data"]["alliance"];
	}

	// The alliance scene's objects, as AllianceController's load of it would find them.
	internal static MegaManagerAlliance AllianceScene()
	{
		SceneManager.LoadScene("AllianceScene");
		// One frame lets the scene load take effect before objects are added to it.
		EngineLoop.RunFrame();
		GameObject root = SceneObjects();
		root.AddComponent<AllianceWarsCallCenter>();
		LoadingPanel(root);
		// Fill creates the controller's whole panel tree, and the lines below add what Fill leaves
		// out.
		MegaManagerAlliance mega = Fill(root.AddComponent<MegaManagerAlliance>());
		AllianceCreatePanel create = mega.controller.createFindPScreen.createPanel;
		create.createButtonText.gameObject.AddComponent<UILocalization>();
		create.colorPicker.colorPrefab.AddComponent<Image>();
		create.colorPicker.colorPrefab.AddComponent<Toggle>();
		mega.controller.myAlliancePanel.panelWars.preparePanel.btnJoin.gameObject.AddComponent<Button>();
		AllianceWarMapManager map = mega.controller.myAlliancePanel.panelWars.mapManagerPanel;
		// Seven countries are created and each one is filled; the war map tests look them up by
		// label or by index.
		map.countires = Enumerable.Range(0, 7).Select(i => Fill(new GameObject("Country" + i).AddComponent<AllianceCountry>())).ToArray();
		// Template rows stay inactive, so the tests' default child searches do not count them.
		mega.controller.attackPopup.memberSlot.SetActive(false);
		Fill(mega.controller.attackPopup.memberSlot.AddComponent<AllianceWarMemberSlot>()).lblRank.gameObject.AddComponent<Gradient>();
		MyAllianceScreen my = mega.controller.myAlliancePanel.panelMy;
		my.memberSlot.SetActive(false);
		Fill(my.memberSlot.AddComponent<AllianceMemberSlot>()).lblRank.gameObject.AddComponent<Gradient>();
		foreach (ScoutsPanel scouts in root.GetComponentsInChildren<ScoutsPanel>(true))
		{
			scouts.buyButton.gameObject.AddComponent<Button>();
		}
		foreach (AllianceTooltipHangarDefense tooltip in root.GetComponentsInChildren<AllianceTooltipHangarDefense>(true))
		{
			tooltip.gameObject.SetActive(false);
		}
		// The labels found here are ones that Fill did not already give a Text, so each gets one.
		foreach (UILocalization label in root.GetComponentsInChildren<UILocalization>(true).Where(l => l.GetComponent<Text>() == null))
		{
			label.gameObject.AddComponent<Text>();
		}
		// The root is activated last, so the scripts start only after every field is wired.
		root.SetActive(true);
		return mega;
	}

	private static void LoadingPanel(GameObject root)
	{
		GameObject loading = new GameObject("LoadingPanel");
		loading.transform.SetParent(root.transform);
		loading.AddComponent<RectTransform>();
		GameObject doors = new GameObject("panel");
		doors.transform.SetParent(loading.transform);
		new GameObject("DoorRight").AddComponent<RectTransform>().transform.SetParent(doors.transform);
		new GameObject("DoorLeft").AddComponent<RectTransform>().transform.SetParent(doors.transform);
		// The control is added after its child doors exist.
		loading.AddComponent<UILoadingPanelControl>();
	}

	// The managers of a scene on the alliance's defence map, the editor's or the wonder battle's (as BattleTests' scenes hold them), returned inactive: the test starts it.
	private static GameObject AllianceMapScene(bool editor)
	{
		GameObject prefabs = new GameObject("prefabs");
		prefabs.SetActive(false);
		// Each prefab has a "mesh" child with a collider and drag control, plus the object's own
		// control type among the shared components.
		Func<string, Type, GameObject> prefab = (name, type) =>
		{
			GameObject g = new GameObject(name), mesh = new GameObject("mesh");
			g.transform.SetParent(prefabs.transform);
			mesh.transform.SetParent(g.transform);
			mesh.AddComponent<BoxCollider>();
			mesh.AddComponent<DragControl>();
			foreach (Type t in new[] { typeof(ObjectID), typeof(StatsControl), type, typeof(MoveAndSelectComponent), typeof(BattleComponent) })
				g.AddComponent(t);
			return g;
		};
		// An empty "MainRoot" object is created because the map scene's scripts look for one.
		new GameObject("MainRoot");
		GameObject scene = SceneObjects();
		LoadingPanel(scene);
		scene.AddComponent<Camera>();
		// Camera.main resolves to the camera SceneObjects tagged "MainCamera".
		Camera.main.gameObject.AddComponent<CameraControl>().manualCameraTarget = new GameObject("manualCameraTarget").transform;
		GridControl grid = scene.AddComponent<GridControl>();
		grid.isDefenseEditor = editor;
		grid.slot01Mesh = grid.slot02Mesh = grid.slot03Mesh = new Mesh();
		grid.backSlotPrefab = new GameObject("backSlot");
		grid.backSlotPrefab.transform.SetParent(prefabs.transform);
		new GameObject("mesh02", typeof(MeshFilter), typeof(MeshRenderer)).transform.SetParent(grid.backSlotPrefab.transform);
		scene.AddComponent<SetStatsManager>();
		scene.AddComponent<OptimizationManager>();
		TestGame.Fill(scene.AddComponent<UIManager>(), 0);
		scene.AddComponent<EffectsManager>().slotFlash = grid.backSlotPrefab;
		UIAndCreationControl ui = scene.AddComponent<UIAndCreationControl>();
		ui.slotPrefab = prefab("slot", typeof(SlotControl));
		new GameObject("mesh02", typeof(MeshFilter), typeof(MeshRenderer)).transform.SetParent(ui.slotPrefab.transform);
		new GameObject("SlotTurretsTarget").transform.SetParent(ui.slotPrefab.transform);
		ui.slotPrefab.GetComponent<SlotControl>().barrier = new GameObject("barrier");
		ui.slotPrefab.GetComponent<SlotControl>().barrier.SetActive(false);
		ui.slotPrefab.GetComponent<SlotControl>().barrier.transform.SetParent(ui.slotPrefab.transform);
		ObjectCreationManager objects = scene.AddComponent<ObjectCreationManager>();
		objects.objects = new GameObject[24];
		// The same ground holder is repeated for seven entries.
		objects.groundTexturesHolder = objects.groundTexturesNormalHolder = Enumerable.Repeat(new TextureHolder { uri = "ground" }, 7).ToArray();
		objects.objects[ObjectCreationManager.DOOR_ID] = prefab("door", typeof(DoorsControl));
		new GameObject("AddtitionalColliders").transform.SetParent(objects.objects[ObjectCreationManager.DOOR_ID].transform);
		// All four doors share the door prefab.
		objects.doors = Enumerable.Repeat(objects.objects[ObjectCreationManager.DOOR_ID], 4).ToArray();
		MegaManager.Instance.topBar = TestGame.Make<TopBarController>(0);
		MegaManager.Instance.topBar.buildingInfo.gameObject.SetActive(false);
		// The battle branch returns here, so the defence editor's managers are added only for the
		// editor.
		if (!editor)
		{
			foreach (Type manager in new[] { typeof(PlayModeUIControl), typeof(DropsManager), typeof(IntroControl), typeof(InfoBattlePanelManager), typeof(TitanSelectButtonsManager), typeof(SkillsManager), typeof(EndSequenceManager), typeof(MegaManagerBattle) })
				TestGame.Fill(scene.AddComponent(manager), 0);
			scene.GetComponent<PlayModeUIControl>().timerTextRectTransform.gameObject.AddComponent<Text>();
			foreach (UILocalization label in scene.GetComponentsInChildren<UILocalization>(true))
				label.gameObject.AddComponent<Text>();
			scene.GetComponent<EndSequenceManager>().pilots = Enumerable.Range(0, 3).Select(i => TestGame.Make<UINewEndScreenPilot>(0, p => p.transform.SetParent(new GameObject("pilot").transform))).ToArray();
			return scene;
		}
		AllianceDefenseEditorManager editorManager = scene.AddComponent<AllianceDefenseEditorManager>();
		editorManager.newDefensesPopupControl = TestGame.Make<NewOptionsDefensePopup>(0);
		editorManager.defensesEvoPopup = TestGame.Make<DefenseEvolutionController>(0);
		editorManager.turretsPerSlotPrefab = TestGame.Make<UISlotTurretsControl>(0).gameObject;
		editorManager.turretsPerSlotPrefab.transform.SetParent(prefabs.transform);
		TestGame.Make<DefensesBottomPanel>(0, p =>
		{
			p.titanButtonControl = TestGame.Make<DefenseIconControl>(0, c => c.titanIconButton = true);
			Transform grid = new GameObject("Grid").transform;
			grid.SetParent(new GameObject("Mask").transform);
			grid.parent.SetParent(new GameObject("Scroll").transform);
			grid.parent.parent.SetParent(p.transform);
			TestGame.Make<DefenseIconControl>(0, c => c.button.AddComponent<Button>()).transform.SetParent(grid);
		});
		scene.AddComponent<MegaManagerAllianceDefense>();
		return scene;
	}

	// What every scene holds (camera, sound, popups) and the chat's panels and message centre that the start leaves out; returned inactive.
	private static GameObject SceneObjects()
	{
		Camera camera = new GameObject("Main Camera").AddComponent<Camera>();
		// The tag is what lets Camera.main find this camera.
		camera.tag = "MainCamera";
		GameObject root = new GameObject("Scene");
		root.SetActive(false);
		SoundManager sound = root.AddComponent<SoundManager>();
		// The arrays are sized by the enum counts, so any Sounds or Music value is a valid index.
		sound.sounds = new AudioClip[Enum.GetValues(typeof(Sounds)).Length];
		sound.soundsVolume = new float[sound.sounds.Length];
		sound.soundsRandomPitch = new Vector2[sound.sounds.Length];
		sound.musics = new AudioClip[Enum.GetValues(typeof(Music)).Length];
		sound.musicsVolume = new float[sound.musics.Length];
		PopupManager popups = Fill(root.AddComponent<PopupManager>());
		foreach (FieldInfo field in typeof(PopupManager).GetFields().Where(f => f.FieldType == typeof(RectTransform)))
		{
			// A popup type is found by capitalising the field name, e.g. popupAlert → PopupAlert;
			// fields with no such type get no component.
			Type popup = typeof(PopupManager).Assembly.GetType(char.ToUpper(field.Name[0]) + field.Name.Substring(1));
			if (popup != null)
			{
				Fill(((RectTransform)field.GetValue(popups)).gameObject.AddComponent(popup));
			}
		}
		popups.popupPlayerPromoted.GetComponent<PopupPlayerPromoted>().lblRank.gameObject.AddComponent<Gradient>();
		PopupItemsShow items = popups.popupItemsShow.GetComponent<PopupItemsShow>();
		items.resources = Enumerable.Range(0, 3).Select(i => new GameObject("resource" + i)).ToArray();
		SharedImagesManagerEx images = SharedImagesManagerEx.Instance;
		// The sixteen colours run from (0, 0.5, 1) at i = 0 to (1, 0.5, 0) at i = 15.
		images.flagColors = Enumerable.Range(0, 16).Select(i => new Color(i / 15f, 0.5f, 1f - i / 15f)).ToArray();
		// All four rank colour fields share one two-entry array.
		images.colorsRank1 = images.colorsRank2 = images.colorsRank3 = images.colorsRank4 = new Color32[2];
		images.flagSymbols = new Sprite[8];
		images.flagBackgroundSymbols = new Sprite[8];
		images.languages = new Sprite[Enum.GetValues(typeof(AllianceLanguages)).Length];
		GameObject messages = new GameObject("MessagesController");
		messages.SetActive(false);
		messages.transform.SetParent(ChatManager.Instance.transform);
		// Each room gets a fresh InputField, which the chat test types into.
		foreach (RoomChatPanel room in new[] { ChatManager.Instance.chatController.globalRoom, ChatManager.Instance.chatController.allianceRoom })
		{
			room.input = new GameObject("Input").AddComponent<InputField>();
		}
		// The message centre is filled while still inactive and is activated later by the tests
		// that use it.
		ChatManager.Instance.messagesController = Fill(messages.AddComponent<MessagesController>());
		// Building info panels under the root and the message centre start hidden.
		foreach (BuildingInfo info in root.GetComponentsInChildren<BuildingInfo>(true).Concat(messages.GetComponentsInChildren<BuildingInfo>(true)))
		{
			info.gameObject.SetActive(false);
		}
		return root;
	}

	// Sets a component's scene-set fields to new objects under it: UI parts, child objects, and the game's own panels filled the same way.
	private static T Fill<T>(T component, int depth = 6) where T : Component
	{
		foreach (FieldInfo field in component.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
		{
			// Graphic is abstract, so fields of that type get an Image.
			Type type = field.FieldType == typeof(Graphic) ? typeof(Image) : field.FieldType;
			// A field is skipped when it is already set, hidden from the inspector, abstract, or
			// not a Unity object. Arrays fall into this branch because an array type is not a
			// Unity object; when they are null they get an empty array of their element type.
			if (field.GetValue(component) != null || field.IsDefined(typeof(HideInInspector)) || type.IsAbstract || !typeof(UnityEngine.Object).IsAssignableFrom(type))
			{
				if (type.IsArray && typeof(UnityEngine.Object).IsAssignableFrom(type.GetElementType()) && field.GetValue(component) == null)
				{
					field.SetValue(component, Array.CreateInstance(type.GetElementType(), 0));
				}
				continue;
			}
			GameObject child = new GameObject(field.Name);
			// Each new field object becomes a child named after its field.
			child.transform.SetParent(component.transform);
			if (type == typeof(GameObject))
			{
				field.SetValue(component, child);
			}
			else if (typeof(Component).IsAssignableFrom(type) && (type.Assembly == typeof(Component).Assembly || type.Assembly == typeof(Text).Assembly))
			{
				// Engine and UI components are reused if the child already has one (a Transform,
				// for instance) and added otherwise, with no recursion.
				field.SetValue(component, child.GetComponent(type) ?? child.AddComponent(type));
			}
			else if (typeof(MonoBehaviour).IsAssignableFrom(type) && depth > 0)
			{
				// Game scripts are filled recursively, one level less each time; at depth 0 the
				// child is still created but the field stays null.
				field.SetValue(component, Fill(child.AddComponent(type), depth - 1));
			}
		}
		return component;
	}
}
