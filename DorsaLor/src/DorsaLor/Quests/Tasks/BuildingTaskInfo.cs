/*
 * Building task read from JSON: the building type comes from "b_type", and the level "l" and count
 * "count" both default to 1 when absent. Count is the progress target, so a definition without
 * "count" requires one.
 */
using SimpleJSONExt;

namespace DorsaLor.Quests.Tasks
{
    public class BuildingTaskInfo : BaseTaskInfo
    {
        public BuildingTaskInfo(JSONClass data) : base(data)
        {
            BuildingType = EnumHelper.ParseEnum<BuildingType>(data["b_type"]);
            Level = data.ContainsKey("l") ? data["l"].AsInt : 1;
            Count = data.ContainsKey("count") ? data["count"].AsInt : 1;
        }

        public BuildingType BuildingType { get; private set; }

        public int Level { get; private set; }

        public int Count { get; private set; }

        public override bool HasProgress
        {
            get { return true; }
        }

        public override int Required
        {
            get { return Count; }
        }
    }
}
