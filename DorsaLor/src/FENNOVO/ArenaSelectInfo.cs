/*
 * Shows one selectable arena card with its image, localised title, level requirement and, for
 * random arenas, a bonus panel. SetData must run before any click, since the toggle handler and
 * GetArenaName both read the stored arena data. Clicking the arena image only turns the toggle on,
 * and the toggle listener reports the arena name to m_OnSelect only when the toggle becomes on.
 * Several cards can therefore act like a toggle group, with each card notifying once per
 * selection.
 */
using System;

using UnityEngine;
using UnityEngine.UI;

namespace FENNOVO
{
    public sealed class ArenaSelectInfo : MonoBehaviour
    {
        public Text m_Title;
        public Image m_ArenaImage;
        public Text m_Requirement;
        public Toggle m_SelectionToggle;
        public Button m_ArenaSelectButton;
        [Header("Random Panel")]
        public RectTransform m_RandomPanel;
        public Text m_SomeText;
        public Text m_CountText;
        public Text m_ShowelAmount;
        public Text m_Description;
        public RectTransform m_RTransform;
        ArenasInfo.ArenaInfo m_Data;
        /// <summary>
        /// Cached from ArenasInfo.CanSelectArena in SetData; it gates the image click and the
        /// toggle's interactable state.
        /// </summary>
        bool m_CanSelect;
        public Action<string> m_OnSelect;

        public void Awake()
        {
            m_SelectionToggle.onValueChanged.AddListener(new UnityEngine.Events.UnityAction<bool>(OnSelect));
            m_ArenaSelectButton.onClick.AddListener(new UnityEngine.Events.UnityAction(OnSelectByArenaImage));
        }

        void OnSelectByArenaImage()
        {
            // Only turns the toggle on and never off, so clicking an already selected card sends
            // nothing.
            if (m_CanSelect && !m_SelectionToggle.isOn) // INFO insted toggle group
            {
                m_SelectionToggle.isOn = true;
            }
        }

        public string GetArenaName()
        {
            return m_Data.m_Name;
        }

        void OnSelect(bool state)
        {
            // Turning the toggle off is ignored, so switching between cards notifies only for the
            // newly chosen one.
            if (m_OnSelect != null && state)
            {
                m_OnSelect(m_Data.m_Name);
            }
        }

        public void SetData(ArenasInfo.ArenaInfo data, bool showDescription)
        {
            m_ArenaImage.sprite = GUIPool.m_Instance.GetArenaImage(data.m_Name);

            m_Data = data;

            m_Title.text = LocalizationManager.GetArenaLocalization(data.m_Name);

            m_CanSelect = ArenasInfo.CanSelectArena(data);
            // The requirement text is filled only for locked arenas; for selectable ones the label
            // is hidden and its old text is left in place.
            if (!m_CanSelect)
            {
                string localRequirement = LocalizationManager.GetLocalization("win_pa_rpl");
                m_Requirement.text = string.Format(localRequirement, m_Data.m_RequiredBuildingLevel);
            }
            m_SelectionToggle.gameObject.SetActive(true);
            m_SelectionToggle.interactable = m_CanSelect;

            m_Requirement.gameObject.SetActive(!m_CanSelect);

            // A random arena is recognised by its name containing "RandomArena".
            bool isRandomArena = data.m_Name.Contains("RandomArena");
            SetArenaImageColor(isRandomArena);

            m_RandomPanel.ShowElement(isRandomArena);
            if (isRandomArena)
            {
                m_RandomPanel.ShowElement(true);
                m_CountText.text = "+" + CommonParameters.GetArenaInfo().GetBonusUnicoinsForRandomArena();
                m_SomeText.text = "+" + LocalizationManager.GetLocalization("win_some");

                CommonParameters.PlanetEditor data2 = CommonParameters.GetPlanetEditorInfo();
                m_ShowelAmount.text = StringBuffer.GetConcatString("+", data2.GetShowelForArena());
            }

            // Descriptions are never shown for random arenas, whatever showDescription says.
            SetDescription(data.m_Name, showDescription, isRandomArena);
        }

        private void SetDescription(string arenaName, bool showDescription, bool isRandomArena)
        {
            if (showDescription && !isRandomArena)
            {
                m_Description.enabled = true;
                m_Description.text = LocalizationManager.GetArenaDescriptionLocalization(arenaName);
            }
            else
            {
                m_Description.enabled = false;
            }
        }

        private void SetArenaImageColor(bool random)
        {
            // A selectable random arena is tinted NON_INTER rather than DEFAULT, and any locked
            // arena gets HALF_DEFAULT.
            if (random)
            {
                m_ArenaImage.color = m_CanSelect ? GUIColors.NON_INTER : GUIColors.HALF_DEFAULT;
            }
            else
            {
                m_ArenaImage.color = m_CanSelect ? GUIColors.DEFAULT : GUIColors.HALF_DEFAULT;
            }
        }
    }
}
