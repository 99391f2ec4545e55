/// <summary>
/// A tagged test that IsTitanValid can use to accept or reject a titan's collection data.
/// </summary>
public interface IHangarTitansFilter
{
	string Tag { get; }
	bool IsValid(TitanCollectionData collectionData);
}
