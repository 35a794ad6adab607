/*
 * Records a floor item the bot should leave alone, together with the reason and the seconds
 * timestamp of when it was marked. IsExpired turns the reason into a lifetime of five or eight
 * seconds, or no expiry at all for Forever.
 */
namespace DorsaLor.Mobs.Welrora.Sensor
{
	public class UntouchableItem
	{
		private const int EXPIRE_TIME_TEAMMATE_TAKING = 8;
		private const int EXPIRE_TIME_TEAMMATE_LOWER_STACKS = 5;
		private const int EXPIRE_TIME_STUCK = 8;
	
		public enum UntouchabilityType
		{
			Forever,
			TeammateTaking,
			TeammateWithLowerStacks,
			Stuck,
			
		}

		public UntouchableItem(ItemOnTheFloor item, UntouchabilityType type, long time)
		{
			ItemUntouchabilityType = type;
			Item = item;
			Time = time;
		}

		public ItemOnTheFloor Item { get; private set; }
		public UntouchabilityType ItemUntouchabilityType { get; private set; }
		public long Time { get; private set; }

		/// <summary>
		/// Compares elapsed seconds against the reason's limit, inclusively. Example: an item
		/// marked at 100 for lower teammate stacks is still blocked at 104 and expired at 105;
		/// unlisted reasons never expire.
		/// </summary>
		public bool IsExpired(long time)
		{
			switch (ItemUntouchabilityType)
			{
				case UntouchabilityType.Forever:
					return false;
				case UntouchabilityType.TeammateTaking:
					return time - Time >= EXPIRE_TIME_TEAMMATE_TAKING;
				case UntouchabilityType.TeammateWithLowerStacks:
					return time - Time >= EXPIRE_TIME_TEAMMATE_LOWER_STACKS;
				case UntouchabilityType.Stuck:
					return time - Time >= EXPIRE_TIME_STUCK;
			}
			return false;
		}
	}
}
