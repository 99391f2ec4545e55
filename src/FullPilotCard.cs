/*
 * Shows a pilot as a card with a sliding info frame. Init sets up the card, places the frame and
 * fills the class icon and name from the pilot's data. Animate widens the layout element and
 * slides the frame in, and both share the start delay animDelay + animSpeed. When the slide ends,
 * Animated reports back only if a controller is set. It shows a celebration popup whose callback
 * is PieceTurned, or it tells the controller directly when there is no celebration.
 */
using UnityEngine;
using UnityEngine.UI;

public class FullPilotCard : IFullCard
{
    public PilotCardUI card;
    public GameObject infoFrameObj;
    public float maxLayoutSizeCollapsed = 693f;
    public float maxLayoutSizeExtended = 1171f;
    private float animSpeed;
    private float animDelay;
    public Image imgClass;
    public Text lblName;
    public NewForgeController controller;
    public PilotCelebrationData celebration;

    public void Init(string pilot, bool animation = false, bool hidden = false, float aAnimSpeed = 0.3f, float delay = 0f)
    {
        animSpeed = aAnimSpeed;
        animDelay = delay;
        card.Init(pilot, hidden, animSpeed, delay);
        if (animation)
        {
            // Called directly, unlike FullCardPiece, so animation plays even when a controller is
            // assigned.
            Animate();
        }
        else if (hidden)
        {
            // Parks the frame 1071 units to the left, ready for the slide in Animate.
            infoFrameObj.GetComponent<RectTransform>().anchoredPosition = new Vector2(-1071f, 0f);
        }
        else
        {
            infoFrameObj.GetComponent<RectTransform>().anchoredPosition = new Vector2(0f, 0f);
        }
        PilotData pilotData = GameDataManager.Instance.pilots[pilot];
        imgClass.sprite = SharedImagesManagerEx.Instance.GetClassIcon(pilotData.titanClass);
        imgClass.SetNativeSize();
        lblName.text = LocalizationManager.Instance.GetText("tid_pilot_" + pilot + "_name");
    }

    public override void Pressed()
    {
        if (controller != null)
        {
            controller.CardPressed(gameObject);
        }
        else
        {
            Animate();
        }
    }

    public override void Animate()
    {
        // Stops a second run; nothing in this class clears extended.
        if (extended)
        {
            return;
        }
        if (controller != null)
        {
            controller.BlockScreen();
        }
        extended = true;
        float a = maxLayoutSizeCollapsed;
        float b = maxLayoutSizeExtended;
        LayoutElementResize component = GetComponent<LayoutElementResize>();
        // With the default 0.3 s speed and no delay, both the resize and the slide start at 0.3 s.
        StartCoroutine(component.StartResize(b, a, (b - a) / animSpeed, animDelay + animSpeed, null));
        card.Pressed();
        infoFrameObj.GetComponent<RectTransform>().anchoredPosition = new Vector2(-1071f, 0f);
        // Animated is chained as the completion handler, so reporting to the controller waits for
        // the frame to arrive.
        LeanTween.move(infoFrameObj.GetComponent<RectTransform>(), new Vector3(0f, 0f, 0f), animSpeed).setOnComplete(Animated).setEase(LeanTweenType.linear).setDelay(animDelay + animSpeed).useEstimatedTime = (true);
    }

    public void Animated()
    {
        if (controller != null)
        {
            if (celebration != null)
            {
                // PieceTurned is the popup's callback, so the controller hears about the turn only
                // after the celebration.
                PopupManager.Instance.ShowPilotCelebrationPopup(celebration, base.gameObject, PieceTurned);
            }
            else
            {
                controller.PieceTurned();
            }
        }
    }

    public void PieceTurned()
    {
        if (controller != null)
        {
            controller.PieceTurned();
        }
    }

}
