/*
 * Shows one pilot tile with a photo and a level-coloured border. A player who does not own the
 * pilot sees a locked view with a cards-owned/cards-needed bar, and an owner sees a medal progress
 * bar. Init sets everything, while RefreshData reruns only the medal progress.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIAcademyPilot : MonoBehaviour {
  public GameObject locked;
  public Slider progressBar;
  public Text lblProgress;
  public Image imgMedal;
  public Image img;
  public string pilot;
  public Image[] medals;
  public Image border;

  public Slider lockedProgressBar;
  public Text lockedAmount;

  public void Init(string aPilot, PilotData pd, int level){
    pilot = aPilot;

    img.sprite = SharedImagesManagerEx.Instance.GetPilotPhoto(aPilot, true);

    bool unlocked = PlayerManager.Instance.player.pilots.ContainsKey(aPilot);
    // LOCKED
    locked.SetActive(!unlocked);
    progressBar.gameObject.SetActive(unlocked);
    if (unlocked) {
      UpdateProgress();
    }

    border.color = pd.GetPilotLevelColor();

    int totalCards = GameDataManager.Instance.GetCardsToUnlock(aPilot);
    int pilotsCards = PlayerManager.Instance.player.GetPilotsCards(aPilot);

    lockedAmount.text = string.Format("{0}/{1}", pilotsCards, totalCards);

    // Maps completeness onto 0.22..1 so a bar with few cards still shows a sliver: 3 of 10 cards
    // gives Lerp(0.22, 1, 0.3) = 0.454.
    float completeness = (float)pilotsCards / totalCards;
    lockedProgressBar.value = Mathf.Lerp(0.22f, 1, completeness);

    img.material = unlocked ? null : SharedImagesManagerEx.Instance.disabledUI;
    
  }

  /// <summary>
  /// Update the unlock progress bar this function also returns if the pilot is maxed out or not
  /// </summary>
  bool UpdateProgress()
  {
    PilotData pData = GameDataManager.Instance.pilots[pilot];
    int cards = PlayerManager.Instance.player.GetPilotsCards(pilot);
    int medals = pData.GetMedals(PlayerManager.Instance.player.GetPilotsCards(pilot));

    int current, next;
    pData.GetCardsForNextMedal(cards, out current, out next);
    int offset = 1;
    // When the card count earns more medals than the owned pilot has stored, next and cards are
    // set to current, so the bar shows full: 0.12 + 1/1 = 1.12.
    if (PlayerManager.Instance.player.pilots.ContainsKey(pData.name) && medals > PlayerManager.Instance.player.pilots[pData.name].medals) {
      next = cards = current;
      medals = PlayerManager.Instance.player.pilots[pData.name].medals;
    }
    
    // The offset keeps the divisor at least 1 when next equals current. For example, current 10,
    // next 20 and cards 15 gives 0.12 + 6/11 ≈ 0.665, clamped to 0.12..1.12.
    float progress = 0.12f + (cards - current + offset)/(float)(next - current + offset);
    progressBar.value = Mathf.Clamp(progress, 0.12f, 1.12f);
    lblProgress.text = string.Format("{0}/{1}", cards, next);

    imgMedal.sprite = SharedImagesManagerEx.Instance.GetPilotMedal(PlayerManager.Instance.player.GetPilotMedals(pilot));

    UIHelper.SetNativeSizeEx(imgMedal, EUIHelperImageSize.NativeSize, 0, 0);
    
    return cards == next;
  }

  public void RefreshData(){
    UpdateProgress();
  }

}
