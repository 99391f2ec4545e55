/*
 * Boots a player past the tutorial, builds the time box screen from bare components, rolls once
 * and checks the shown amount, the credit cost, the claimed element, the gained card and the
 * timebox_claim command seen by the in-process server.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class TimeBoxTests
{
	[Fact]
	public void TheCurrentTimeBoxIsShownAndItsRollGivesTheRewardAndSendsTimeboxClaim()
	{
		TestGame.BootPastTutorial();
		Player player = PlayerManager.Instance.player;
		new GameObject("Main Camera") { tag = "MainCamera" }.AddComponent<Camera>();
		MegaManager.Instance.topBar = TestGame.Make<TopBarController>();
		UITimeBoxElement card = TestGame.Make<UITimeBoxElement>(2);
		TestGame.Fill(card.gameObject.AddComponent<CanvasGroupFader>(), 1);
		TimeBoxController box = TestGame.Make<TimeBoxController>(2, c => { c.cardPrefab = card.gameObject; c.rootMain = new GameObject[0]; });
		// Read before Init so the asserts after the roll compare against them: 10 credits fewer,
		// one more nova card.
		int credits = player.GetCredits();
		int cards = Academy().GetPilotsCards("nova");

		box.Init();
		Assert.NotNull(box.rootTitan.GetComponentInChildren<Mech>());
		box.RollPressed();

		// time_box box 1: 10 credits a roll, its one element a nova pilot card
		Assert.Equal("0/1", box.lblAmount.text);
		Assert.Equal(credits - 10, player.GetCredits());
		// Frames run until element 1 of box 1 is recorded as claimed, before the card count is
		// checked.
		TestGame.Run(() => player.timeBoxes.ContainsKey(1) && player.timeBoxes[1].claimed.Contains(1));
		Assert.Equal(cards + 1, Academy().GetPilotsCards("nova"));
		// The command is matched on both its name and id 1.
		TestGame.Run(() => TestGame.ServerPlayer.Commands.Any(c => (string)c["cmd"] == "timebox_claim" && (int)c["id"] == 1));
	}

	private static AcademyBuilding Academy()
	{
		return (AcademyBuilding)PlayerManager.Instance.player.GetBuildingByBuildingType(BuildingType.ACADEMY);
	}
}
