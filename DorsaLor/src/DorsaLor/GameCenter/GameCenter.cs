using UnityEngine;
using UnityEngine.Events;

namespace DorsaLor.GameCenter
{
    /// <summary>
    /// The platform's game account (Game Center on iOS) used to register and bind: sign-in, the
    /// token the API checks, and whether the account is bound to the game's login (kept in the
    /// player prefs). The sign-in window is shown once per run; WasShown/WasShownWithSuccess tell
    /// whether it was and how it ended.
    /// </summary>
    public abstract class GameCenter
    {
        private const string c_BindedKey = "gc_binded";

        private static GameCenter m_Instance;

        private bool m_WasShown;
        private bool m_WasShownWithSuccess;

        public static GameCenter Instance
        {
            get
            {
                if (m_Instance == null)
                {
                    m_Instance = new DorsaLor.iOS.IPG();
                }
                return m_Instance;
            }
        }

        public static void SetBinded(bool binded)
        {
            PlayerPrefs.SetInt(c_BindedKey, binded ? 1 : 0);
        }

        public static bool IsBinded()
        {
            return PlayerPrefs.GetInt(c_BindedKey, 0) != 0;
        }

        public bool WasShown()
        {
            return m_WasShown;
        }

        public bool WasShownWithSuccess()
        {
            return m_WasShownWithSuccess;
        }

        protected void Shown()
        {
            m_WasShown = true;
        }

        protected void ShownWithSuccess()
        {
            m_WasShownWithSuccess = true;
        }

        public abstract DorsaLor.Network.API.BindType GetBindType();
        public abstract GameCenter Init();
        public abstract GameCenter SignIn();
        public abstract GameCenter SignIn(UnityAction<bool> signResult);
        public abstract bool IsLoggedIn();
        public abstract void Logout();
        public abstract string GetLogin();

        /// <summary>
        /// The callback gets null when there is no signed-in account to take a token from.
        /// </summary>
        public abstract void GetToken(UnityAction<TokenMeta> callBack);
        public abstract void SignOut();
    }
}
