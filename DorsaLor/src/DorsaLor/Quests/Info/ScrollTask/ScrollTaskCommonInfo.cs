/*
 * Extends the shared quest parsing with a link to the scroll task group named by scroll_task_group
 * in params. The value is matched against a group list that must be built first.
 */
using System.Collections.Generic;
using SimpleJSONExt;

namespace DorsaLor.Quests.Info.ScrollTask
{
    public class ScrollTaskCommonInfo : QuestCommonInfo
    {
        public ScrollTaskCommonInfo( int id, JSONClass json, List<STaskGroup> scrollTaskGroups) : base( id, json )
        {
            var questParams = json["params"].AsObject;

            if( questParams.ContainsKey( "scroll_task_group" ) )
            {
                var groupTypeEnumString = (string)questParams["scroll_task_group"];
                var groupTypeEnum       = groupTypeEnumString.ParseEnum<ScrollTaskGroup>( );

                // The first group of the matching kind is kept. With no key or no match, Group
                // stays null.
                for( var i = 0; i < scrollTaskGroups.Count; ++i )
                {
                    if( scrollTaskGroups[i].Group != groupTypeEnum )
                        continue;

                    this.Group = scrollTaskGroups[i];
                    break;
                }
            }
        }

        public STaskGroup Group { get; private set; }
    }
}
