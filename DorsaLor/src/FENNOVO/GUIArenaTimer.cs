using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace FENNOVO
{
    /// <summary>
    /// Arena time left ("mm:ss") and the hit points of the teams' buildings (a label per team,
    /// the sum of their buildings in percent), for the timed arena modes.
    /// </summary>
    public class GUIArenaTimer : MonoBehaviour, IUpdateble
    {
        public Text m_LblTime;
        public Text[] m_LblTeamHP;

        private bool m_Visible;
        private bool m_Started;
        private int m_LastTime = int.MinValue;
        private List<BuildingBase> m_Buildings = new List<BuildingBase>();

        public bool Visible
        {
            get { return m_Visible; }
            private set { m_Visible = value; }
        }

        public void Init()
        {
            m_Started = true;
            m_LastTime = int.MinValue;
            m_Buildings.Clear();
            Localize();
        }

        /// <summary>
        /// The time is numbers only; it is written again on the next update.
        /// </summary>
        public void Localize()
        {
            m_LastTime = int.MinValue;
        }

        public void Hide(bool hide)
        {
            gameObject.SetActive(!hide);
            Visible = !hide;
        }

        public virtual bool isInitialized()
        {
            return m_Started;
        }

        public virtual bool isUpdateAllowed()
        {
            return isInitialized() && Visible;
        }

        /// <summary>
        /// The text changes only when the whole seconds do; past the end it shows 00:00.
        /// </summary>
        public virtual void UpdateObject(float time)
        {
            int left = Mathf.Max(GUIManager.m_MyGameManager.m_ArenaManager.GetTimeLeft(), 0);
            if (left == m_LastTime)
                return;
            m_LastTime = left;
            m_LblTime.text = LocalizationManager.GetTime(left / 60, left % 60);
        }

        public void AddObject(BaseObject obj)
        {
            BuildingBase building = obj as BuildingBase;
            if (building != null && !m_Buildings.Contains(building))
            {
                m_Buildings.Add(building);
                UpdateTeamsHP();
            }
        }

        public void ObjHPChange(BaseObject obj)
        {
            if (obj is BuildingBase && m_Buildings.Contains((BuildingBase)obj))
                UpdateTeamsHP();
        }

        /// <summary>
        /// Label i shows team i + 1 (the mob tags count teams from 1).
        /// </summary>
        void UpdateTeamsHP()
        {
            if (m_LblTeamHP == null)
                return;
            for (int t = 0; t < m_LblTeamHP.Length; t++)
            {
                int hp = 0, maxHP = 0;
                for (int i = 0; i < m_Buildings.Count; i++)
                {
                    if (m_Buildings[i] != null && (int)m_Buildings[i].mobTag == t + 1)
                    {
                        hp += m_Buildings[i].HitPoints;
                        maxHP += m_Buildings[i].MaxHitPoints;
                    }
                }
                m_LblTeamHP[t].text = (maxHP > 0 ? hp * 100 / maxHP : 0) + "%";
            }
        }

        public void GameManagerDestroy()
        {
            m_Buildings.Clear();
            m_Started = false;
            Hide(true);
        }
    }
}
