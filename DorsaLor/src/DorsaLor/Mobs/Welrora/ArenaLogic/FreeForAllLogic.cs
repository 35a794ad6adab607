/*
 * ArenaLogic variant with only the shared buff, random-move and fight strategies plus a
 * free-for-all waiting strategy, in which it starts; its update passes the base result through
 * unchanged.
 */
using DorsaLor.Mobs.Welrora.Sensor;
using DorsaLor.Mobs.Welrora.Sensor.Move;
using DorsaLor.Mobs.Welrora.SpellLogic;
using DorsaLor.Mobs.Welrora.Strategy;

namespace DorsaLor.Mobs.Welrora.ArenaLogic
{
    public class FreeForAllLogic : ArenaLogic
    {
        public FreeForAllLogic(Intellect intellect, IBot bot, MoveSensor moveSensor, IVisionSensor visionSensor,
            SpellLogic.SpellLogic spellLogic) : base(intellect, bot, moveSensor, visionSensor, spellLogic)
        {
            m_Strategies.Add(WaitingStrategy.Name, new WaitingFreeForAllStrategy(this));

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
