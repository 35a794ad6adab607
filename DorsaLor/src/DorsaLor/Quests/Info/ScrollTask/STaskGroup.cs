/*
 * Describes one scroll task group read from JSON: its kind, a time value, a chest name and the
 * group that follows it, plus the quests registered through AddQuest.
 */
using SimpleJSONExt;
using System.Collections.Generic;

namespace DorsaLor.Quests.Info.ScrollTask
{
    public class STaskGroup
    {
        public ScrollTaskGroup Group { get; private set; }
        public List<ScrollTaskCommonInfo> Quests { get; private set; }
        public int Time { get; private set; }
        public string ChestName { get; private set; }
        public ScrollTaskGroup NextGroup { get; private set; }

        public STaskGroup( JSONClass data )
        {
            this.Group   = ((string)data["scroll_task_group"]).ParseEnum<ScrollTaskGroup>( );
            this.Quests  = new List<ScrollTaskCommonInfo>();
            this.Time    = data["time"].AsInt;
            this.ChestName = (string)data["taskchest"];

            // NextGroup comes from scroll_task_group inside a "next" object. Without "next" it is
            // the group's own kind, so the group follows itself.
            this.NextGroup = data.ContainsKey( "next" ) ? ((string)data["next"]["scroll_task_group"]).ParseEnum<ScrollTaskGroup>( ) : this.Group;
        }

        public static STaskGroup Parse( JSONClass data )
        {
            return new STaskGroup( data );
        }

        public void AddQuest( ScrollTaskCommonInfo info )
        {
            this.Quests.Add( info );
        }
    }
}
