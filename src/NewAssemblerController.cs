/*
 * Drives a hangar screen for one titan: its name, stars, stats, level progress, four part cards, a
 * 3D model and its pilot, plus picking and assigning a pilot. Init stores the collection data and
 * controller, then RefreshData builds a display titan from either the player's owned, fully
 * assembled titan or max-stat placeholder parts, and then calls SetPilotBonus, SetLevelData and
 * InstantiateTitan. The pilot selector slides between collapsed and extended anchor transforms
 * with LeanTween, and each two-stage slide chains its second stage through a completion callback.
 * Assignment runs PilotAssigned, then an optional yes/no popup, then ConfirmAssigned, which
 * relinks pilots and titans, sends a command and saves.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.Purchasing;
using SimpleJSON;

public class NewAssemblerController : MonoBehaviour, IPilotsPanelReceiver
{
	private const string IKey = "Assembler";
	public GameObject tooltipPrefab;
	private HangarBuilding pb;

	public Text lblTitanName;
	public GameObject[] stars;
	public Text lblTitanLevel;
	public Image icoClass;
	public Text lblPower;
	public Text lblDamage;
	public Text lblArmor;
	public Text lblSpeed;
	public Text lblResE;
	public Text lblResB;
	public Text lblPowerBonus;
	public Text lblDamageBonus;
	public Text lblArmorBonus;
	public Text lblSpeedBonus;
	public Text lblResEBonus;
	public Text lblResBBonus;
	public Text lblPilotName;
	public GameObject lblNoPilot;
	public CardPiece bodyPiece;
	public CardPiece legsPiece;
	public CardPiece armRPiece;
	public CardPiece armLPiece;
	public GameObject bodyGlow;
	public GameObject legsGlow;
	public GameObject armRGlow;
	public GameObject armLGlow;
	/// <summary>
	/// White overlays that fade in once on parts the player has recently modified, alongside the
	/// matching glow objects above.
	/// </summary>
	public CanvasGroupFader bodyGlowWhite;
	public CanvasGroupFader legsGlowWhite;
	public CanvasGroupFader armRGlowWhite;
	public CanvasGroupFader armLGlowWhite;
	public Slider progressBarLevel;
	public Button btnLevelUp;
	public Text lblProgressBar;
	/// <summary>
	/// Anchor transforms: only their localPosition values are read, as the places the root panels
	/// snap or tween to.
	/// </summary>
	public Transform tCollapsedPilot;
	public Transform tCollapsedPieces;
	public Transform tCollapsedSelector;
	public Transform tCollapsedStats;
	public Transform tCollapsedRight;
	public Transform tExtendedPilot;
	public Transform tExtendedPieces;
	public Transform tExtendedSelector;
	public Transform tExtendedStats;
	/// <summary>
	/// Second extended spot for the pieces panel, reached after the first slide has finished.
	/// </summary>
	public Transform tExtendedPieces2;
	public Transform tExtendedRight;
	public GameObject rootSelector;
	public GameObject rootPieces;
	public GameObject rootPilot;
	public GameObject rootStats;
	public GameObject rootRight;
	public UIAcademyPilotsPanel pilotsPanel;
	public UINewAcademyPilot uiPilot;

	private HangarController controller;

	public Button btnAssign;
	public Button btnChangePilot;
	public GameObject btnFull;

	public UIAssemblerSkill[] skills;
	public Text lblSelectorPilotName;
	public GameObject lblSelectorNoPilot;
	public Text lblPilotLevel;
	public Text lblSelectorPilotLevel;

	/// <summary>
	/// titan is always a fresh display copy built by RefreshData; realTitan is the player's owned
	/// titan, or null when it is not owned or lacks a piece. Level and pilot code reads realTitan
	/// when it is set.
	/// </summary>
	private TitanCollectionData titanData;
	private Titan titan;
	private Titan realTitan;
	/// <summary>
	/// Key of the pilot last shown by SetPilotBonus. PilotAssigned and ConfirmAssigned look it up
	/// in the player's pilots, and btnAssign is only shown for owned pilots.
	/// </summary>
	private string currentPilot;

	public GameObject rootTitan;
	/// <summary>
	/// The spawned model and its cache key, released together through CleanUpTitan.
	/// </summary>
	private GameObject instantiated;
	private string instantiadedUri = string.Empty;

	public Color colorNormal;
	public Color colorBest;
	public Color colorWorst;

	/// <summary>
	/// Duration in seconds of every panel tween.
	/// </summary>
	float mTime = 0.5f;

	/// <summary>
	/// Drops references to scene objects and releases the titan model through the caching loader
	/// when the screen is destroyed.
	/// </summary>
	void OnDestroy()
	{
		lblTitanName = null;

		CleanUpUtils.CleanUp(ref stars);
		lblTitanLevel = null;
		lblPower = null;
		lblDamage = null;
		lblArmor = null;
		lblSpeed = null;
		lblResE = null;
		lblResB = null;

		lblPilotName = null;
		lblNoPilot = null;
		lblSelectorNoPilot = null;
		lblSelectorPilotName = null;
		lblPilotLevel = null;
		lblSelectorPilotLevel = null;

		bodyPiece = null;
		legsPiece = null;
		armRPiece = null;
		armLPiece = null;

		progressBarLevel = null;
		lblProgressBar = null;
		btnLevelUp = null;

		tCollapsedPilot = null;
		tCollapsedPieces = null;
		tCollapsedSelector = null;
		tCollapsedStats = null;
		tCollapsedRight = null;
		tExtendedPilot = null;
		tExtendedPieces = null;
		tExtendedSelector = null;
		tExtendedStats = null;
		tExtendedPieces2 = null;
		tExtendedRight = null;

		rootSelector = null;
		rootPieces = null;
		rootPilot = null;
		rootStats = null;
		rootRight = null;
		pilotsPanel = null;
		uiPilot = null;
		btnAssign = null;

		titan = null;
		realTitan = null;

		CleanUpTitan();
		rootTitan = null;

		btnFull = null;


		CleanUpUtils.CleanUp(ref skills);
		CleanUpUtils.CleanUp(ref icoClass);
		bodyGlow = null;
		legsGlow = null;
		armRGlow = null;
		armLGlow = null;
	}

	/// <summary>
	/// Returns false if any of the four slots is empty. Otherwise it compares the partModification
	/// of every pair of parts and returns true only when all four match. For example, three parts
	/// of one modification and legs of another return false at the first mismatched pair.
	/// PiecePressed passes the result to the tooltip.
	/// </summary>
	public bool CheckIfAllTitanPartsMakeSet()
	{
		if (titan.body == null)
			return false;
		if (titan.arm_left == null)
			return false;
		if (titan.arm_right == null)
			return false;
		if (titan.legs == null)
			return false;

		List<PlayerTitanPart> titanParts = new List<PlayerTitanPart>();

		titanParts.Add(titan.body);
		titanParts.Add(titan.arm_left);
		titanParts.Add(titan.arm_right);
		titanParts.Add(titan.legs);

		foreach (PlayerTitanPart ptp in titanParts)
		{
			foreach (PlayerTitanPart ptp2 in titanParts)
			{
				if (ptp.titanPart.partModification == ptp2.titanPart.partModification)
				{
					continue;
				}
				else
				{
					return false;
				}
			}
		}

		return true;
	}

	/// <summary>
	/// RefreshData has to run first because it sets realTitan, which decides whether the level-up
	/// button shows and is handed to the pilots panel. The panels start collapsed and the
	/// full-screen button starts hidden.
	/// </summary>
	public void Init(HangarController aController, TitanCollectionData aTitanData, bool aShowPilots)
	{
		titanData = aTitanData;
		controller = aController;

		RefreshData();


		btnLevelUp.gameObject.SetActive(realTitan != null && realTitan.collected == true);
		SetInitialTransforms();
		pilotsPanel.Init(this, realTitan, true, true, 0f);
		btnFull.gameObject.SetActive(false);


	}

	/// <summary>
	/// Asks the caching loader to destroy the model by its URI. The model reference is cleared only
	/// when the loader exists; the URI is cleared in every case.
	/// </summary>
	void CleanUpTitan()
	{
		if (instantiated != null)
		{

			if (GenericSingleton<CachingLoader>.Instance != null)
			{
				GenericSingleton<CachingLoader>.Instance.Destroy(instantiadedUri);

				instantiated = null;
			}
		}

		instantiadedUri = string.Empty;
	}
	/// <summary>
	/// Releases any previous model first so only one stays under rootTitan. The scale is set on
	/// rootTitan, not on the model: 140 by default, 160 for ranged and 180 for melee.
	/// </summary>
	public void InstantiateTitan()
	{

		CleanUpTitan();

		Utils.InstantiateTitan(rootTitan, titanData, out instantiated, out instantiadedUri, null, null);
		instantiated.transform.localPosition = Vector3.zero;


		float scale = 140;

		if (titanData.titanClass == TitanClass.RANGED)
		{
			scale = 160;
		}
		if (titanData.titanClass == TitanClass.MELEE)
		{
			scale = 180;
		}

		rootTitan.transform.localScale = Vector3.one * scale;
	}

	/// <summary>
	/// Snaps all five panels to their collapsed anchors at once, with no tween.
	/// </summary>
	public void SetInitialTransforms()
	{
		rootPieces.transform.localPosition = tCollapsedPieces.localPosition;

		rootSelector.transform.localPosition = tCollapsedSelector.localPosition;
		rootPilot.transform.localPosition = tCollapsedPilot.localPosition;
		rootStats.transform.localPosition = tCollapsedStats.localPosition;
		rootRight.transform.localPosition = tCollapsedRight.localPosition;
	}

	/// <summary>
	/// First stage of opening the selector: pieces and pilot slide to their extended spots, and
	/// EnterSelector runs only when the pieces tween completes.
	/// </summary>
	public void ChangePilotPressed()
	{
		LeanTween.moveLocal(rootPieces, tExtendedPieces.localPosition, mTime).setOnComplete(EnterSelector);
		LeanTween.moveLocal(rootPilot, tExtendedPilot.localPosition, mTime);
	}

	/// <summary>
	/// Second stage: the selector is activated before it tweens in, the pieces move on to their
	/// second extended spot, and the full-screen button appears.
	/// </summary>
	public void EnterSelector()
	{
		rootSelector.gameObject.SetActive(true);
		LeanTween.moveLocal(rootSelector, tExtendedSelector.localPosition, mTime);

		LeanTween.moveLocal(rootStats, tExtendedStats.localPosition, mTime);
		LeanTween.moveLocal(rootPieces, tExtendedPieces2.localPosition, mTime);
		LeanTween.moveLocal(rootRight, tExtendedRight.localPosition, mTime);

		btnFull.gameObject.SetActive(true);
	}

	/// <summary>
	/// The selector slides back first. Only after it finishes does EnterSelectorReversed hide it
	/// and return the other panels, so it is never hidden mid-slide.
	/// </summary>
	public void ChangePilotReversedPressed()
	{
		LeanTween.moveLocal(rootSelector, tCollapsedSelector.localPosition, mTime).setOnComplete(EnterSelectorReversed);
	}

	public void EnterSelectorReversed()
	{
		rootSelector.gameObject.SetActive(false);
		LeanTween.moveLocal(rootPilot, tCollapsedPilot.localPosition, mTime);
		LeanTween.moveLocal(rootPieces, tCollapsedPieces.localPosition, mTime);
		LeanTween.moveLocal(rootStats, tCollapsedStats.localPosition, mTime);
		LeanTween.moveLocal(rootPieces, tCollapsedPieces.localPosition, mTime);
		LeanTween.moveLocal(rootRight, tCollapsedRight.localPosition, mTime);

		btnFull.gameObject.SetActive(false);
	}

	//LEVELING
	public void SetLevelData()
	{
		uint currentLevel = realTitan == null ? titan.level : realTitan.level;
		uint maxLevel = (realTitan == null ? titan.maxLevel : realTitan.maxLevel);
		uint xp = realTitan == null ? titan.xp : realTitan.xp;
		JSONClass data = GameDataManager.Instance.objFuse["level2xp"].AsObject;
		int currentXP = data[currentLevel.ToString()].AsInt;
		int nextXP = data[(currentLevel + 1).ToString()].AsInt;

		progressBarLevel.minValue = currentXP;
		progressBarLevel.maxValue = nextXP;
		progressBarLevel.value = xp;

		lblTitanLevel.text = string.Format("{0} {1}/{2}", LocalizationManager.Instance.GetText("tid_assembler_level"), currentLevel, maxLevel);
		lblProgressBar.text = string.Format("{0} {1}/{2}", LocalizationManager.Instance.GetText("tid_assembler_level"), currentLevel, maxLevel);
	}

	/// <summary>
	/// A positive value is drawn in colorPos with a plus sign (12 gives "+12"). Zero is white
	/// ("0"), and a negative value is red ("-5").
	/// </summary>
	public void SetStat(Text lbl, int num, Color colorPos)
	{
		if (num > 0)
		{
			lbl.color = colorPos;
			lbl.text = "+" + num;
		}
		else if (num == 0)
		{
			lbl.color = Color.white;
			lbl.text = "" + num;
		}
		else
		{
			lbl.color = Color.red;
			lbl.text = "" + num;
		}
	}

	/// <summary>
	/// Stores the pilot key and fills both pilot panels. A null or empty key shows the no-pilot
	/// state with zero bonuses and every skill slot hidden. Otherwise the owned PlayerPilot is
	/// used, or a fresh one built from game data, so bonuses of locked pilots can still be
	/// previewed.
	/// </summary>
	public void SetPilotBonus(string pilot)
	{
		currentPilot = pilot;

		uiPilot.Init(pilot, null, false, realTitan);

		if (!string.IsNullOrEmpty(pilot))
		{
			bool b = PlayerManager.Instance.player.pilots.ContainsKey(pilot);

			PlayerPilot pp = !b ? new PlayerPilot(GameDataManager.Instance.pilots[pilot]) : PlayerManager.Instance.player.pilots[pilot];

			Titan tempTitan = realTitan == null ? titan : realTitan;

			// The power bonus recomputes power with the pilot's damage and armor added and
			// subtracts the titan's current power. For example, damage 100+20 and armor 50+10 give
			// GetPower(120, 60) minus power.
			uint calculatedPower = tempTitan.GetPower((tempTitan.stats.meleeDamage + tempTitan.stats.rangeDamage) + (uint)pp.GetDamageStat(tempTitan), tempTitan.stats.armor + (uint)pp.GetArmorStat(tempTitan));
			// Bonus colour: green by default, colorWorst when the titan is in the pilot's bad
			// list, colorBest when it is in the good list. The bad list is checked first, so it
			// wins if the titan is in both.
			Color c = Color.green;
			if (pp.pilotData.badTitans.Contains(tempTitan.titanData.id))
			{
				c = colorWorst;
			}
			else if (pp.pilotData.goodTitans.Contains(tempTitan.titanData.id))
			{
				c = colorBest;
			}

			SetStat(lblPowerBonus, (int)(calculatedPower - tempTitan.power), c);
			SetStat(lblDamageBonus, pp.GetDamageStat(tempTitan), c);
			SetStat(lblArmorBonus, pp.GetArmorStat(tempTitan), c);
			SetStat(lblSpeedBonus, pp.GetSpeedStat(tempTitan), c);
			SetStat(lblResBBonus, pp.GetResistance(tempTitan), c);
			SetStat(lblResEBonus, pp.GetResistance(tempTitan), c);
			lblPilotName.text = LocalizationManager.Instance.GetText("tid_pilot_" + pilot + "_name");
			lblSelectorPilotName.text = LocalizationManager.Instance.GetText("tid_pilot_" + pilot + "_name");
			lblNoPilot.SetActive(false);
			lblPilotName.gameObject.SetActive(true);

			lblSelectorNoPilot.SetActive(false);
			lblSelectorPilotName.gameObject.SetActive(true);
			lblPilotLevel.gameObject.SetActive(true);
			lblSelectorPilotLevel.gameObject.SetActive(true);


			// Owned pilots show the level text and their level; unowned pilots show the locked
			// text instead.
			lblPilotLevel.text = !b ? LocalizationManager.Instance.GetText("tid_assembler_pilot_locked") : LocalizationManager.Instance.GetText("tid_assembler_level") + " " + PlayerManager.Instance.player.pilots[pilot].level.ToString();
			lblSelectorPilotLevel.text = !b ? LocalizationManager.Instance.GetText("tid_assembler_pilot_locked") : LocalizationManager.Instance.GetText("tid_assembler_level") + " " + PlayerManager.Instance.player.pilots[pilot].level.ToString();


			PilotData pilotData = GameDataManager.Instance.pilots[pilot];

			List<string> sk = GameDataManager.Instance.GetSkillsForPilot(pilot);
			int skCount = 0;

			// Each skill key takes the next slot in order, and the loop after this one hides every
			// slot left over.
			foreach (string k in sk)
			{
				skills[skCount].gameObject.SetActive(true);
				skills[skCount].Init(pilot, !PlayerManager.Instance.player.pilots.ContainsKey(pilot) ? null : PlayerManager.Instance.player.pilots[pilot], k);
				skCount++;
			}

			for (int i = skCount; i < skills.Length; i++)
			{
				skills[i].gameObject.SetActive(false);
			}

			// Change Pilot needs an owned, collected titan; Assign needs an owned pilot.
			btnChangePilot.gameObject.SetActive(realTitan != null && realTitan.collected);
			btnAssign.gameObject.SetActive(b);
		}
		else
		{
			lblPowerBonus.text = "0";
			lblDamageBonus.text = "0";
			lblArmorBonus.text = "0";
			lblSpeedBonus.text = "0";
			lblResBBonus.text = "0";
			lblResEBonus.text = "0";

			lblNoPilot.SetActive(true);
			lblPilotName.gameObject.SetActive(false);

			lblSelectorNoPilot.SetActive(true);
			lblSelectorPilotName.gameObject.SetActive(false);
			lblPilotLevel.gameObject.SetActive(false);
			lblSelectorPilotLevel.gameObject.SetActive(false);

			foreach (UIAssemblerSkill k in skills)
			{
				k.gameObject.SetActive(false);
			}

			btnChangePilot.gameObject.SetActive(realTitan != null && realTitan.collected);
			btnAssign.gameObject.SetActive(false);
		}
	}

	public void OnExit()
	{
	}
	/// <summary>
	/// Opens the tooltip for this card's part, anchored "left", with the flag for whether all four
	/// parts share one modification.
	/// </summary>
	public void PiecePressed(CardPiece piece)
	{
		PopupManager.Instance.ShowPieceTooltipPopup(piece.ptp, "left", this, (CheckIfAllTitanPartsMakeSet()));



	}

	/// <summary>
	/// The model is released before the controller refreshes the titan list.
	/// </summary>
	public void HomePressed()
	{
		CleanUpTitan();
		controller.RefreshTitans();
	}

	public void ConfirmHomePressed(bool b)
	{
	}

	void Update()
	{
	}

	/// <summary>
	/// If the selected pilot already flies a different titan, a confirmation popup comes first. Its
	/// text is the defender version when that titan is a defender and this titan has no pilot.
	/// Otherwise assignment goes straight through, and the popup answer is routed to
	/// ConfirmAssigned.
	/// </summary>
	public void PilotAssigned()
	{

		if (PlayerManager.Instance.player.pilots[currentPilot].titan != null && PlayerManager.Instance.player.pilots[currentPilot].titan != realTitan)
		{

			if (PlayerManager.Instance.player.pilots[currentPilot].titan.defender == true && realTitan.pilot == null)
			{
				PopupManager.Instance.ShowYesNoPopup(LocalizationManager.Instance.GetText("tid_defender_clicked_change_pilot_title"),
				LocalizationManager.Instance.GetText("tid_defender_clicked_for_change_pilot_description"),
				ConfirmAssigned);
			}
			else
			{
				PopupManager.Instance.ShowYesNoPopup(LocalizationManager.Instance.GetText("tid_hangar_pilot_assigned_title"),
				LocalizationManager.Instance.GetText("tid_hangar_pilot_assigned_desc"),
				ConfirmAssigned);
			}

		}
		else
		{
			ConfirmAssigned(true);
		}
}

	/// <summary>
	/// A "no" answer does nothing. A "yes" collapses the selector and relinks the pilots.
	/// </summary>
	public void ConfirmAssigned(bool res)
	{
		if (res)
		{
			ChangePilotReversedPressed();

			string newPilot = string.Empty;
			string thisPilot = newPilot = currentPilot;

			string otherTitanPilot = realTitan.pilot == null ? null : realTitan.pilot.name;

			//if this pilot is assigned to a defender titan, then remove it from defender titans
			Titan tt = PlayerManager.Instance.player.pilots[thisPilot].titan;
			// When the pilot leaves another titan and this titan has no pilot, that titan's key is
			// found by reference in the player's titans. If it is a defender, it is removed from
			// the defenders and unflagged.
			if (tt != null && tt != titan && otherTitanPilot == null)
			{
				string ttk = string.Empty;
				foreach (KeyValuePair<string, Titan> kvp in PlayerManager.Instance.player.titans)
				{
					if (kvp.Value == tt)
					{
						ttk = kvp.Key;
						break;
					}
				}
				if (tt.defender == true)
				{
					PlayerManager.Instance.player.titansDefenders.Remove(ttk);
					tt.defender = false;
				}
			}

			// The chosen pilot now points at the owned titan.
			PlayerManager.Instance.player.pilots[thisPilot].titan = realTitan;

			// A pilot who was already on this titan is unbound, then given the chosen pilot's
			// previous titan if there was one, so the two pilots trade titans. For example, if A
			// flies X and is assigned to Y flown by B, A ends on Y and B on X.
			if (otherTitanPilot != null)
			{
				PlayerManager.Instance.player.pilots[otherTitanPilot].titan = null;
				if (tt != null)
				{
					PlayerManager.Instance.player.pilots[otherTitanPilot].titan = tt;
				}
			}

			// The server command goes out before the local save.
			CommandManager.Instance.SendPilotAssignCommand(newPilot, realTitan);
			PlayerManager.Instance.player.SaveData();

			// No sound when the pilot was already on this titan. Otherwise the sound depends on
			// the pilot key's position in the game-data pilots: positions 0 to 5 each have their
			// own sound, and any other position reuses the first.
			if (thisPilot != otherTitanPilot)
			{
				switch (Tools.GetIndexOfKeyFromObmelorDictionary(GameDataManager.Instance.pilots, newPilot))
				{
					case 0:
						SoundManager.instance.playSound(Sounds.SID_BUTTON_ASSIGN_PILOT01);
						break;
					case 1:
						SoundManager.instance.playSound(Sounds.SID_BUTTON_ASSIGN_PILOT02);
						break;
					case 2:
						SoundManager.instance.playSound(Sounds.SID_BUTTON_ASSIGN_PILOT03);
						break;
					case 3:
						SoundManager.instance.playSound(Sounds.SID_BUTTON_ASSIGN_PILOT04);
						break;
					case 4:
						SoundManager.instance.playSound(Sounds.SID_BUTTON_ASSIGN_PILOT05);
						break;
					case 5:
						SoundManager.instance.playSound(Sounds.SID_BUTTON_ASSIGN_PILOT06);
						break;
					default:
						SoundManager.instance.playSound(Sounds.SID_BUTTON_ASSIGN_PILOT01);
						break;
				}
			}
		}

	}

	public void BackToHangar()
	{
		HomePressed();
	}

	/// <summary>
	/// When fusing is locked, an alert shows and the method returns; otherwise the owned titan is
	/// handed to the controller's fusion screen.
	/// </summary>
	public void GoToFuser()
	{
		//return if user cannot fuse
		if(PlayerManager.Instance.player.canFuse == false)
		{
			PopupManager.Instance.ShowAlertPopup(LocalizationManager.Instance.GetText("tid_alert_fuser_locked_title"), LocalizationManager.Instance.GetText("tid_alert_fuser_locked_desc"));
			return;
		}

		controller.GoToFusion(realTitan);
	}

	public void RefreshTitan(string id)
	{
	}

	/// <summary>
	/// Previews the selected pilot's bonuses without assigning it.
	/// </summary>
	public void PilotSelected(UINewAcademyPilot pilot)
	{
		SetPilotBonus(pilot.pilot);
	}

	public void RefreshData()
	{
		lblTitanName.text = titanData.name;
		// The star at index i is active when the category's numeric value is at least i, so
		// category 0 shows one star and category 2 shows three.
		int numStar = 0;
		foreach (GameObject g in stars)
		{
			g.gameObject.SetActive((int)titanData.category >= numStar);
			numStar++;
		}

		titan = new Titan(titanData.titanClass, false);
		realTitan = null;

		// The owned titan is used only if it has all pieces. Its XP and parts go onto a new Titan
		// so stats are computed on the copy. Otherwise, placeholder parts at maximum stats are
		// built from this titan's class, modification, category and lower-cased attack type.
		if (PlayerManager.Instance.player.titans.ContainsKey(titanData.id.ToString()) && PlayerManager.Instance.player.titans[titanData.id.ToString()].HasAllPieces())
		{
			realTitan = PlayerManager.Instance.player.titans[titanData.id.ToString()];
			titan = new Titan(realTitan.titanClass, false);
			titan.xp = realTitan.xp;
			titan.body = realTitan.body;
			titan.arm_left = realTitan.arm_left;
			titan.arm_right = realTitan.arm_right;
			titan.legs = realTitan.legs;
		}
		else
		{
			PlayerTitanPart armLeft = PlayerTitanPart.CreateCloudTitanMaxStats(TitanPartType.ARM, titanData.titanClass, titanData.modification, titanData.category,
			titanData.attackType.ToString().ToLower());
			PlayerTitanPart armRight = PlayerTitanPart.CreateCloudTitanMaxStats(TitanPartType.ARM, titanData.titanClass, titanData.modification, titanData.category,
				titanData.attackType.ToString().ToLower());
			PlayerTitanPart legs = PlayerTitanPart.CreateCloudTitanMaxStats(TitanPartType.LEGS, titanData.titanClass, titanData.modification, titanData.category,
				titanData.attackType.ToString().ToLower());
			PlayerTitanPart body = PlayerTitanPart.CreateCloudTitanMaxStats(TitanPartType.BODY, titanData.titanClass, titanData.modification, titanData.category,
				titanData.attackType.ToString().ToLower());
			titan.body = body;
			titan.arm_left = armLeft;
			titan.arm_right = armRight;
			titan.legs = legs;
		}

		// Stats are computed after the parts are set and before the labels and power read them.
		titan.CalculateStats();
		icoClass.sprite = SharedImagesManagerEx.Instance.GetNewClassIcon(titan.titanClass);
		UIHelper.SetNativeSizeEx(icoClass);
		bodyPiece.Init(titan.body,null, false, 0.3f);
		legsPiece.Init(titan.legs, null, false, 0.3f);
		armLPiece.Init(titan.arm_left, null, false, 0.3f);
		armRPiece.Init(titan.arm_right, null, false, 0.3f);

		// A part whose uid is in modifiedTitanParts gets its glow and a white fade, and the uid is
		// removed so the highlight plays once per modification. The same pattern repeats for legs
		// and both arms.
		if (realTitan != null && realTitan.body != null && PlayerManager.Instance.player.modifiedTitanParts.Contains(realTitan.body.uid))
		{
			bodyGlow.SetActive(true);

			bodyGlowWhite.gameObject.SetActive(true);
			StartCoroutine(bodyGlowWhite.StartFade(0f, 1f, 1f, 1f));
			PlayerManager.Instance.player.modifiedTitanParts.Remove(realTitan.body.uid);
		}
		else
		{
			bodyGlow.gameObject.SetActive(false);
			bodyGlowWhite.gameObject.SetActive(false);
		}

		if (realTitan != null && realTitan.legs != null && PlayerManager.Instance.player.modifiedTitanParts.Contains(realTitan.legs.uid))
		{
			legsGlow.SetActive(true);

			legsGlowWhite.gameObject.SetActive(true);
			StartCoroutine(legsGlowWhite.StartFade(0f, 1f, 1f, 1f));
			PlayerManager.Instance.player.modifiedTitanParts.Remove(realTitan.legs.uid);
		}
		else
		{
			legsGlow.gameObject.SetActive(false);
			legsGlowWhite.gameObject.SetActive(false);
		}


		if (realTitan != null && realTitan.arm_left != null && PlayerManager.Instance.player.modifiedTitanParts.Contains(realTitan.arm_left.uid))
		{
			armLGlow.SetActive(true);

			armLGlowWhite.gameObject.SetActive(true);
			StartCoroutine(armLGlowWhite.StartFade(0f, 1f, 1f, 1f));
			PlayerManager.Instance.player.modifiedTitanParts.Remove(realTitan.arm_left.uid);
		}
		else
		{
			armLGlow.gameObject.SetActive(false);
			armLGlowWhite.gameObject.SetActive(false);
		}



		if (realTitan != null && realTitan.arm_right != null && PlayerManager.Instance.player.modifiedTitanParts.Contains(realTitan.arm_right.uid))
		{
			armRGlow.SetActive(true);

			armRGlowWhite.gameObject.SetActive(true);
			StartCoroutine(armRGlowWhite.StartFade(0f, 1f, 1f, 1f));
			PlayerManager.Instance.player.modifiedTitanParts.Remove(realTitan.arm_right.uid);
		}
		else
		{
			armRGlow.gameObject.SetActive(false);
			armRGlowWhite.gameObject.SetActive(false);
		}

		// Damage shown is melee plus ranged damage.
		lblDamage.text = (titan.stats.meleeDamage + titan.stats.rangeDamage).ToString();
		lblArmor.text = titan.stats.armor.ToString();
		lblSpeed.text = titan.stats.movementSpeed.ToString();
		lblResB.text = titan.stats.balisticResistance.ToString();
		lblResE.text = titan.stats.energyResistance.ToString();
		lblPower.text = titan.power.ToString();

		// A pilot is shown only for an owned, collected titan with an assigned pilot; any other
		// case passes null, which gives the no-pilot state.
		SetPilotBonus(realTitan == null ? null : (!realTitan.collected ? null : (realTitan.pilot == null ? null : realTitan.pilot.name)));
		SetLevelData();

		// The model is rebuilt last, after every label is filled.
		InstantiateTitan();
	}

	/// <summary>
	/// Collapses the selector, resets the panel's selection to the assigned pilot or none, and
	/// re-renders so the previewed bonuses are discarded and the model is rebuilt.
	/// </summary>
	public void CancelPilotSelection()
	{
		ChangePilotReversedPressed();

		if (realTitan != null && realTitan.pilot != null)
			pilotsPanel.SetPilot(realTitan.pilot.name);
		else
			pilotsPanel.SetPilot(null);

		RefreshData();
	}
}
