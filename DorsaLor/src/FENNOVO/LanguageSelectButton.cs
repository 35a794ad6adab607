/*
 * Shows one language choice. Setting Language fills the name and thank-you texts from
 * LocalizationManager, and shows the selection mark only when that language equals the one
 * PlayerPrefsHelper returns. A click on the inner ComplexButton is passed on to m_OnLanguageSelect
 * with this instance.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using DorsaLor.Scripts;

namespace FENNOVO
{
	public class LanguageSelectButton : MonoBehaviour 
	{
		public ComplexButton m_SelectButton;
		public Image 		 m_SelectImage;
		public Text			 m_LanguageName;
		public Text			 m_ThxText;

		/// <summary>
		/// Stays null until a listener is assigned; clicks are then ignored.
		/// </summary>
		public UnityAction<LanguageSelectButton> m_OnLanguageSelect;

		private SystemLanguage m_Language;
		public SystemLanguage Language { 
			get { return m_Language;}
			set { SetInfo(value);	}
		}

		public void Awake()
		{
			m_SelectButton.m_OnBtnClickClbck += OnLanguageSelect;
		}

		private void OnLanguageSelect(ComplexButton complexButton)
		{
			if (m_OnLanguageSelect != null)
			{
				m_OnLanguageSelect(this);
			}
		}

		private void SetInfo(SystemLanguage language)
		{
			m_Language = language;
			m_LanguageName.text = LocalizationManager.GetLanguageLocalization(language);
			m_ThxText.text = LocalizationManager.GetLanguageThxLocalization(language);
			m_SelectImage.gameObject.SetActive(PlayerPrefsHelper.GetLanguage() == language);
		}
	}
}
