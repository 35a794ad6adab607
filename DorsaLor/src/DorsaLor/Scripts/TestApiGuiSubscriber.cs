/*
 * Connects APIClient UI events to GUIManager calls. Init fills a fresh ApiSubscriptions value with
 * handlers and then passes it to APIClient.Instance.Subscribe. Most handlers forward their
 * arguments to the matching GUIManager.m_Instance method, and the loader message and hide-loader
 * events are bound straight to static GUIManager methods. The lambdas read GUIManager.m_Instance
 * when the event fires, not when they are subscribed.
 */
using FENNOVO;
using SimpleJSONExt;
using UnityEngine.Events;

using DorsaLor.Network;
using DorsaLor.Network.API;

namespace DorsaLor.Scripts
{
    public class TestApiGuiSubscriber
    {
        private APIClient.ApiSubscriptions m_Subs;
        public void Init()
        {
            // Starting from default means a second Init call replaces the earlier handlers in
            // m_Subs instead of adding to them.
            m_Subs = default(APIClient.ApiSubscriptions);

			m_Subs.OnInitGui += (mngr) => {
                GUIManager.m_Instance.Init(mngr);
			};
            m_Subs.OnLockWindow += (lw) =>{
				GUIManager.m_Instance.SwitchWait(lw, true);
			};
			m_Subs.OnShowLoaderMessage += GUIManager.ShowLoaderMessage;
			m_Subs.OnHideLoader += GUIManager.HideLoader;
            // The action and list arguments are dropped; the regions window opens with false and
            // null.
            m_Subs.OnShowRegions += (action, list) =>
            {
                GUIManager.m_Instance.ShowRegionsWindow(false, null);
            };

            m_Subs.OnNewPlayerWelcome += () =>
            {
                GUIManager.m_Instance.ShowNewPlayerWelcome();
            };

            m_Subs.OnCloseAllWindows += () =>
            {
                GUIManager.m_Instance.CloseAllWindows();
            };

            // A shutdown opens the same window, but with true and the region that is shutting
            // down.
            m_Subs.OnShutdownRegion += (region) =>
                GUIManager.m_Instance.ShowRegionsWindow(true, region);

			m_Subs.OnShowWinMigration += (onRegionChosed, b) => {
				GUIManager.m_Instance.ShowAccTransfer(onRegionChosed, b);
			};

            m_Subs.OnGoToLobby += () =>
            {
                GUIManager.m_Instance.GoToLobby();
            };

			m_Subs.OnShowWinLoader += () =>
			{
				GUIManager.ShowLoader(PrefabUnsorted.LoaderSplash2, false);
            };

			// Builds the starter window text from three localization keys and passes the action
			// and closeOnClick through unchanged.
			m_Subs.OnShowWinStarter += (UnityAction action, bool closeOnClick) => {
				string header = LocalizationManager.GetLocalization("win_sdg_hdr0");
				string reason = LocalizationManager.GetLocalization("win_sdg_ms0") ;
				string button = LocalizationManager.GetLocalization("win_ok");
				GUIManager.m_Instance.ShowWinStarter(header, reason, button, action, closeOnClick);
			};

            m_Subs.OnConnectionError += (action, reason, err) =>
                GUIManager.m_Instance.ShowConnectionErrorMessage(action, reason, err);

            // The arguments are reordered here: header comes before action in the GUIManager call.
            m_Subs.OnOkErrorMessage += ((action, header, reason, sendToAnal) =>
            {
                GUIManager.m_Instance.ShowOKErrorMessage(header, action, reason, sendToAnal);
            });

            // Same reordering as above, but for the retry window.
            m_Subs.OnRetryTransferMessage += ((action, header, reason, sendToAnal) =>
            {
                GUIManager.m_Instance.ShowRetryMessage(header, action, reason, sendToAnal);
            });

            m_Subs.OnOpenConflict += (connected, current, bindInfo) =>
                GUIManager.m_Instance.OpenConflict(connected, current, bindInfo);


            m_Subs.OnResolveSocConflict += GUIEventManager.OnResolveSocConflict;

            APIClient.Instance.Subscribe(m_Subs);
        }
    }
}
