/*
 * Builds a titan mech from swappable part prefabs by attaching them to named dummy transforms in
 * this object's hierarchy. Generate_Mech_Structure must run first: it finds the dummies by
 * lowercase name and stores the titan class, which later picks phantom prefab names and the leg
 * layout. SetPiece turns part data into a prefab name and passes it to an Assemble_ method, which
 * clears the slot and requests the asset through ThumbsLoaderHelper; FinishedDowloadingAssetBundle
 * then places the result according to the dummy it receives. When a request is refused, or
 * RemovePiece is called, a phantom prefab named from the class is loaded from Resources instead.
 * Multi-piece prefabs are split: each recognised child is reparented onto its dummy, the emptied
 * container is destroyed, and the pieces are kept in armR_piece, armL_piece and leg_piece so they
 * can be removed later.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Owns the attachment points and whatever is currently attached to them; the dummies stay in
/// place, and only the pieces parented under them are created and destroyed.
/// </summary>
public class Mech : MonoBehaviour
{
	/// <summary>
	/// Attachment points filled by Generate_Mech_Structure, each from a child named dummy_ plus the
	/// lowercase part name, for example dummy_shoulder_r.
	/// </summary>
	public Transform dummy_Torso;

	public Transform dummy_ShoulderR;

	public Transform dummy_ArmR;

	public Transform dummy_HandR;

	public Transform dummy_ShoulderL;

	public Transform dummy_ArmL;

	public Transform dummy_HandL;

	public Transform dummy_Pelvis;

	public Transform dummy_TightR;

	public Transform dummy_CalfR;

	public Transform dummy_Calf2_R;

	public Transform dummy_FootR;

	public Transform dummy_TightL;

	public Transform dummy_CalfL;

	public Transform dummy_Calf2_L;

	public Transform dummy_FootL;

	/// <summary>
	/// Leg pieces after they have been moved onto their dummies; replaced by a new array of 7
	/// slots, or of 9 for the ranged layout, each time legs are built.
	/// </summary>
	public Transform[] leg_piece;

	/// <summary>
	/// Torso and the two weapons stay as whole instances under one dummy, while arm_R, arm_L and
	/// legs hold a loaded container only during assembly and are set back to null once its children
	/// are moved out.
	/// </summary>
	public GameObject torso;

	public GameObject arm_R;

	public GameObject arm_L;

	public GameObject legs;

	public GameObject weaponR;

	public GameObject weaponL;

	/// <summary>
	/// Set by Generate_Mech_Structure; phantom prefab names and the choice between the 7 and 9
	/// piece leg layouts in the asset callback read this value, not the class of the part being
	/// set.
	/// </summary>
	private TitanClass titanClass;

	public bool drawSkeleton;

	/// <summary>
	/// Spawned at the relevant dummies whenever a torso, arm or legs are assembled; the first
	/// SetPiece overload overwrites it, and null means no particle.
	/// </summary>
	public GameObject assembleParticle;

	/// <summary>
	/// Three slots for the shoulder, hand and arm pieces of one arm, matched by the child names
	/// handled in the arm branches.
	/// </summary>
	public Transform[] armR_piece = new Transform[3];

	public Transform[] armL_piece = new Transform[3];

	private TitanMaterial currentMaterial;

	/// <summary>
	/// Drops each Transform and GameObject reference when Unity destroys the component; the piece
	/// arrays are passed by reference so CleanUpUtils can replace the fields themselves.
	/// </summary>
	private void OnDestroy()
	{
		this.dummy_Torso = null;
		this.dummy_ShoulderR = null;
		this.dummy_ArmR = null;
		this.dummy_HandR = null;
		this.dummy_ShoulderL = null;
		this.dummy_ArmL = null;
		this.dummy_HandL = null;
		this.dummy_Pelvis = null;
		this.dummy_TightR = null;
		this.dummy_CalfR = null;
		this.dummy_Calf2_R = null;
		this.dummy_FootR = null;
		this.dummy_TightL = null;
		this.dummy_CalfL = null;
		this.dummy_Calf2_L = null;
		this.dummy_FootL = null;
		this.torso = null;
		this.arm_R = null;
		this.arm_L = null;
		this.legs = null;
		this.weaponR = null;
		this.weaponL = null;
		this.assembleParticle = null;
		CleanUpUtils.CleanUp<Transform>(ref this.armR_piece);
		CleanUpUtils.CleanUp<Transform>(ref this.armL_piece);
		CleanUpUtils.CleanUp<Transform>(ref this.leg_piece);
	}

	/// <summary>
	/// Rescans the hierarchy for dummies and records the class; the Assemble_ methods and the
	/// callback all rely on the dummy fields it fills.
	/// </summary>
	public void Generate_Mech_Structure(TitanClass tc)
	{
		this.titanClass = tc;
		// Unity returns this object's own Transform together with its active descendants, so a
		// dummy on an inactive branch is not found.
		Transform[] componentsInChildren = base.GetComponentsInChildren<Transform>();
		foreach (Transform transform in componentsInChildren)
		{
			// Names are lowered before comparison, so Dummy_Torso and DUMMY_TORSO both match; if
			// two objects share a name, the one found later overwrites the field, and a dummy that
			// is not found keeps its previous value.
			string text = transform.gameObject.name.ToLower();
			if (text != null)
			{
				if (text == "dummy_torso")
				{
					this.dummy_Torso = transform;
					continue;
				}
				if (text == "dummy_shoulder_r")
				{
					this.dummy_ShoulderR = transform;
					continue;
				}
				if (text == "dummy_arm_r")
				{
					this.dummy_ArmR = transform;
					continue;
				}
				if (text == "dummy_hand_r")
				{
					this.dummy_HandR = transform;
					continue;
				}
				if (text == "dummy_shoulder_l")
				{
					this.dummy_ShoulderL = transform;
					continue;
				}
				if (text == "dummy_arm_l")
				{
					this.dummy_ArmL = transform;
					continue;
				}
				if (text == "dummy_hand_l")
				{
					this.dummy_HandL = transform;
					continue;
				}
				if (text == "dummy_tight_r")
				{
					this.dummy_TightR = transform;
					continue;
				}
				if (text == "dummy_calf_r")
				{
					this.dummy_CalfR = transform;
					continue;
				}
				if (text == "dummy_foot_r")
				{
					this.dummy_FootR = transform;
					continue;
				}
				if (text == "dummy_tight_l")
				{
					this.dummy_TightL = transform;
					continue;
				}
				if (text == "dummy_calf_l")
				{
					this.dummy_CalfL = transform;
					continue;
				}
				if (text == "dummy_foot_l")
				{
					this.dummy_FootL = transform;
					continue;
				}
				if (text == "dummy_pelvis")
				{
					this.dummy_Pelvis = transform;
					continue;
				}
				if (text == "dummy_calf2_l")
				{
					this.dummy_Calf2_L = transform;
					continue;
				}
				if (text == "dummy_calf2_r")
				{
					this.dummy_Calf2_R = transform;
					continue;
				}
			}
		}
		this.currentMaterial = TitanMaterial.COMBO;
	}

	/// <summary>
	/// Snaps a piece to the dummy's world position and rotation before parenting, so after
	/// parenting its local offset is zero; the scale is reset afterwards so the piece takes on the
	/// dummy's scale.
	/// </summary>
	private void Assemble_Piece(GameObject pObject, Transform pDummy)
	{
		// When either argument is missing, the dummy fields are rescanned with the stored class
		// before the transform is set.
		if (pObject == null || pDummy == null)
		{
			this.Generate_Mech_Structure(this.titanClass);
		}
		pObject.transform.position = pDummy.position;
		pObject.transform.rotation = pDummy.rotation;
		pObject.transform.parent = pDummy;
		pObject.transform.localScale = Vector3.one;
	}

	/// <summary>
	/// Replaces the torso; a real part goes through the asset loader, and a phantom part is loaded
	/// synchronously from Resources.
	/// </summary>
	private void Assemble_Torso(string pPrefab, bool isPhantom = false)
	{
		this.Disassemble_Torso();
		this.CreateParticle(this.dummy_Torso, this.assembleParticle);
		if (!isPhantom)
		{
			// The extra argument array holds only dummy_Torso, and the callback tells a torso
			// apart from other parts by comparing the Transform it gets back against that dummy.
			if (!ThumbsLoaderHelper.GetPieceAssets(pPrefab, new Action<UnityEngine.Object[]>(this.FinishedDowloadingAssetBundle), new object[]
			{
				this.dummy_Torso
			}))
			{
				// A false return means no request was made, so the class's phantom torso is built
				// at once.
				this.AssemblePhantomTorso();
			}
		}
		else
		{
			// Phantom prefabs live under the Pieces folder in Resources; for example,
			// Pfb_TANK_Body is loaded as Pieces/Pfb_TANK_Body.
			pPrefab = "Pieces/" + pPrefab;
			this.torso = ObjectsInstantiator.LoadObject(this.LoadAsset(pPrefab));
			this.Assemble_Piece(this.torso, this.dummy_Torso);
		}
	}

	private GameObject LoadAsset(string uri)
	{
		return Resources.Load<GameObject>(uri);
	}

	private void Disassemble_Torso()
	{
		UnityEngine.Object.Destroy(this.torso);
		this.torso = null;
	}

	/// <summary>
	/// Returns the lowercase piece names, without the dummy_ prefix, that the material and shader
	/// methods use to pick renderers; every combination other than a left or right arm, BODY
	/// included, returns the nine leg names.
	/// </summary>
	public List<string> GetDummies(TitanPartType partType, TitanArm arm)
	{
		List<string> list = new List<string>();
		if (partType == TitanPartType.ARM && arm == TitanArm.RIGHT)
		{
			list.Add("shoulder_r");
			list.Add("hand_r");
			list.Add("arm_r");
		}
		else if (partType == TitanPartType.ARM && arm == TitanArm.LEFT)
		{
			list.Add("shoulder_l");
			list.Add("hand_l");
			list.Add("arm_l");
		}
		else
		{
			list.Add("pelvis");
			list.Add("tight_r");
			list.Add("calf_r");
			list.Add("calf2_r");
			list.Add("foot_r");
			list.Add("tight_l");
			list.Add("calf_l");
			list.Add("calf2_l");
			list.Add("foot_l");
		}
		return list;
	}

	/// <summary>
	/// Receives a loaded prefab and routes it to a slot; which slot depends only on which dummy was
	/// sent with the request.
	/// </summary>
	public void FinishedDowloadingAssetBundle(UnityEngine.Object[] arr)
	{
		// Unity's overloaded equality makes a destroyed component compare equal to null, so a
		// callback that arrives after this mech is gone does nothing.
		if (this == null)
		{
			return;
		}
		// Element 0 is read as the prefab and element 3 as the dummy Transform that the Assemble_
		// method passed in its argument array.
		GameObject prefab = (GameObject)arr[0];
		Transform dummy = (Transform)arr[3];
		// A missing torso dummy is treated as a sign that the structure was never scanned, so all
		// dummies are found again before matching.
		if (this.dummy_Torso == null)
		{
			this.Generate_Mech_Structure(this.titanClass);
		}
		// The comparisons run in this order and the first match wins; a dummy that matches none of
		// them leaves the prefab unused.
		if (dummy == this.dummy_Torso)
		{
			GameObject instance = ObjectsInstantiator.LoadObject(prefab);
			this.Disassemble_Torso();
			this.torso = instance;
			this.Assemble_Piece(instance, dummy);
		}
		else if (dummy == this.dummy_HandL)
		{
			GameObject instance = ObjectsInstantiator.LoadObject(prefab);
			this.Disassemble_WeaponL();
			this.weaponL = instance;
			this.Assemble_Piece(instance, dummy);
		}
		else if (dummy == this.dummy_HandR)
		{
			GameObject instance = ObjectsInstantiator.LoadObject(prefab);
			this.Disassemble_WeaponR();
			this.weaponR = instance;
			this.Assemble_Piece(instance, dummy);
		}
		else if (dummy == this.dummy_ShoulderR)
		{
			// Same splitting as the phantom path of Assemble_ArmR: the children are collected
			// first, then placed, so the child list is not changed while it is being enumerated.
			int num = 0;
			GameObject instance = ObjectsInstantiator.LoadObject(prefab);
			this.Disassemble_ArmR();
			this.arm_R = instance;
			foreach (object obj in this.arm_R.transform)
			{
				Transform child = (Transform)obj;
				this.armR_piece[num] = child;
				num++;
			}
			num = 0;
			while (num < this.armR_piece.Length)
			{
				// Unity null checks skip empty slots and pieces already destroyed; a child whose
				// name is not one of the three cases stays in the container.
				if (!(this.armR_piece[num] == null) && !(this.armR_piece[num].gameObject == null))
				{
					string text = this.armR_piece[num].gameObject.name.ToLower();
					switch (text)
					{
					case "shoulder_r":
						this.Assemble_Piece(this.armR_piece[num].gameObject, this.dummy_ShoulderR);
						break;
					case "hand_r":
						this.Assemble_Piece(this.armR_piece[num].gameObject, this.dummy_HandR);
						break;
					case "arm_r":
						this.Assemble_Piece(this.armR_piece[num].gameObject, this.dummy_ArmR);
						break;
					}
				}
				num++;
			}
			// The recognised pieces now belong to the dummies, so destroying the container removes
			// only it and any children left unmatched.
			UnityEngine.Object.Destroy(this.arm_R);
			this.arm_R = null;
		}
		else if (dummy == this.dummy_ShoulderL)
		{
			int num = 0;
			GameObject instance = ObjectsInstantiator.LoadObject(prefab);
			this.Disassemble_ArmL();
			this.arm_L = instance;
			foreach (object obj in this.arm_L.transform)
			{
				Transform child = (Transform)obj;
				this.armL_piece[num] = child;
				num++;
			}
			num = 0;
			while (num < this.armL_piece.Length)
			{
				if (!(this.armL_piece[num] == null) && !(this.armL_piece[num].gameObject == null))
				{
					string text = this.armL_piece[num].gameObject.name.ToLower();
					switch (text)
					{
					case "shoulder_l":
						this.Assemble_Piece(this.armL_piece[num].gameObject, this.dummy_ShoulderL);
						break;
					case "hand_l":
						this.Assemble_Piece(this.armL_piece[num].gameObject, this.dummy_HandL);
						break;
					case "arm_l":
						this.Assemble_Piece(this.armL_piece[num].gameObject, this.dummy_ArmL);
						break;
					}
				}
				num++;
			}
			UnityEngine.Object.Destroy(this.arm_L);
			this.arm_L = null;
		}
		else if (dummy == this.dummy_FootR)
		{
			int num = 0;
			GameObject instance = ObjectsInstantiator.LoadObject(prefab);
			this.Disassemble_Legs();
			// Uses the stored class, so a ranged mech always gets the 9-slot layout with the calf2
			// pieces.
			if (this.titanClass == TitanClass.RANGED)
			{
				this.legs = instance;
				this.leg_piece = new Transform[9];
				foreach (object obj in this.legs.transform)
				{
					Transform child = (Transform)obj;
					this.leg_piece[num] = child;
					num++;
				}
				num = 0;
				while (num < this.leg_piece.Length)
				{
					string text = this.leg_piece[num].gameObject.name.ToLower();
					switch (text)
					{
					case "pelvis":
						this.Assemble_Piece(this.leg_piece[num].gameObject, this.dummy_Pelvis);
						break;
					case "tight_r":
						this.Assemble_Piece(this.leg_piece[num].gameObject, this.dummy_TightR);
						break;
					case "calf_r":
						this.Assemble_Piece(this.leg_piece[num].gameObject, this.dummy_CalfR);
						break;
					case "calf2_r":
						this.Assemble_Piece(this.leg_piece[num].gameObject, this.dummy_Calf2_R);
						break;
					case "foot_r":
						this.Assemble_Piece(this.leg_piece[num].gameObject, this.dummy_FootR);
						break;
					case "tight_l":
						this.Assemble_Piece(this.leg_piece[num].gameObject, this.dummy_TightL);
						break;
					case "calf_l":
						this.Assemble_Piece(this.leg_piece[num].gameObject, this.dummy_CalfL);
						break;
					case "calf2_l":
						this.Assemble_Piece(this.leg_piece[num].gameObject, this.dummy_Calf2_L);
						break;
					case "foot_l":
						this.Assemble_Piece(this.leg_piece[num].gameObject, this.dummy_FootL);
						break;
					}
					num++;
				}
				UnityEngine.Object.Destroy(this.legs);
				this.legs = null;
			}
			else
			{
				// In the 7-slot layout there is no calf2 case, so a child named calf2_r stays in
				// the container and is destroyed with it.
				this.leg_piece = new Transform[7];
				this.legs = instance;
				foreach (object obj in this.legs.transform)
				{
					Transform child = (Transform)obj;
					this.leg_piece[num] = child;
					num++;
				}
				num = 0;
				while (num < this.leg_piece.Length)
				{
					if (!(this.leg_piece[num] == null) && !(this.leg_piece[num].gameObject == null))
					{
						string text = this.leg_piece[num].gameObject.name.ToLower();
						switch (text)
						{
						case "pelvis":
							this.Assemble_Piece(this.leg_piece[num].gameObject, this.dummy_Pelvis);
							break;
						case "tight_r":
							this.Assemble_Piece(this.leg_piece[num].gameObject, this.dummy_TightR);
							break;
						case "calf_r":
							this.Assemble_Piece(this.leg_piece[num].gameObject, this.dummy_CalfR);
							break;
						case "foot_r":
							this.Assemble_Piece(this.leg_piece[num].gameObject, this.dummy_FootR);
							break;
						case "tight_l":
							this.Assemble_Piece(this.leg_piece[num].gameObject, this.dummy_TightL);
							break;
						case "calf_l":
							this.Assemble_Piece(this.leg_piece[num].gameObject, this.dummy_CalfL);
							break;
						case "foot_l":
							this.Assemble_Piece(this.leg_piece[num].gameObject, this.dummy_FootL);
							break;
						}
					}
					num++;
				}
				UnityEngine.Object.Destroy(this.legs);
				this.legs = null;
			}
		}
	}

	/// <summary>
	/// The current right weapon stays in place until the callback replaces it; only the phantom
	/// path clears it first.
	/// </summary>
	private void Assemble_WeaponR(string pPrefab, bool isPhantom = false)
	{
		if (!isPhantom)
		{
			if (!ThumbsLoaderHelper.GetPieceAssets(pPrefab, new Action<UnityEngine.Object[]>(this.FinishedDowloadingAssetBundle), new object[]
			{
				this.dummy_HandR
			}))
			{
				// When the request is refused, the fallback is the phantom right arm.
				this.AssemblePhantomArmR();
			}
		}
		else
		{
			this.Disassemble_WeaponR();
			pPrefab = "Pieces/" + pPrefab;
			this.weaponR = ObjectsInstantiator.LoadObject(this.LoadAsset(pPrefab));
			this.Assemble_Piece(this.weaponR, this.dummy_HandR);
		}
	}

	/// <summary>
	/// Destroy is deferred by Unity until the end of the frame, so the field is cleared at once to
	/// keep later code from using the old weapon.
	/// </summary>
	private void Disassemble_WeaponR()
	{
		UnityEngine.Object.Destroy(this.weaponR);
		this.weaponR = null;
	}

	private void Assemble_WeaponL(string pPrefab, bool isPhantom = false)
	{
		if (!isPhantom)
		{
			if (!ThumbsLoaderHelper.GetPieceAssets(pPrefab, new Action<UnityEngine.Object[]>(this.FinishedDowloadingAssetBundle), new object[]
			{
				this.dummy_HandL
			}))
			{
				this.AssemblePhantomArmL();
			}
		}
		else
		{
			this.Disassemble_ArmL();
			pPrefab = "Pieces/" + pPrefab;
			this.weaponL = ObjectsInstantiator.LoadObject(this.LoadAsset(pPrefab));
			this.Assemble_Piece(this.weaponL, this.dummy_HandL);
		}
	}

	private void Disassemble_WeaponL()
	{
		UnityEngine.Object.Destroy(this.weaponL);
		this.weaponL = null;
	}

	/// <summary>
	/// Clears the old arm pieces and spawns the particle before requesting, so the slot is empty
	/// while the download is pending.
	/// </summary>
	private void Assemble_ArmR(string pPrefab, bool isPhantom = false)
	{
		this.Disassemble_ArmR();
		this.CreateParticle(this.dummy_ShoulderR, this.assembleParticle);
		if (!isPhantom)
		{
			// The request carries dummy_ShoulderR, which routes the result to the right-arm branch
			// of the callback.
			if (!ThumbsLoaderHelper.GetPieceAssets(pPrefab, new Action<UnityEngine.Object[]>(this.FinishedDowloadingAssetBundle), new object[]
			{
				this.dummy_ShoulderR
			}))
			{
				this.AssemblePhantomArmR();
			}
		}
		else
		{
			int num = 0;
			pPrefab = "Pieces/" + pPrefab;
			this.arm_R = ObjectsInstantiator.LoadObject(this.LoadAsset(pPrefab));
			foreach (object obj in this.arm_R.transform)
			{
				Transform transform = (Transform)obj;
				this.armR_piece[num] = transform;
				num++;
			}
			num = 0;
			while (num < this.armR_piece.Length)
			{
				if (!(this.armR_piece[num] == null) && !(this.armR_piece[num].gameObject == null))
				{
					string text = this.armR_piece[num].gameObject.name.ToLower();
					switch (text)
					{
					case "shoulder_r":
						this.Assemble_Piece(this.armR_piece[num].gameObject, this.dummy_ShoulderR);
						break;
					case "hand_r":
						this.Assemble_Piece(this.armR_piece[num].gameObject, this.dummy_HandR);
						break;
					case "arm_r":
						this.Assemble_Piece(this.armR_piece[num].gameObject, this.dummy_ArmR);
						break;
					}
				}
				num++;
			}
			UnityEngine.Object.Destroy(this.arm_R);
			this.arm_R = null;
		}
	}

	/// <summary>
	/// Destroys each stored piece and empties its slot; the array keeps its length of 3, so the
	/// next arm can be stored without reallocation.
	/// </summary>
	private void Disassemble_ArmR()
	{
		int num = 0;
		while (num < this.armR_piece.Length)
		{
			if (this.armR_piece[num] != null)
			{
				UnityEngine.Object.Destroy(this.armR_piece[num].gameObject);
			}
			this.armR_piece[num] = null;
			num++;
		}
	}

	/// <summary>
	/// A null particle is skipped; otherwise the instance is parented to the target dummy at zero
	/// local position and unit scale, keeping its own rotation.
	/// </summary>
	private void CreateParticle(Transform t, GameObject particle)
	{
		if (particle != null)
		{
			GameObject gameObject = ObjectsInstantiator.LoadObject(particle);
			gameObject.transform.SetParent(t);
			gameObject.transform.localPosition = Vector3.zero;
			gameObject.transform.localScale = Vector3.one;
		}
	}

	/// <summary>
	/// Mirror of Assemble_ArmR for the left side, keyed on dummy_ShoulderL.
	/// </summary>
	private void Assemble_ArmL(string pPrefab, bool isPhantom = false)
	{
		this.Disassemble_ArmL();
		this.CreateParticle(this.dummy_ShoulderL, this.assembleParticle);
		if (!isPhantom)
		{
			if (!ThumbsLoaderHelper.GetPieceAssets(pPrefab, new Action<UnityEngine.Object[]>(this.FinishedDowloadingAssetBundle), new object[]
			{
				this.dummy_ShoulderL
			}))
			{
				this.AssemblePhantomArmL();
			}
		}
		else
		{
			int num = 0;
			pPrefab = "Pieces/" + pPrefab;
			this.arm_L = ObjectsInstantiator.LoadObject(this.LoadAsset(pPrefab));
			foreach (object obj in this.arm_L.transform)
			{
				Transform transform = (Transform)obj;
				this.armL_piece[num] = transform;
				num++;
			}
			num = 0;
			while (num < this.armL_piece.Length)
			{
				if (!(this.armL_piece[num] == null) && !(this.armL_piece[num].gameObject == null))
				{
					string text = this.armL_piece[num].gameObject.name.ToLower();
					switch (text)
					{
					case "shoulder_l":
						this.Assemble_Piece(this.armL_piece[num].gameObject, this.dummy_ShoulderL);
						break;
					case "hand_l":
						this.Assemble_Piece(this.armL_piece[num].gameObject, this.dummy_HandL);
						break;
					case "arm_l":
						this.Assemble_Piece(this.armL_piece[num].gameObject, this.dummy_ArmL);
						break;
					}
				}
				num++;
			}
			UnityEngine.Object.Destroy(this.arm_L);
			this.arm_L = null;
		}
	}

	private void Disassemble_ArmL()
	{
		int num = 0;
		while (num < this.armL_piece.Length)
		{
			if (this.armL_piece[num] != null)
			{
				UnityEngine.Object.Destroy(this.armL_piece[num].gameObject);
			}
			this.armL_piece[num] = null;
			num++;
		}
	}

	/// <summary>
	/// Builds non-ranged legs; particles are spawned on both thigh dummies and the old pieces are
	/// removed before anything is requested.
	/// </summary>
	private void Assemble_Legs(string pPrefab, bool isPhantom = false)
	{
		this.CreateParticle(this.dummy_TightR, this.assembleParticle);
		this.CreateParticle(this.dummy_TightL, this.assembleParticle);
		int num = 0;
		this.Disassemble_Legs();
		if (!isPhantom)
		{
			// Legs are keyed on dummy_FootR, so the callback's legs branch handles both this
			// method and Assemble_Legs_Ranged.
			if (!ThumbsLoaderHelper.GetPieceAssets(pPrefab, new Action<UnityEngine.Object[]>(this.FinishedDowloadingAssetBundle), new object[]
			{
				this.dummy_FootR
			}))
			{
				this.AssemblePhantomLegs();
			}
		}
		else
		{
			// The phantom path allocates 7 slots here; on the loader path the callback chooses 7
			// or 9 from the stored class.
			this.leg_piece = new Transform[7];
			pPrefab = "Pieces/" + pPrefab;
			this.legs = ObjectsInstantiator.LoadObject(this.LoadAsset(pPrefab));
			foreach (object obj in this.legs.transform)
			{
				Transform transform = (Transform)obj;
				this.leg_piece[num] = transform;
				num++;
			}
			num = 0;
			while (num < this.leg_piece.Length)
			{
				if (!(this.leg_piece[num] == null) && !(this.leg_piece[num].gameObject == null))
				{
					string text = this.leg_piece[num].gameObject.name.ToLower();
					switch (text)
					{
					case "pelvis":
						this.Assemble_Piece(this.leg_piece[num].gameObject, this.dummy_Pelvis);
						break;
					case "tight_r":
						this.Assemble_Piece(this.leg_piece[num].gameObject, this.dummy_TightR);
						break;
					case "calf_r":
						this.Assemble_Piece(this.leg_piece[num].gameObject, this.dummy_CalfR);
						break;
					case "foot_r":
						this.Assemble_Piece(this.leg_piece[num].gameObject, this.dummy_FootR);
						break;
					case "tight_l":
						this.Assemble_Piece(this.leg_piece[num].gameObject, this.dummy_TightL);
						break;
					case "calf_l":
						this.Assemble_Piece(this.leg_piece[num].gameObject, this.dummy_CalfL);
						break;
					case "foot_l":
						this.Assemble_Piece(this.leg_piece[num].gameObject, this.dummy_FootL);
						break;
					}
				}
				num++;
			}
			UnityEngine.Object.Destroy(this.legs);
			this.legs = null;
		}
	}

	/// <summary>
	/// Ranged variant of Assemble_Legs; it differs in the 9-slot array and the two calf2 cases.
	/// </summary>
	private void Assemble_Legs_Ranged(string pPrefab, bool isPhantom = false)
	{
		int num = 0;
		this.CreateParticle(this.dummy_TightR, this.assembleParticle);
		this.CreateParticle(this.dummy_TightL, this.assembleParticle);
		this.Disassemble_Legs();
		if (!isPhantom)
		{
			if (!ThumbsLoaderHelper.GetPieceAssets(pPrefab, new Action<UnityEngine.Object[]>(this.FinishedDowloadingAssetBundle), new object[]
			{
				this.dummy_FootR
			}))
			{
				this.AssemblePhantomLegs();
			}
		}
		else
		{
			// A ranged leg prefab fills up to nine slots: pelvis and, on each side, thigh, calf,
			// calf2 and foot.
			this.leg_piece = new Transform[9];
			pPrefab = "Pieces/" + pPrefab;
			this.legs = ObjectsInstantiator.LoadObject(this.LoadAsset(pPrefab));
			foreach (object obj in this.legs.transform)
			{
				Transform transform = (Transform)obj;
				this.leg_piece[num] = transform;
				num++;
			}
			num = 0;
			while (num < this.leg_piece.Length)
			{
				string text = this.leg_piece[num].gameObject.name.ToLower();
				switch (text)
				{
				case "pelvis":
					this.Assemble_Piece(this.leg_piece[num].gameObject, this.dummy_Pelvis);
					break;
				case "tight_r":
					this.Assemble_Piece(this.leg_piece[num].gameObject, this.dummy_TightR);
					break;
				case "calf_r":
					this.Assemble_Piece(this.leg_piece[num].gameObject, this.dummy_CalfR);
					break;
				case "calf2_r":
					this.Assemble_Piece(this.leg_piece[num].gameObject, this.dummy_Calf2_R);
					break;
				case "foot_r":
					this.Assemble_Piece(this.leg_piece[num].gameObject, this.dummy_FootR);
					break;
				case "tight_l":
					this.Assemble_Piece(this.leg_piece[num].gameObject, this.dummy_TightL);
					break;
				case "calf_l":
					this.Assemble_Piece(this.leg_piece[num].gameObject, this.dummy_CalfL);
					break;
				case "calf2_l":
					this.Assemble_Piece(this.leg_piece[num].gameObject, this.dummy_Calf2_L);
					break;
				case "foot_l":
					this.Assemble_Piece(this.leg_piece[num].gameObject, this.dummy_FootL);
					break;
				}
				num++;
			}
			UnityEngine.Object.Destroy(this.legs);
			this.legs = null;
		}
	}

	/// <summary>
	/// Destroys and clears however many slots the current leg array has, 7 or 9; the next assembly
	/// allocates a fresh array.
	/// </summary>
	private void Disassemble_Legs()
	{
		int num = 0;
		while (num < this.leg_piece.Length)
		{
			if (this.leg_piece[num] != null)
			{
				UnityEngine.Object.Destroy(this.leg_piece[num].gameObject);
			}
			this.leg_piece[num] = null;
			num++;
		}
	}

	/// <summary>
	/// Builds a prefab name from the part's class, category, modification, type, side and attack
	/// type, then assembles it. Example: TANK, PRO, Y, ARM, LEFT, MELEE gives
	/// Pfb_Tank_P_ModY_ArmL_Ml.
	/// </summary>
	public void SetPiece(TitanArm titanArm, PlayerTitanPart ptp, GameObject aAssembleParticle = null)
	{
		// The particle is replaced even when the argument is left at null, which turns off
		// assembly particles for later calls.
		this.assembleParticle = aAssembleParticle;
		string className = string.Empty;
		string categoryCode = string.Empty;
		string modificationCode = string.Empty;
		string partName = string.Empty;
		switch (ptp.titanPart.titanClass)
		{
		case TitanClass.TANK:
			className = "Tank";
			break;
		case TitanClass.SUPPORT:
			className = "Support";
			break;
		case TitanClass.HEALER:
			className = "Healer";
			break;
		case TitanClass.RANGED:
			className = "Ranged";
			break;
		}
		switch (ptp.titanPart.titanCategory)
		{
		case TitanCategory.BASIC:
			categoryCode = "B";
			break;
		case TitanCategory.PRO:
			categoryCode = "P";
			break;
		case TitanCategory.ELITE:
			categoryCode = "E";
			break;
		}
		switch (ptp.titanPart.partModification)
		{
		case TitanPartModification.X:
			modificationCode = "X";
			break;
		case TitanPartModification.Y:
			modificationCode = "Y";
			break;
		case TitanPartModification.Z:
			modificationCode = "Z";
			break;
		}
		switch (ptp.titanPart.partType)
		{
		case TitanPartType.BODY:
			partName = "Body";
			break;
		case TitanPartType.LEGS:
			partName = "Legs";
			break;
		case TitanPartType.ARM:
			partName = "Arm";
			break;
		}
		// The side letter is appended for any part type, so a BODY part passed with LEFT becomes
		// BodyL; other arm values add nothing.
		switch (titanArm)
		{
		case TitanArm.LEFT:
			partName += "L";
			break;
		case TitanArm.RIGHT:
			partName += "R";
			break;
		}
		switch (ptp.titanPart.attackType)
		{
		case AttackType.RANGED:
			partName += "_Rg";
			break;
		case AttackType.MELEE:
			partName += "_Ml";
			break;
		}
		// Any enum value not listed leaves its piece as an empty string, for example
		// Pfb_Tank__ModY_ArmL_Ml when the category is unknown.
		string prefabName = string.Format("Pfb_{0}_{1}_Mod{2}_{3}", new object[]
		{
			className,
			categoryCode,
			modificationCode,
			partName
		});
		// Legs with a class outside the four listed, or a part type other than arm, legs or body,
		// reach no branch and nothing is assembled.
		if (ptp.titanPart.partType == TitanPartType.ARM && titanArm == TitanArm.LEFT)
		{
			this.Assemble_ArmL(prefabName, false);
		}
		else if (ptp.titanPart.partType == TitanPartType.ARM && titanArm == TitanArm.RIGHT)
		{
			this.Assemble_ArmR(prefabName, false);
		}
		else if (ptp.titanPart.partType == TitanPartType.LEGS && ptp.titanPart.titanClass == TitanClass.RANGED)
		{
			this.Assemble_Legs_Ranged(prefabName, false);
		}
		else if (ptp.titanPart.partType == TitanPartType.LEGS && (ptp.titanPart.titanClass == TitanClass.TANK || ptp.titanPart.titanClass == TitanClass.SUPPORT || ptp.titanPart.titanClass == TitanClass.HEALER))
		{
			this.Assemble_Legs(prefabName, false);
		}
		else if (ptp.titanPart.partType == TitanPartType.BODY)
		{
			this.Assemble_Torso(prefabName, false);
		}
	}

	/// <summary>
	/// Overload without a side: an arm always gets the R suffix and is built as the right arm, for
	/// example RANGED, ELITE, X, ARM, RANGED gives Pfb_Ranged_E_ModX_ArmR_Rg. The stored particle
	/// is left unchanged.
	/// </summary>
	public void SetPiece(TitanPart part)
	{
		string className = string.Empty;
		string categoryCode = string.Empty;
		string modificationCode = string.Empty;
		string partName = string.Empty;
		switch (part.titanClass)
		{
		case TitanClass.TANK:
			className = "Tank";
			break;
		case TitanClass.SUPPORT:
			className = "Support";
			break;
		case TitanClass.HEALER:
			className = "Healer";
			break;
		case TitanClass.RANGED:
			className = "Ranged";
			break;
		}
		switch (part.titanCategory)
		{
		case TitanCategory.BASIC:
			categoryCode = "B";
			break;
		case TitanCategory.PRO:
			categoryCode = "P";
			break;
		case TitanCategory.ELITE:
			categoryCode = "E";
			break;
		}
		switch (part.partModification)
		{
		case TitanPartModification.X:
			modificationCode = "X";
			break;
		case TitanPartModification.Y:
			modificationCode = "Y";
			break;
		case TitanPartModification.Z:
			modificationCode = "Z";
			break;
		}
		switch (part.partType)
		{
		case TitanPartType.BODY:
			partName = "Body";
			break;
		case TitanPartType.LEGS:
			partName = "Legs";
			break;
		case TitanPartType.ARM:
			partName = "Arm";
			partName += "R";
			break;
		}
		switch (part.attackType)
		{
		case AttackType.RANGED:
			partName += "_Rg";
			break;
		case AttackType.MELEE:
			partName += "_Ml";
			break;
		}
		string prefabName = string.Format("Pfb_{0}_{1}_Mod{2}_{3}", new object[]
		{
			className,
			categoryCode,
			modificationCode,
			partName
		});
		if (part.partType == TitanPartType.ARM)
		{
			this.Assemble_ArmR(prefabName, false);
		}
		else if (part.partType == TitanPartType.LEGS && part.titanClass == TitanClass.RANGED)
		{
			this.Assemble_Legs_Ranged(prefabName, false);
		}
		else if (part.partType == TitanPartType.LEGS && (part.titanClass == TitanClass.TANK || part.titanClass == TitanClass.SUPPORT || part.titanClass == TitanClass.HEALER))
		{
			this.Assemble_Legs(prefabName, false);
		}
		else if (part.partType == TitanPartType.BODY)
		{
			this.Assemble_Torso(prefabName, false);
		}
	}

	/// <summary>
	/// Phantom names use the enum's ToString, so a TANK mech asks for Pfb_TANK_ArmL, and
	/// Assemble_ArmL then adds the Pieces/ folder.
	/// </summary>
	private void AssemblePhantomArmL()
	{
		string pPrefab = string.Format("Pfb_{0}_ArmL", this.titanClass.ToString());
		this.Assemble_ArmL(pPrefab, true);
	}

	private void AssemblePhantomArmR()
	{
		string pPrefab = string.Format("Pfb_{0}_ArmR", this.titanClass.ToString());
		this.Assemble_ArmR(pPrefab, true);
	}

	private void AssemblePhantomTorso()
	{
		string pPrefab = string.Format("Pfb_{0}_Body", this.titanClass.ToString());
		this.Assemble_Torso(pPrefab, true);
	}

	/// <summary>
	/// Chooses the leg layout from the stored class, as the callback does.
	/// </summary>
	private void AssemblePhantomLegs()
	{
		string pPrefab = string.Format("Pfb_{0}_Legs", this.titanClass.ToString());
		if (this.titanClass == TitanClass.RANGED)
		{
			this.Assemble_Legs_Ranged(pPrefab, true);
		}
		else
		{
			this.Assemble_Legs(pPrefab, true);
		}
	}

	/// <summary>
	/// Clears a slot and refills it with the phantom piece; the titanClass argument only picks a
	/// branch, and both legs branches run the same steps.
	/// </summary>
	public void RemovePiece(TitanClass titanClass, TitanPartType titanPartType, TitanArm arm)
	{
		if (titanPartType == TitanPartType.ARM && arm == TitanArm.LEFT)
		{
			this.Disassemble_ArmL();
			this.AssemblePhantomArmL();
		}
		else if (titanPartType == TitanPartType.ARM && arm == TitanArm.RIGHT)
		{
			this.Disassemble_ArmR();
			this.AssemblePhantomArmR();
		}
		else if (titanPartType == TitanPartType.LEGS && titanClass == TitanClass.RANGED)
		{
			this.Disassemble_Legs();
			this.AssemblePhantomLegs();
		}
		else if (titanPartType == TitanPartType.LEGS)
		{
			this.Disassemble_Legs();
			this.AssemblePhantomLegs();
		}
		else if (titanPartType == TitanPartType.BODY)
		{
			this.Disassemble_Torso();
			this.AssemblePhantomTorso();
		}
	}

	/// <summary>
	/// Puts the shader and the two colours on every material of the chosen renderers, then starts a
	/// repeating colour tween on each of them.
	/// </summary>
	public void SetShaderBodyPart(Shader shader, TitanPartType partType, TitanArm arm, Color c1, Color colorForMaterial)
	{
		MeshRenderer[] array;
		if (partType == TitanPartType.BODY)
		{
			array = this.dummy_Torso.GetComponentsInChildren<MeshRenderer>();
		}
		else
		{
			// For arms and legs, all renderers under the mech are searched and then filtered by
			// the piece names from GetDummies.
			array = base.GetComponentsInChildren<MeshRenderer>();
		}
		List<string> dummies = this.GetDummies(partType, arm);
		foreach (MeshRenderer meshRenderer in array)
		{
			// A body part uses every renderer under the torso dummy without any name check.
			if (partType == TitanPartType.BODY || dummies.Contains(meshRenderer.gameObject.name.ToLower()))
			{
				for (int j = 0; j < meshRenderer.materials.Length; j++)
				{
					meshRenderer.materials[j].shader = shader;
					meshRenderer.materials[j].SetColor("_Color", c1);
					meshRenderer.materials[j].SetColor("_ColorForMaterial", colorForMaterial);
				}
				// The alpha is forced to 1 only after the materials are set, so the materials keep
				// the alpha passed in while the tween target is fully opaque.
				c1.a = 1f;
				Hashtable hashtable = new Hashtable();
				hashtable.Add("time", 2f);
				hashtable.Add("color", c1);
				// iTween moves the colour to c1 over 2 seconds and ping-pongs back, repeating
				// until the tween is stopped.
				hashtable.Add("looptype", iTween.LoopType.pingPong);
				iTween.ColorTo(meshRenderer.gameObject, hashtable);
			}
		}
	}

	/// <summary>
	/// Puts the same material into every material slot of every renderer under the mech, keeping
	/// each renderer's slot count.
	/// </summary>
	public void SetMaterial(Material mat)
	{
		foreach (MeshRenderer meshRenderer in base.GetComponentsInChildren<MeshRenderer>())
		{
			// The renderer's materials property hands back a copy of the array, so a new array is
			// built and assigned back in one step.
			Material[] array = new Material[meshRenderer.materials.Length];
			for (int j = 0; j < meshRenderer.materials.Length; j++)
			{
				array[j] = mat;
			}
			meshRenderer.materials = array;
		}
	}

	/// <summary>
	/// Same replacement as SetMaterial, but only on renderers chosen as in SetShaderBodyPart:
	/// everything under the torso for BODY, otherwise the renderers whose lowercase names are in
	/// GetDummies.
	/// </summary>
	public void SetMaterialBodyPart(Material mat, TitanPartType partType, TitanArm arm)
	{
		MeshRenderer[] array;
		if (partType == TitanPartType.BODY)
		{
			array = this.dummy_Torso.GetComponentsInChildren<MeshRenderer>();
		}
		else
		{
			array = base.GetComponentsInChildren<MeshRenderer>();
		}
		List<string> dummies = this.GetDummies(partType, arm);
		foreach (MeshRenderer meshRenderer in array)
		{
			if (partType == TitanPartType.BODY || dummies.Contains(meshRenderer.gameObject.name.ToLower()))
			{
				Material[] materials = new Material[meshRenderer.materials.Length];
				for (int j = 0; j < meshRenderer.materials.Length; j++)
				{
					materials[j] = mat;
				}
				meshRenderer.materials = materials;
			}
		}
	}

	/// <summary>
	/// Spawns the particle at one of five dummies, the torso and both shoulders and thighs.
	/// </summary>
	public void CreateRandomParticle(GameObject particle)
	{
		Transform[] array = new Transform[]
		{
			this.dummy_Torso,
			this.dummy_ShoulderL,
			this.dummy_ShoulderR,
			this.dummy_TightL,
			this.dummy_TightR
		};
		// Random.Range with integer bounds excludes the upper bound, so the index is 0 to 4.
		this.CreateParticle(array[UnityEngine.Random.Range(0, array.Length)], particle);
	}
}
