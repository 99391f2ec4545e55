// The custom sizes stand before NativeSize: UIHelper tests options < NativeSize.
public enum EUIHelperImageSize
{
	AdjustAccordingToLod,
	HeightProportional,
	WidthProportional,
	NativeSize
}
