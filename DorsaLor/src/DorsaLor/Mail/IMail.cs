/*
 * Mailbox contract: refresh, list, add, delete and claim rewards, plus On methods that take
 * JSONClass data for fetched and deleted mail.
 */
using System.Collections.Generic;
using SimpleJSONExt;

namespace DorsaLor.Mail
{
    public interface IMail
    {
        void UpdateInformation();

        void DeleteMail(string mailId);

        void OnGetMails(JSONClass json);

        void AddMail(JSONClass data, bool notif = false);

        void OnDeleteMail(JSONClass json);

        InstanceErrors ClaimMailReward(string mailId);

        List<MailMessage> GetMails();

        List<MailMessage> GetMailsToShow();
    }
}
