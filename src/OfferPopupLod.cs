/// <summary>
/// Fills the popup's images through PopArray on awake and nulls the field on destroy.
/// </summary>
public class OfferPopupLod : BaseLod<OfferInStore>
{
	protected override void OnAwakeInternal()
	{
		base.component.images = PopArray(base.component.images);
	}

	protected override void OnDestroyInternal()
	{
		base.component.images = null;
	}
}
