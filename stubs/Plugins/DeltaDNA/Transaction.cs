// Stand-in for the DeltaDNA SDK: a purchase event
namespace DeltaDNA
{
	public class Transaction : GameEvent
	{
		/// <summary>
		/// Arguments here and in each setter are dropped; the SDK records them in the event.
		/// </summary>
		public Transaction(string name, string type, Product productsReceived, Product productsSpent) : base("transaction") { }
		public Transaction SetTransactionId(string transactionId) { return this; }
		public Transaction SetTransactorId(string transactorId) { return this; }
		public Transaction SetProductId(string productId) { return this; }
		public Transaction SetReceipt(string receipt) { return this; }
		public Transaction SetServer(string server) { return this; }
	}
}
