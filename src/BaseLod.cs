using UnityEngine;

// Level-of-detail helper beside a component of type T: fills T's sprites on awake and lets them go on destroy.
public abstract class BaseLod<T> : MonoBehaviour where T : Component
{
	protected T component;

	protected void Awake()
	{
		component = GetComponent<T>();
		OnAwakeInternal();
	}

	protected void OnDestroy()
	{
		OnDestroyInternal();
		component = null;
	}

	protected abstract void OnAwakeInternal();

	protected abstract void OnDestroyInternal();

	// The sprites of the current detail level are the ones the component was given: no other level ships with the build.
	protected Sprite[] PopArray(Sprite[] sprites)
	{
		return sprites;
	}

	protected Sprite PopSprite(Sprite sprite)
	{
		return sprite;
	}
}
