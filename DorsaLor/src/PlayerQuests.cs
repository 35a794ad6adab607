/*
 * Keeps a player's active quests and scroll tasks in one dictionary keyed by quest id.
 * LoadQuestsFromJson must run first, since it creates the dictionary that most methods
 * dereference. Server data later flows in through UpdateQuest, RefreshScrollTasks and
 * QuestCompleted. QuestStatusChanged decides whether a quest is finished and may call ClaimReward.
 * ClaimReward only sends a request; the quest is removed and rewarded in ClaimRewardResponse when
 * the request succeeds.
 */
using System.Collections.Generic;
using System.Linq;
using DorsaLor.Quests.Info.ScrollTask;
using DorsaLor.Quests.PlayerTasks;
using DorsaLor.Quests.Scripted;
using UnityEngine;
using DorsaLor.Quests.Info;
using DorsaLor.Quests;
using DorsaLor.Info;

public class PlayerQuests
{
    public const int EnvadeQuest = 73715;
    /// <summary>
    /// Quest id used by the two welcome checks below.
    /// </summary>
    private const int WelcomeQuest = 85603;
    /// <summary>
    /// Null until LoadQuestsFromJson runs, which replaces it with a fresh dictionary.
    /// </summary>
    private Dictionary<int, QuestBase> m_ActiveQuests;

    public PlayerQuests(PlayerInfo info)
    {
        IsInit = false;
        PlayerInfo = info;
    }

    /// <summary>
    /// Unlike IsItAWelcome, this needs the quests to be loaded.
    /// </summary>
    public bool IsThereAWelcomeQuest()
    {
        return m_ActiveQuests.ContainsKey(WelcomeQuest);
    }

    /// <summary>
    /// True before loading, with no active quests, or while the welcome quest is active.
    /// </summary>
    public bool IsItAWelcome()
    {
        return m_ActiveQuests == null || m_ActiveQuests.ContainsKey(WelcomeQuest) || m_ActiveQuests.Count == 0;
    }

    public bool IsInit { get; private set; }
    public PlayerInfo PlayerInfo { get; private set; }

    public Dictionary<int,QuestBase> ActiveQuests
    {
        get { return m_ActiveQuests; }
    }

    /// <summary>
    /// Loads quests first and then scroll tasks, both through AddOldQuest, so an id present in both
    /// is updated in place rather than added twice. Afterwards, complete quests that are hidden or
    /// auto-claimed have their rewards requested.
    /// </summary>
    public void LoadQuestsFromJson(SimpleJSONExt.JSONClass questsJson, SimpleJSONExt.JSONClass scrollTasksJson)
    {
        IsInit = true;

        //load quests
        m_ActiveQuests = new Dictionary<int, QuestBase>();
        if (questsJson!=null && questsJson.ContainsKey("active"))
        {
            var objs = questsJson["active"].AsArray;
            if (objs != null)
            {
                foreach (SimpleJSONExt.JSONClass quest in objs)
                {
                    if (quest == null) continue;
                    var status = (QuestStatus)quest["qs"].AsInt;
                    // Quests at any status later than Complete are not loaded.
                    if (status > QuestStatus.Complete)
                        continue;

                    var id = quest["id"].AsInt;
                    AddOldQuest(id, quest);
                }
            }
        }

        //load scrollTasks
        if (scrollTasksJson != null && scrollTasksJson.ContainsKey("groups"))
        {
            // Each group holds at most one task under "task"; groups without one are skipped.
            var js = scrollTasksJson["groups"].AsObject.GetDictionary();
            foreach (var j in js)
            {
                var group = j.Value.AsObject;
                if (group.ContainsKey("task"))
                {
                    var task = group["task"].AsObject;
                    var id = task["id"].AsInt;
                    AddOldQuest(id, task);
                }
            }
        }

        //claimReward
        foreach (var quest in m_ActiveQuests)
        {
            // ClaimReward only sends a request here, and removal waits for ClaimRewardResponse.
            if (!quest.Value.m_Visible || quest.Value.m_AutoClaim)
            {
                if (quest.Value.IsInCompleteStatus())
                {
                    ClaimReward(quest.Key);
                }
            }
        }
    }

    public  void OnQuestStatusChanged(QuestBase quest)
    {        
        QuestStatusChanged(quest);
    }


    public bool HasActiveQuest(int id)
    {
        return m_ActiveQuests.ContainsKey(id);
    }

