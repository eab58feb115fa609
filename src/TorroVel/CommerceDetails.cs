using System;
using System.Collections.Generic;
using System.Linq;

namespace TorroVel
{
	/// <summary>
	/// The store catalogue with the offers running on its products.
	/// </summary>
	public class CommerceDetails : Response
	{
		public List<CommerceProduct> products { get; set; }
		public List<CommerceProductOffer> offers { get; set; }

		public bool HasOffers()
		{
			return offers != null && offers.Count > 0;
		}

		/// <summary>True when an offer has an end date.</summary>
		public bool HasTimeLimitedOffer()
		{
			return HasOffers() && offers.Any(offer => offer.endDate.HasValue);
		}

		/// <summary>The latest end date of the offers (local time), or null when none has one.</summary>
		public DateTime? GetFurthestOfferEndDate()
		{
			if (!HasTimeLimitedOffer())
			{
				return null;
			}
			return offers.Where(offer => offer.endDate.HasValue).Max(offer => offer.endDate.Value).ToLocalTime();
		}

		public bool HasOfferForProduct(CommerceProduct product)
		{
			return GetOfferForProduct(product) != null;
		}

		public CommerceProductOffer GetOfferForProduct(CommerceProduct product)
		{
			return HasOffers() ? offers.FirstOrDefault(offer => offer.productId == product.productId) : null;
		}
	}

	/// <summary>
	/// An offer on one product, under a campaign; endDate is null for an offer without a time limit.
	/// </summary>
	public class CommerceProductOffer
	{
		public long productId { get; set; }
		public string campaignKey { get; set; }
		public DateTime? endDate { get; set; }
	}

	[API("commerce/details", description = "Read the products and offers of the store.")]
	public class RequestCommerceDetails : Request<CommerceDetails>
	{
	}
}
