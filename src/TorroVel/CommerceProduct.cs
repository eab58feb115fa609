using System.Collections.Generic;

namespace TorroVel
{
	/// <summary>
	/// A product of the store catalogue: what it puts in the wallet and what it costs.
	/// </summary>
	public class CommerceProduct
	{
		public long productId { get; set; }
		public string name { get; set; }
		/// <summary>The product's id in the app store.</summary>
		public string foreignId { get; set; }
		public CommercePrice walletAmount { get; set; }
		public List<CommercePrice> prices { get; set; }
		/// <summary>The store's display settings for the product, as JSON.</summary>
		public string config { get; set; }
	}

	/// <summary>
	/// An amount of one currency.
	/// </summary>
	public class CommercePrice
	{
		public int currency { get; set; }
		public long amount { get; set; }
	}

	/// <summary>
	/// Currency ids.
	/// </summary>
	public static class CommerceCurrency
	{
		public const int HNT = 7;
	}
}