    /// <summary>
    /// An existing quest is updated and re-initialised in place. A new one is built by
    /// QuestsManager with OnQuestStatusChanged as its callback, then loaded with Update before
    /// Init. A null result is neither added nor announced.
    /// </summary>
    private QuestBase AddOldQuest(int questId, SimpleJSONExt.JSONClass data)
    {
        if (m_ActiveQuests.ContainsKey(questId))
        {
            var existedQuest = m_ActiveQuests[questId];
            existedQuest.Update(data).Init();
            return existedQuest;
        }

        var qs = (QuestStatus)data["qs"].AsInt;
        var quest = QuestsManager.GetQuestById(questId, qs, PlayerInfo, OnQuestStatusChanged);
        if (quest != null)
        {
            quest.Update(data).Init();
            m_ActiveQuests.Add(questId, quest);
            GUIEventManager.OnQuestAdd(quest);
        }
        return quest;
    }

    /// <summary>
    /// The m_Activated check skips scripts already activated, and completed quests never get their
    /// scripts started.
    /// </summary>
    public void ActivateMyQuests()
    {
        if (m_ActiveQuests != null)
        {
            foreach (var quest in m_ActiveQuests)
            {
                var quest2 = quest.Value as QuestScripted;
                if (quest2 != null && !quest2.m_Activated && quest2.IsNotComplete())
                {
                    quest2.ActivateScript();
                }
            }
        }
    }

    /// <summary>
    /// A quest whose id is already active is ignored. Otherwise it is stamped with the server time
    /// before Init, and its script is activated under the same rules as ActivateMyQuests.
    /// </summary>
    public void AddNewQuest(QuestBase quest, bool syncWithClient = true, bool syncWithDb = true, bool chechAutoComplete = true)
    {
        if (quest == null) return;
        if (m_ActiveQuests.ContainsKey(quest.QuestInfo.QuestId))
        {
            return;
        }

        m_ActiveQuests.Add(quest.QuestInfo.QuestId, quest);

        var timeNow = ServerTime.GetServerTime();
        quest.Started(timeNow);
        quest.Init();

        var questScripted = quest as QuestScripted;
        if (questScripted != null && !questScripted.m_Activated && questScripted.IsNotComplete())
        {
            questScripted.ActivateScript();
        }
        GUIEventManager.OnQuestAdd(quest);
    }

    /// <summary>
    /// On success the reward is given, the quest is cleared and removed, and scroll tasks also
    /// receive the chest drop from the response. The GUI is notified for every status; after a
    /// failure the quest stays active.
    /// </summary>
    public void ClaimRewardResponse(BaseRequest request)
    {
        var qid = request.m_Request["q_id"].AsInt;
        if (!m_ActiveQuests.ContainsKey(qid))
        {
            Debug.LogError("No such quest in ClaimRewardResponse" + qid);
            return;
        }

        QuestBase q = m_ActiveQuests[qid];
        if (request.m_Status == RequestStatus.Success)
        {
            q.GiveReward();

            q.ClearInfo();
            m_ActiveQuests.Remove(qid);

            var type = q.QuestInfo.QuestType;
            switch (type)
            {
                case QuestType.ScrollTask:
                    //give random chests
                    if (request.m_Responce.ContainsKey("drop"))
                    {
                        var drop = new DropChests.DropInfo(request.m_Responce["drop"].AsObject);
                        PlayerInfo.GiveChestDrop(drop);
                        GUIEventManager.OnScrollTaskClaimReward(q, drop);
                    }
                    else
                    {
                        Debug.LogErrorFormat("ClaimRewardResponse: no drop for {0}",qid);
                    }
                    break;
            }
            AnalyticsEvents.ClaimReward(q.QuestInfo, PlayerInfo);
        }
        GUIEventManager.OnQuestClaimReward(q, request.m_Status);
    }

    public void SpeedUpScrollTaskResponse(BaseRequest request)
    {
        var qid = request.m_Request["q_id"].AsInt;
        if (!m_ActiveQuests.ContainsKey(qid))
        {
            Debug.LogError("No such quest in SpeedUpScrollTaskResponse" + qid);
            return;
        }

        // Crystals are taken locally in SpeedUpScrollTask; the server's value, when sent,
        // overwrites the local count.
        if (request.m_Responce.ContainsKey("Crystals"))
        {
            PlayerInfo.Crystals = request.m_Responce["Crystals"].AsInt;
        }

        GUIEventManager.OnSpeedUpScrollTaskClbck(request.m_Status);
    }

