/*
 * Shows a window where the player picks a play-experience level from a row of toggles and then
 * presses a play button. Awake hooks the play button and the tutorial toggle once, and each
 * OnEnable clears any earlier choice, refills the toggles and turns the tutorial toggle back on.
 * Clicking a toggle stores its index as the chosen experience and reveals the tutorial group. Play
 * asks GUIManager for permission before it saves the skill level and starts player registration.
 * Closing or hiding the window resets the choice and clears every toggle.
 */
using UnityEngine;
using UnityEngine.UI;
using DorsaLor.Info;
using DorsaLor.Network.API;
using DorsaLor.Scripts;

namespace FENNOVO
{
    public class GUICanvasExperience : GUICanvasBaseWindow
    {
        public Text m_Header;
        public IcoTextButton_New m_BtnPlay;

        [Header("Experience toggles")]
        public IcoTextToggle_New[] m_ExpToggles;
        public ToggleGroup m_TglGroup;

        public GameObject m_GrTglTutorial;
        public Text m_SkipTutorial;
        public Toggle m_TglTutorial;

        /// <summary>
        /// Experience picked by the last toggle click; it is read by Play only.
        /// </summary>
        private PlayExperience m_EType;
        /// <summary>
        /// Set by SetExperience and cleared by ResetExperience; its negation is what the play
        /// button receives through SwitchElement.
        /// </summary>
        private bool m_ExperienceSet;

        protected override void Awake()
        {
            base.Awake();
            m_WType = WindowType.Experience;

            // Subscribed once in Awake, so reopening the window does not add a second Play
            // handler.
            m_BtnPlay.m_OnBtnClickClbck += Play;

            m_TglTutorial.onValueChanged.AddListener(TutorialChange);
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            // Runs before the toggles are filled, so the play button and tutorial group start in
            // the "nothing chosen" state on every open.
            ResetExperience();
            InitExpToggles();
            TurnOnTutorial();
        }

        public override void Localize()
        {
            base.Localize();
            m_BtnPlay.GiveData(LocalizationManager.c_Play);
            m_Header.text = LocalizationManager.GetLocalization("win_skill_h");
            m_SkipTutorial.text = LocalizationManager.GetLocalization("win_skill_t");
        }

        private void InitExpToggles()
        {
            // Only as many toggles as there are both enum names and toggle slots are filled. For
            // example, 3 experience names and 5 toggles fill toggles 0 to 2 and leave toggles 3
            // and 4 untouched.
            int lengthExp = System.Enum.GetNames(typeof(PlayExperience)).Length;
            int lengthTgl = m_ExpToggles.Length;

            int min = Mathf.Min(lengthExp, lengthTgl);

            string exp = string.Empty;
            Sprite sprite = null;
            GameObject prefab = null;

            PlayExperience ePE = PlayExperience.Newbie;
            byte iEmSprtId = 0;

            for (int i = 0; i < min; i++)
            {
                m_ExpToggles[i].Hide(false);
                // The toggle at index i stands for enum value i, and SetExperience maps a clicked
                // toggle back to a value the same way.
                ePE = (PlayExperience)i;
                exp = LocalizationManager.GetPlayerExperienceLocalization(ePE);
                iEmSprtId = PrefabManager.GetEmojiFromPlayExperience(ePE);
                sprite = GUIPool.m_Instance.GetEmojiIcon(iEmSprtId);
                var holder = PrefabManager.LoadEmojiIconPrefab(iEmSprtId) as GameObject;
                // A copy of the emoji prefab is made only when the load returns a GameObject.
                if(holder != null)
                    prefab = Instantiate(holder);

                m_ExpToggles[i].GiveData(sprite, exp, prefab);
                // Assigned with "=" rather than "+=", so refilling on each OnEnable replaces the
                // callback instead of stacking it.
                m_ExpToggles[i].m_OnClickClbck_New = SetExperience;
            }
        }

        private void TurnOnTutorial()
        {
            m_TglTutorial.isOn = true;
        }

        #region On...

        /// <summary>
        /// A checked toggle means the tutorial is wanted, so the stored skip flag is the inverse of
        /// the toggle state.
        /// </summary>
        private void TutorialChange(bool on)
        {
            PlayerPrefsHelper.SetSkilpTutorial(!on);
        }

        /// <summary>
        /// Finds the clicked toggle by reference in m_ExpToggles. A toggle that is not in the array
        /// leaves idx at -1, and nothing changes.
        /// </summary>
        private void SetExperience(ComplexToggle tgl)
        {
            int idx = -1;

            for (int i = 0; i < m_ExpToggles.Length; i++)
            {
                if (m_ExpToggles[i] == tgl)
                {
                    idx = i; 
                    break;
                }
            }

            if (idx >= 0)
            {
                m_EType = (PlayExperience)idx;
                m_ExperienceSet = true;
                m_BtnPlay.SwitchElement(!m_ExperienceSet);
                m_GrTglTutorial.SetActive(true);
            }
        }

        private void ResetExperience()
        {
            m_ExperienceSet = false;
            m_BtnPlay.SwitchElement(!m_ExperienceSet);
            m_GrTglTutorial.SetActive(false);
        }

        /// <summary>
        /// The save and registration happen only when GUIManager's ButtonClick callback reports
        /// allow as true. m_EType is stored as a string produced by StringBuffer.
        /// </summary>
        private void Play(ComplexButton cbtn)
        {
            GUIManager.m_Instance.ButtonClick((allow) =>
            {
                if (allow)
                {
                    PlayerPrefsHelper.SetSkillLevel(StringBuffer.GetStringFromEnum(m_EType));

                    APIClient.Instance.RegisterPlayer(null);
                }
            });
        }

        protected override void OnBeforeAnyCloseOrHide()
        {
            base.OnBeforeAnyCloseOrHide();
            ResetToggles();
        }
        #endregion

        private void ResetToggles()
        {
            ResetExperience();
            // Turns every toggle in the group off, so no experience looks selected the next time
            // the window opens.
            m_TglGroup.SetAllTogglesOff();
            for (int i = 0; i < m_ExpToggles.Length; i++)
            {
                m_ExpToggles[i].ClearForBuffer();
            }
        }
    }
}
