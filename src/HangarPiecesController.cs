/*
 * Fills four part buttons from a titan in the order body, left arm, right arm, legs, so buttons
 * needs at least four entries.
 */
using UnityEngine;

public class HangarPiecesController : MonoBehaviour 
{
	public HangarPieceButton[] buttons;	


	public void Init(Titan t)
	{
		buttons[0].Init(t.body, this);
		buttons[1].Init(t.arm_left, this);
		buttons[2].Init(t.arm_right, this);
		buttons[3].Init(t.legs, this);
	}
}
