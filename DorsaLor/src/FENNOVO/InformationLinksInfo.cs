using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using DorsaLor.Utilities;

namespace FENNOVO
{
	/// <summary>
	/// Информация об онлайн-ресурсе
	/// </summary>
	public class InformationLinksInfo : MonoBehaviour 
	{
        #region Private Fields
        /// <summary>
        /// Чтобы была возможность перехода на интернет-ресурс
        /// </summary>
        public TextButton m_SelectButton;


        /// <summary>
        /// Соц-сеть
        /// </summary>
        public Image m_NetworkImage;


        /// <summary>
        /// Действие
        /// </summary>
        public Text m_LinkText;

        /// <summary>
        /// Ссылка на ресурс
        /// </summary>
        public string m_Link;

        /// <summary>
        /// Обработчик выбора ресурса
        /// </summary>
        public UnityAction<InformationLinksInfo> m_OnInformationLinksInfoSelect;

        /// <summary>
        /// Информация о ссылке 
        /// </summary>
        private CommonParameters.WinInfromationLink m_WinInfromationLink;
        #endregion


        #region Getters/Setters
        /// <summary>
        /// Свойства контента
        /// </summary>
        public CommonParameters.WinInfromationLink WinInfromationLink 
		{
			get 
			{ 
				return m_WinInfromationLink; 
			}
			set 
			{ 
				// Setting the data refreshes the element's UI at once.
				m_WinInfromationLink = value;
				SetInfo();
			}
		}
        #endregion

        /// <summary>
		/// Инициализация
		/// </summary>
        public void Awake()
        {
            m_SelectButton.m_OnBtnClickClbck += OnInformationLinksInfoSelect;
        }

        /// <summary>
        /// Нажатие кнопки перехода на интерент-ресурс
        /// </summary>
        private void OnInformationLinksInfoSelect(ComplexButton complexButton)
        {
            if (m_OnInformationLinksInfoSelect != null)
            {
                m_OnInformationLinksInfoSelect(this);
            }
        }

        /// <summary>
        /// Настройка интерфейса
        /// </summary>
        private void SetInfo()
        {
            m_LinkText.text = LocalizationManager.GetLocalization(m_WinInfromationLink.m_TextLocal);
            // The link is copied into m_Link, which is what the selection handler opens.
            m_Link = m_WinInfromationLink.m_Link;
            m_SelectButton.SetText(LocalizationManager.GetLocalization("win_il_go"));
            Sprite sprite = InformationLinksDataBase.Instance.GetSprite(m_WinInfromationLink.m_SocialNetId);
            // Without a sprite the image keeps its previous sprite and aspect ratio.
            if (sprite != null)
            {
                m_NetworkImage.sprite = sprite;
                // Needs an AspectRatioFitter on the image. The ratio is width over height, e.g.
                // 128x64 gives 2.
                m_NetworkImage.GetComponent<AspectRatioFitter>().aspectRatio = sprite.rect.size.x / sprite.rect.size.y;
            }
        }
    }
}
