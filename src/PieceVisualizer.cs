/*
 * Swaps a class-specific skeleton prefab under rootNode and passes parts to the Mech component on
 * it. LoadSkeleton must run before SetPiece, because SetPiece uses the mech field that only
 * LoadSkeleton assigns.
 */
using UnityEngine;

public class PieceVisualizer : MonoBehaviour {

	public Transform rootNode;
	public GameObject rangedSkeleton;
	public GameObject tankSkeleton;
	public GameObject supportSkeleton;
	
	// Use this for initialization
	void Start () {
	
	}
	
	private Mech mech;
	
	// Update is called once per frame
	void Update () {
	
	}
	
	public void LoadSkeleton(TitanClass titanClass) {
		// Clears the previous skeleton; Unity's Destroy takes effect at frame end, so the old
		// child briefly sits beside the new one.
		foreach(Transform child in rootNode){
			Destroy(child.gameObject);
		}
		
        GameObject skeleton = null;
        switch(titanClass) {
            case TitanClass.RANGED:
                skeleton = rangedSkeleton;
                break;
            case TitanClass.TANK:
                skeleton = tankSkeleton;
                break;
            case TitanClass.SUPPORT:
                skeleton = supportSkeleton;
                break;
            // Healers share the support skeleton.
            case TitanClass.HEALER:
                skeleton = supportSkeleton;
                break;
        }
		GameObject t = ObjectsInstantiator.LoadObject(skeleton);
		t.transform.SetParent(rootNode);
		t.transform.localPosition = Vector3.zero;
		t.transform.localScale = Vector3.one * 2f;
		t.transform.localRotation = Quaternion.Euler(0f, 180f, 0f);
		

		mech = t.GetComponent<Mech>();
		mech.Generate_Mech_Structure(titanClass);
	}

	public void SetPiece(TitanPart part) {
		mech.SetPiece(part);

	}
}
