/*
 * Extends Image with a sizing method that, for atlas sprites or the chosen non-native options,
 * writes the RectTransform size itself, and otherwise falls back to Image.SetNativeSize.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public static class UIHelper
{
    public const float DefaultImageSize = 1024;
    private const string AtlasNameStart = "Atlas_";
    
	public static void SetNativeSizeEx (this Image image, EUIHelperImageSize options = EUIHelperImageSize.NativeSize, float width = 0f, float height = 0f)
	{
		var sp = image.sprite;
        var spr = sp ?? null;
        bool IsAtlas = spr != null && spr.texture != null && spr.texture.name.StartsWith(AtlasNameStart);
        // The options placed before NativeSize in the enum select custom sizing, and a texture
        // named with the atlas prefix forces the LOD path whatever the options are; a null sprite
        // always ends in SetNativeSize.
        if (options < EUIHelperImageSize.NativeSize || IsAtlas)
        {
		    spr = image.sprite;
			if (spr != null)
			{
			    Rect r = spr.rect;
                if (options == EUIHelperImageSize.AdjustAccordingToLod || IsAtlas)
                {
                    // Example: a 200x100 sprite with a multiplier of 0.5 gives 100x50; with a
                    // current sizeDelta of 300x150, x is greater, so the scale factor is 3 and the
                    // result is 300x150, keeping the aspect ratio and fitting the larger side.
                    var k = AtlasConfig.GetLodImageMultiplier();
                    width = r.width * k;
                    height = r.height * k;

                    var parent = image.GetComponent<RectTransform>().sizeDelta;
                    if (parent.x > parent.y)
                    {
                        k = parent.x / width;
                        width = parent.x;
                        height *= k;
                    }
                    else
                    {
                        k = parent.y / height;
                        height = parent.y;
                        width *= k;
                    }
                }
                else if (options == EUIHelperImageSize.HeightProportional)
                {
                    // The caller's height is kept and width follows the sprite's aspect ratio, for
                    // example height 50 on a 200x100 sprite gives width 100.
                    var multiplier = height / r.height;
                    width = multiplier * r.width;
                }
                else if (options == EUIHelperImageSize.WidthProportional)
                {
                    var multiplier = width / r.width;
                    height = multiplier * r.height;   
                } 

                image.GetComponent<RectTransform>().sizeDelta = new Vector2(width, height);
                return;
            }
		}

		image.SetNativeSize();
	}
}
