/// <summary>
/// Exposes a read-only Data value of type T.
/// </summary>
public interface IDataHoldable<T>
{
	T Data { get; }
}
