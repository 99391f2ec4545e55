/// <summary>
/// Fills the button's bgs and imgs through PopArray on awake, then nulls both on destroy.
/// </summary>
public class ForgeTypeButtonLod : BaseLod<ForgeTypeButton>
{
	protected override void OnAwakeInternal()
	{
		base.component.bgs = PopArray(base.component.bgs);
		base.component.imgs = PopArray(base.component.imgs);
	}

	protected override void OnDestroyInternal()
	{
		base.component.bgs = null;
		base.component.imgs = null;
	}
}
