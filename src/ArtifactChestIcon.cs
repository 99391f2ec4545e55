using UnityEngine;
using UnityEngine.UI;

public class ArtifactChestIcon : MonoBehaviour {

	/// <summary>
	/// The image to show in the chest.
	/// </summary>
	public Image artifactImage;
}
