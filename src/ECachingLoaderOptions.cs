// What the caller manually destroys is an instance of its own, so ManualDestroy carries Instantiate.
[System.Flags]
public enum ECachingLoaderOptions
{
	None = 0,
	Instantiate = 1,
	ManualDestroy = 2 | Instantiate,
	AllowLoadFromCache = 4,
	IsCustom = 8 | ComplexKey,
	PrefabsPreCache = 16,
	AccessLog = 32,
	CollectLogs = AccessLog,
	ComplexKey = 64,
	NoResourcesCleanUp = 128
}
