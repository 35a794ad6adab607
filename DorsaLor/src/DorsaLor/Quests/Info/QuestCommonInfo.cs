/*
 * Holds the parsed description of one quest and the checks run against a player before the quest
 * applies. The constructor reads a quest JSON object whose "params" object must exist, filling
 * parents, tasks, rewards and dependencies, and it drops any entry whose parser returns null.
 * Links to other quests are set afterwards by the caller through SetParentsQuestsInfo and
 * AddChildQuest, so ParentQuestInfo stays null until then. CheckDeps combines the quest's own
 * building level conditions with each task's own check.
 */
using System;
using System.Collections.Generic;
using JetBrains.Annotations;
using DorsaLor.Info;
using DorsaLor.Quests.Tasks;
using SimpleJSONExt;
using UnityEngine;

namespace DorsaLor.Quests.Info
{
    public class QuestCommonInfo
    {
        [UsedImplicitly]
        public bool m_AutoClaim;
        public PrefabPlanetCharacters m_PlanetCharacter;

        /// <summary>
        /// Sentinel meaning no excluded quest, so an "exclude" value of -1 cannot be told apart
        /// from having none.
        /// </summary>
        private static int EXL_QUEST = -1;

        private int m_ExcludeQuest = EXL_QUEST;
        /// <summary>
        /// Quests are visible unless params sets visible to something other than 1.
        /// </summary>
        public bool m_Visible = true;

        public QuestCommonInfo( int id, JSONClass json )
        {
            this.Tasks = new List<BaseTaskInfo>();

            this.QuestId = id;

            var questParams = json["params"].AsObject;

            if( questParams.ContainsKey( "class" ) )
                this.ClassName = (string)questParams["class"];

            this.Parents = new List<int>();
            this.ChildQuestsInfo = new List<QuestCommonInfo>();
            // "parent" takes precedence over "parents". With neither key, the quest lists its own
            // id as its only parent, and HasParent reads that as having no parent.
            if( questParams.ContainsKey( "parent" ) )
                this.Parents.Add( questParams["parent"].AsInt );
            else if( questParams.ContainsKey( "parents" ) )
                questParams["parents"].AsArray.Each( qid => this.Parents.Add( qid.AsInt ) );
            else
                this.Parents.Add( this.QuestId );

            if( json.ContainsKey( "tasks" ) )
            {
				// Each task object goes through BaseTaskInfo.Parse and null results are left out,
				// so Tasks can be shorter than the JSON array.
				var taskArray = json["tasks"].AsArray;

                if( taskArray != null )
                {
                    for( var task = 0; task < taskArray.Count; ++task )
                    {
                        var taskData = BaseTaskInfo.Parse( taskArray[task].AsObject );

                        if( taskData != null )
                            this.Tasks.Add( taskData );
                    }
                }
            }

            if( questParams.ContainsKey( "exclude" ) )
                this.m_ExcludeQuest = questParams["exclude"].AsInt;

            this.IsTutorialQuest = questParams.ContainsKey( "tut" ) && questParams["tut"].AsInt == 1;
            // questtype is read without a ContainsKey check, unlike the optional params around it,
            // and pl_char is read the same way further down, so both are treated as required.
            this.QuestType       = ((string)questParams["questtype"]).ParseEnum<QuestType>( );
            this.Reward          = new List<QuestReward>();

            if( json.ContainsKey( "Rewards" ) )
            {
                var rewards = json["Rewards"].AsArray;

                for( var i = 0; i < rewards.Count; ++i )
                {
                    var reward = rewards[i].AsObject;

                    var parsedReward = QuestReward.Parse( reward );

                    if( parsedReward != null )
                        this.Reward.Add( parsedReward );
                }
            }

            this.Deps = new List<Dependency>();
            if( json.ContainsKey( "Deps" ) )
            {
                var depends = json["Deps"].AsArray;

                for( var i = 0; i < depends.Count; ++i )
                {
                    var depend = depends[i].AsObject;

                    // Only entries with enable equal to 1 and a dependsOn key reach
                    // Dependency.Parse. Kinds it does not handle come back null and are skipped.
                    if( depend.ContainsKey( "enable" ) && depend["enable"].AsInt == 1 && depend.ContainsKey( "dependsOn" ) )
                    {
                        var parsedDeps = Dependency.Parse( depend );
                        if( parsedDeps != null )
                            this.Deps.Add( parsedDeps );
                    }
                }
            }

            if( questParams.ContainsKey( "visible" ) )
                this.m_Visible = questParams["visible"].AsInt == 1;

            this.m_PlanetCharacter = ((string)questParams["pl_char"]).ParseEnum<PrefabPlanetCharacters>( );

            // m_AutoClaim stays false unless autoclaim is 1.
            if( questParams.ContainsKey( "autoclaim" ) )
                this.m_AutoClaim = questParams["autoclaim"].AsInt == 1;
        }

