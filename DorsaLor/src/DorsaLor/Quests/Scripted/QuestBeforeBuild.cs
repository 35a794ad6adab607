/*
 * When the base activation succeeds, creates a new GameObject carrying BeforeBuildLogic and hands
 * it this quest; when it fails, nothing is created and false is returned.
 */
using UnityEngine;
using DorsaLor.Quests.Info;

namespace DorsaLor.Quests.Scripted {
	public class QuestBeforeBuild:QuestScripted {
		public QuestBeforeBuild(QuestCommonInfo info, QuestStatus status, DorsaLor.Info.PlayerInfo playerInfo, QuestCompleteSubscriber subscriber):base(info, status, playerInfo, subscriber) {
		}
		public override bool ActivateScript() {
			if (base.ActivateScript ()) {
				var go = new GameObject();
				var logic = go.AddComponent<BeforeBuildLogic>();
				logic.m_Quest = this;
				return true;
			}
			return false;
		}
	}
}
