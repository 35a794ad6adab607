/*
 * Listener for team assembly events, registered through IAssembleTeamService.Subscribe: slot
 * changes, party disbanding and size, queue entry and the forced-queue countdown.
 */
namespace FENNOVO
{
    public interface IAssembleTeamClient
    {
        void OnClearMemberSlot(AssembleTeamSlot slot);
        void OnMemberWait(AssembleTeamSlot slot, string playerId);
        void OnMemberAccepted(AssembleTeamSlot slot, string playerId, TeamMemberData data);
        void OnPartyDisbanded();
        void OnPartyChangeSize(int count);
        void OnSpectratorCountChange(int count);
        void OnEnterQueue();
        void OnPreareToForceQueue(bool value);
        void OnForceQueueCountdown(int seconds);
    }
}