        public int QuestId { get; private set; }
        public List<int> Parents { get; private set; }
        public string ClassName { get; private set; }
        public bool HasClassName => this.ClassName != null;
        public bool IsTutorialQuest { get; private set; }
        public List<QuestReward> Reward { get; private set; }
        /// <summary>
        /// Null until SetParentsQuestsInfo is called. The dictionary is stored as it is passed in.
        /// </summary>
        public Dictionary<int, QuestCommonInfo> ParentQuestInfo { get; private set; }
        public List<QuestCommonInfo> ChildQuestsInfo { get; private set; }
        public List<BaseTaskInfo> Tasks { get; private set; }
        public QuestType QuestType { get; private set; }
        public List<Dependency> Deps { get; private set; }

        public void SetParentsQuestsInfo( Dictionary<int, QuestCommonInfo> parentInfo )
        {
            this.ParentQuestInfo = parentInfo;
        }

        public void AddChildQuest( QuestCommonInfo childInfo )
        {
            this.ChildQuestsInfo.Add( childInfo );
        }

        /// <summary>
        /// True when more than one parent is listed or when the single parent differs from QuestId.
        /// For example, Parents [12] on quest 12 gives false, while [7] on quest 12 or [3, 5] gives
        /// true. This relies on Parents holding at least one id.
        /// </summary>
        public bool HasParent
        {
            get
            {
                var rslt =  this.Parents.Count > 1 ;
                rslt = rslt || !this.Parents[0].Equals( this.QuestId );
                return rslt;
            }
        }

        public bool HasExludeQuest()
        {
            return this.m_ExcludeQuest != EXL_QUEST;
        }

        public int GetExludeQuest()
        {
            return this.m_ExcludeQuest;
        }

        /// <summary>
        /// Returns false at the first failing condition. A building's working level must lie within
        /// LevelFrom to LevelTo inclusive: with the range 3 to 5, level 5 passes and level 6 fails.
        /// A missing arena portal fails its condition. After all quest dependencies pass, every
        /// task must also pass its own CheckDeps.
        /// </summary>
        public bool CheckDeps( PlayerInfo info )
        {
            for( var i = 0; i < this.Deps.Count; i++ )
            { 
                switch( this.Deps[i].DependsOn )
                {
                       case DependsOn.MainBuilding:
                        {
                            var hd = this.Deps[i] as HouseDependency;

                            if( ( hd == null )                                                        || 
                                ( hd.LevelFrom > info.BuildingManager.m_MainHouse.GetWorkingLevel() ) ||
                                ( hd.LevelTo   < info.BuildingManager.m_MainHouse.GetWorkingLevel() ) )
                                return false;
                        }
                        break;

                       case DependsOn.ArenaPortal:
                        {
                            var hd = this.Deps[i] as HouseDependency;

                            if( ( hd == null ) ||
                                ( info.BuildingManager.m_ArenaPortal == null                                  ) ||
                                ( hd.LevelFrom > info.BuildingManager.m_ArenaPortal.GetWorkingLevel() ) ||
                                ( hd.LevelTo   < info.BuildingManager.m_ArenaPortal.GetWorkingLevel() ) )
                                return false;
                        }
                    break;
                }
            }
            
            for( var i = 0; i < this.Tasks.Count; i++ )
            {
                if( !this.Tasks[i].CheckDeps( info ) )
                    return false;
            }

            return true;
        }
    }
}
