namespace TorroVel
{
	/// <summary>
	/// Buys a product: with an app-store receipt (currency = the in-app currency id, price in cents of
	/// purchaseCurrency) or with wallet currency (numberOfProducts times); the server credits the wallet.
	/// </summary>
	[API("commerce/purchase", description = "Verify a receipt or pay with a wallet, and credit the product.")]
	public class RequestPurchase : Request<User>
	{
		public CommerceProduct product { get; set; }
		public string receipt { get; set; }
		public string receiptTransactionId { get; set; }
		public string purchaseCurrency { get; set; }
		public int purchasePrice { get; set; }
		public string currency { get; set; }
		public int level { get; set; }
		public string campaignKey { get; set; }
		public int numberOfProducts { get; set; }
	}
}
