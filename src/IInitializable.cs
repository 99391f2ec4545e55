/// <summary>
/// GenericSingleton calls Init right after creating an instance that implements this.
/// </summary>
public interface IInitializable
{
	void Init();
}
