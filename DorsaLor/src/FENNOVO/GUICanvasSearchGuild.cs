/*
 * Shows a scrollable list of guilds from the server: a random default set, or guilds matched by
 * the name typed in the search field. A request goes out only when the request manager allows a
 * guild search. A name search also needs a non-empty field. The search button stays off while a
 * request is pending. Name-search and random-guild replies both reach CheckSearchResults through
 * listeners registered in Awake; it stores the "guilds" array and rebuilds the list, and each row
 * is parsed from that array by index. Clicking a row opens the shared action panel for that guild.
 */
using SimpleJSONExt;
using UnityEngine;
using UI = UnityEngine.UI;

namespace FENNOVO
{
	public class GUICanvasSearchGuild : GUICanvasListPage<GuildInfo>
	{
		[Header("Search")]
		public UI.ComplexButton m_BtnSearch;
		public UI.CustomInputField m_SearchField;

		[Header("For localization")]
		public UI.Text m_SearchPrompt;
		public UI.Text m_SearchHint;
		public UI.Text m_HeaderName;
		public UI.Text m_HeaderSize;
		public UI.Text m_HeaderScore;

		/// <summary>
		/// Latest "guilds" array from a server reply; it stays null until the first reply arrives,
		/// which is what makes OnSetupData request data, and ItemCount reads zero until then.
		/// </summary>
		JSONArray m_SearchResults;

		protected override PrefabUnsorted PrefabType
		{
			get { return PrefabUnsorted.GuildInfo; }
		}

		protected override int ItemCount
		{
			get { return m_SearchResults == null ? 0 : m_SearchResults.Count; }
		}

		bool CanSearchNow
		{
			get { return GUIManager.m_MyGameManager.m_RequestManager.CanSearchForGuild(); }
		}

		protected override void OnSetupElement(GuildInfo info, int index)
		{
			// An entry that is not a JSON object reaches ParseJson as null through the as cast.
			info.ParseJson(m_SearchResults[index] as JSONClass);
		}

		protected override void OnSetupData()
		{
			HideActionPanel();

			// Only asks the server when no reply has been stored yet, so reopening the page reuses
			// the earlier results.
			if (m_SearchResults == null)
			{
				if (string.IsNullOrEmpty(m_SearchField.text))
				{
					GetDefaultGuilds();
				}
				else
				{
					Search();
				}
			}
		}

		void GetDefaultGuilds()
		{
			if (m_SearchResults == null)
			{
				//obtain default search list
				if (CanSearchNow)
				{
					GameManager.GetGameManager().m_RequestManager.GetRandomGuilds();
				}
			}
		}

		protected override void OnSubscribe(GuildInfo info)
		{
			info.AddGuildInfoClickListener(OpenMenu);
		}

		protected override void Awake()
		{
			m_WType = GUICanvasWindow.WindowType.SearchGuilds;

			base.Awake();

			m_BtnSearch.m_OnBtnClickClbck += OnSearchButton;
			m_SearchField.m_OnDoneClbck += TryDone;

			GUIEventManager.AddSearchGuildResultsListener(CheckSearchResults);
			GUIEventManager.AddRandomGuildsResultListener(CheckSearchResults);
		}

		void OnSearchButton(UI.ComplexButton button)
		{
			Search();
		}

		public override void Localize()
		{
			m_SearchHint.text = LocalizationManager.GetLocalization("win_gm_guildsr_lht");
			m_SearchPrompt.text = LocalizationManager.GetLocalization("win_gm_guildsr_hdr");
			m_HeaderName.text = LocalizationManager.GetLocalization("win_name");
			m_HeaderSize.text = LocalizationManager.GetLocalization("win_cap");
			m_HeaderScore.text = LocalizationManager.GetLocalization("win_scr");
		}

		void ScrollMove()
		{
			HideActionPanel();
		}

		private void OpenMenu(GuildInfo info)
		{
			GUIManager.m_Instance.ActionPanel.ShowActions(info.m_RTransform, PnlActions.BubbleType.Everywhere, string.Empty,
				info.m_GuildId, info.m_GuildType, info.m_GuildName.text, true);
		}

		public override void UpdateObject(float time)
		{
			// Runs every update, so the button stays off while the field is empty or a search is
			// not allowed, even after CheckSearchResults has switched it back on.
			SwitchSearchButton(string.IsNullOrEmpty(m_SearchField.text) || !GUIManager.m_MyGameManager.m_RequestManager.CanSearchForGuild());
		}

		public override void HandleEnter()
		{
			Search();
		}

		void TryDone()
		{
			Search();
		}

		void Search()
		{
			if (!CanSearchNow)
			{
				return;
			}

			if (string.IsNullOrEmpty(m_SearchField.text))
			{
				return;
			}
			GUIManager.m_MyGameManager.m_RequestManager.SearchGuildsByName(m_SearchField.text);

			// Turned back on by CheckSearchResults when a reply arrives.
			SwitchSearchButton(true);
		}

		void CheckSearchResults(JSONClass json)
		{
			SwitchSearchButton(false);

			// Replaces rather than appends, so whichever reply comes last decides the shown list.
			m_SearchResults = json["guilds"].AsArray;
			UpdateList();
		}

		void SwitchSearchButton(bool off)
		{
			m_BtnSearch.SwitchButton(off);
		}

		void HideActionPanel()
		{
			// Both references are checked so the hide is skipped instead of throwing when the
			// manager or its panel is absent.
			if (GUIManager.m_Instance != null && GUIManager.m_Instance.ActionPanel != null)
			{
				GUIManager.m_Instance.ActionPanel.Hide(forceHide: true);
			}
		}

		protected override void OnDisable()
		{
			HideActionPanel();
		}
	}
}
