/*
 * Builds a team before a match: clients subscribe for events, players are invited into slots,
 * custom matches are created with an entry price and, in one overload, win and lose prices, and
 * the queue is joined by arena name or left.
 */
using DorsaLor.Network.Chat;

namespace FENNOVO
{
    public enum AssemblingTeam
    {
        Player,
        Enemy,
    }

    public interface IAssembleTeamService
    {
        void Subscribe(IAssembleTeamClient client);

        void Unsubscribe(IAssembleTeamClient client);

        void InvitePlayer(AssembleTeamSlot slot, string playerId);

        void InviteSpectrator(string playerId);

        void SendInviteToChat(ChatRoom.ChatType channel);

        InstanceErrors CreateCustomMatch(string arena, Price forEnter);

        InstanceErrors CreateCustomMatch(string arena, Price forEnter, Price forWin, Price forLose);

        void Leave();

        bool CanSendInviteToChat(ChatRoom.ChatType channel);

        bool IsPlayerSpectrator();

        void Handle();

        void SetPlayerQueryState(bool state);

        void JoinQueue(string arenaName);

        void LeaveQueue();

        int CountMembers();

        bool isPartyFull();
    }
}
