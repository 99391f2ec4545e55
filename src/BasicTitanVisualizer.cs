/*
 * Builds a titan preview under rootNode. SetClass destroys rootNode's children, instantiates the
 * skeleton prefab for the class, lets its Mech build the structure and copies the class's
 * placement transform onto rootNode. Parts are then attached through the cached Mech, one at a
 * time with SetPiece or all four from a titan with InitFromFusion. The Mech reference exists only
 * after SetClass has run, directly or through Init.
 */
using UnityEngine;

public class BasicTitanVisualizer : MonoBehaviour {

	public TitanClass titanClass;
	
	public Transform rootNode;
	
	public GameObject tankSkeleton;
	public GameObject rangedSkeleton;
	public GameObject supportSkeleton;
	
	public GameObject tankTransform;
	public GameObject rangedTransform;
	public GameObject supporTransform;

	private bool isHero;
	
	private Mech mech;

	private void OnDestroy() {
		rootNode = null;
		tankSkeleton = null;
		rangedSkeleton = null;
		supportSkeleton = null;
		tankTransform = null;
		rangedTransform = null;
		supporTransform = null;
		mech = null;
	}

	public void Init(TitanClass tc, bool hero) {
		this.isHero = hero;
		SetClass( tc );
	}

	public void PlayVictoryAnimation() {
		if(this.rootNode.gameObject.activeInHierarchy) {
			this.rootNode.GetComponentInChildren<Animator>().SetTrigger("Assembled");
		}
	}

	public void SetClass(TitanClass tc) {
		titanClass = tc;
		LoadSkeleton();
		switch(tc) {
		// HEALER reuses the support placement here and the support skeleton in LoadSkeleton.
		case TitanClass.TANK: 			Utils.CopyTransform(tankTransform.transform, 	this.rootNode.transform); break;
		case TitanClass.RANGED: 		Utils.CopyTransform(rangedTransform.transform,	this.rootNode.transform); break;
		case TitanClass.SUPPORT: 		Utils.CopyTransform(supporTransform.transform, 	this.rootNode.transform); break;
		case TitanClass.HEALER: 		Utils.CopyTransform(supporTransform.transform, 	this.rootNode.transform); break;
		}
	}
	
	private void LoadSkeleton() {
		
		// Destroy is deferred to the end of the frame, so the old skeleton is still a child of
		// rootNode until then.
		foreach(Transform t in rootNode) {
			Destroy(t.gameObject);
		}
		GameObject rootGO = null;
		switch(titanClass) {
		case TitanClass.RANGED: 	rootGO = rangedSkeleton; 		break;
		case TitanClass.TANK: 		rootGO = tankSkeleton; 			break;
		case TitanClass.SUPPORT: 	rootGO = supportSkeleton; 		break;
		case TitanClass.HEALER: 	rootGO = supportSkeleton; 		break;
		}
		GameObject go = ObjectsInstantiator.LoadObject(rootGO);
		go.transform.SetParent(rootNode);
		go.transform.localPosition = Vector3.zero;
		go.transform.localScale = Vector3.one;
		// The new skeleton sits at the root's origin with unit scale, turned 180 degrees about Y.
		go.transform.localRotation = Quaternion.Euler(0,180, 0);

		mech = go.GetComponent<Mech>();
		
		mech.Generate_Mech_Structure(titanClass);
	}
	
	public void InitFromFusion(Titan t) {
		this.SetClass(t.titanClass);
		mech.SetPiece(TitanArm.NONE, t.body, null);
		mech.SetPiece(TitanArm.NONE, t.legs, null);
		mech.SetPiece(TitanArm.LEFT, t.arm_left, null);
		mech.SetPiece(TitanArm.RIGHT, t.arm_right, null);
	}
	
	public void SetPiece(TitanArm arm, PlayerTitanPart ptp) {
		bool forceThumb = false;
		mech.SetPiece(arm, ptp, null);		
	}
	
	public void StartAnimation() {
		// Expects the skeleton to be rootNode's first child, with an Animator on it.
		rootNode.GetChild(0).GetComponent<Animator>().SetBool("Idle", true);
	}
	
	public void StopAnimation() {
		rootNode.GetChild(0).GetComponent<Animator>().SetBool("Idle", false);
	}
	
}
