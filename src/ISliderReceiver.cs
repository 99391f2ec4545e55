/// <summary>
/// Hears an inventory slider's piece press, drag end and current piece.
/// </summary>
public interface ISliderReceiver
{
	bool PiecePressed(InventoryPiece piece);
	bool EndPieceDrag(InventoryPiece piece);
	void CurrentPiece(InventoryPiece piece);
}
