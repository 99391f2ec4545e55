/*
 * Unity component holding a single MarketShopType value for other code to read.
 */
using UnityEngine;

public class ToggleShopData : MonoBehaviour {
	public MarketShopType shopType;
	
	
}
