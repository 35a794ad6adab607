/*
 * Parses task definitions from JSON into typed task objects. Parse picks a subclass by "tasktype"
 * and, for Action tasks, by "class". Each constructor chain runs through here to read the id, an
 * optional required hero class, the parent list and the task type. CheckDeps and HasParent then
 * answer questions about a parsed task.
 */
using System.Collections.Generic;
using SimpleJSONExt;
using DorsaLor.Info;

namespace DorsaLor.Quests.Tasks
{
    public abstract class BaseTaskInfo 
    {
        /// <summary>
        /// Takes the id from the caller and reads no "heroclass", so WithSpecificHero stays false
        /// and CheckDeps passes.
        /// </summary>
        protected BaseTaskInfo(int id, JSONClass data)
        {
            Id = id;
            Init(data);
        }

        protected BaseTaskInfo(JSONClass data)
        {
            Id = data["id"].AsInt;

            WithSpecificHero = data.ContainsKey("heroclass");
            if (WithSpecificHero)
            {
                HeroType = EnumHelper.ParseEnum<HeroType>(data["heroclass"]);
            }
            
            Init(data);
        }

        /// <summary>
        /// Id must be set first, because a definition with neither "parent" nor "parents" lists its
        /// own Id, which HasParent reads as having no parent. "parent" takes precedence over
        /// "parents".
        /// </summary>
        private void Init(JSONClass data)
        {
            Parents = new List<int>();
            if (data.ContainsKey("parent"))
            {
                Parents.Add(data["parent"].AsInt);
            }
            else if (data.ContainsKey("parents"))
            {
                data["parents"].AsArray.Each(id => Parents.Add(id.AsInt));
            }
            else
            {
                Parents.Add(Id);
            }

            TaskType = EnumHelper.ParseEnum<TaskType>(data["tasktype"]);
        }

        public TaskType TaskType { get; private set; }

        public List<int> Parents { get; private set; }

        public int Id { get; private set; }

        public HeroType HeroType { get; private set; }

        public bool WithSpecificHero { get; private set; }

        /// <summary>
        /// True when there is no hero requirement. Otherwise it is true only if some owned
        /// character has the required hero type, so a player with no characters fails.
        /// </summary>
        public bool CheckDeps(PlayerInfo info)
        {
            if (!WithSpecificHero)
            {
                return true;
            }

            foreach (var keyValuePair in info.GetCharacters())
            {
                if (keyValuePair.Value.GetPublicInfo().HeroType == HeroType)
                {
                    return true;
                }
            }
            return false;
        }

        public virtual int Required { get { return 1; } }

        public virtual bool HasProgress { get { return false; } }

        /// <summary>
        /// With Id 5, Parents [5] gives false, while [3] or [5, 6] gives true.
        /// </summary>
        public bool HasParent { get { return Parents.Count > 1 || !Parents[0].Equals(Id); } }

        /// <summary>
        /// Returns null for None and for any unlisted type. A Get task whose keys GetTask does not
        /// recognise also yields null.
        /// </summary>
        public static BaseTaskInfo Parse(JSONClass data)
        {
            var type = EnumHelper.ParseEnum<TaskType>(data["tasktype"]);
            BaseTaskInfo task = null;
            switch (type)
            {
                case TaskType.None:
                    break;
                case TaskType.Construct:
                    task = new ConstructBuildingTaskInfo(data);
                    break;
                case TaskType.Upgrade:
                    task = new UpgradeBuildingTaskInfo(data);
                    break;
                case TaskType.Get:
                    task = GetTaskInfo.GetTask(data);
                    break;
                case TaskType.Learn:
                    task = new LearnTaskInfo(data);
                    break;
                case TaskType.Action:
                    task = GetActionTask(data);
                    break;
                default:
                    break;
            }

            return task;
        }

        /// <summary>
        /// Known class names get their own types; any other name becomes a plain ActionTaskInfo.
        /// </summary>
        private static BaseTaskInfo GetActionTask(JSONClass data)
        {
            string clazz = data["class"];
            switch (clazz)
            {
                case "TaskWinInArena":
                    return new WinInArenaTaskInfo(data);
                case "TaskWinInPlanetAttack":
                    return new WinInPlanetAttackTaskInfo(data);
                default:
                    return new ActionTaskInfo(data);
            }
        }
    }
}
