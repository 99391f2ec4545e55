/*
 * Drives the expanded detail panel of one forge box. It shows the box description, loops a preview
 * of the possible rewards, and shows either a price or a free/claim label. Init runs once per
 * instance: it builds a list of reward entries from the box's piece, pilot and artifact max-reward
 * JSON and starts CycleTheRewards. CycleTheRewards shows one entry and passes itself to the owning
 * controller's DelayedTunt as the callback, so the preview keeps rotating. UpdateCostsObjects and
 * UpdateCostCost choose between the credits, titanium, uranium and free displays. For box 1 with a
 * wait time they also gate the claim button on the forge's start timestamp, and SpeedupPressed
 * spends credits on that wait.
 */
using System;
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;
using UnityEngine.UI;


public class ForgeBoxContent : MonoBehaviour
{
	public ForgeTypeButton controller;
	public Text lblDesc;
	public Sprite[] backs;
	public Image backImg;
	public TurnableForgeElement artifactTuntable;
	public TurnableForgeElement pilotTuntable;
	public CardPiece piece;
	public Image artifactImg;
	public UIPilotCard pilotCard;
	public Button claimButton;
	/// <summary>
	/// Box data stored by Init; it stays null until then, which is why UpdateCostsObjects and
	/// InitBack check it.
	/// </summary>
	private ForgeBoxData fbd;
	/// <summary>
	/// Captured in Awake from the piece. It is reused as the reset position for the piece and both
	/// turntables, and handed to DelayedTunt.
	/// </summary>
	private Vector3 initialPosition;
	public GameObject rootTitanium;
	public GameObject rootUranium;
	public GameObject rootCredits;
	public Text lblCost;
	public Text lblFree;
	/// <summary>
	/// Entries keyed "piece" hold a JSON object, while "pilot" and "artifact" entries hold a
	/// string. CycleTheRewards switches on the key and casts the value to match.
	/// </summary>
	private List<KeyValuePair<string, object>> rewards = new List<KeyValuePair<string, object>>();
	public PayCreditsButton btnReset;
	private void Awake()
	{
		this.initialPosition = this.piece.GetComponent<RectTransform>().anchoredPosition3D;
	}
	/// <summary>
	/// Set by the first Init and never cleared here, so later Init calls return early without
	/// rebuilding rewards or starting a second preview loop.
	/// </summary>
	private bool initated = false;
	public void Init(ForgeBoxData fbd)
	{
		if (this.initated)
		{
			return;
		}
		this.btnReset.gameObject.SetActive(false);
		this.initated = true;
		this.piece.GetComponent<RectTransform>().anchoredPosition3D = this.initialPosition;
		this.pilotTuntable.GetComponent<RectTransform>().anchoredPosition3D = this.initialPosition;
		this.artifactTuntable.GetComponent<RectTransform>().anchoredPosition3D = this.initialPosition;
		this.pilotTuntable.background.SetActive(true);
		this.artifactTuntable.background.SetActive(true);
		this.fbd = fbd;
		// Box 1 gets its claim button name whatever tutorial is active; the other names apply only
		// when both the active battle tutorial and the box id match.
		if (fbd.id == 1)
		{
			this.claimButton.gameObject.name = "SpecialForgeTutorialBattle03FreeClaim";
		}
		if (TutorialManager.instance.activeBattleTutorial == 3)
		{
			if (fbd.id == 9)
			{
				this.claimButton.gameObject.name = "SpecialForgeTutorialBattle03Claim";
			}
		}
		else if (TutorialManager.instance.activeBattleTutorial == 4)
		{
			if (fbd.id == 11)
			{
				this.claimButton.gameObject.name = "SpecialForgeTutorialBattle04Claim";
			}
		}
		else if (TutorialManager.instance.activeBattleTutorial == 5 && fbd.id == 12)
		{
			this.claimButton.gameObject.name = "SpecialForgeTutorialBattle05Claim";
		}
		// The key embeds the box id, e.g. id 9 gives "tid_forge_content_9_desc".
		this.lblDesc.text = LocalizationManager.Instance.GetText(string.Concat(new object[]
		{
			"tid_forge_content_",
			fbd.id,
			"_desc"
		}));
		// The list is filled as pieces, then pilots, then artifacts, which is the order the
		// preview cycles through.
		this.rewards = new List<KeyValuePair<string, object>>();
		foreach (JSONNode current in fbd.piecesMaxReward)
		{
			this.rewards.Add(new KeyValuePair<string, object>("piece", current.AsObject));
		}
		foreach (JSONNode current2 in fbd.pilotsMaxReward)
		{
			this.rewards.Add(new KeyValuePair<string, object>("pilot", current2.Value));
		}
		foreach (JSONNode current3 in fbd.artifactsMaxReward)
		{
			this.rewards.Add(new KeyValuePair<string, object>("artifact", current3.Value));
		}
		// Needs at least one reward entry, because CycleTheRewards indexes the list directly.
		this.CycleTheRewards();
		// Box 1 always shows the free text; other boxes show the claim text when the forge reports
		// a free use for them.
		if (fbd.id != 1 && this.controller.controller.forge.HasFree(fbd.id))
		{
			this.lblFree.GetComponent<UILocalization>().SetNewTid("tid_forge_claim");
			this.lblFree.text = LocalizationManager.Instance.GetText("tid_forge_claim");
		}
		else
		{
			this.lblFree.GetComponent<UILocalization>().SetNewTid("tid_forge_free");
			this.lblFree.text = LocalizationManager.Instance.GetText("tid_forge_free");
		}
		this.UpdateCostsObjects();
	}
	/// <summary>
	/// Does nothing before Init. Only box 1 with a nonzero waitTime is time-gated. While startTs +
	/// waitTime is not yet earlier than now, the claim button is disabled and the reset button
	/// shows the waitCredits price. E.g. startTs 1000, waitTime 3600, now 4000: 4600 is not below
	/// 4000, so the wait is still running. Every branch ends in UpdateCostCost.
	/// </summary>
	public void UpdateCostsObjects()
	{
		if (this.fbd == null)
		{
			return;
		}
		if (this.fbd.id == 1)
		{
			ForgeCost forgeCost = this.fbd.forgeCost;
			if (forgeCost.waitTime != 0)
			{
				int timestamp = Utils.GetTimestamp();
				if (this.controller.controller.forge.startTs > 0)
				{
					if (this.controller.controller.forge.startTs + forgeCost.waitTime < timestamp)
					{
						this.claimButton.interactable = true;
						this.btnReset.gameObject.SetActive(false);
						this.UpdateCostCost();
					}
					else
					{
						this.claimButton.interactable = false;
						this.btnReset.gameObject.SetActive(true);
						this.btnReset.SetValues(this.fbd.forgeCost.waitCredits, true);
						this.UpdateCostCost();
					}
				}
				else
				{
					this.claimButton.interactable = true;
					this.btnReset.gameObject.SetActive(false);
					this.UpdateCostCost();
				}
			}
			else
			{
				this.btnReset.gameObject.SetActive(false);
				this.UpdateCostCost();
			}
		}
		else
		{
			this.btnReset.gameObject.SetActive(false);
			this.UpdateCostCost();
		}
	}
	/// <summary>
	/// Shows the first nonzero price in the order credits, titanium, uranium, with its matching
	/// icon root and the amount in lblCost. E.g. c 0 and t 50 show the titanium icon with "50". If
	/// the forge has a free use for the box, or all three prices are zero, only lblFree is shown.
	/// </summary>
	private void UpdateCostCost()
	{
		if (this.fbd.c > 0 && !this.controller.controller.forge.HasFree(this.fbd.id))
		{
			this.lblCost.text = this.fbd.c.ToString();
			this.rootCredits.gameObject.SetActive(true);
			this.rootTitanium.gameObject.SetActive(false);
			this.rootUranium.gameObject.SetActive(false);
			this.lblFree.gameObject.SetActive(false);
			this.lblCost.gameObject.SetActive(true);
		}
		else if (this.fbd.t > 0 && !this.controller.controller.forge.HasFree(this.fbd.id))
		{
			this.lblCost.text = this.fbd.t.ToString();
			this.rootCredits.gameObject.SetActive(false);
			this.rootTitanium.gameObject.SetActive(true);
			this.rootUranium.gameObject.SetActive(false);
			this.lblFree.gameObject.SetActive(false);
			this.lblCost.gameObject.SetActive(true);
		}
		else if (this.fbd.u > 0 && !this.controller.controller.forge.HasFree(this.fbd.id))
		{
			this.lblCost.text = this.fbd.u.ToString();
			this.rootCredits.gameObject.SetActive(false);
			this.rootTitanium.gameObject.SetActive(false);
			this.rootUranium.gameObject.SetActive(true);
			this.lblFree.gameObject.SetActive(false);
			this.lblCost.gameObject.SetActive(true);
		}
		else
		{
			this.lblCost.gameObject.SetActive(false);
			this.rootCredits.gameObject.SetActive(false);
			this.rootTitanium.gameObject.SetActive(false);
			this.rootUranium.gameObject.SetActive(false);
			this.lblFree.gameObject.SetActive(true);
		}
	}
	/// <summary>
	/// Index of the next reward to preview; it persists from one cycle to the next.
	/// </summary>
	private int currentIndex;
	private void CycleTheRewards()
	{
		// Wraps around: with 3 rewards, index 3 is reset to 0, so the preview repeats.
		if (this.currentIndex >= this.rewards.Count)
		{
			this.currentIndex = 0;
		}
		this.pilotTuntable.background.SetActive(true);
		this.artifactTuntable.background.SetActive(true);
		// Each case activates exactly one of the piece, the pilot turntable or the artifact
		// turntable, after moving it back to initialPosition.
		KeyValuePair<string, object> keyValuePair = this.rewards[this.currentIndex];
		switch (keyValuePair.Key)
		{
			case "piece":
				this.piece.GetComponent<RectTransform>().anchoredPosition3D = this.initialPosition;
				this.piece.gameObject.SetActive(true);
				this.artifactTuntable.gameObject.SetActive(false);
				this.pilotTuntable.gameObject.SetActive(false);
				// The cast matches the AsObject value stored for "piece" entries in Init.
				this.piece.Init(new PlayerTitanPart((JSONClass)this.rewards[this.currentIndex].Value), null, true, 0.3f, 0f);
				break;
			case "pilot":
				this.pilotTuntable.GetComponent<RectTransform>().anchoredPosition3D = this.initialPosition;
				this.piece.gameObject.SetActive(false);
				this.artifactTuntable.gameObject.SetActive(false);
				this.pilotTuntable.gameObject.SetActive(true);
				this.pilotCard.Init((string)this.rewards[this.currentIndex].Value, 1, false);
				break;
			case "artifact":
				this.artifactTuntable.GetComponent<RectTransform>().anchoredPosition3D = this.initialPosition;
				this.piece.gameObject.SetActive(false);
				this.artifactTuntable.gameObject.SetActive(true);
				this.pilotTuntable.gameObject.SetActive(false);
				// The artifact value is upper-cased and parsed as an ArtifactRarity member name;
				// Enum.Parse throws if no member matches.
				ArtifactRarity sprite = (ArtifactRarity)Enum.Parse(typeof(ArtifactRarity), ((string)this.rewards[this.currentIndex].Value).ToUpper());
				this.artifactImg.sprite = SharedImagesManagerEx.Instance.GetArtifactIcon(sprite);
				break;
		}
		// Schedules the next step with the current entry's key and a 0.6 delay, passing this
		// method back as the callback. The index is then advanced so the following call shows the
		// next entry.
		this.controller.controller.DelayedTunt(this.piece, this.pilotTuntable, this.artifactTuntable, this.rewards[this.currentIndex].Key, 0.6f, this.initialPosition, new Action(this.CycleTheRewards));
		this.currentIndex++;
	}
	/// <summary>
	/// backId indexes backs directly, so it is zero-based; ForgeTypeButton passes background - 1.
	/// The label and cost refresh only happen once fbd is set.
	/// </summary>
	public void InitBack(int backId)
	{
		this.backImg.sprite = this.backs[backId];
		if (this.fbd != null)
		{
			if (this.fbd.id != 1 && this.controller.controller.forge.HasFree(this.fbd.id))
			{
				this.lblFree.GetComponent<UILocalization>().SetNewTid("tid_forge_claim");
				this.lblFree.text = LocalizationManager.Instance.GetText("tid_forge_claim");
			}
			else
			{
				this.lblFree.GetComponent<UILocalization>().SetNewTid("tid_forge_free");
				this.lblFree.text = LocalizationManager.Instance.GetText("tid_forge_free");
			}
			this.UpdateCostsObjects();
		}
	}
	public void HidePressed()
	{
	}
	/// <summary>
	/// Forwards to the owning ForgeTypeButton, which passes the press on to its controller only
	/// when no slide animation is running.
	/// </summary>
	public void ClaimPressed()
	{
		this.controller.ClaimPressed();
		SoundManager.instance.PlayClick(ButtonClicks.NORMAL);
	}
	public void ResetPressed()
	{
		this.SpeedupPressed();
	}
	/// <summary>
	/// Checks that the player has waitCredits. If not, it shows the no-credits popup with the value
	/// ResourcesAvailable wrote to its last out parameter, plays the error click and stops.
	/// Otherwise it speeds up the forge locally, removes the credits tagged "forge_{id}" and
	/// "forge_speedup", sends the speedup command and refreshes the top bar.
	/// </summary>
	public void SpeedupPressed()
	{
		ForgeCost forgeCost = this.fbd.forgeCost;
		int num2;
		int num3;
		int num4 = 0;
		if (!PlayerManager.Instance.player.ResourcesAvailable(0, 0, forgeCost.waitCredits, out num2, out num3, out num4))
		{
			PopupManager.Instance.ShowPopupNoCredits(num4,null);
			SoundManager.instance.PlayClick(ButtonClicks.ERROR);
			return;
		}
		this.controller.controller.forge.Speedup();
		PlayerManager.Instance.player.RemoveResources(0, 0, forgeCost.waitCredits, "forge_" + this.fbd.id, "forge_speedup", false);
		CommandManager.Instance.SendForgeSpeedupCommand(this.fbd.id);
		MegaManager.Instance.topBar.UpdateTopBar();
	}
}
