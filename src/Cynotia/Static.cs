using System.Collections.Generic;

namespace Cynotia
{
	/// <summary>
	/// Cross-scene values. ships_inShop, when set, replaces the workshop's inspector ship list.
	/// </summary>
	public static class Static
	{
		public static List<SpaceShip> ships_inShop;
	}
}
