/*
 * Parses market shops and their packs from JSON. Each MarketElementData collects prices under the
 * "b", "c", "t" and "u" keys and any key with one of those prefixes and an underscore, plus keys
 * starting with "showroom_". MarketShop maps packs by their numeric key, and GetCurrentShowRoom
 * rotates through showrooms on a fixed schedule of days.
 */
using UnityEngine;

using System;
using SimpleJSON;

public class MarketElementData
{
    public MarketShopType marketShopType;
    public MarketElementType elementType;
    public string packId;
    public int order;
    public ObmelorDictionary<string, int> costs;
    public ObmelorDictionary<string, string> showRooms;

    public MarketElementData(MarketShopType aMarketShopType, string aPackId, JSONClass obj)
    {
        packId = aPackId;
        elementType = MarketShop.GetMarketElementTypeByName(obj["type"].Value);
        marketShopType = aMarketShopType;

        // The four base cost keys are always stored; SimpleJSON reads a missing key as 0.
        this.costs = new ObmelorDictionary<string, int>();
        this.costs["b"] = obj["b"].AsInt;
        this.costs["c"] = obj["c"].AsInt;
        this.costs["t"] = obj["t"].AsInt;
        this.costs["u"] = obj["u"].AsInt;
        this.order = obj["order"].AsInt;
        this.showRooms = new ObmelorDictionary<string, string>();
        foreach (var field in obj)
        {
            // Prefixed keys add extra cost entries next to the base ones; "b" alone does not match
            // "b_".
            if (field.Key.StartsWith("b_") ||
                field.Key.StartsWith("c_") || 
                field.Key.StartsWith("t_") || 
                field.Key.StartsWith("u_")) {
                this.costs[field.Key] = field.Value.AsInt;
            } else if (field.Key.StartsWith("showroom_")) {
                this.showRooms[field.Key] = field.Value.Value;
            }
        }
    }
}

public class MarketShop
{
    public MarketShopType shopType;
    public ObmelorDictionary<int, MarketElementData> data;
    public int time;
    public int mainBase;
    public int numShowrooms;

    public MarketShop(MarketShopType aShopType, JSONClass shopData, JSONClass elementsData)
    {
        this.time = shopData["time"].AsInt;
        // mainBase is always set to 1, whatever the JSON holds.
        this.mainBase = 1;
        this.numShowrooms = shopData["showrooms_max"].AsInt;
        this.shopType = aShopType;
        this.data = new ObmelorDictionary<int, MarketElementData>();
        foreach (var element in elementsData)
        {
            // The pack key must parse as an int for the dictionary; packId keeps its original
            // string.
            this.data[int.Parse(element.Key)] = new MarketElementData(aShopType, element.Key, element.Value.AsObject);
        }
    }

	public static MarketShopType GetMarketShopTypeByName(string shop)
	{
		// Every name maps to ROOKIE.
		return MarketShopType.ROOKIE;
	}

    public static MarketElementType GetMarketElementTypeByName(string pack)
    {
        switch(pack){
        case "artifacts":
            return MarketElementType.ARTIFACTS;
        case "pieces":
            return MarketElementType.PIECES;
        case "pilot_cards":
            return MarketElementType.PILOTS;
        case "resources":
            return MarketElementType.RESOURCES;
        }
        // Unknown names are logged and treated as RESOURCES.
        Debug.LogError("Not found " + pack);
        return MarketElementType.RESOURCES;
    }

	public static int GetCurrentShowRoom(MarketShopType shopType)
	{
		MarketShop marketShop = GameDataManager.Instance.marketData[shopType];
		// Integer division picks the period: time 2 days, 3 showrooms and timestamp 864000 give
		// 864000 / 172800 = 5, 5 % 3 = 2, so showroom 3; results run from 1 to numShowrooms.
		int currentShowroom = Mathf.FloorToInt((Utils.GetTimestamp() / (86400 * marketShop.time))) % marketShop.numShowrooms + 1;

		return currentShowroom;
	}
}
