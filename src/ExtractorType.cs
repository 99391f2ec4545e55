/// <summary>
/// Kinds of extractor; TITANIUM is the only value defined.
/// </summary>
public enum ExtractorType
{
	TITANIUM
}
