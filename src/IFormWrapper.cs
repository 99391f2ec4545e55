/// <summary>
/// A form that takes named string fields one at a time.
/// </summary>
public interface IFormWrapper
{
	void AddField(string fieldName, string value);
}
