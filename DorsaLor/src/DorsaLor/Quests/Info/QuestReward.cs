/*
 * Parses reward JSON into a reward kind and an amount, and works out the amount granted to a given
 * player. Parse returns null for any entry that is disabled, lacks text or count, or names an
 * unknown kind. Entries with both coefficient and dependsOn become QuestRewardKoef, whose GetValue
 * scales with the main building's working level.
 */
using DorsaLor.Info;
using SimpleJSONExt;
using UnityEngine;

namespace DorsaLor.Quests.Info
{
    public class QuestReward
    {
        protected readonly RewardType m_RewardType;
        protected readonly int m_Count;
        public QuestReward( RewardType reward, int count )
        {
            m_RewardType = reward;
            m_Count = count;
        }

        public RewardType GetRewardType()
        {
            return m_RewardType;
        }

        public virtual int GetValue( PlayerInfo info )
        {
            return m_Count;
        }

        public static QuestReward Parse( JSONClass reward )
        {
            if( !reward.ContainsKey( "text" ) )
                return null;
            if( !reward.ContainsKey( "count" ) )
                return null;
            if( !reward.ContainsKey( "enable" ) || reward["enable"].AsInt != 1 )
                return null;

            var rewardType   = (string)reward["text"];
            if( rewardType == null )
                return null;

            var rewardEnum = RewardType.None;
            // The match is exact and case sensitive: "magic", "Crystals" and "chest" are the only
            // accepted spellings. Anything else leaves the kind as None and yields null.
            switch( rewardType )
            {
                case "magic":
                    rewardEnum = RewardType.Magic;
                break;
                
                case "Crystals":
                    rewardEnum = RewardType.Crystals;
                break;

                case "chest":
                    rewardEnum = RewardType.Chest;
                break;
            }

            if( rewardEnum == RewardType.None)
                return null;

            // Both keys are needed for the scaled variant; either one alone falls through to a
            // flat reward of count.
            if( reward.ContainsKey( "coefficient" ) && reward.ContainsKey( "dependsOn" ) )
            {
                var dependsFromString = (string)reward["dependsOn"];
                var dependsFrom = dependsFromString.ParseEnum<DependsOn>( );
                return new QuestRewardKoef( rewardEnum, reward["count"].AsInt, dependsFrom, reward["coefficient"].AsFloat );
            }
      
            return new QuestReward( rewardEnum, reward["count"].AsInt );
        }
    }

    public class QuestRewardKoef : QuestReward
    {
        private readonly float m_Koef;
        private readonly DependsOn m_Dep;

        public QuestRewardKoef( RewardType reward, int count, DependsOn dep, float koef) : base( reward, count )
        {
            m_Koef = koef;
            m_Dep  = dep;
        }

        public DependsOn GetDep()
        {
            return m_Dep;
        }

        /// <summary>
        /// With no player, the flat count is returned. For MainBuilding, the result is count plus
        /// koef times the working level, truncated by the int cast: count 10, koef 1.5 and level 3
        /// give 14.5, which is returned as 14. Any other dependency, or a missing building manager
        /// or main house, returns 0.
        /// </summary>
        public override int GetValue( PlayerInfo playerInfo )
        {
            if( playerInfo == null)
                return m_Count;

            switch( m_Dep )
            {
                case DependsOn.MainBuilding:
                    if( playerInfo.BuildingManager != null && playerInfo.BuildingManager.m_MainHouse != null )
                        return (int)( m_Count + m_Koef * playerInfo.BuildingManager.m_MainHouse.GetWorkingLevel() );
                    break;
            }

            return 0;
        }

        public float GetKoef()
        {
            return m_Koef;
        }
    }
}
