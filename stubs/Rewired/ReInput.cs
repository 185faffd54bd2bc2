// Stand-in for Rewired's ReInput (namespace Rewired): the players, each reading the action state that typed commands set.
using System.Collections.Generic;

namespace Rewired
{
	public static class ReInput
	{
		public static readonly PlayerHelper players = new PlayerHelper();

		public sealed class PlayerHelper
		{
			readonly List<Player> list = new List<Player>();

			public Player GetPlayer(int playerId)
			{
				while (list.Count <= playerId)
					list.Add(new Player());
				return list[playerId];
			}
		}
	}
}
