using System;

// A reference to an asset by its Resources uri, with the object itself when it is already loaded.
[Serializable]
public class ObjectHolder<T> where T : class
{
	public string uri;
	public T obj;
}
