/*
 * Lighter invasion tutorial logic: if any quest task is neither completed nor at its required
 * progress, it only starts the invasion tutorial UI. Otherwise it checks every 0.3 seconds until
 * the quest is Complete, has the baron speak, and points the UI at the quest. QuestComplete stops
 * the tutorial and destroys this object.
 */
using UnityEngine;
using System.Collections;

public class PlanetEnvadeLogic_New : QuestLogicBase {

	public DorsaLor.Quests.Scripted.QuestScripted m_Quest;

	protected override void Start () {
        base.Start();
		WorkOnLogic();
	}

	void WorkOnLogic() {
		for (int i = 0; i < m_Quest.Tasks.Count; ++i) {
			var taskProgress = m_Quest.Tasks[i];
			if (!taskProgress.IsCompleted() && taskProgress.Progress < taskProgress.Info.Required) {
				FENNOVO.GUIManager.m_Instance.StartEnvadeTut();
				return;
			}
		}
		StartCoroutine (WaitForQuestComplete ());
	}
	IEnumerator WaitForQuestComplete() {
		while (m_Quest.Status != QuestStatus.Complete) {
			yield return new WaitForSeconds(0.3f);
		}
		yield return StartCoroutine(SayPhraseAndWait(PrefabPlanetCharacters.Baron, "tut_envade_collect",false,true));
		FENNOVO.GUIManager.m_Instance.HideTalk ();
		FENNOVO.GUIManager.m_Instance.StartPointToQuestTut (m_Quest.QuestInfo.QuestId);
	}
	public void QuestComplete() {
		FENNOVO.GUIManager.m_Instance.StopTutorial ();
		Destroy (gameObject);
	}
}
