/*
 * Wraps a JSON object of stone counts keyed by stone type name. After DeleteStones drops it, every
 * count reads 0 and HasStonesInited is false.
 */
using SimpleJSONExt;

namespace DorsaLor.Info
{
	/// <summary>
	/// Информация о камнях игрока.
	/// </summary>
	public class PlayerStonesInfo
	{
		private JSONClass m_Stones;

		public PlayerStonesInfo(JSONClass stones)
		{
			m_Stones = stones;
		}

		public bool HasStonesInited()
		{
			if (m_Stones == null)
			{
				return false;
			}

			// Only StoneType values 0 to 3 are checked, and any one present key is enough.
			const int stones = 4;
			for (int i = 0; i < stones; i++)
			{
				var type = (StoneType) i;
				if (m_Stones.ContainsKey(StringBuffer.GetStringFromEnum(type)))
				{
					return true;
				}
			}

			return false;
		}

		public void DeleteStones()
		{
			m_Stones = null;
		}

		/// <summary>
		/// Количество камней определённого типа игрока.
		/// </summary>
		public int StonesCount(StoneType type)
		{
			if (m_Stones == null)
			{
				return 0;
			}

			return m_Stones[StringBuffer.GetStringFromEnum(type)].AsInt;
		}
	}
}
