// Stand-in for the DeltaDNA SDK: the goods of a transaction
namespace DeltaDNA
{
	public class Product
	{
		public Product AddVirtualCurrency(string name, string type, int amount) { return this; }
		public Product SetRealCurrency(string type, int amount) { return this; }
	}
}
