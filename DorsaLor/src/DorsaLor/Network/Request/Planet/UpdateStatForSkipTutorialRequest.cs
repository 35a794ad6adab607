/*
 * Reports a skipped arena tutorial by name. When the server answers with status ok, it marks that
 * arena tutorial completed in the local player statistics before base handling runs.
 */
using System;
using DorsaLor.Quests;

namespace DorsaLor.Network.Request.Planet
{
    public sealed class UpdateStatForSkipTutorialRequest : PlanetBaseRequest
    {
        public UpdateStatForSkipTutorialRequest(string arenaName, BaseRequest.EventCallback callback) : base(callback)
        {
            m_Request["name"] = arenaName;
        }

        public override void CheckResponce(RequestManager manager)
        {
            string status = m_Responce["status"];
            // The comparison is exact and case-sensitive, so a missing or different status skips
            // the local update.
            if (string.Equals(status, "ok"))
            {
                string tutorialName = m_Request.ContainsKey("name") ? m_Request["name"] : null;
                if (!string.IsNullOrEmpty(tutorialName))
                {
                    manager.m_MyGameManager.m_LandLord.PlayerStatistics.CompleteArenaTutorial(tutorialName);
                }
            }

            base.CheckResponce(manager);
        }
    }
}
