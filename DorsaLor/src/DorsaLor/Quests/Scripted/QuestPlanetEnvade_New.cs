/*
 * Creates its PlanetEnvadeLogic_New component on a fresh scene object when the quest is
 * constructed, not when it is activated, and tells that logic once the quest reward is taken.
 */
using UnityEngine;
using FENNOVO;
using DorsaLor.Info;
using DorsaLor.Quests.Info;
using DorsaLor.Scripts;

namespace DorsaLor.Quests.Scripted
{
    public class QuestPlanetEnvade_New : QuestScripted
    {
        private PlanetEnvadeLogic_New m_Logic = null;
        public QuestPlanetEnvade_New(QuestCommonInfo info, QuestStatus status, PlayerInfo playerInfo, QuestCompleteSubscriber subscriber)
            : base(info, status, playerInfo, subscriber)
        {
            GameObject logicObject = new GameObject();
            m_Logic = logicObject.AddComponent<PlanetEnvadeLogic_New>();
            m_Logic.m_Quest = this;
        }

        public override void RewardTaken(long time)
        {
            base.RewardTaken(time);

            // Unity's overloaded null check also treats a destroyed component as null, so a logic
            // object that was already destroyed is skipped.
            if (m_Logic != null)
                m_Logic.QuestComplete();
        }
    }
}
