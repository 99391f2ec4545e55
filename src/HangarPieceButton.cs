/*
 * Shows one robot part on a button. Init stores the part and its controller, colors the border
 * from the part and hides the selection mark. SetData fills the damage, armor, level, rank,
 * modification and star widgets, or shows the empty label when there is no part. The part image
 * loads asynchronously and is applied in FinishedDowloadingAssetBundle, and Select toggles the
 * highlight.
 */
using UnityEngine;
using UnityEngine.UI;

public class HangarPieceButton : MonoBehaviour 
{
	public Image borderColored;


	public TitanPartType titanPartType;
	public TitanArm titanArm;
	public HangarPiecesController controller;
	public Image icoDamage, icoArmor;
	public Text lblPieceDamage, lblPieceArmor;
	public GameObject pieceInfo, front;
	public Image modIcon;
	public Text lblLevel;
	public Image imgRank;
	public Image pieceImg;
	public GameObject stars;
	public PlayerTitanPart ptp;
	public Text txlEmpty;
	public Image selected;

	void Start()
	{
	}

	public void Init(PlayerTitanPart aPtp, HangarPiecesController aController)
	{
		controller = aController;
		ptp = aPtp;
		SetData();

		if (borderColored != null)
		{
			borderColored.color = TitanPart.GetColorForThisPiece(aPtp);
		}

		if (selected != null)
		{
			selected.gameObject.SetActive(false);
		}
	}

	public void SetData()
	{
		if(ptp != null)
		{
			pieceInfo.SetActive(true);
			// Damage and armor widgets show only for nonzero values. The attack type then adjusts
			// the icons: NONE hides the damage icon, MELEE turns the damage icon on and sets the
			// melee sprite, and RANGED shows the ranged damage icon.
			icoDamage.gameObject.SetActive(ptp.damage != 0);
			icoArmor.gameObject.SetActive(ptp.armor != 0);
			lblPieceDamage.gameObject.SetActive(ptp.damage != 0);
			lblPieceArmor.gameObject.SetActive(ptp.armor != 0);
			lblPieceDamage.text = Tools.GetFormatedNumberString(ptp.damage);
			lblPieceArmor.text = Tools.GetFormatedNumberString(ptp.armor);
			lblLevel.text = ptp.level.ToString();
            imgRank.sprite = SharedImagesManagerEx.Instance.GetRankIcon(ptp.rank);
            if (ptp.titanPart.attackType == AttackType.NONE)
            {
            	icoDamage.gameObject.SetActive(false);
            }
           	else if (ptp.titanPart.attackType == AttackType.MELEE)
            {
            	icoDamage.gameObject.SetActive(true);
            	icoDamage.sprite = SharedImagesManagerEx.Instance.GetStatIcon(TitanStatsType.MELEE_DAMAGE);
            }
            else if (ptp.titanPart.attackType == AttackType.RANGED)
            {
            	icoDamage.gameObject.SetActive(true);
            	icoDamage.sprite = SharedImagesManagerEx.Instance.GetStatIcon(TitanStatsType.RANGE_DAMAGE);
            }
			modIcon.sprite = SharedImagesManagerEx.Instance.GetModificationIcon(ptp.titanPart.partModification);
			
			pieceImg.gameObject.SetActive(true);
			// Arm art is loaded as the left arm and every other part's art as body. The result
			// arrives later in FinishedDowloadingAssetBundle.
			ThumbsLoaderHelper.GetPieceAssets(ptp.titanPart.partType == TitanPartType.ARM ? TitanArm.LEFT : TitanArm.BODY, ptp, FinishedDowloadingAssetBundle, pieceImg.transform);

            // Until the art arrives, an empty image is tinted black, and the callback sets it back
            // to white.
            if (pieceImg.sprite == null)
            {
                pieceImg.color = Color.black;
            }
            
            Utils.SetStarsByCategory(stars, ptp.titanPart.titanCategory);
			if(txlEmpty != null)
				txlEmpty.gameObject.SetActive(false);
		} else
		{
			pieceInfo.SetActive(false);
			pieceImg.gameObject.SetActive(false);
			if(txlEmpty != null)
				txlEmpty.gameObject.SetActive(true);
		}
	}
			
	public void FinishedDowloadingAssetBundle(Object[] arr)
	{
		// The button may be destroyed before loading finishes. Unity's null check on pieceImg then
		// stops the method here.
		if (pieceImg == null) return;
        // The sprite is the third loaded object. The abSign child is removed, and the image hides
        // if no sprite came.
        Sprite sprite = (Sprite)arr[2];

		Transform tAB = pieceImg.transform.Find("abSign");
		if(tAB != null)
		{
			Destroy(tAB.gameObject);
		}
        pieceImg.sprite = sprite;
        pieceImg.color = Color.white;
        pieceImg.gameObject.SetActive(sprite != null);
	}

	public void Select(bool b)
	{
		if (selected != null)
		{
			selected.gameObject.SetActive(b);
		}
	}
}
