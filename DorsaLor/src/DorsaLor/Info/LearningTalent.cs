/*
 * Tracks one talent being learned for a character, with its state, finish time and talent id. The
 * id is also kept as text for string lookups. Instances are built either from saved JSON or as a
 * new learning entry. `Serialize` writes back the same four keys the JSON constructor reads, so
 * saving and loading round-trip. `Learnt` and `Viewed` move the state to finished and then viewed.
 */
using SimpleJSONExt;
using DorsaLor.Guild;
using UnityEngine;

namespace DorsaLor.Info
{
	public class LearningTalent
	{
		private LearningTalentState m_State;
		private long m_FinishTime;
		private int m_TalentId;
		private string m_TalentIdStr;
		private string m_CharId;

		public LearningTalent (JSONClass data)
		{
			m_State = EnumHelper.ParseEnum<LearningTalentState> ((string)data ["state"]);
			m_FinishTime = data ["time"].AsLong;
			m_TalentId = data["talent"].AsInt;
			m_TalentIdStr = m_TalentId.ToString ();
			m_CharId = (string)data ["charId"];
		}

		public LearningTalent (int talentId, string charId, long time)
		{
			m_State = LearningTalentState.Learning;
			m_FinishTime = time;
			m_TalentId = talentId;
			m_TalentIdStr = m_TalentId.ToString();
			m_CharId = charId;
		}

		public LearningTalentState GetState ()
		{
			return m_State;
		}

		public bool IsLearning ()
		{
			return m_State == LearningTalentState.Learning;
		}

		public long GetFinishTime ()
		{
			return m_FinishTime;
		}

		public string GetTalentIdStr ()
		{
			return m_TalentIdStr;
		}

		public int GetTalentId ()
		{
			return m_TalentId;
		}

		public string GetCharId ()
		{
			return m_CharId;
		}

		public void Learnt()
		{
			m_State = LearningTalentState.Finished;
		}

		public void Viewed()
		{
			m_State = LearningTalentState.Viewed;
		}

		public JSONClass Serialize ()
		{
			JSONClass data = new JSONClass ();

			// The state is stored by enum name, matching the `ParseEnum` call in the JSON
			// constructor.
			data ["state"] = m_State.ToString();
			data ["time"].AsLong = m_FinishTime;
			data ["talent"].AsInt = m_TalentId;
			data ["charId"] = m_CharId;

			return data;
		}
	}
}
