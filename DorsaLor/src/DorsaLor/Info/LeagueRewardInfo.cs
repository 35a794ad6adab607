using SimpleJSONExt;

namespace DorsaLor.Info
{
	/// <summary> Информация за награду лиги. </summary>
	public class LeagueRewardInfo
	{
		/// <summary> Сотояние. </summary>
		public enum RewardState
		{
			/// <summary> Нет награды. </summary>
			None = 0,

			/// <summary> Есть награда, которую не получили. </summary>
			Given,

			/// <summary> Награду получили. </summary>
			Taken
		}

		private RewardState mState;
		private int mPosition;

		public LeagueRewardInfo(JSONClass data)
		{
			if (data.ContainsKey("reward"))
			{
				JSONClass reward = (JSONClass) data["reward"];
				mState = reward.ContainsKey("state") ? EnumHelper.ParseEnum<RewardState>(reward["state"]) : RewardState.None;
				// A missing position reads as 0, the same as when no reward block exists.
				mPosition = reward["position"].AsInt;
			}
			else
			{
				mState = RewardState.None;
			}
		}

		public LeagueRewardInfo(RewardState state, int position)
		{
			mState = state;
			mPosition = position;
		}

		/// <summary> Входит ли игрок в топ-3. </summary>
		public bool IsTop()
		{
			// Position 0, which is left when no reward is read, also counts as top.
			return mPosition <= 3;
		}

		/// <summary> Место. </summary>
		public int GetPosition()
		{
			return mPosition;
		}

		/// <summary> Отметить награду полученной. </summary>
		public void ClaimReward()
		{
			mState = RewardState.Taken;
		}

		/// <summary> Есть ли награда. </summary>
		public bool HasReward()
		{
			// Only Given counts; None and Taken both mean nothing to claim.
			return mState == RewardState.Given;
		}

		public JSONClass Serialize()
		{
			JSONClass obj = new JSONClass();
			obj["state"] = mState.ToString();
			obj["position"].AsInt = mPosition;

			return obj;
		}
	}
}
