/*
 * Builds a full-size artifact card with rarity colour and text. Init either animates, parks the
 * info frame off-screen at x -1071 when hidden, or places it at 0. Animate runs at most once per
 * instance, guarded by extended: it resizes the layout when a LayoutElementResize is present,
 * flips the card and slides the info frame in. When the slide completes, Animated shows the
 * celebration popup if one is set, or else reports PieceTurned to the controller. Without a
 * controller, a press only animates.
 */
using System;
using UnityEngine;
using UnityEngine.UI;


public class FullCardArtifact : IFullCard
{
	public Image[] rarityImages;
	public ArtifactCard card;
	public GameObject infoFrameObj;
	public Text lblName;
	public Text lblRarity;
	public NewForgeController controller;
	private float animSpeed;
	private float animDelay;
	public ArtifactCelebrationData celebration;
	public Button btn;
	public float maxLayoutSizeCollapsed = 693;
	public float maxLayoutSizeExtended = 1171;
	public void Init(Artifact artifact, bool animation = false, bool hidden = false, float aAnimSpeed = 0.3f, float delay = 0)
	{
		this.animSpeed = aAnimSpeed;
		this.animDelay = delay;
		this.card.Init(artifact, hidden, this.animSpeed, delay);
		if (animation)
		{
			this.Animate();
		}
		else if (hidden)
		{
			this.infoFrameObj.GetComponent<RectTransform>().anchoredPosition = new Vector2(-1071, 0);
		}
		else
		{
			this.infoFrameObj.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 0);
		}
		Color rarityColor = Artifact.GetRarityColor(artifact);
		for (int i = 0; i < this.rarityImages.Length; i++)
		{
			this.rarityImages[i].color = rarityColor;
		}
		this.lblRarity.text = artifact.rarity.ToString().ToUpper();
		this.lblName.text = LocalizationManager.Instance.GetText("tid_artifact_" + artifact.name);
	}
	public override void Pressed()
	{
		if (controller != null)
		{

			this.controller.CardPressed(base.gameObject);
		}
		else
		{
			Animate();
		}
	}
	public override void Animate()
	{
		float from = maxLayoutSizeCollapsed;
		float to = maxLayoutSizeExtended;
		if (this.extended)
		{
			return;
		}
		this.extended = true;
		if (this.controller != null)
		{
			this.controller.BlockScreen();
		}
		LayoutElementResize component = base.GetComponent<LayoutElementResize>();
		if (component)
		{
			// The third argument is the size difference over animSpeed, e.g. (1171 - 693) / 0.3 is
			// about 1593.3 with the defaults. The fourth argument matches the info frame's tween
			// delay.
			base.StartCoroutine(component.StartResize(to, from, (to - from) / this.animSpeed, this.animDelay + this.animSpeed));
		}
		this.card.Pressed();
		this.infoFrameObj.GetComponent<RectTransform>().anchoredPosition = new Vector2(-1071, 0);
		LeanTween.move(this.infoFrameObj.GetComponent<RectTransform>(), new Vector3(0, 0, 0), this.animSpeed).setOnComplete(new Action(this.Animated)).setEase(LeanTweenType.linear).setDelay(this.animDelay + this.animSpeed).useEstimatedTime = true;
	}
	public void Animated()
	{
		if(controller != null)
		{
			if (this.celebration != null)
			{
				PopupManager.Instance.ShowArtifactCelebrationPopup(this.celebration, base.gameObject, new Action(this.PieceTurned));
			}
			else
			{
				this.controller.PieceTurned();
			}
		}
		
	}
	public void PieceTurned()
	{
		if (this.controller != null)
		{
			this.controller.PieceTurned();
		}
	}
}