    /// <summary>
    /// Only scroll tasks can be sped up. The price depends on the time left, and crystals are taken
    /// before the request is sent, so any error from TryToTakeCrystals stops the request.
    /// </summary>
    public InstanceErrors SpeedUpScrollTask(int questId)
    {
        if (!m_ActiveQuests.ContainsKey(questId))
        {
            return InstanceErrors.NoSuchQuest;
        }

        var quest = m_ActiveQuests[questId];
        if (quest == null)
        {
            return InstanceErrors.NoSuchQuest;
        }
        if (quest.QuestInfo.QuestType != QuestType.ScrollTask)
        {
            return InstanceErrors.WrongParameters;
        }

        var tq = (ScrollQuestBase)quest;

        var price = CommonParameters.GetPriceForTime(tq.TimeLeft, PlayerInfo);
        var ie = PlayerInfo.TryToTakeCrystals(price);
        if (ie != InstanceErrors.NoError)
            return ie;

        PlayerInfo.RequestManager.RequestSpeedUpScrollTask(questId, SpeedUpScrollTaskResponse);
        return InstanceErrors.NoError;
    }

    /// <summary>
    /// NoError means the request was sent, not that the reward arrived. Only quests in complete
    /// status can be claimed.
    /// </summary>
    public InstanceErrors ClaimReward(int questId) {
        if (!m_ActiveQuests.ContainsKey(questId))
        {
            return InstanceErrors.NoSuchQuest;
        }

        var quest = m_ActiveQuests[questId];
        if (quest==null)
        {
            return InstanceErrors.NoSuchQuest;
        }

        if (!quest.IsInCompleteStatus())
        {
            return InstanceErrors.QuestIsntComplete;
        }

        PlayerInfo.RequestManager.RequestQuestReward(questId, ClaimRewardResponse);
        return InstanceErrors.NoError;
    }

    /// <summary>
    /// Ids are collected before removal because a Dictionary cannot change during foreach. New
    /// scroll tasks are built like in AddOldQuest, but without per-quest OnQuestAdd events; a
    /// single refreshed event follows.
    /// </summary>
    public void RefreshScrollTasks(SimpleJSONExt.JSONArray newQuests)
    {
        List<int> toremove = new List<int>();
        foreach (var q in m_ActiveQuests)
        {
            var type = q.Value.QuestInfo.QuestType;
            if (type == QuestType.ScrollTask)
            {
                toremove.Add(q.Value.QuestInfo.QuestId);
            }
        }
        for (int i = 0; i < toremove.Count; i++)
        {
            m_ActiveQuests.Remove(toremove[i]);
        }

        for (int i = 0; i < newQuests.Count; i++)
        {
            var q = newQuests[i].AsObject;
            var id = q["id"].AsInt;
            var quest = QuestsManager.GetQuestById(id, (QuestStatus)q["qs"].AsInt, PlayerInfo, OnQuestStatusChanged);
            if (quest != null)
            {
                quest.Update(q).Init();
                m_ActiveQuests.Add(id, quest);
            }
        }

        GUIEventManager.OnScrollTasksRefreshedClbck();
    }

    /// <summary>
    /// Returns null before loading. The `as` cast adds null for a ScrollTask quest that is not a
    /// ScrollQuestBase.
    /// </summary>
    public List<ScrollQuestBase> GetScrollTasks()
    {
        if (m_ActiveQuests == null)
        {
            Debug.LogError("m_ActiveQuests is null");
            return null;
        }
        var l = new List<ScrollQuestBase>();
        foreach (var q in m_ActiveQuests)
        {
            if (q.Value.QuestInfo.QuestType == QuestType.ScrollTask)
            {
                l.Add(q.Value as ScrollQuestBase);
            }
        }
        return l;
    }

    public void UpdateQuest(SimpleJSONExt.JSONClass data)
    {
        var questId = data["id"].AsInt;
        // FirstOrDefault on a missing key yields a default pair whose Value is null, which selects
        // the new-quest branch.
        var oldQ = m_ActiveQuests.FirstOrDefault((q) => q.Key == questId).Value;
        if (oldQ != null)
        {
            //update
            oldQ.Update(data).Init();
            GUIEventManager.OnQuestUpdated(oldQ);
        }
        else
        {
            //new
            var quest = QuestsManager.GetQuestById(questId, (QuestStatus)data["qs"].AsInt, PlayerInfo, OnQuestStatusChanged);
            if (quest != null)
            {
                quest.Update(data).Init();
                m_ActiveQuests.Add(questId, quest);
                GUIEventManager.OnQuestUpdated(quest);
            }      
        }
    }

