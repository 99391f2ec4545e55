/*
 * Init keeps two callbacks and refreshes the top bar. While the static controller is unset, it
 * shows the loading panel and registers the store products with Unity IAP, whose OnInitialized
 * stores the controller and fills the slots. ProcessPurchase strips the bundle prefix from the
 * bought product id. For a matching package it adds credits and passes true to the first callback;
 * otherwise it gives the current offer's products. OnPurchaseFailed passes false.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;

// The credits store popup, and the game's one listener of the platform store: packages give credits, any other product goes to the offer being bought.
public class PopupStore : MonoBehaviour, IStoreListener
{
	/// <summary>
	/// Static, so one initialisation serves every later popup and the static Buy, which
	/// dereferences it and so needs it set first.
	/// </summary>
	public static IStoreController m_StoreController;
	/// <summary>
	/// ProcessPurchase gives this offer's products for any product that is not a credits package;
	/// ElementPressed sets it to null before buying.
	/// </summary>
	public static IOfferUI currentOffer;
	public TopBarController topBar;
	public GameObject loadingPanel;
	public StoreElement[] elements;
	private Action<bool> _callback;
	private Action _callbackOnClose;

	void OnDestroy()
	{
		topBar = null;
		loadingPanel = null;
		elements = null;
		_callback = null;
		_callbackOnClose = null;
	}

	public void Init(Action<bool> callback, Action callbackOnClose)
	{
		_callback = callback;
		_callbackOnClose = callbackOnClose;
		topBar.UpdateTopBar();
		if (m_StoreController == null)
		{
			loadingPanel.SetActive(true);
			InitStore();
		}
		else
		{
			ShowElements();
		}
	}

	public void InitStore()
	{
		string bundle = BundleVersionBindings.BundleIdentifier.ToLower();
		ConfigurationBuilder builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
		foreach (SimpleJSON.JSONClass store in GameDataManager.Instance.storeGeneralData.Values)
		{
			// With bundle identifier A.B and an entry valued p1 under the key a.b, the product id
			// is A.B.p1; every product is a consumable.
			builder.AddProduct(BundleVersionBindings.BundleIdentifier + "." + store[bundle].Value, ProductType.Consumable);
		}
		UnityPurchasing.Initialize(this, builder);
	}

	private void ShowElements()
	{
		loadingPanel.SetActive(false);
		List<StoreElementData> packages = new List<StoreElementData>(GameDataManager.Instance.OldStorePackageBuilder(BundleVersionBindings.BundleIdentifier.ToLower()).Values);
		packages.Sort(StoreElementData.Compare);
		for (int i = 0; i < elements.Length; i++)
		{
			// Slots past the number of packages are hidden, and packages past the number of slots
			// are not shown.
			elements[i].gameObject.SetActive(i < packages.Count);
			if (i < packages.Count)
				elements[i].Init(packages[i].id, this);
		}
	}

	public void ElementPressed(string id)
	{
		currentOffer = null;
		Buy(BundleVersionBindings.BundleIdentifier + "." + id);
	}

	public static void Buy(string productId)
	{
		Product product = m_StoreController.products.WithID(productId);
		AnalyticsManager.Instance.StartPurchase(product);
		Handheld.StartActivityIndicator();
		m_StoreController.InitiatePurchase(product);
	}

	public void Close()
	{
		PopupManager.Instance.ClosePopup(GetComponent<RectTransform>(), true, false, true);
		if (_callbackOnClose != null)
			_callbackOnClose();
	}

	public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
	{
		m_StoreController = controller;
		// The popup may have been closed while the store started, so slots are filled only if it
		// is still shown.
		if (gameObject.activeInHierarchy)
			ShowElements();
	}

	public void OnInitializeFailed(InitializationFailureReason error)
	{
		ConnectionManager.Instance.SendPurchaseError(error.ToString());
	}

	public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
	{
		Handheld.StopActivityIndicator();
		// Removes the bundle identifier and its dot: A.B.p1 gives p1, the key looked up in the
		// same package dictionary ShowElements lists.
		string id = e.purchasedProduct.definition.id.Substring(BundleVersionBindings.BundleIdentifier.Length + 1);
		ObmelorDictionary<string, StoreElementData> packages = GameDataManager.Instance.OldStorePackageBuilder(BundleVersionBindings.BundleIdentifier.ToLower());
		if (packages.ContainsKey(id))
		{
			PlayerManager.Instance.player.AddResources(0, 0, packages[id].amount, false, "store_purchase", "store", false);
			PlayerManager.Instance.player.SaveData();
			AnalyticsManager.Instance.Purchase(e.purchasedProduct, packages[id].amount);
			MegaManager.Instance.UpdateTopBar();
			topBar.UpdateTopBar();
			if (_callback != null)
				_callback(true);
		}
		else if (currentOffer != null)
		{
			currentOffer.GiveProducts();
		}
		// Complete is returned whether or not a package or offer matched, so the store treats
		// every processed purchase as finished.
		return PurchaseProcessingResult.Complete;
	}

	public void OnPurchaseFailed(Product product, PurchaseFailureReason reason)
	{
		Handheld.StopActivityIndicator();
		AnalyticsManager.Instance.PurchaseFailed(product, reason);
		if (_callback != null)
			_callback(false);
	}
}
