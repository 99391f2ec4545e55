/*
 * Tags a component with its mech part kind; Start's assembly step is empty.
 */
using UnityEngine;

public class Mech_Piece : MonoBehaviour
{
	public enum eMechPiece
	{
		torso,arm_R,arm_L,legs
	}
	public eMechPiece type;

	void Start () 
	{
		Assemble_Mech();
	}
	
	void Update () 
	{
	
	}

	void Assemble_Mech()
	{
		
	}
}
