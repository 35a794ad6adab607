/*
 * Holds a single static catalog of quest definitions built from JSON and turns those definitions
 * into runtime quest objects. PrepareQuests must run first: it creates the instance, loads regular
 * and scripted quests from "NewQuests", loads scroll-task groups and scroll tasks, and then links
 * each quest to its parents and children. GetQuestById, GetAllChildren and GetQuestInfo read that
 * catalog. GetQuest picks a concrete quest class from a definition's type and class name. All
 * state lives in m_Instance, so preparing again replaces the whole catalog.
 */
using System.Collections.Generic;
using SimpleJSONExt;
using System.Linq;
using DorsaLor.Info;
using DorsaLor.Quests;
using DorsaLor.Quests.Info;
using DorsaLor.Quests.Info.ScrollTask;

public class QuestsManager
{
    /// <summary>
    /// Stays null until PrepareQuests runs. The Quests and ScrollTaskGroups properties dereference
    /// it without a check, so call IsInit before using them.
    /// </summary>
    public static QuestsManager m_Instance;

    /// <summary>
    /// Keyed by QuestId and shared by regular, scripted and scroll-task definitions. Dictionary.Add
    /// throws if two enabled entries share an id.
    /// </summary>
    private Dictionary<int, QuestCommonInfo> m_AllQuests;
    /// <summary>
    /// Each parsed scroll task is also added to the group in this list whose Group matches its own.
    /// </summary>
    private List<STaskGroup> m_ScrollTaskGroups;

    public const int c_TutorialStartQuest = 75108;
    public const int c_TutorialNameQuest = 73716;
    public const int c_TutUpgSpellQuest = 84776;
    public const int c_TutArenaQuest = 73718;
    public const int c_TutUpgLeagueQuest = 74506;
    public const int c_TutUpgLeagueQuest_New = 84809;
    public const int c_TutDealDamageQuest = 84804;
    public const int c_TutBeforeBld2Quest = 85015;
    public const int c_TutBld2Quest = 85009;
    public const int c_TutBeforeEnvadeQuest = 85017;
    public const int c_TutEnvadeQuest = 85018;
    public const int c_TutGoodluckLastQuest = 84808;

    public delegate void EventCallBackHandler(PlayerQuests playerQ);

    public static Dictionary<int, QuestCommonInfo> Quests
    {
        get { return m_Instance.m_AllQuests; }
    }

    /// <summary>
    /// True only after PrepareQuests has created the instance and both collections.
    /// </summary>
    public static bool IsInit()
    {
        return ((m_Instance != null) && (m_Instance.m_AllQuests != null) && (m_Instance.m_ScrollTaskGroups != null));
    }

    public static List<STaskGroup> ScrollTaskGroups
    {
        get { return m_Instance.m_ScrollTaskGroups; }
    }

    /// <summary>
    /// Returns null when not prepared or when the id is unknown. Note that status and playerInfo
    /// come in the opposite order from GetQuest's parameters.
    /// </summary>
    public static QuestBase GetQuestById(int questId, QuestStatus status, PlayerInfo playerInfo, QuestBase.QuestCompleteSubscriber subscriber)
    {
        if (m_Instance == null) return null;

        if (!m_Instance.m_AllQuests.ContainsKey(questId)) return null;

        QuestCommonInfo questInfo = m_Instance.m_AllQuests[questId];
        return GetQuest(questInfo, playerInfo, status, subscriber);
    }

