/*
 * Drives the team-assembly window for a chosen arena: the arena name passed through GiveData
 * initialises m_AssembleTeam. The Play button joins or leaves the arena queue, depending on
 * whether the request manager reports the player as queued. Arena events from GUIEventManager and
 * party callbacks from AssembleTeamService refresh the button and the queue flag on
 * m_AssembleTeam, and most of them do nothing while the window is hidden. The window closes and
 * reopens the previous one when the arena is ready, the party disbands, a forced queue is
 * announced or the player exits. The service subscription made in Awake is dropped in OnDestroy.
 */
using SimpleJSONExt;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace FENNOVO
{
public sealed class GUICanvasAssembleTeam : GUICanvasWindow, IAssembleTeamClient
{
    public AssembleTeamInfo m_AssembleTeam;

    public TextButton m_Play;
    public Text m_AllPlayers;
    public CommonButton m_BtnEscape;

    private string m_PlayLocalized;
    private string m_CancelLocalized;

    protected override void Awake()
    {
        base.Awake();

        m_Play.Init();

        m_WType = WindowType.AssembleTeam;

        m_BtnEscape.onClick.AddListener(OnBtnExit);
        m_Play.m_OnBtnClickClbck += OnPlay;

        GUIEventManager.m_OnArenaRequestClbck += ArenaRequested;
        GUIEventManager.m_OnArenaConfirmFailed += ArenaConfirmFail;
        GUIEventManager.m_OnArenaCancelClbck += ArenaCanceled;
        GUIEventManager.m_OnArenaSceneCreateFailClbck += ArenaCreateFail;
        GUIEventManager.m_OnArenaSceneIsReadyClbck += ArenaIsReady;
        AssembleTeamService.Instance.Subscribe(this);
    }

    public override void GiveData(object obj)
    {
        string arena = obj as string;
        InitFlower(arena);
    }

    public override void GiveData(params object[] obj)
    {
        // Only the first argument is read, and a value that is not a string yields a null arena.
        string arena = obj[0] as string;
        InitFlower(arena);
    }

    private void InitFlower(string arena)
    {
        m_AssembleTeam.Init(this, arena);
    }

    protected override void OnEnable()
    {
        base.OnEnable();

        UpdateQueueReleatedUI();
    }

    public override void Localize()
    {
        base.Localize();
        // UpdatePlay reads these cached labels to show Play or Cancel on the same button.
        m_PlayLocalized = LocalizationManager.GetLocalization("win_play");
        m_CancelLocalized = LocalizationManager.GetLocalization("win_cancel");
        m_AllPlayers.text = LocalizationManager.GetLocalization("win_at_ap");
    }

    private void OnPlay(ComplexButton arg0)
    {
        // The queue state is checked only after the click is allowed, and the chosen action then
        // goes through its own ButtonClick check.
        GUIManager.m_Instance.ButtonClick(
            delegate(bool allow)
            {
                if (allow)
                {
                    bool queued = GUIManager.m_MyGameManager.m_RequestManager.IsInQueue();

                    if (queued)
                    {
                        CancelArena();
                    }
                    else
                    {
                        RequestArena();
                    }
                }
            }, false);
    }

    private void RequestArena()
    {
        GUIManager.m_Instance.ButtonClick(
            delegate(bool allow)
            {
                if (allow)
                {
                    // Joins with the arena currently selected in GUICanvasPreArena, not the arena
                    // string given to GiveData.
                    AssembleTeamService.Instance.JoinQueue(GUICanvasPreArena.SelectedArena);
                }
            }, false);
    }

    private void CancelArena()
    {
        GUIManager.m_Instance.ButtonClick(
            delegate(bool allow)
            {
                if (allow)
                {
                    AssembleTeamService.Instance.LeaveQueue();
                }
            }, false);
    }

    #region Arena callbacks

    private void ArenaRequested()
    {
        if (Hidden) return;

        Debug.LogError("ArenaRequested");
        UpdateQueueReleatedUI();
    }

    private void ArenaConfirmFail(bool excluded)
    {
        if (Hidden) return;

        Debug.LogError("ArenaConfirmFail");
        // The excluded flag is not used; a failed confirmation refreshes the UI the same way as a
        // cancel.
        ArenaCanceled();
    }

    private void ArenaCanceled()
    {
        if (Hidden) return;

        Debug.LogError("ArenaCanceled");
        UpdateQueueReleatedUI();
    }

    private void ArenaCreateFail(string reason)
    {
    }

    #endregion

    private void UpdateQueueReleatedUI()
    {
        UpdatePlay();
        m_AssembleTeam.PlayerInQueue = GUIManager.m_MyGameManager.m_RequestManager.IsInQueue();
    }

    private void UpdatePlay()
    {
        bool queeud = GUIManager.m_MyGameManager.m_RequestManager.IsInQueue();
        int members = AssembleTeamService.Instance.CountMembers();

        m_Play.SetText(queeud ? m_CancelLocalized : m_PlayLocalized);

        // While queued, the button shows Cancel with its first switch flag off; otherwise that
        // flag is on only when the party is not full.
        if (queeud)
        {
            m_Play.SwitchElement(false, true);
        }
        else
        {
            bool full = AssembleTeamService.Instance.isPartyFull();
            m_Play.SwitchElement(!full, true);
        }
    }

    private void ArenaIsReady(JSONClass arg0)
    {
        if (Hidden) return;

        CloseAndOpenPrev(true);
    }

    #region IAssembleCallbacks

    public void OnClearMemberSlot(AssembleTeamSlot slot)
    {
    }

    public void OnMemberWait(AssembleTeamSlot slot, string playerId)
    {
    }

    public void OnMemberAccepted(AssembleTeamSlot slot, string playerId, TeamMemberData data)
    {
    }

    public void OnPartyDisbanded()
    {
        if (Hidden) return;

        CloseAndOpenPrev(true);
    }

    public void OnPartyChangeSize(int count)
    {
        if (Hidden) return;

        UpdatePlay();

        // If the party stops being full while queued, the queue is left automatically, still
        // through the ButtonClick check in CancelArena.
        if (!AssembleTeamService.Instance.isPartyFull() &&
            GUIManager.m_MyGameManager.m_RequestManager.IsInQueue())
        {
            CancelArena();
        }
    }

    public void OnSpectratorCountChange(int count)
    {
    }

    public void OnEnterQueue()
    {
        // Unlike most other callbacks, this one runs even when the window is hidden.
        m_Play.SwitchElement(true, true);
    }

    public void OnPreareToForceQueue(bool value)
    {
        if (Hidden) return;

        if (value)
        {
            CloseAndOpenPrev(true);
        }
    }

    public void OnForceQueueCountdown(int seconds)
    {
    }

    #endregion

    protected override void OnBtnExit()
    {
        // Unlike the Play, join and leave paths, this ButtonClick call passes true as its second
        // argument.
        GUIManager.m_Instance.ButtonClick(
            delegate(bool allow)
            {
                if (allow)
                {
                    CloseAndOpenPrev(true);
                }
            }, true);
    }

    private void OnDestroy()
    {
        AssembleTeamService.Instance.Unsubscribe(this);
    }
}
}
