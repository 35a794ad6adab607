/*
 * Builds daily quest data on top of the shared quest parsing and links the quest to group objects
 * that already exist. For each enabled entry under "Groups" that names a dailyQuestType, the list
 * passed in is searched for a group of the same kind, and only groups that are found are kept, so
 * the group list must be built before any quest is.
 */
using System.Collections.Generic;
using SimpleJSONExt;

namespace DorsaLor.Quests.Info.DailyQuest
{
    public class DailyQuestCommonInfo : QuestCommonInfo
    {
        public DailyQuestCommonInfo( int id, JSONClass json, List<DQuestGroup> dailyQuestGroups ) : base( id, json )
        {
            this.Groups = new List<DQuestGroup>();

            if( json.ContainsKey( "Groups" ) )
            {
                var groups = json["Groups"].AsArray;

                for( var i = 0; i < groups.Count; ++i )
                {
                    var group = groups[i].AsObject;

                    // An entry needs enable equal to 1 and a dailyQuestType key; any other entry
                    // is skipped without error.
                    if( group.ContainsKey( "enable" ) && group["enable"].AsInt == 1 && group.ContainsKey( "dailyQuestType" ) )
                    {
                        var dailyQuestTypeEnumString = (string)group["dailyQuestType"];
                        var dailyQuestTypeEnum       = dailyQuestTypeEnumString.ParseEnum<DailyQuestGroup>( );

                        DQuestGroup foundedDailyGroup = null;

                        // The first group of the matching kind wins. A kind with no group in the
                        // list adds nothing, and a kind listed twice in the JSON adds the same
                        // group twice.
                        for( var j = 0; j < dailyQuestGroups.Count; ++j )
                        {
                            if( dailyQuestGroups[j].Group != dailyQuestTypeEnum )
                                continue;

                            foundedDailyGroup = dailyQuestGroups[j];
                            break;
                        }

                        if( foundedDailyGroup != null )
                            this.Groups.Add( foundedDailyGroup );
                    }
                }
            }
        }

        public List<DQuestGroup> Groups { get; private set; }
    }
}
