/*
 * Damage-dealt Get task: its target comes from "damagedealt", 0 when missing, and its progress
 * name is "damagedealt".
 */
using SimpleJSONExt;

namespace DorsaLor.Quests.Tasks
{
    public class GetDamageDealtTaskInfo : GetTaskInfo
    {
        public GetDamageDealtTaskInfo(JSONClass data) : base(data)
        {
            Amount = data.ContainsKey("damagedealt") ? data["damagedealt"].AsInt : 0;
            Name = "damagedealt";
        }

        public override bool HasProgress
        {
            get { return true; }
        }
    }
}
