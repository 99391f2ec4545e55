/*
 * Fills one store row from the package table and the Unity IAP product, and passes presses on to
 * PopupStore. StoreElementData holds one package parsed from JSON under its numeric id and can
 * sort packages by order.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Purchasing;
using SimpleJSON;

public class StoreElement : MonoBehaviour
{
    public string id;
    public Text lblPrice;
    public GameObject rootDiscount;
    public Text lblDiscount;
    public Text lblAmount;
    public Text lblName;
    public GameObject rootFree;
    public Text lblFree;

    PopupStore controller;
    StoreElementData sd;

    public StoreElement()
    {
    }
    /// <summary>
    /// Finds the package whose numeric id equals aId and keeps its string key as this.id. That key
    /// builds both the product id and the localization key.
    /// </summary>
    public void Init(int aId, PopupStore aController)
    {
        string bundleId = BundleVersionBindings.BundleIdentifier.ToLower();
        ObmelorDictionary<string, StoreElementData> storePackages = GameDataManager.Instance.OldStorePackageBuilder(bundleId);
        foreach(KeyValuePair<string,StoreElementData> pc in storePackages)
        {
            if(pc.Value.id == aId)
            {
                this.id = pc.Key;
                break;
            }
        }

        this.controller = aController;
        // The product id is the bundle identifier, in its original case, followed by "." and the
        // package key.
        Product lProduct = PopupStore.m_StoreController.products.WithID( BundleVersionBindings.BundleIdentifier + "." + this.id );

        sd = storePackages[this.id];

        // The stored amount already includes the bonus. For amount 120 and discount 20, the
        // divisor is 1.2, so 100 is shown as the base and 20 as free.
        float order = 1.0f + sd.discount / 100.0f;
        float groosAmount = sd.amount / order;
        int amount = Mathf.RoundToInt(groosAmount);
        int addFree = sd.amount - amount;
        this.lblAmount.text = amount.ToString();
        this.lblDiscount.text = sd.discount + "% " + LocalizationManager.Instance.GetText("tid_off");
        // Shows no price until the product and its metadata are available.
        this.lblPrice.text = lProduct == null || lProduct.metadata == null ? string.Empty : lProduct.metadata.localizedPriceString;
        this.rootDiscount.SetActive(sd.discount > 0);
        rootFree.SetActive(sd.discount > 0);
        lblFree.text = addFree.ToString();
        this.lblName.text = LocalizationManager.Instance.GetText("tid_store_title_" + id);
    }

    public void Pressed()
    {
        this.controller.ElementPressed(this.id);
    }

}
public class StoreElementData
{
    public int id;
    public int amount;
    public int discount;
    public int order;

    /// <summary>
    /// The key must be numeric text, since int.Parse throws otherwise.
    /// </summary>
    public StoreElementData(string aId, JSONClass obj)
    {
        id = int.Parse( aId );
        amount = obj["c"].AsInt;
        discount = obj["discount"].AsInt;
        order = obj["order"].AsInt;
    }

    /// <summary>
    /// Orders packages by ascending order value, in the shape List.Sort accepts as a comparison.
    /// </summary>
    public static int Compare(StoreElementData a, StoreElementData b)
    {
        return a.order.CompareTo(b.order);
    }
}
