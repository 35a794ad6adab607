/*
 * A start-of-game dialog offering to skip or to start the tutorial. Both buttons go through
 * GUIManager.ButtonClick, and their work runs only when its callback reports allow as true. Each
 * path then stores the newbie skill level, writes the skip-tutorial flag and registers the player
 * with APIClient. The two paths differ only in the flag value they store.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using DorsaLor.Info;
using DorsaLor.Scripts;
using DorsaLor.Network.API;

namespace FENNOVO
{
    public class GUICanvasStartGame : GUICanvasDialogBox
    {
        //region INSPECTOR FIELDS

        public Text m_Header;
        public Text m_Message;

        public IcoTextButton m_BtnSkipTut;
        public IcoTextButton m_BtnStartTut;

        //endregion
        //region EVENT HANDLERS

        protected override void Awake()
        {
            // The window type is assigned before base.Awake runs, so it is already set for
            // anything the base does in Awake.
            m_WType = WindowType.StartGame;
            base.Awake();
            m_BtnSkipTut.m_OnBtnClickClbck += SkipTutorial;
            m_BtnStartTut.m_OnBtnClickClbck += StartTutorial;
        }

        //endregion
        #region OVERRIDED METHODS

        public override void Localize()
        {
            // Every visible text, including both button labels, comes from localization keys, so
            // the dialog has no fixed strings.
            m_Header.text = LocalizationManager.GetLocalization("w_sg_h");
            m_Message.text = LocalizationManager.GetLocalization("w_sg_mc");
            m_BtnSkipTut.SetText(LocalizationManager.GetLocalization("w_sg_skt"));
            m_BtnStartTut.SetText(LocalizationManager.GetLocalization("w_sg_stt"));
        }

        #endregion
        //region METHODS

        private void SkipTutorial(ComplexButton btn)
        {
            GUIManager.m_Instance.ButtonClick(delegate(bool allow)
            {
                if(allow)
                {
                    // The order is skill level, then the tutorial flag, then registration, so both
                    // prefs are written before the registration request is sent.
                    SetDefaultExperience();
                    PlayerPrefsHelper.SetSkilpTutorial(true);
                    APIClient.Instance.RegisterPlayer(null);
                }
            }, false);           
        }

        private void StartTutorial(ComplexButton btn)
        {
            GUIManager.m_Instance.ButtonClick(delegate(bool allow)
            {
                if(allow)
                {
                    SetDefaultExperience();
                    PlayerPrefsHelper.SetSkilpTutorial(false);
                    APIClient.Instance.RegisterPlayer(null); 
                }
            }, false);          
        }

        private void SetDefaultExperience()
        {
            // The skill level is stored as the string form of PlayExperience.Newbie, not as the
            // enum's number.
            PlayerPrefsHelper.SetSkillLevel(PlayExperience.Newbie.GetStringFromEnum());
        }

        //endregion


    }
}