    /// <summary>
    /// Returns null in several cases: not prepared, a QuestType other than Regular, ScrollTask or
    /// Scripted, or the cases noted below.
    /// </summary>
    public static QuestBase GetQuest(QuestCommonInfo info, PlayerInfo playerInfo, QuestStatus status, QuestBase.QuestCompleteSubscriber subscriber)
    {
        if (m_Instance == null) return null;

        QuestBase quest = null;

        switch (info.QuestType)
        {
            case QuestType.Regular:
                // A Regular definition with a class name builds only QuestMailConfirmation. Any
                // other name returns null instead of falling back to QuestBase.
                if (info.HasClassName)
                {
                    switch (info.ClassName)
                    {
                        case "QuestMailConfirmation":
                            quest = new QuestMailConfirmation(info, status, playerInfo, subscriber);
                            break;

                        default:
                            return null;
                    }
                }
                else
                    quest = new QuestBase(info, status, playerInfo, subscriber);
                break;

            case QuestType.ScrollTask:
                quest = new ScrollQuestBase(info, status, playerInfo, subscriber);
                break;

            case QuestType.Scripted:
                // Scripted definitions must be QuestScriptedInfo, which PrepareRegularQuests
                // creates for Scripted entries. Otherwise quest stays null.
                DorsaLor.Quests.Info.QuestScriptedInfo qsi = info as DorsaLor.Quests.Info.QuestScriptedInfo;
                if (qsi != null)
                {
                    // No class name means the generic QuestScripted. For example, ClassName
                    // "QuestBuild2" yields QuestBuild2.
                    if (qsi.ClassName == null)
                    {
                        quest = new DorsaLor.Quests.Scripted.QuestScripted(qsi, status, playerInfo, subscriber);
                    }
                    else
                    {
                        switch (qsi.ClassName)
                        {
                            case "QuestPlanetDefend2":
                                quest = new DorsaLor.Quests.Scripted.QuestPlanetDefend2(qsi, status, playerInfo, subscriber);
                                break;
                            case "QuestName":
                                quest = new DorsaLor.Quests.Scripted.QuestName(qsi, status, playerInfo, subscriber);
                                break;
                            case "QuestUpgradeSpell":
                                quest = new DorsaLor.Quests.Scripted.QuestUpgradeSpell(qsi, status, playerInfo, subscriber);
                                break;
                            case "QuestDealDamage":
                                quest = new DorsaLor.Quests.Scripted.QuestDealDamage(qsi, status, playerInfo, subscriber);
                                break;
                            case "QuestGoodluck":
                                quest = new DorsaLor.Quests.Scripted.QuestGoodluck(qsi, status, playerInfo, subscriber);
                                break;
                            case "QuestCheckTaskBeforeArena":
                                quest = new DorsaLor.Quests.Scripted.QuestCheckTaskBeforeArena(qsi, status, playerInfo, subscriber);
                                break;
                            case "QuestPlanetAttack":
                                quest = new DorsaLor.Quests.Scripted.QuestPlanetAttack(qsi, status, playerInfo, subscriber);
                                break;
                            case "QuestLeagueInfo":
                                quest = new DorsaLor.Quests.Scripted.QuestLeagueInfo(qsi, status, playerInfo, subscriber);
                                break;
                            case "QuestWelcome":
                                quest = new DorsaLor.Quests.Scripted.QuestWelcome(qsi, status, playerInfo, subscriber);
                                break;
                            case "QuestPlanetEnvade":
                                quest = new DorsaLor.Quests.Scripted.QuestPlanetEnvade(qsi, status, playerInfo, subscriber);
                                break;
                            case "QuestPlanetDefend":
                                quest = new DorsaLor.Quests.Scripted.QuestPlanetDefend(qsi, status, playerInfo, subscriber);
                                break;
                            case "QuestBeforeEnvade":
                                quest = new DorsaLor.Quests.Scripted.QuestBeforeEnvade(qsi, status, playerInfo, subscriber);
                                break;
                            case "QuestPlanetEnvade_New":
                                quest = new DorsaLor.Quests.Scripted.QuestPlanetEnvade_New(qsi, status, playerInfo, subscriber);
                                break;
                            case "QuestBeforeBuild":
                                quest = new DorsaLor.Quests.Scripted.QuestBeforeBuild(qsi, status, playerInfo, subscriber);
                                break;
                            case "QuestHouse":
                                quest = new DorsaLor.Quests.Scripted.QuestHouse(qsi, status, playerInfo, subscriber);
                                break;
                            case "QuestHireArmy":
                                quest = new DorsaLor.Quests.Scripted.QuestHireArmy(qsi, status, playerInfo, subscriber);
                                break;
                            case "QuestBuild2":
                                quest = new DorsaLor.Quests.Scripted.QuestBuild2(qsi, status, playerInfo, subscriber);
                                break;
                            default:
                                // Unrecognized scripted class names fall back to QuestScripted,
                                // unlike the Regular branch.
                                quest = new DorsaLor.Quests.Scripted.QuestScripted(qsi, status, playerInfo, subscriber);
                                break;
                        }
                    }
                }
                break;

        }
        return quest;
    }


    /// <summary>
    /// The list returned here is the one filled by the linking pass in PrepareQuests. Returns null
    /// if not prepared or the id is unknown.
    /// </summary>
    public static List<QuestCommonInfo> GetAllChildren(int questId)
    {
        if (m_Instance == null) return null;

        if (!m_Instance.m_AllQuests.ContainsKey(questId)) return null;

        QuestCommonInfo questInfo = m_Instance.m_AllQuests[questId];
        return questInfo.ChildQuestsInfo;
    }

    public static List<QuestCommonInfo> GetAllChildren(QuestBase quest)
    {
        // The quest must be non-null, since its QuestInfo is read directly.
        return GetAllChildren(quest.QuestInfo.QuestId);
    }

    public static QuestCommonInfo GetQuestInfo(int questId)
    {
        // Uses the indexer directly, so an unknown id throws KeyNotFoundException instead of
        // returning null as GetQuestById does.
        return m_Instance == null ? null : m_Instance.m_AllQuests[questId];
    }

