/*
 * Shows a titan part as a card with an info frame that can slide in beside it. Init fills the
 * labels from the part's data and places the frame in one of three ways. It can show it at once,
 * park it off to the left, or route through Pressed, which passes the press to the controller when
 * one is set or else runs Animate. Animate flips the card, slides the frame in and widens the
 * layout element from collapsed to extended size. While a controller is set, Update shrinks the
 * card as it moves away from the horizontal centre of the screen.
 */
using UnityEngine;
using UnityEngine.UI;

public class FullCardPiece : IFullCard
{
    public Image[] rarityImages;
    public CardPiece card;
    public GameObject infoFrameObj;
    public Text lblName;
    public Text lblClass;
    public Text lblRarity;
    public Text lblPieceType;
    public Image imgClass;
    public NewForgeController controller;
    private float animSpeed;
    private float delay;
    public float initialPosY;
    public float initialScale;
    private LayoutElement layoutElement;
    private LayoutElementResize layoutElementResizer;
    public Button button;
    public float maxLayoutSizeCollapsed = 693f;
    public float maxLayoutSizeExtended = 1171f;
    public float minScale = 0.5f;

    private void Start()
    {
        layoutElement = GetComponent<LayoutElement>();
        layoutElementResizer = GetComponent<LayoutElementResize>();
        // Cached here because Update scales between minScale and initialScale every frame.
        initialPosY = transform.localPosition.y;
        initialScale = transform.localScale.y;
    }

    public void Init(PlayerTitanPart ptp, NewForgeController aController = null, bool animation = false, bool hidden = false, float aAnimSpeed = 0.3f, float aDelay = 0f)
    {
        // Cleared before anything else so a later Animate is not skipped by its early return.
        extended = false;
        card.Init(ptp, aController, hidden, aAnimSpeed, aDelay);
        controller = aController;
        animSpeed = aAnimSpeed;
        delay = aDelay;
        if (animation)
        {
            Pressed();
        }
        else if (hidden)
        {
            // Parks the frame 1071 units to the left so Animate can slide it back to the origin.
            infoFrameObj.GetComponent<RectTransform>().anchoredPosition = new Vector2(-1071f, 0f);
        }
        else
        {
            // Marked extended because the frame is already in place, so Animate will not replay
            // the slide.
            extended = true;
            infoFrameObj.GetComponent<RectTransform>().anchoredPosition = new Vector2(0f, 0f);
        }
        Color colorForThisPiece = TitanPart.GetColorForThisPiece(ptp);
        foreach (Image image in rarityImages)
        {
            image.color = colorForThisPiece;
        }
        lblRarity.text = ptp.rarity.ToString();
        TitanCollectionData titanCollectionData = GameDataManager.Instance.GetTitanCollectionData(ptp.titanPart.titanClass, ptp.titanPart.titanCategory,
            ptp.titanPart.attackType, ptp.titanPart.partModification);
        {
            lblName.text = LocalizationManager.Instance.GetText("tid_collections_name_" + titanCollectionData.id);
            if (lblClass != null)
            {
                lblClass.text = ptp.titanPart.titanClass.ToString();
            }
            if (lblPieceType != null)
            {
                // An ARM part shows ranged damage when its attack type is RANGED and melee damage
                // otherwise. Any other part type shows armor.
                string lang = ptp.titanPart.partType != TitanPartType.ARM ? "tid_tooltip_armor" : ptp.titanPart.attackType != AttackType.RANGED ? "tid_tooltip_melee_damage" : "tid_tooltip_ranged_damage";
                lblPieceType.text = LocalizationManager.Instance.GetText(lang);
            }
            if (imgClass != null)
            {
                imgClass.sprite = SharedImagesManagerEx.Instance.GetClassIcon(ptp.titanPart.titanClass);
            }
        }
    }

    public override void Pressed()
    {
        Debug.Log("Pressed " + gameObject.name);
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
        // Runs at most once per Init, since Init is the only place that clears extended.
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
        card.Pressed();
        infoFrameObj.GetComponent<RectTransform>().anchoredPosition = new Vector2(-1071f, 0f);
        // Cards with an effect wait 1.33 s longer before the frame moves.
        float extraDelay = (!card.hasEffect) ? 0f : 1.33f;
        // Start delay is delay + animSpeed + extraDelay. With the defaults (0.3, 0) and no effect,
        // the slide starts at 0.3 s and ends at 0.6 s. With an effect it starts at 1.63 s.
        LeanTween.move(infoFrameObj.GetComponent<RectTransform>(), new Vector3(0f, 0f, 0f), animSpeed).setEase(LeanTweenType.linear).setDelay(delay + animSpeed + extraDelay).useEstimatedTime = (true);
        LayoutElementResize component = GetComponent<LayoutElementResize>();
        if (component != null)
        {
            // The third argument is the size difference over animSpeed, (1171 − 693) / 0.3 ≈ 1593,
            // and the resize uses the same start delay as the slide.
            StartCoroutine(component.StartResize(b, a, (b - a) / animSpeed, delay + animSpeed + extraDelay, null));
        }
    }

    private void Update()
    {
        if (controller != null)
        {
            Vector2 vector = RectTransformUtility.WorldToScreenPoint(Camera.main, transform.position);
            float num = vector.x - Screen.width * 0.5f;
            // The weight falls linearly to 0 at 350 pixels from the screen centre. For example, at
            // 175 px num2 = 0.5, so the scale is halfway between minScale 0.5 and initialScale
            // (0.75 if initialScale is 1). At 350 px or more it is minScale.
            float num2 = 1f - Mathf.Clamp(Mathf.Abs(num) / 350f, 0f, 1f);
            float num3 = Mathf.Lerp(minScale, initialScale, num2);
            Vector3 vector2 = Vector3.one * num3;
            transform.transform.localScale = vector2;
        }
    }
}
