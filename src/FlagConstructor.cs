/*
 * Paints a 2D flag: the background image takes the base colour, and the two symbol images take
 * their sprites and colours from SharedImagesManagerEx.
 */
using UnityEngine;
using UnityEngine.UI;

public class FlagConstructor : MonoBehaviour
{
    public Image    color;
    public Image    backSymbol;
    public Image    frontSymbol;

    private void OnDestroy()
    {
        CleanUpUtils.CleanUp(ref color);
        CleanUpUtils.CleanUp(ref backSymbol);
        CleanUpUtils.CleanUp(ref frontSymbol);
    }

    public void Init(FlagAlliance fa)
    {
        // When all three colour indices are 0, the fixed indices 12, 3 and 8 are used instead.
        // They are written into the passed object, so the caller's flag changes too.
        if (fa.color==0 && fa.backPaternColor==0 && fa.frontSymbolColor==0)
        {
            fa.color = 12;
            fa.backPaternColor = 3;
            fa.frontSymbolColor = 8;
        }

        color.color       = SharedImagesManagerEx.Instance.flagColors[fa.color];
        backSymbol.sprite = SharedImagesManagerEx.Instance.GetFlagBackgroundSymbol(fa.backPatern);
        frontSymbol.sprite= SharedImagesManagerEx.Instance.GetFlagSymbol(fa.frontSymbol);

        backSymbol.color  = SharedImagesManagerEx.Instance.flagColors[fa.backPaternColor];
        frontSymbol.color = SharedImagesManagerEx.Instance.flagColors[fa.frontSymbolColor];
    }
}