    /// <summary>
    /// Completing the quest with this id records the tutorial as complete.
    /// </summary>
    private static int LAST_TUT_QUEST = 84808;
    public void QuestCompleted(int questId)
    {
        var q = m_ActiveQuests.FirstOrDefault((q2) => q2.Key == questId).Value;
        if (q != null)
        {
            // Marks the quest done with true, then reruns the completion check below.
            q.Completed(true);
            QuestStatusChanged(q);
        }
        else
        {
            Debug.LogError("QuestCompleted: no quest " + questId + " in active quests list");
        }
    }

    public void QuestStatusChanged(int questId)
    {
        var q = m_ActiveQuests.FirstOrDefault((q2) => q2.Key == questId).Value;
        if (q != null)
        {
            QuestStatusChanged(q);
        }
        else
        {
            Debug.LogError("QuestCompleted: no quest " + questId + " in active quests list");
        }
    }


    /// <summary>
    /// A quest with no tasks counts as finished. The reported duration is the server time minus
    /// StartedDate; for example, start 1000 and end 1600 report 600. Visible quests raise the GUI
    /// completion event. Hidden or auto-claimed quests have their reward requested at once.
    /// </summary>
    public void QuestStatusChanged(QuestBase q)
    {
        if (q.Tasks.Count == 0 || q.Tasks.All((task) => task.IsCompleted()))
        {
            var endTime = ServerTime.GetServerTime();
            q.Completed(false);

            if (q.QuestInfo.QuestId == LAST_TUT_QUEST)
            {
                PlayerInfo.PlayerStatistics.TutorialComplete();
            }

            AnalyticsEvents.QuestComplete(q.QuestInfo.QuestId, (int)(endTime - q.StartedDate));

            if (q.IsVisibleInTheList())
            {
                GUIEventManager.OnQuestComplete(q.QuestInfo.QuestId);
            }

            if (!q.IsVisibleInTheList() || q.m_AutoClaim)
            {
                ClaimReward(q.QuestInfo.QuestId);
            }

            EventManager.OnQuestCompleted(PlayerInfo, q.QuestInfo.QuestId);
        }
    }

    /// <summary>
    /// Clears each quest but keeps the dictionary. IsInit is reset only when quests were loaded.
    /// </summary>
    public void ClearInfo()
    {
        if (m_ActiveQuests != null)
        {
            foreach (var quest in m_ActiveQuests)
            {
                quest.Value.ClearInfo();
            }
            IsInit = false;
        }
    }

    public QuestBase GetActiveQuestById(int questId)
    {
        if (m_ActiveQuests.ContainsKey(questId))
            return m_ActiveQuests[questId];

        return null;
    }

    public bool CanStartZoomInToThePlanetAnimation()
    {
        return true;
    }

    /// <summary>
    /// Returns the first scroll task whose group matches, or null. Every scroll task's info must be
    /// a ScrollTaskCommonInfo for the cast to succeed.
    /// </summary>
    public ScrollQuestBase GetTask(ScrollTaskGroup group)
    {
        return GetScrollTasks().FirstOrDefault((task) => ((ScrollTaskCommonInfo)task.QuestInfo).Group.Group == group);
    }

    public InstanceErrors ResetTask(ScrollTaskGroup group)
    {
        var quest = GetTask(group);
        if (quest == null)
        {
            return InstanceErrors.NoSuchTaskGroup;
        }

        var info = CommonParameters.GetQuestsInfo().GetTasksInfo();

        var times = quest.TodayResets;
        if (!quest.CanReset()) return InstanceErrors.MaxResetsToday;

        // The price is for the next reset; for example, 2 resets today looks up the price for
        // reset 3.
        var resettData = info.GetPriceForReset(times + 1);

        if (!PlayerInfo.IsResourcesEnough(resettData))
        {
            return InstanceErrors.NotEnoughResources;
        }

        // Resources are checked before the request but taken only when the server reports success.
        PlayerInfo.RequestManager.ResetScrollTask(group, request =>
        {
            if (request.m_Status == RequestStatus.Success)
            {
                PlayerInfo.TakeResources(resettData);
            }
            GUIEventManager.OnScrollTaskReset(group, request.m_Status);
        });
        return InstanceErrors.NoError;
    }
}
