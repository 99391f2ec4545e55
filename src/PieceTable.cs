/*
 * Fills a stat card for a titan part: level, rank icon, armor and damage, attack type icon,
 * modification icon, category stars and a class-colored frame. The piece image arrives
 * asynchronously through ThumbsLoaderHelper, which calls FinishedDowloadingAssetBundle. Until
 * then, the image is tinted black if it has no sprite.
 */
using UnityEngine;
using UnityEngine.UI;
using ServerResponses;

public class PieceTable : MonoBehaviour
{
    public Text lblArmor;
    public Text lblDamage;
    public Image pieceImg;
    public Image modificationIcon;
    public Image frame;
    public Image[] stars;
    public Image attackIcon;

    public GameObject attackRoot;
    public GameObject armorRoot;

    public Text lblLevel;
    public Image icoLevel;

	
	private void OnDestroy()
	{
        lblArmor = null;
        lblDamage = null;
        lblLevel = null;
        attackRoot = null;

        CleanUpUtils.CleanUp(ref pieceImg);
        CleanUpUtils.CleanUp(ref modificationIcon);
        CleanUpUtils.CleanUp(ref frame);
        CleanUpUtils.CleanUp(ref stars);
        CleanUpUtils.CleanUp(ref attackIcon);
        CleanUpUtils.CleanUp(ref icoLevel);
	}

    void Start()
    {
        
    }

    void Update()
    {
        
    }
	
	public void SetStats(PlayerTitanPart part)
	{
        lblLevel.text = part.level.ToString();
        icoLevel.sprite = SharedImagesManagerEx.Instance.GetPieceLevelIcon(part.rank);
		lblArmor.text = Tools.GetFormatedNumberString(part.armor);
		lblDamage.text = Tools.GetFormatedNumberString(part.damage);
        
        // Melee parts show the power icon, and all other parts show the damage icon.
        attackIcon.sprite = SharedImagesManagerEx.Instance.GetStatIcon(part.titanPart.attackType == AttackType.MELEE ? TitanStatsType.POWER : TitanStatsType.DAMAGE);

        // Only one of the attack and armor rows is visible. A part with nonzero damage shows the
        // attack row, and a part with zero damage shows the armor row.
        attackRoot.SetActive(part.damage != 0);
        if (attackRoot.activeSelf)
        {
            // Moves the child named ico_damage to x = -23 while keeping its y. The lookup requires
            // that child to exist.
            RectTransform t = attackRoot.transform.Find("ico_damage").GetComponent<RectTransform>();
            t.anchoredPosition = new Vector2(-23f, t.anchoredPosition.y);
        }
        if (armorRoot == null)
        {
            // armorRoot can be left unassigned. It is then found as a sibling named armorRoot
            // under the attack row's parent and kept for later calls.
            armorRoot = attackRoot.transform.parent.Find("armorRoot").gameObject;
        }
        armorRoot.SetActive(!attackRoot.activeSelf);

        modificationIcon.sprite = SharedImagesManagerEx.Instance.GetModificationIcon(part.titanPart.partModification);
		
		//Pinto estrellas
		int i = 0;
		int numStars = Utils.GetNumStarsByCategory(part.titanPart.titanCategory);
		// The first numStars stars are turned on and the rest turned off, so 3 of 5 shows three
		// stars. numStars must not exceed stars.Length.
		for(;i < numStars;++i)
			stars[i].gameObject.SetActive(true);
        for (; i < stars.Length; ++i)
        {
			stars[i].gameObject.SetActive(false);
        }

        if(frame != null)
            frame.color = Utils.GetColorByClass(part.titanPart.titanClass);
		
		// Arms load the right-arm asset; every other part type loads the center asset.
		ThumbsLoaderHelper.GetPieceAssets(part.titanPart.partType == TitanPartType.ARM ? TitanArm.RIGHT : TitanArm.CENTER, part, FinishedDowloadingAssetBundle, pieceImg.transform);
        if (pieceImg.sprite == null)
        {
            pieceImg.color = Color.black;
        }
	}
	
	public void FinishedDowloadingAssetBundle(UnityEngine.Object[] arr)
	{	
		// A null pieceImg ends the callback before anything is touched.
		if(pieceImg == null) return;
		
		// The sprite is taken from the third slot of the loaded array, and the cast requires that
		// slot to hold a Sprite.
		Sprite a = (Sprite)arr[2];
		// A child named abSign is removed once the loaded sprite is applied.
		Transform t = pieceImg.transform.Find("abSign");
		if(t != null)
		{
			Destroy(t.gameObject);
		}
		pieceImg.sprite = a;
		pieceImg.color = Color.white;
		pieceImg.transform.localScale = Vector3.one * 0.92f;
        pieceImg.gameObject.SetActive(a != null);
	}
}
