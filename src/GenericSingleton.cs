// One lazily made instance of T a type, for plain classes (not components).
public class GenericSingleton<T> where T : class, new()
{
	private static T _instance;

	public static T Instance
	{
		get
		{
			if (_instance == null)
			{
				CreateInstance();
			}
			return _instance;
		}
	}

	public static void CreateInstance()
	{
		if (_instance != null)
		{
			return;
		}
		_instance = new T();
		IInitializable initializable = _instance as IInitializable;
		if (initializable != null)
		{
			initializable.Init();
		}
	}

	public static void CleanupInstance()
	{
		_instance = null;
	}
}