    /// <summary>
    /// Order matters. All definitions, regular and scroll, are loaded before linking, so parent ids
    /// from either source can be resolved.
    /// </summary>
    public static void PrepareQuests(JSONClass data)
    {
        m_Instance = new QuestsManager();

        m_Instance.m_AllQuests = new Dictionary<int, QuestCommonInfo>();
        m_Instance.m_ScrollTaskGroups = new List<STaskGroup>();

        PrepareRegularQuests(data["NewQuests"].AsObject);
        PrepareScrollTasks(data);

        foreach (var item in m_Instance.m_AllQuests)
        {
            QuestCommonInfo questInfo = item.Value;
            // Links only when every listed parent exists. With Parents [10, 20] and 20 missing,
            // nothing is linked: parent 10 does not gain this child and the quest gets no parent
            // map.
            if (questInfo.HasParent)
            {
                List<int> parents = questInfo.Parents;

                if (parents.All(parentId => m_Instance.m_AllQuests.ContainsKey(parentId)))
                {
                    Dictionary<int, QuestCommonInfo> parentsInfo = new Dictionary<int, QuestCommonInfo>();

                    // Each parent records this quest as a child, and the quest receives a map of
                    // its parents keyed by id. A repeated id in Parents would make the map's Add
                    // throw.
                    parents.ForEach(parentId =>
                    {
                        QuestCommonInfo parentInfo = m_Instance.m_AllQuests[parentId];

                        parentInfo.AddChildQuest(questInfo);
                        parentsInfo.Add(parentId, parentInfo);
                    });

                    questInfo.SetParentsQuestsInfo(parentsInfo);
                }
            }
        }
    }

    /// <summary>
    /// Groups are parsed first because each ScrollTaskCommonInfo receives the group list and is
    /// then attached to its matching group.
    /// </summary>
    private static void PrepareScrollTasks(JSONClass data)
    {
        JSONClass stasksGroupsJson = data["ScrollTaskGroups"].AsObject;
        JSONClass tasksJson = data["ScrollTasks"].AsObject;

        Dictionary<string, JSONNode> groupsDictionary = stasksGroupsJson.GetDictionary();
        foreach (var item in groupsDictionary)
        {
            JSONClass taskGroupJson = item.Value.AsObject;
            STaskGroup parsedGroup = STaskGroup.Parse(taskGroupJson);

            // Groups that STaskGroup.Parse rejects with null are dropped.
            if (parsedGroup != null)
                m_Instance.m_ScrollTaskGroups.Add(parsedGroup);
        }


        Dictionary<string, JSONNode> tasksDictionary = tasksJson.GetDictionary();
        foreach (var item in tasksDictionary)
        {
            JSONClass scrollTaskJson = item.Value.AsObject;
            JSONClass scrollTaskParamsJson = scrollTaskJson["params"].AsObject;

            // An entry is skipped only when "enable" is present and equals 0. A missing key counts
            // as enabled.
            if (scrollTaskParamsJson.ContainsKey("enable") && scrollTaskParamsJson["enable"].AsInt == 0)
            {
                continue;
            }

            // Only ScrollTask entries are kept from this section. Any other questtype leaves info
            // null and the entry is ignored.
            QuestType questtype = EnumHelper.ParseEnum<QuestType>(scrollTaskParamsJson["questtype"]);

            QuestCommonInfo info = null;
            switch (questtype)
            {
                case QuestType.ScrollTask:

                    // The JSON key must parse as an integer quest id, or int.Parse throws.
                    ScrollTaskCommonInfo scrollTaskCommonInfo = new ScrollTaskCommonInfo(int.Parse(item.Key), scrollTaskJson, m_Instance.m_ScrollTaskGroups);
                    // A group with the task's Group value must already exist, because the result
                    // of Find is used directly.
                    m_Instance.m_ScrollTaskGroups.Find(group => group.Group == scrollTaskCommonInfo.Group.Group).AddQuest(scrollTaskCommonInfo);

                    info = scrollTaskCommonInfo;
                    break;
            }

            if (info!=null)
                m_Instance.m_AllQuests.Add(info.QuestId, info);

        }
    }

    /// <summary>
    /// Entry keys are parsed as integer quest ids. Scripted entries become QuestScriptedInfo, which
    /// GetQuest needs to pick a scripted class. Every other type becomes a plain QuestCommonInfo.
    /// </summary>
    private static void PrepareRegularQuests(JSONClass questsJson)
    {

        Dictionary<string, JSONNode> jsonQuests = questsJson.GetDictionary();

        foreach (var item in jsonQuests)
        {
            JSONClass questJson = item.Value.AsObject;
            JSONClass questJsonParams = questJson["params"].AsObject;

            if (questJsonParams.ContainsKey("enable") && questJsonParams["enable"].AsInt == 0)
            {
                continue;
            }

            QuestType questtype = EnumHelper.ParseEnum<QuestType>(questJsonParams["questtype"]);

            QuestCommonInfo info = null;
            switch (questtype)
            {
                case QuestType.Regular:
                    info = new QuestCommonInfo(int.Parse(item.Key), questJson);
                    break;

                case QuestType.Scripted:
                    info = new QuestScriptedInfo(int.Parse(item.Key), questJson);
                    break;

                default:
                    info = new QuestCommonInfo(int.Parse(item.Key), questJson);
                    break;
            }

            // Unlike the scroll-task pass, every enabled entry is stored, whatever its type.
            m_Instance.m_AllQuests.Add(info.QuestId, info);

        }

    }
}
