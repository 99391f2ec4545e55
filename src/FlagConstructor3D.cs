/*
 * Applies a flag to two skinned meshes by setting the same textures and colours on both materials:
 * pattern in _MainTex_1 with _Color_1, symbol in _MainTex_2 with _Color_2, and the base colour in
 * _Color.
 */
using UnityEngine;

public class FlagConstructor3D : MonoBehaviour
{
    public SkinnedMeshRenderer meshRenderer1;
    public SkinnedMeshRenderer meshRenderer2;

    private void OnDestroy()
    {
        // Clears the texture slots that Init filled before dropping the renderer references.
        meshRenderer1.material.SetTexture("_MainTex_1", null);
        meshRenderer2.material.SetTexture("_MainTex_1", null);
        meshRenderer1.material.SetTexture("_MainTex_2", null);
        meshRenderer2.material.SetTexture("_MainTex_2", null);

        meshRenderer1    = null;
        meshRenderer2    = null;
    }
    public void Init(FlagAlliance fa)
    {
        // Textures come from CachingLoader by pattern or symbol index; only the first bool differs
        // between the pattern and symbol calls.
        meshRenderer1.material.SetTexture("_MainTex_1", GenericSingleton<CachingLoader>.Instance.CreateFlagTextureFromSprite(fa.backPatern,    true, false));
        meshRenderer2.material.SetTexture("_MainTex_1", GenericSingleton<CachingLoader>.Instance.CreateFlagTextureFromSprite(fa.backPatern,    true, false));
        meshRenderer1.material.SetTexture("_MainTex_2", GenericSingleton<CachingLoader>.Instance.CreateFlagTextureFromSprite(fa.frontSymbol,   false, false));
        meshRenderer2.material.SetTexture("_MainTex_2", GenericSingleton<CachingLoader>.Instance.CreateFlagTextureFromSprite(fa.frontSymbol,   false, false));

        // Colour indices go straight into flagColors, so an index outside that array throws.
        meshRenderer1.material.SetColor("_Color",        SharedImagesManagerEx.Instance.flagColors[fa.color]);
        meshRenderer2.material.SetColor("_Color",        SharedImagesManagerEx.Instance.flagColors[fa.color]);
        meshRenderer1.material.SetColor("_Color_1",      SharedImagesManagerEx.Instance.flagColors[fa.backPaternColor]);
        meshRenderer2.material.SetColor("_Color_1",      SharedImagesManagerEx.Instance.flagColors[fa.backPaternColor]);
        meshRenderer1.material.SetColor("_Color_2",      SharedImagesManagerEx.Instance.flagColors[fa.frontSymbolColor]);
        meshRenderer2.material.SetColor("_Color_2",      SharedImagesManagerEx.Instance.flagColors[fa.frontSymbolColor]);
    }
}
