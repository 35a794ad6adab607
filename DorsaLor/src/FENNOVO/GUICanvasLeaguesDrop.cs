/*
 * Runs the pop-up that lists, for one league, how many scrolls each chest type holds. Two flags
 * act as a handshake. SetData stores the league and OnOldOpen marks the window open, and whichever
 * call comes second fills the cells, so their order does not matter. OnDisable resets both flags
 * and clears the drop counts.
 */
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine;

namespace FENNOVO
{
    public class GUICanvasLeaguesDrop : GUICanvasFloat
    {
        public Text m_Header;
        public CommonButton m_BtnEscape;
        public Text[] m_ChestNames;
        public Text[] m_ChestDrops;
        public Image[] m_ChestImages;
        public RectTransform[] m_ChestCells;
        private const int c_Chest_Count = 6;

        private DorsaLor.League.League m_LType;
        private bool m_LeagueSet;
        private bool m_OnOpen;

        protected override void Awake()
        {
            m_WType = WindowType.LeaguesDrop;
            base.Awake();
            m_BtnEscape.onClick.AddListener(OnBtnExit);
            // Names are cleared only here, so names from an earlier league remain until
            // overwritten. Drop counts are cleared on each disable.
            for (int i = 0; i < m_ChestNames.Length; i++)
            {
                m_ChestNames[i].text = string.Empty;
            }
            ClearDrop();
        }

        public override void Localize()
        {
            m_Header.text = LocalizationManager.GetLocalization("win_ld_h");
        }
        
        protected override void OnOldOpen()
        {
            m_OnOpen = true;
            if (!m_LeagueSet)
            {
                return;
            }
            PutChestInCells();
        }

        public void SetData(DorsaLor.League.League ltype)
        {
            m_LType = ltype;
            m_LeagueSet = true;
            if (!m_OnOpen)
            {
                return;
            }
            PutChestInCells();
        }

        private void PutChestInCells()
        {
            CommonParameters.ScrollsInChestForLeagueInfo info =
                CommonParameters.GetScrollsInfo().GetScrollsInChestInfo().GetScrollsInChestForLeague(m_LType);
            Dictionary<string, int> chestInfo = info.GetChestInfo();
            string chestName = null;
            int chestIndex = 0;
            foreach (KeyValuePair<string, int> entry in chestInfo)
            {
                // Slot is the chest index minus one, floored at 0. Example: an index of 3 gives
                // slot 2 and key "Chest_3". An index of 0 or less falls to slot 0 and key
                // "Chest_1".
                chestIndex = Mathf.Max(DropChests.GetIndexByName(entry.Key) - 1, 0);
                chestName = StringBuffer.GetConcatString("Chest_", (chestIndex + 1).ToString());
                // Each array is bounds-checked on its own, so a slot beyond an array's length is
                // skipped only for that array.
                if (chestIndex < m_ChestNames.Length)
                {
                    m_ChestNames[chestIndex].text = LocalizationManager.GetLocalization(chestName);
                }
                if (chestIndex < m_ChestImages.Length)
                {
                    m_ChestImages[chestIndex].sprite = GUIPool.m_Instance.GetStorePurchaseImage(chestName);
                }
                if (chestIndex < m_ChestDrops.Length)
                {
                    m_ChestDrops[chestIndex].text = info.GetScrollsForChest(entry.Key).ToString();
                }
            }
        }

        private void ClearDrop()
        {
            for (int i = 0; i < m_ChestDrops.Length; i++)
            {
                m_ChestDrops[i].text = string.Empty;
            }
        }

        protected override void OnBtnExit()
        {
            CloseAndOpenPrev(true);
        }

        /// <summary>
        /// Resetting both flags means the next showing fills cells only after both SetData and open
        /// happen again.
        /// </summary>
        protected override void OnDisable()
        {
            m_LeagueSet = false;
            m_OnOpen = false;
            ClearDrop();
        }
    }
}
