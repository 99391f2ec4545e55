using UnityEngine;

public class PieceChestIcon : MonoBehaviour {

	/// <summary>
	/// The card.
	/// </summary>
	public CardPiece card;

}
