/*
 * Defines the request for commerce/getMultipleBalances, which carries the currencies whose wallets
 * are wanted and is typed to GetMultipleBalancesResponse.
 */
using TorroVel;
using Newtonsoft.Json;
using System.Collections.Generic;
using UnityEngine;

namespace TorroVel
{
	[API("commerce/getMultipleBalances", description = "Get multiple wallets for the  logged in user.")]
	public class RequestGetMultipleBalances : Request<GetMultipleBalancesResponse>
	{
		public RequestGetMultipleBalances()
		{
		}

		/// <summary>
		/// JSON for this list goes through IntegerSingleOrArrayConverter, not the default list
		/// handling.
		/// </summary>
		[JsonConverter(typeof(IntegerSingleOrArrayConverter))]
		public List<int> currencies { get; set; }
	}
}
