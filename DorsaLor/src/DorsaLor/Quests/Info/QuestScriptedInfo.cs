/*
 * Quest info type that adds nothing to the shared parsing in QuestCommonInfo.
 */
using SimpleJSONExt;

namespace DorsaLor.Quests.Info
{
    public class QuestScriptedInfo : QuestCommonInfo
    {
        public QuestScriptedInfo( int id, JSONClass json ) : base( id, json )
        {
        }
    }
}
