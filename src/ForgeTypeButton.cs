/*
 * Runs one forge box entry in the forge list, which has a slide-out detail panel driven by
 * ForgeBoxContent. Init sets sprites, localized texts and tutorial object names from the box data.
 * Pressed slides this entry's panel open with LeanTween and asks every entry in the controller's
 * list to hide. OnUpdateAnimation resizes the layout element as the panel moves and clears
 * animationDirection when the tween reaches its end. Each frame, Update destroys the entry once
 * the box's time window has passed and shows the remaining event time. For a box with id 1 or
 * lower and a wait time, Update also drives the cooldown bar and resets the forge when the wait
 * ends.
 */
using System;
using SimpleJSON;
using UnityEngine;
using UnityEngine.UI;


public class ForgeTypeButton : MonoBehaviour
{
	public Image bg;
	public RectTransform boxContent;
	public ForgeBoxContent boxContentController;
	public Text lblTitle;
	public Text lblDescription;
	public Text lblEventTitle;
	public Text lblFree;
	public Text lblTimer;
	public Text lblTimer02;
	public Image progressBar;
	public ForgeBoxData forgeBox;
	public NewForgeController controller;
	public Color[] colors;
	public Sprite[] bgs;
	public Sprite[] imgs;
	public Image image;
	public GameObject rootCost;
	public bool inMainPanel;
	public Button button;
	public LayoutElement layoutElement;
	public float initialWidth;
	public float withBoxConentWidth;
	private Vector3 boxContentInitialPosition;
	/// <summary>
	/// Set to 1 while opening, -1 while closing and 0 when idle. Presses are ignored unless it is
	/// 0.
	/// </summary>
	private int animationDirection;
	private bool open;
	private void OnDestroy()
	{
		this.controller = null;
		this.rootCost = null;
		this.colors = null;
		CleanUpUtils.CleanUp(ref this.bg);
		CleanUpUtils.CleanUp(ref this.bgs);
		CleanUpUtils.CleanUp(ref this.button);
	}
	private void Awake()
	{
		this.boxContentInitialPosition = this.boxContent.anchoredPosition3D;
		this.animationDirection = 0;
		this.open = false;
	}
	public void Init(NewForgeController aController, ForgeBoxData forgeBox)
	{
		// background is 1-based in the data, so background 1 selects element 0 of both backs and
		// bgs.
		this.boxContentController.InitBack(forgeBox.background - 1);
		this.animationDirection = 0;
		this.open = false;
		this.bg.sprite = this.bgs[forgeBox.background - 1];
		this.controller = aController;
		this.forgeBox = forgeBox;
		if (forgeBox.id == 1)
		{
			this.button.gameObject.name = "SpecialForgeTutorialBattle03Free";
			this.progressBar.gameObject.name = "ProgressBarForgeFree";
		}
		this.image.sprite = this.imgs[forgeBox.image - 1];
		this.lblTitle.text = LocalizationManager.Instance.GetText(string.Concat(new object[]
		{
			"tid_forge_",
			forgeBox.id,
			"_title"
		}));
		this.lblDescription.text = LocalizationManager.Instance.GetText(string.Concat(new object[]
		{
			"tid_forge_",
			forgeBox.id,
			"_desc"
		}));
		this.lblEventTitle.text = LocalizationManager.Instance.GetText(string.Concat(new object[]
		{
			"tid_forge_",
			forgeBox.id,
			"_event_title"
		}));
		if (forgeBox.id == 1)
		{
			this.lblFree.GetComponent<UILocalization>().SetNewTid("tid_forge_claim");
		}
		else if (this.controller.forge.HasFree(forgeBox.id))
		{
			this.lblFree.GetComponent<UILocalization>().enabled = false;
			this.lblFree.text = this.controller.forge.free[forgeBox.id] + " " + LocalizationManager.Instance.GetText("tid_forge_free");
		}
		this.UpdateCostsObjects();
		if (TutorialManager.instance.activeBattleTutorial == 3 && forgeBox.id == 9)
		{
			this.button.gameObject.name = "SpecialForgeTutorialBattle03";
		}
		if (TutorialManager.instance.activeBattleTutorial == 4 && forgeBox.id == 11)
		{
			this.button.gameObject.name = "SpecialForgeTutorialBattle04";
		}
		if (TutorialManager.instance.activeBattleTutorial == 5 && forgeBox.id == 12)
		{
			this.button.gameObject.name = "SpecialForgeTutorialBattle05";
		}
	}
	/// <summary>
	/// While box 1's wait is running, this hides the free label and shows the progress bar, filled
	/// to at least 0.12, with the remaining time. E.g. startTs 1000, waitTime 600, now 1300 shows
	/// 300 seconds left. Every other case goes to UpdateCostCost.
	/// </summary>
	public void UpdateCostsObjects()
	{
		if (this.forgeBox.id == 1)
		{
			ForgeCost forgeCost = this.forgeBox.forgeCost;
			if (forgeCost.waitTime != 0)
			{
				int timestamp = Utils.GetTimestamp();
				if (this.controller.forge.startTs > 0)
				{
					if (this.controller.forge.startTs + forgeCost.waitTime < timestamp)
					{
						this.UpdateCostCost();
					}
					else
					{
						MainMenuBar.CheckActiveStateAndSetIfDifferent(this.lblFree.gameObject, false);
						MainMenuBar.CheckActiveStateAndSetIfDifferent(this.progressBar.gameObject, true);
						this.progressBar.fillAmount = Mathf.Max(0.12f, Utils.GetProgressBarValue(this.controller.forge.startTs, forgeCost.waitTime, null));
						this.lblTimer.text = Utils.SecondsToDHMS(this.controller.forge.startTs + forgeCost.waitTime - timestamp);
					}
				}
				else
				{
					this.UpdateCostCost();
				}
			}
			else
			{
				this.UpdateCostCost();
			}
		}
		else
		{
			this.UpdateCostCost();
		}
	}
	/// <summary>
	/// Both branches do the same thing: the free label shows for box 1 or when the forge has a free
	/// use, and the progress bar is hidden.
	/// </summary>
	private void UpdateCostCost()
	{
		if (this.forgeBox.c > 0 || this.forgeBox.t > 0 || this.forgeBox.u > 0)
		{
			MainMenuBar.CheckActiveStateAndSetIfDifferent(this.lblFree.gameObject, this.forgeBox.id == 1 || this.controller.forge.HasFree(this.forgeBox.id));
			MainMenuBar.CheckActiveStateAndSetIfDifferent(this.progressBar.gameObject, false);
		}
		else
		{
			MainMenuBar.CheckActiveStateAndSetIfDifferent(this.lblFree.gameObject, this.forgeBox.id == 1 || this.controller.forge.HasFree(this.forgeBox.id));
			MainMenuBar.CheckActiveStateAndSetIfDifferent(this.progressBar.gameObject, false);
		}
	}
	public void ClaimPressed()
	{
		if (this.animationDirection == 0)
		{
			this.controller.Pressed(this);
		}
	}
	public void Pressed()
	{
		if (this.animationDirection == 0)
		{
			if (this.open)
			{
				this.HideBoxContent();
				SoundManager.instance.PlayClick(ButtonClicks.BACK);
			}
			else
			{
				SoundManager.instance.PlayClick(ButtonClicks.NORMAL);
				this.ShowBoxContent();
				// Every entry in controller.buttons is asked to hide, this one included.
				// ShowBoxContent has just set this entry's animationDirection to 1, so
				// HideBoxContent returns early for it and its opening tween continues. Entries
				// that are mid-animation are skipped the same way.
				using (var enumerator = this.controller.buttons.GetEnumerator())
				{
					while(enumerator.MoveNext()) 
						enumerator.Current.HideBoxContent();
				};
			}
		}
	}
	public void ShowBoxContent()
	{
		// Slides to x -377 over 0.6 seconds; OnUpdateAnimation treats reaching -377 as fully open.
		// The content panel is initialized after the tween starts.
		LeanTween.move(this.boxContent, new Vector3(-377f, this.boxContent.anchoredPosition3D.y, this.boxContent.anchoredPosition3D.z), 0.6f)
			.setEase(LeanTweenType.easeOutCubic)
			.setOnUpdateVector3(new Action<Vector3>(this.OnUpdateAnimation))
			;
		this.animationDirection = 1;
		this.boxContentController.Init(this.forgeBox);
	}
	public void HideBoxContent()
	{
		if (this.animationDirection != 0)
		{
			return;
		}
		if (this.boxContent == null)
		{
			return;
		}

		LeanTween.move(this.boxContent, this.boxContentInitialPosition, 0.4f)
			.setEase(LeanTweenType.easeInCubic)
			.setOnUpdateVector3(new Action<Vector3>(this.OnUpdateAnimation))
			;
		this.animationDirection = -1;
	}
	private void OnUpdateAnimation(Vector3 v)
	{
		// Width is initialWidth minus the initial x minus the absolute current x. E.g.
		// initialWidth 400 and initial x -100 give 400 at the start and 123 at x -377.
		float preferredWidth = this.initialWidth + -this.boxContentInitialPosition.x - Mathf.Abs(v.x);
		this.layoutElement.preferredWidth = preferredWidth;
		if (this.animationDirection == 1)
		{
			// Opening ends once x reaches -377, and closing ends once x is back at or below the
			// initial x. Either one clears animationDirection so presses work again.
			if (v.x >= -377f)
			{
				this.animationDirection = 0;
				this.open = true;
			}
		}
		else if (this.animationDirection == -1 && v.x <= this.boxContentInitialPosition.x)
		{
			this.animationDirection = 0;
			this.open = false;
		}
	}
	public void InfoPressed()
	{
	}
	public void Update()
	{
		int timestamp = Utils.GetTimestamp();
		// The box stays alive when start is -1 or less (no time window) or when now falls in
		// [start, start + duration). E.g. start 1000 and duration 500 keep it for 1000 to 1499; it
		// is destroyed at 1500.
		bool flag = this.forgeBox.start <= -1 || (this.forgeBox.start <= Utils.GetTimestamp() && this.forgeBox.start + this.forgeBox.duration > Utils.GetTimestamp());
		if (!flag)
		{
			UnityEngine.Object.Destroy(base.gameObject);
			return;
		}
		// The event timer row is shown only for timed boxes, although its text is still computed
		// for untimed ones.
		MainMenuBar.CheckActiveStateAndSetIfDifferent(this.lblTimer.transform.parent.gameObject, this.forgeBox.start > -1);
		this.lblTimer.text = Utils.SecondsToDHMS(this.forgeBox.start + this.forgeBox.duration - timestamp);
		if (this.forgeBox.id <= 1)
		{
			ForgeCost forgeCost = this.forgeBox.forgeCost;
			if (forgeCost.waitTime != 0)
			{
				if (this.controller.forge.startTs > 0)
				{
					if (this.controller.forge.startTs + forgeCost.waitTime < timestamp)
					{
						// The wait has ended, so the forge is reset and both this entry and its
						// panel refresh their cost displays.
						this.controller.forge.Reset();
						this.UpdateCostsObjects();
						this.boxContentController.UpdateCostsObjects();
					}
					else
					{
						MainMenuBar.CheckActiveStateAndSetIfDifferent(this.progressBar.gameObject, true);
						// The fill floor here is 0, whereas UpdateCostsObjects uses 0.12.
						this.progressBar.fillAmount = Mathf.Max(0f, Utils.GetProgressBarValue(this.controller.forge.startTs, forgeCost.waitTime, null));
						this.lblTimer02.text = Utils.SecondsToDHMS(this.controller.forge.startTs + forgeCost.waitTime - timestamp);
						this.boxContentController.UpdateCostsObjects();
					}
				}
				else
				{
					this.UpdateCostsObjects();
					this.boxContentController.UpdateCostsObjects();
				}
			}
		}
	}
}
