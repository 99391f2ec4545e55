/*
 * Shows one titan part's card. Init stores the part, and SetData sets the modification icon and
 * category stars and requests the part's image, with FinishedDowloadingAssetBundle applying the
 * sprite when it arrives.
 */
using UnityEngine;
using UnityEngine.UI;
public class BasicTitanPieceController : MonoBehaviour {

	public GameObject pieceInfo;
	public GameObject front;
	public Image modIcon;
	
	public Image pieceImg;
	public GameObject stars;

	public PlayerTitanPart ptp;

	private void Start() {
	}
	
	public void Init(PlayerTitanPart aPtp) {
		this.ptp = aPtp;
		SetData();
	}
	
	public void SetData() {
		pieceInfo.SetActive(true);
		modIcon.sprite = SharedImagesManagerEx.Instance.GetModificationIcon(ptp.titanPart.partModification);
		pieceImg.gameObject.SetActive(true);

		ThumbsLoaderHelper.GetPieceAssets(ptp.titanPart.partType == TitanPartType.ARM ? TitanArm.LEFT : TitanArm.NONE, ptp, FinishedDowloadingAssetBundle, pieceImg.transform );

		// If no sprite is present yet, the image is drawn black until the callback supplies one.
		if(pieceImg.sprite == null) {
			pieceImg.color = Color.black;
		}
		Utils.SetStarsByCategory(stars, ptp.titanPart.titanCategory);
	}

	public void FinishedDowloadingAssetBundle(Object[] arr) {
		// The card may be destroyed before the download completes, so a destroyed image ends the
		// callback here.
		if(pieceImg == null) return;
		Sprite sp = (Sprite) arr[2];
		Transform t = pieceImg.transform.Find("abSign");
		if(t != null) {
			Destroy(t.gameObject);
		}
		pieceImg.sprite = sp;
		pieceImg.color = Color.white;
		pieceImg.gameObject.SetActive(sp!=null);
	}
	
	
}
