/*
 * Once base activation succeeds, spawns QuestHireArmyLogic bound to this quest only while the game
 * manager reports being on the player's own planet; elsewhere activation still returns true, just
 * with no logic object.
 */
using UnityEngine;
using DorsaLor.Quests.Info;

namespace DorsaLor.Quests.Scripted {
	public class QuestHireArmy:QuestScripted {
		public QuestHireArmy(QuestCommonInfo info, QuestStatus status, DorsaLor.Info.PlayerInfo playerInfo, QuestCompleteSubscriber subscriber):base(info, status, playerInfo, subscriber) {
		}
		public override bool ActivateScript() {
			if (base.ActivateScript ()) {
				if (GameManager.GetGameManager().IsOnMyPlanet()) {
					var go = new GameObject();
					var logic = go.AddComponent<QuestHireArmyLogic>();
					logic.m_Quest = this;
				}
				return true;
			}
			return false;
		}
	}
}
