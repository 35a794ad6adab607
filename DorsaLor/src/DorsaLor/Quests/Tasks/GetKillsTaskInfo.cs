/*
 * Kill-counting Get task whose target comes from "kills", 0 when missing. An optional
 * "enemy_heroclass" restricts it to one enemy hero type. Without that key, WithSpecificEnemyHero
 * is false and EnemyHeroType keeps its default value.
 */
using SimpleJSONExt;
using DorsaLor.Info;

namespace DorsaLor.Quests.Tasks
{
    public class GetKillsTaskInfo : GetTaskInfo
    {
        public GetKillsTaskInfo(JSONClass data) : base(data)
        {
            Amount = data.ContainsKey("kills") ? data["kills"].AsInt : 0;
            Name = "kills";

            WithSpecificEnemyHero = data.ContainsKey("enemy_heroclass");
            if (WithSpecificEnemyHero)
            {
                EnemyHeroType = EnumHelper.ParseEnum<HeroType>(data["enemy_heroclass"]);
            }
        }

        public override bool HasProgress
        {
            get { return true; }
        }

        public HeroType EnemyHeroType { get; private set; }

        public bool WithSpecificEnemyHero { get; private set; }
    }
}
