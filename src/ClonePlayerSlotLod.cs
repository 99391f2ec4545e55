/// <summary>
/// Fills the slot's bgs through PopArray on awake and clears the reference on destroy.
/// </summary>
public class ClonePlayerSlotLod : BaseLod<ClonePlayerSlot>
{
	protected override void OnAwakeInternal()
	{
		base.component.bgs = PopArray(base.component.bgs);
	}

	protected override void OnDestroyInternal()
	{
		base.component.bgs = null;
	}
}
