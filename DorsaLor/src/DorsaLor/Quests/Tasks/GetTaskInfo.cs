/*
 * Base for Get tasks, whose progress target is Amount under a progress Name set by each subclass.
 * GetTask chooses the subclass by which amount key the JSON holds.
 */
using SimpleJSONExt;

namespace DorsaLor.Quests.Tasks
{
    public abstract class GetTaskInfo : BaseTaskInfo
    {
        protected GetTaskInfo(JSONClass data) : base(data)
        {
        }

        public string Name { get; protected set; }

        public int Amount { get; protected set; }

        public override bool HasProgress
        {
            get { return true; }
        }

        public override int Required
        {
            get { return Amount; }
        }

        /// <summary>
        /// Keys are tried in a fixed order, so a definition with both "chest" and "kills" becomes a
        /// chest task. One with none of the five keys gives null.
        /// </summary>
        public static BaseTaskInfo GetTask(JSONClass data)
        {
            if (data.ContainsKey("chest"))
            {
                return new GetChestsTaskInfo(data);
            }
            if (data.ContainsKey("magic"))
            {
                return new StealMagicTaskInfo(data);
            }
            if (data.ContainsKey("flag"))
            {
                return new GetFlagsTaskInfo(data);
            }
            if (data.ContainsKey("damagedealt"))
            {
                return new GetDamageDealtTaskInfo(data);
            }
            if (data.ContainsKey("kills"))
            {
                return new GetKillsTaskInfo(data);
            }

            return null;
        }
    }
}
