/// <summary>
/// Accepts an entry only when the player owns a titan under its id string. That titan must also
/// have all pieces or any piece, or its id must be in modifiedCollections.
/// </summary>
public class MyTabFilter : IHangarTitansFilter
{
	private const string InnerTag = "MyTab";

	public string Tag
	{
		get
		{
			return InnerTag;
		}
	}

	public bool IsValid(TitanCollectionData collectionData)
	{
		Titan rt;

		return PlayerManager.Instance.player.titans.TryGetValue(collectionData.id.ToString(), out rt)
			&& 
		(
			rt.HasAllPieces()
			||
			PlayerManager.Instance.player.modifiedCollections.Contains(collectionData.id)
			||
			rt.HasAnyPiece()
		);
	}
}
