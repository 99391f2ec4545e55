/*
 * Screen-space tooltip for a piece reward. Init wraps the piece JSON in a PlayerTitanPart and
 * hands it to the card widget. updatePosition pins the tooltip above its target's projected screen
 * point. Pressing the tooltip opens the piece popup for that same part, and an asset-bundle
 * callback swaps in a downloaded sprite.
 */
using UnityEngine;
using UnityEngine.UI;
using SimpleJSON;

public class PieceTooltip : MonoBehaviour
{
    public float distance = 240;
    public CardPiece card;
    public Image img;
    public Image back;
    public Transform rootStars;
    public Image modIcon;
    Transform target;
    RectTransform _rectTransform;
    PlayerTitanPart _ptp;

    void Awake()
    {
        _rectTransform = GetComponent<RectTransform>();
    }

    public void Init(Transform aTarget, JSONClass piece)
    {
        target = aTarget;

        _ptp = new PlayerTitanPart(piece);

        // The same PlayerTitanPart is kept in _ptp, so Pressed only works after Init has run.
        card.Init(_ptp, null, false, 0.3f, 0f);
       
    }

    public void updatePosition()
    {
        Vector2 pos = Tools.GetScreenPositionFromWorldPosition(target.position);
        // The offset here is a fixed 100 units up.
        _rectTransform.anchoredPosition3D = pos + Vector2.up * 100;
        _rectTransform.localRotation = Quaternion.Euler(0, 0, 0); //Deshacemos la rotacion del padre para que siempre este mirando a la cam!
    }

    public void FinishedDowloadingAssetBundle(Object[] arr)
    {
        // A destroyed Unity Image compares equal to null, so this also covers a tooltip torn down
        // before the callback fires.
        if (img == null)
        {
            return;
        }
       
        // The sprite is read from index 1. An array with fewer than two entries throws, and a
        // non-sprite object in that slot fails the cast.
        Sprite image = (Sprite)arr[1];

        // Any "abSign" placeholder child is removed before the real sprite is shown.
        Transform items = img.transform.Find("abSign");

        if (items != null)
        {
            Destroy(items.gameObject);
        }

        img.sprite = image;

        img.color = Color.white;

        img.SetNativeSize();

        // If index 1 held null, the image stays hidden.
        img.gameObject.SetActive(image != null);     
    }

    public void Pressed()
    {       
        PopupManager.Instance.ShowPieceTooltipPopup(_ptp, "center", null, false);

        SoundManager.instance.PlayClick(ButtonClicks.NORMAL);
    }
}
