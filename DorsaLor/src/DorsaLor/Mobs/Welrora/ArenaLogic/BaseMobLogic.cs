/*
 * ArenaLogic variant for base mobs that registers a waiting strategy and, under the follow-player
 * name, the tutorial follow strategy, then starts waiting; its update only passes the base result
 * through.
 */
using DorsaLor.Mobs.Welrora.Messages;
using DorsaLor.Mobs.Welrora.Sensor;
using DorsaLor.Mobs.Welrora.Sensor.Move;
using DorsaLor.Mobs.Welrora.SpellLogic;
using DorsaLor.Mobs.Welrora.Strategy;

namespace DorsaLor.Mobs.Welrora.ArenaLogic
{
    public class BaseMobLogic : ArenaLogic
    {
        public BaseMobLogic(Intellect intellect, IBot bot, MoveSensor moveSensor, IVisionSensor visionSensor, SpellLogic.SpellLogic spellLogic) : base(intellect, bot, moveSensor, visionSensor, spellLogic)
        {
            m_Strategies.Add(WaitingStrategy.Name, new WaitingBaseMobStrategy(this));
            // Any switch to FollowPlayerStrategy.Name in this logic runs the tutorial variant.
            m_Strategies.Add(FollowPlayerStrategy.Name, new TutorialFollowPlayerStrategy(this));

            SwitchStrategy(WaitingStrategy.Name);
        }

        public override bool FixedUpdateObject(float deltaTime)
        {
            if (base.FixedUpdateObject(deltaTime))
            {
                return true;
            }

            return false;
        }
    }
}
