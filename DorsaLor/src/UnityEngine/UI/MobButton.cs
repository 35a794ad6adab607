/*
 * Army slot hex that shows a mob's weight and image when occupied, and a plus or lock when empty.
 * MobType.Count marks an empty slot.
 */
using System;

namespace UnityEngine.UI
{
    public class MobButton : HexButton
    {
        public Graphic m_Back;
        public Image m_ImgIcon;
        public GameObject m_Plus;

        #region Vars

        [NonSerialized]
        public MobType m_MType;

        [NonSerialized]
        public bool m_Occupied;

        #endregion

        #region Overrides

        protected override void Awake()
        {
            base.Awake();
        }

        #endregion

        #region Functions

        public void SetInfo(MobType mtype, int weight)
        {
            m_MType = mtype;
            m_Occupied = m_MType != MobType.Count ? true : false;
            
            m_Header.text = m_Occupied ? weight.ToString() : string.Empty;
            m_ImgIcon.sprite = m_Occupied ? FENNOVO.GUIPool.m_Instance.GetMobImage(m_MType) : null;
        }

        /// <summary>
        /// An occupied slot is never switched off, because off becomes false and force becomes
        /// true. Empty and off shows the lock and a dimmed back; empty and on shows the plus.
        /// Returns true even if the base refuses.
        /// </summary>
        public override bool SwitchButton( bool off, bool force = false )
        {
            base.SwitchButton(m_Occupied ? false : off, true);

            m_Back.color = off && !m_Occupied ? FENNOVO.GUIColors.NON_INTER : FENNOVO.GUIColors.DEFAULT;
            m_ImgIcon.gameObject.SetActive( m_Occupied );
            m_Panel.SetActive( m_Occupied );
            m_Lock.SetActive( !m_Occupied && off );
            m_Plus.SetActive( !m_Occupied && !off );

            return true;
        }

        #endregion
    }
}
