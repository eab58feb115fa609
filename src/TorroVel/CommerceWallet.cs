/*
 * Holds one user's balance in a single currency, along with its application and an auto-refill
 * timestamp, and builds its cache key from the currency alone.
 */
namespace TorroVel
{
	public class CommerceWallet : CachedResponse
	{
		public CommerceWallet()
		{
		}

		public long userId { get; set; }
		public int applicationId { get; set; }
		public int currency { get; set; }
		public long amount { get; set; }
		public long autoRefillTimestamp { get; set; }

		public override object CacheIdentifier
		{
			get
			{
				// The key leaves out userId and applicationId, so two wallets with the same
				// currency give the same key; currency 3 gives "CommerceWallet_3".
				return "CommerceWallet_" + currency;
			}
		}

		public override string ToString()
		{
			return string.Format("[CommerceWallet: userId={0}, applicationId={1}, currency={2}, amount={3}, autoRefillTimestamp={4}, CacheIdentifier={5}]", userId, applicationId, currency, amount, autoRefillTimestamp, CacheIdentifier);
		}
	}
}
