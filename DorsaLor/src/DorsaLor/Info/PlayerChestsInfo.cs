/*
 * Exposes chest-related counters and chances as typed properties that read and write straight
 * through to a shared JSON object. LastChest, LastStones and LastDefaultStones live only in this
 * object and are never written to the JSON.
 */
using SimpleJSONExt;

namespace DorsaLor.Info
{
    public class PlayerChestsInfo
    {
        private readonly JSONClass m_Chests;
        /// <summary>
        /// Starts at -1, which stays until a chest is assigned.
        /// </summary>
        private int m_LastChest = -1;

        public PlayerChestsInfo(JSONClass chests)
        {
            m_Chests = chests;
        }

        public int Count
        {
            get { return m_Chests["count"].AsInt; }
            set { m_Chests["count"].AsInt = value; }
        }

        public float SkinDropChance
        {
            get { return m_Chests["sk_dr_chance"].AsFloat; }
            set { m_Chests["sk_dr_chance"].AsFloat = value; }
        }

        public float ScrollsSavedChanceCount(ScrollRarity type)
        {
            // The JSON key is the string StringBuffer builds from the rarity value, so each rarity
            // has its own entry.
            return m_Chests[StringBuffer.GetStringFromEnum(type)].AsFloat;
        }

        public void UpdateScrollsSavedChanceCount(ScrollRarity type, float value)
        {
            m_Chests[StringBuffer.GetStringFromEnum(type)].AsFloat = value;
        }

        public int LastChest
        {
            get
            {
                return m_LastChest;
            }

            set
            {
                m_LastChest = value;
            }
        }

        public int[] LastStones
        {
            get; set;
        }

        public int[] LastDefaultStones
        {
            get; set;
        }
    }
}
