/// <summary>
/// Fills imgs through PopArray on awake and nulls the reference on destroy.
/// </summary>
public class ForgeTypeSmallLod : BaseLod<ForgeTypeSmall>
{
	protected override void OnAwakeInternal()
	{
		base.component.imgs = PopArray(base.component.imgs);
	}

	protected override void OnDestroyInternal()
	{
		base.component.imgs = null;
	}
}
