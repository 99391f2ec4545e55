/*
 * Shows an artifact's icon, picked by its rarity from the shared image manager.
 */
using UnityEngine;
using UnityEngine.UI;

public class ArtifactIcon : MonoBehaviour
{
	public Image icon;
	public ArtifactIcon()
	{
	}

	public void Init(Artifact a)
	{
		icon.sprite = SharedImagesManagerEx.Instance.GetArtifactIcon(a.rarity);
	}
}
