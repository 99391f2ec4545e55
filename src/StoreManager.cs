using UnityEngine;
using UnityEngine.Purchasing;

// Buys the offer shown beside it (an IOfferUI) through the platform store: the store's price goes to the offer, and so do the products once paid.
public class StoreManager : MonoBehaviour
{
	public GameObject loadingPanel;
	private string _productId;

	void OnDestroy()
	{
		loadingPanel = null;
	}

	public void Init(string id)
	{
		_productId = BundleVersionBindings.BundleIdentifier + "." + id;
		if (PopupStore.m_StoreController == null)
		{
			PopupManager.Instance.popupStore.GetComponent<PopupStore>().InitStore();
			return;
		}
		Product product = PopupStore.m_StoreController.products.WithID(_productId);
		GetComponent<IOfferUI>().SetPrice(product == null || product.metadata == null ? string.Empty : product.metadata.localizedPriceString);
	}

	public void ElementPressed()
	{
		PopupStore.currentOffer = GetComponent<IOfferUI>();
		PopupStore.Buy(_productId);
	}
}
