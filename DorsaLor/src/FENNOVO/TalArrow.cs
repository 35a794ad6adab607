/*
 * Shows one connector image of the talent tree, choosing an orange sprite for a learnt link and a
 * blue one otherwise. Edge pieces use arrow sprites, and other pieces use line sprites.
 */
namespace FENNOVO
{
    using System;
    using UnityEngine;
    using UnityEngine.UI;
    
    public class TalArrow : MonoBehaviour 
    {
        public enum ArrowType
        {
            ArrowOrange = 0,
            ArrowBlue = 1,
            LineOrange = 2,
            LineBlue = 3
        }

        public Image m_Image;
        public bool m_Edge = false;
        [NonSerialized]
        public RectTransform m_RTransform = null;
        
        private ArrowType m_AType;

        private void Awake()
        {
            m_RTransform = transform as RectTransform;
        }

        public void Switch(bool on)
        {
            gameObject.SetActive(on);
        }

        /// <summary>
        /// For example, with m_Edge true and learnt false the result is ArrowBlue; with m_Edge
        /// false and learnt true it is LineOrange. The sprite comes from GUIPool.
        /// </summary>
        public void SetLearnt(bool learnt)
        {
            if (learnt)
            {
                m_AType = m_Edge ? ArrowType.ArrowOrange : ArrowType.LineOrange;
            }
            else
            {
                m_AType = m_Edge ? ArrowType.ArrowBlue : ArrowType.LineBlue;
            }
            m_Image.sprite = GUIPool.m_Instance.GetArrowImage(m_AType);
        }
    }
}
