using System.Collections.Generic;

namespace TorroVel
{
	/// <summary>
	/// A player account as the server knows it.
	/// </summary>
	public class User : Response
	{
		public long userId { get; set; }
	}

	/// <summary>
	/// The signed-in player: account, session token, device and what the server holds for them.
	/// </summary>
	public class SessionUser : User
	{
		public string session { get; set; }
		public string deviceId { get; set; }
		public List<Item> inventory { get; set; }
		public bool payer { get; set; }
		/// <summary>Ids of the maker's games the player has played.</summary>
		public List<int> applications { get; set; }
	}

	/// <summary>
	/// A product the player owns.
	/// </summary>
	public class Item
	{
		public string name { get; set; }
	}
}
