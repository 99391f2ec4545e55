// Stand-in for the LeanTween plug-in: ease types
public enum LeanTweenType
{
	linear, easeInCirc, easeInCubic, easeInExpo, easeInOutCubic, easeInOutExpo, easeInOutQuad, easeOutBack, easeOutBounce, easeOutCirc, easeOutCubic, easeOutElastic
}
