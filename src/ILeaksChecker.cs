/// <summary>
/// Registers an object, with an optional name, for a leak check.
/// </summary>
public interface ILeaksChecker
{
	void AddObject(object obj, string name = "");
}
