using UnityEngine;
using System.Collections.Generic;

public class PvPChestPopup : MonoBehaviour
{
	#region Public Fields
	/// <summary>
	/// The artifact grid element object.
	/// </summary>
	public GameObject artifactGridElementObj;
	
	/// <summary>
	/// The piece grid element object.
	/// </summary>
	public GameObject pieceGridElementObj;
	#endregion

	#region Private Fields
	private bool _initiated = false; // safeguard against multiple call of Init.
	#endregion

	void OnDestroy() {
		artifactGridElementObj = null;
		pieceGridElementObj = null;
	}

	/// <summary>
	/// Init the specified pieces and chips up grid.
	/// </summary>
	/// <param name="pieces">Randomly selected pieces.</param>
	/// <param name="artifacts">Randomly selected artifacts.</param>
	public void Init(List<PlayerTitanPart> pieces,List<Artifact> artifacts)
	{
		if (_initiated)
		{
			return;
		}

		_initiated = true;
		if(artifacts!=null)
		{
			foreach(Artifact a in artifacts)
			{
				if(a == null) continue;
				GameObject go = ObjectsInstantiator.LoadObject(artifactGridElementObj,artifactGridElementObj.transform.position,artifactGridElementObj.transform.rotation);
				go.transform.SetParent(artifactGridElementObj.transform.parent);
				go.transform.localScale = Vector3.one;
				go.SetActive(true);
				go.GetComponent<ArtifactChestIcon>().artifactImage.sprite = SharedImagesManagerEx.Instance.GetArtifactIcon(a.rarity);
			}
		}
		
		if(pieces!=null)
		{
			foreach(PlayerTitanPart p in pieces)
			{
				if(p == null)continue;
				GameObject go = ObjectsInstantiator.LoadObject(pieceGridElementObj,pieceGridElementObj.transform.position,pieceGridElementObj.transform.rotation);
				go.transform.SetParent(pieceGridElementObj.transform.parent);
				go.transform.localScale = Vector3.one;
				go.SetActive(true);
				PieceChestIcon pic = go.GetComponent<PieceChestIcon>();
				pic.card.Init(p, null, true, 0.3f, 0f);
				pic.card.Pressed();
				               
			}
		}
	}
}
