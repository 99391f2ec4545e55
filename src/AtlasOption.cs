/// <summary>
/// A flags enum with one bit: DenyUseOnLods is 1.
/// </summary>
[System.Flags]
public enum AtlasOption
{
	DenyUseOnLods = 1
}
