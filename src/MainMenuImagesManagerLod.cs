/// <summary>
/// Fills the level-two building and flag arrays through PopArray on awake, and nulls both on
/// destroy.
/// </summary>
public class MainMenuImagesManagerLod : BaseLod<MainMenuImagesManager>
{
	protected override void OnAwakeInternal()
	{
		base.component.buildingsLevel2 = PopArray(base.component.buildingsLevel2);
		base.component.flags = PopArray(base.component.flags);
	}

	protected override void OnDestroyInternal()
	{
		base.component.buildingsLevel2 = null;
		base.component.flags = null;
	}
}
