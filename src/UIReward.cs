/*
 * Shows one reward entry, either a titan piece or an artifact count, and animates it in with a
 * punch scale. A small piece gets its icon through an asynchronous asset load that ends in
 * FinishedDowloadingAssetBundle, while a large piece is shown as a pressed CardPiece. Hide shrinks
 * the "Content" child to zero.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIReward : MonoBehaviour {
    public CardPiece cardPiece;
    public Image pieceIcon;
    public Image pieceRarityFrame;
    public Image artifactIcon;
    public Text artifactsNumber;
    public bool isSmallPiece;
    public GameObject smallPieceRoot;

    private void OnDestroy()
    {
        this.cardPiece = null;
        CleanUpUtils.CleanUp(ref this.pieceIcon);
        CleanUpUtils.CleanUp(ref this.pieceRarityFrame);
        CleanUpUtils.CleanUp(ref this.artifactIcon);
        this.artifactsNumber = null;
        this.smallPieceRoot = null;

    }

    public void InitPiece(PlayerTitanPart ptp)
    {
        if (isSmallPiece)
        {
            // Arm parts request the RIGHT_ARM asset and every other part type requests LEFT_ARM.
            ThumbsLoaderHelper.GetPieceAssets((ptp.titanPart.partType == TitanPartType.ARM ? TitanArm.RIGHT_ARM : TitanArm.LEFT_ARM), ptp, FinishedDowloadingAssetBundle, pieceIcon.transform);
            if (this.pieceIcon.sprite == null)
            {
                // Until the callback assigns a sprite, the icon shows as a black placeholder. The
                // callback later sets it to white.
                this.pieceIcon.color = Color.black;
            }
            this.pieceRarityFrame.color = TitanPart.GetColorForThisPiece(ptp);
            iTween.PunchScale((this.smallPieceRoot), (this.smallPieceRoot.transform.localScale * 1.6f), 0.9f);
        }
        else
        {
            this.cardPiece.gameObject.SetActive(true);
            this.cardPiece.Init(ptp, null, true, 0.3f, 0);
            this.cardPiece.Pressed();
            iTween.PunchScale((this.cardPiece.gameObject), (this.cardPiece.transform.localScale * 1.6f), 0.9f);
        }

    }

    public void FinishedDowloadingAssetBundle(Object[] arr)
    {
        // Skips the update if the icon was cleared or destroyed before the load finished.
        if (this.pieceIcon == null)
        {
            return;
        }
        // The loaded array must hold the sprite at index 2.
        Sprite pieceSprite = (Sprite)arr[2];
        Transform abSignTransform = pieceIcon.transform.Find("abSign");
        if (abSignTransform != null)
        {
            Destroy(abSignTransform.gameObject);
        }
        this.pieceIcon.sprite = pieceSprite;
        this.pieceIcon.color = Color.white;
        // The icon is hidden when the load produced no sprite.
        this.pieceIcon.gameObject.SetActive(pieceSprite != null);
    }

    public void InitArtifact(Sprite icon, int number)
    {
        this.artifactIcon.gameObject.SetActive(true);
        this.artifactIcon.sprite = icon;
        this.artifactsNumber.text = number.ToString();
        // Both InitArtifact and Hide require a child named "Content".
        iTween.PunchScale((this.transform.Find("Content").gameObject), (this.transform.Find("Content").localScale * 1.6f), 0.9f);
    }

    public void Hide()
    {
        iTween.ScaleTo(transform.Find("Content").gameObject, Vector3.zero, 0.3f);
    }
    
}
