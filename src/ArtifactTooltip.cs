/*
 * Keeps an artifact marker 100 units above a world target's screen position each LateUpdate, and
 * passes clicks on to that target.
 */
using UnityEngine;
using UnityEngine.UI;

public class ArtifactTooltip : MonoBehaviour
{
	public Transform target;
	public Image img;
	public Artifact artifact;
	private RectTransform _rectTransform;

	public ArtifactTooltip(){
	}
	void Awake()
	{
		_rectTransform = GetComponent<RectTransform>();
	}

	/// <summary>
	/// Call this before the first LateUpdate, because updatePosition reads target.
	/// </summary>
	public void Init(Transform aTarget, Artifact a)
	{
		this.target = aTarget;
		this.artifact = a;
		img.sprite = SharedImagesManagerEx.Instance.GetArtifactIcon(a.rarity);
	}

    void LateUpdate()
    {
        updatePosition();
    }

	public void updatePosition(){
		Vector3 vtmp = Tools.GetScreenPositionFromWorldPosition( this.target.position, 0 );
		Vector2 v = new Vector2 (vtmp.x, vtmp.y);
		// Only x and y of the screen point are kept, then it is lifted 100 units so the icon sits
		// above the target.
		this._rectTransform.anchoredPosition3D = v + Vector2.up * 100;
		this._rectTransform.localRotation = Quaternion.Euler (0, 0, 0);
	}

	public void OnClick(){
		// The target's own OnMouseUp handling runs only while its collider is enabled, so a
		// disabled target ignores clicks on the tooltip as well.
		if (target.GetComponent<Collider>().enabled) {
			target.SendMessage("OnMouseUp");
		}
	}

}
