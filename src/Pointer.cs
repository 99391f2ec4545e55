using System;

// Reads and writes a value through the getter and setter it was made with.
public class Pointer<T>
{
	private readonly Func<T> _getter;
	private readonly Action<T> _setter;

	public Pointer(Func<T> getter, Action<T> setter)
	{
		_getter = getter;
		_setter = setter;
	}

	public T Value
	{
		get { return _getter(); }
		set { _setter(value); }
	}
}
