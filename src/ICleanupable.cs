/// <summary>
/// Something that releases what it holds through one Cleanup call.
/// </summary>
public interface ICleanupable
{
	void Cleanup();
}
