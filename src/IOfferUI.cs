// What the offer's store component reports back to the offer's screen: the store price and the paid products.
public interface IOfferUI
{
	void SetPrice(string p);
	void GiveProducts();
}
