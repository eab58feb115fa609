using System.Collections.Generic;

namespace TorroVel
{
	/// <summary>
	/// The user's wallets for the currencies asked for.
	/// </summary>
	public class GetMultipleBalancesResponse : Response
	{
		public List<CommerceWallet> wallet { get; set; }
	}
}
