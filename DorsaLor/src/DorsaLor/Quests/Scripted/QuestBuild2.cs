/*
 * Scripted quest that, once base activation succeeds, tops up the player's magic for construction
 * targets that are not built yet, then spawns a GameObject named Build2Logic holding a back
 * reference to this quest. That logic component is kept in m_Logic so that taking the reward can
 * call its QuestComplete.
 */
using UnityEngine;
using DorsaLor.Quests.Info;
using DorsaLor.Quests.PlayerTasks;
using DorsaLor.Quests.Tasks;

namespace DorsaLor.Quests.Scripted {
	public class QuestBuild2:QuestScripted {
		private Build2Logic m_Logic;
		public QuestBuild2(QuestCommonInfo info, QuestStatus status, DorsaLor.Info.PlayerInfo playerInfo, QuestCompleteSubscriber subscriber):base(info, status, playerInfo, subscriber) {
		}
		public override bool ActivateScript() {
			if (base.ActivateScript ()) {
				TryGiveMagic(PlayerInfo);
				var go = new GameObject();
				go.name = "Build2Logic";
				m_Logic = go.AddComponent<Build2Logic>();
				m_Logic.m_Quest = this;
				return true;
			}
			return false;
		}
		/// <summary>
		/// Sums the level-1 magic price of every incomplete Construct task whose building does not
		/// exist yet. Example: two such tasks costing 30 and 20 give 50; a player holding 40 gets
		/// the full 50 added (not the 10 shortfall), ending at 90. A player already holding 50 or
		/// more gets nothing.
		/// </summary>
		private void TryGiveMagic(DorsaLor.Info.PlayerInfo playerInfo) {
			var magic = 0;
			TaskContruct task = null;
			ConstructBuildingTaskInfo taskInfo = null;
			BuildingBase building = null;
			for (int i = 0; i < Tasks.Count; ++i) {
				if (!Tasks [i].IsCompleted () && Tasks [i].Info.TaskType == TaskType.Construct) {
					task = Tasks [i] as TaskContruct;
					if (task != null) {
						taskInfo = task.Info as ConstructBuildingTaskInfo;
						building = playerInfo.GameManager.m_BuildingManager.GetBuilding(taskInfo.BuildingType);
						if (building == null) {
							var info = BuildingsInfo.GetInfoForLevel(taskInfo.BuildingType, 1);
							if (info != null && info.m_Price.m_Type == PriceType.Magic) {
								magic += info.m_Price.m_Value;
							}
						}

					}
				}
			}
			if (magic > 0 && playerInfo.Magic < magic) {
				playerInfo.AddMagic(magic);
			}
		}
		public override void RewardTaken (long time)
		{
			base.RewardTaken (time);
			if (m_Logic != null) {
				m_Logic.QuestComplete();
			}
		}
	}
}
