/*
 * Shows a pilot card with its photo and card count, and optionally a progress bar toward the next
 * medal. When target is set, LateUpdate keeps the card 100 units above that world position on
 * screen, unrotated.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIPilotCard : MonoBehaviour
{
	public Image img;
	public Text lblAmmount;
	public Transform target;
	
	public Slider progressBar;
	public Text lblProgress;
	public Image imgProgressToMedal;

	public string pilot;

	void OnDestroy()
	{
		lblAmmount = null;
		CleanUpUtils.CleanUp(ref img);
	}
	
	/// <summary>
	/// Returns true only when progress is shown and the card count has reached the next medal's
	/// threshold. A missing progressBar or showProgress false returns false.
	/// </summary>
	public bool Init(string aPilot, int ammount, bool showProgress = false)
	{
		this.pilot = aPilot;
		img.sprite = SharedImagesManagerEx.Instance.GetPilotPhoto(pilot, true);

		lblAmmount.text = ammount.ToString();

		if (progressBar != null)
		{
			progressBar.gameObject.SetActive(showProgress);
			if (showProgress)
				return UpdateProgress();
		}

		return false;
	}

	private bool UpdateProgress()
	{
		PilotData pd = GameDataManager.Instance.pilots[pilot];
		int cards = PlayerManager.Instance.player.GetPilotsCards(pilot);
		int medals = pd.GetMedals(PlayerManager.Instance.player.GetPilotsCards(pilot));
		int min, max;
		// min and max bracket the card count for the next medal.
		pd.GetCardsForNextMedal(cards, out min, out max);
		int diff = 1;
		// If the card count earns more medals than the owned pilot has recorded, the bar is shown
		// full at min.
		if (PlayerManager.Instance.player.pilots.ContainsKey(pd.name) && medals > PlayerManager.Instance.player.pilots[pd.name].medals)
		{
			max = cards = min;
			medals = PlayerManager.Instance.player.pilots[pd.name].medals;
		} 
		// The +1 keeps the divisor non-zero. With min 10, max 20 and 14 cards the value is 0.12 +
		// 5/11 ≈ 0.575. In the full case, cards = max = min gives 0.12 + 1 = 1.12.
		float realVal = 0.12f + (float)(cards - min + diff) / (float)(max - min + diff);
		progressBar.value = Mathf.Clamp(realVal, 0.12f, 1.12f);
		var textCardsLeft = string.Format("{0}/{1}", cards, max);
		lblProgress.text = textCardsLeft;
		imgProgressToMedal.sprite = SharedImagesManagerEx.Instance.GetPilotMedal(PlayerManager.Instance.player.GetPilotMedals(pilot));
		UIHelper.SetNativeSizeEx(imgProgressToMedal, EUIHelperImageSize.NativeSize);		
		return (cards == max);
	}
	
	public void SetAvailable(bool b)
	{
		img.material = b ? null : SharedImagesManagerEx.Instance.disabledUI;
	}

	public void updatePosition()
	{
		if (target == null) return;


		// Rotation is reset before the card is moved to the target's screen position plus 100
		// units up.
		GetComponent<RectTransform>().localRotation = Quaternion.Euler(0, 0, 0);
		var pos = Tools.GetScreenPositionFromWorldPosition(target.position, 0);

		Vector2 ViewportPosition = (Vector2) pos;

		GetComponent<RectTransform>().anchoredPosition3D = pos+Vector3.up*100;
	}
	

	void LateUpdate()
	{
		if(target == null)
		{
			return;
		}
		updatePosition();
		
	}
}
