/*
 * Holds an alliance flag as five indices into the shared flag colour and symbol tables, and
 * converts it to and from an underscore-separated string.
 */
using UnityEngine;

public class FlagAlliance
{

    public int color;
    public int backPatern;
    public int backPaternColor;
    public int frontSymbol;
    public int frontSymbolColor;

    public FlagAlliance()
    {

    }
    /// <summary>
    /// Expects at least six parts and skips the first: "1_4_2_7_0_5" gives color 4, backPatern 2,
    /// frontSymbol 7, backPaternColor 0 and frontSymbolColor 5. Fewer parts throw
    /// IndexOutOfRangeException, and non-numeric parts throw FormatException.
    /// </summary>
    public FlagAlliance(string s)
    {
        string[] values  = s.Split(new char[1] { '_' });

        color            = int.Parse(values[1]);
        backPatern       = int.Parse(values[2]);
        frontSymbol      = int.Parse(values[3]);
        backPaternColor  = int.Parse(values[4]);
        frontSymbolColor = int.Parse(values[5]);
    }

    public bool IsSame(FlagAlliance fa)
    {
        if(color != fa.color)
        {
            return false;
        }

        if(backPatern != fa.backPatern)
        {
            return false;
        }

        if(backPaternColor != fa.backPaternColor)
        {
            return false;
        }

        if (frontSymbol != fa.frontSymbol)
        {
            return false;
        }

        if (frontSymbolColor != fa.frontSymbolColor)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Random.Range with int bounds excludes the maximum, so every index stays inside its table.
    /// </summary>
    public void Randomize()
    {
        color            = Random.Range(0, SharedImagesManagerEx.Instance.flagColors.Length);
        backPatern       = Random.Range(0, SharedImagesManagerEx.Instance.flagBackgroundSymbols.Length);
        frontSymbol      = Random.Range(0, SharedImagesManagerEx.Instance.flagSymbols.Length);
        backPaternColor  = Random.Range(0, SharedImagesManagerEx.Instance.flagColors.Length);
        frontSymbolColor = Random.Range(0, SharedImagesManagerEx.Instance.flagColors.Length);
    }
 
    public override string ToString()
    {
        // The leading part is always 1, which the string constructor ignores. The part order
        // matches that constructor, not the order the fields are declared in.
        string ret = string.Format("{0}_{1}_{2}_{3}_{4}_{5}", 1, color, backPatern, frontSymbol, backPaternColor, frontSymbolColor);
        return ret;
    }

    public FlagAlliance Clone()
    {
        FlagAlliance fa              = new FlagAlliance();
        fa.color                     = this.color;
        fa.backPatern                = this.backPatern;
        fa.backPaternColor           = this.backPaternColor;
        fa.frontSymbol               = this.frontSymbol;
        fa.frontSymbolColor          = this.frontSymbolColor;

        return fa;
    }

}
