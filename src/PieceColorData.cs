/// <summary>
/// A class without members; its instances hold no data of their own.
/// </summary>
public class PieceColorData
{
}
