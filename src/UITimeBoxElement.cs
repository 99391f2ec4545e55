/*
 * Shows one reward entry. It picks exactly one card view (pilot, artifact or part piece) from the
 * identifiers that the element carries, and shows a collected/needed label with a matching slider.
 * Init must run first, because Reset and UpdateAmount read the element and the counts that Init
 * stores. In data-only mode the border starts transparent until ShowData starts its fade, and
 * UpdateAmount then counts up one step per call.
 */
using UnityEngine;
using UnityEngine.UI;

public class UITimeBoxElement : MonoBehaviour
{
	public Text lblAmount;

	public CardPiece cardPiece;

	public PilotCardUI pilot;

	public ArtifactCard artifact;

	public Slider slider;

	public CanvasGroupFader border;

	public TimeBoxElement element;

	private int amount;

	private int totalAmount;

	public void Init(TimeBoxElement aElement, int aAmount, int aTotalAmount, bool onlyData)
	{
		this.amount = aAmount;
		this.totalAmount = aTotalAmount;
		this.element = aElement;
		// A pilot takes precedence over an artifact, and the part piece is the fallback when both
		// strings are null or empty. Reset repeats this order, so it acts on the same card that
		// Init showed.
		if (!string.IsNullOrEmpty(this.element.pilot))
		{
			this.pilot.Init(this.element.pilot, onlyData, 0.3f, 1f);
			this.pilot.Pressed();
			this.pilot.gameObject.SetActive(true);
			this.artifact.gameObject.SetActive(false);
			this.cardPiece.gameObject.SetActive(false);
		}
		else if (!string.IsNullOrEmpty(this.element.artifact))
		{
			this.artifact.Init(Artifact.GetArtifactBasedOnString(this.element.artifact), onlyData, 0.3f, 1f);
			this.artifact.Pressed();
			this.pilot.gameObject.SetActive(false);
			this.artifact.gameObject.SetActive(true);
			this.cardPiece.gameObject.SetActive(false);
		}
		else
		{
			PlayerTitanPart playerTitanPart = PlayerTitanPart.CreateUselessTitanPart(this.element.piece);
			this.cardPiece.Init(playerTitanPart, null, onlyData, 0.3f, 1f);
			this.cardPiece.Pressed();
			this.pilot.gameObject.SetActive(false);
			this.artifact.gameObject.SetActive(false);
			this.cardPiece.gameObject.SetActive(true);
		}
		// For example, amount 3 and total 10 show "3/10", with the slider at 3 on a 0–10 range.
		this.lblAmount.text = string.Format("{0}/{1}", this.amount, this.totalAmount);
		this.slider.minValue = 0f;
		this.slider.maxValue = (float)this.totalAmount;
		this.slider.value = (float)this.amount;
		if (onlyData)
		{
			// The border is hidden only in data-only mode, so ShowData has something to fade.
			this.border.canvasGroup.alpha = 0f;
		}
	}

	public void ShowData(float t1)
	{
		// The third argument is 1/t1, so t1 = 0.5 passes 2.
		base.StartCoroutine(this.border.StartFade(1f, 0f, 1f / t1, 0f, null));
	}

	public void Reset()
	{
		if (!string.IsNullOrEmpty(this.element.pilot))
		{
			this.pilot.Reset();
			this.pilot.Pressed();
		}
		else if (!string.IsNullOrEmpty(this.element.artifact))
		{
			this.artifact.Reset();
			this.artifact.Pressed();
		}
		else
		{
			this.cardPiece.Reset();
			this.cardPiece.Pressed();
		}
		// The border is hidden again whatever mode Init used.
		this.border.canvasGroup.alpha = 0f;
	}

	public void UpdateAmount()
	{
		// This adds exactly one per call with no upper limit. Past the total, the label reads, for
		// example, "11/10", while the slider stays at its maximum.
		this.amount++;
		this.lblAmount.text = string.Format("{0}/{1}", this.amount, this.totalAmount);
		this.slider.minValue = 0f;
		this.slider.maxValue = (float)this.totalAmount;
		this.slider.value = (float)this.amount;
	}
}
