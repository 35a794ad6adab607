/*
 * Shows one player in a score list: hero face icon, kill count and place. Awake blanks the texts
 * and hides the object, and Parse shows it again with the player's data.
 */
using UnityEngine;
using UnityEngine.UI;

namespace FENNOVO
{
    public class ScorePlayerInfo : MonoBehaviour
    {
        public Image m_Icon;
        public Text m_Kills;
        public Text m_Place;

        private RectTransform m_RTransform;

        private void Awake()
        {
            m_RTransform = transform as RectTransform;
            m_Kills.text = string.Empty;
            m_Place.text = string.Empty;
            gameObject.SetActive(false);
        }

        public void Parse(PlayersInfo info)
        {
            if (!gameObject.activeSelf)
                gameObject.SetActive(true);

            // Players without an avatar get the Destruction hero icon.
            if (info.avatar != null)
            {
                SetIcon(info.avatar.m_HeroType);
            }
            else
            {
                SetIcon(HeroType.Destruction);
            }
            
            SetKills(info.m_KillsCount);
        }

        void SetIcon(HeroType htype)
        {
            m_Icon.sprite = GUIPool.m_Instance.GetHeroFaceIcon(htype);
        }

        public void SetAsFirst()
        {
            m_RTransform.SetAsFirstSibling();
        }

        public void SetKills(int value)
        {
            // Zero or negative kills show a blank rather than "0".
            m_Kills.text = value > 0 ? value.ToString() : string.Empty;
        }

        public void SetPlace(int num)
        {
            // Only places up to 3 get a label, e.g. 2 gives "#2" and 5 gives an empty string.
            if(num > 3)
            {
                m_Place.text = string.Empty;
            }
            else
            {
                m_Place.text = "#" + num.ToString();
            }
        }
    }
}
