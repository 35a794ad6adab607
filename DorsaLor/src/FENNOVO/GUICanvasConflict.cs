/*
 * Shows a conflict between the account in the current session and another account already linked
 * to the same external login. The player can either load the linked account or bind the current
 * one to the login. SetData must be called first: it stores both account JSON objects and the bind
 * info, then fills in names, crystal counts and hero icon grids. Both buttons confirm the click
 * and then send the chosen account id, bind type, bind id and token to APIClient. The result comes
 * back through GUIEventManager and closes the window on success.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using SimpleJSONExt;

using DorsaLor.Network.API;
using DorsaLor.Info;
using DorsaLor.Network.Request.Planet;


namespace FENNOVO
{
    public class GUICanvasConflict : GUICanvasWindow
    {
        public Text m_Header;
        public Text m_Hint;

        public Text m_HdrPrev;
        public Text m_HdrCurr;
        public Text m_PrevAction;
        public Text m_CurrAction;

        public TextButton m_BtnLoad;
        public TextButton m_BtnConnect;

        public Text m_PrevName;
        public Text m_CurrName;

        public Text m_PrevRes;
        public Text m_CurrRes;

        public GridLayoutGroup m_PrevGrid;
        public GridLayoutGroup m_CurrGrid;

        /// <summary>
        /// Account JSON for this session. The keys read are "id", "chars", the "public" name and
        /// the "private" Crystals.
        /// </summary>
        private JSONClass m_Current;
        private JSONClass m_Connected;
        /// <summary>
        /// Holds "type", "bindid" and "token" for the external login.
        /// </summary>
        private JSONClass m_BindInfo;

        private JSONArray m_currChars;
        private JSONArray m_connChars;

        private BindType m_BindType;


        protected override void Awake()
        {
            m_WType = WindowType.Conflict;
            base.Awake();

            m_BtnLoad.m_OnBtnClickClbck += LoadConnected;
            m_BtnConnect.m_OnBtnClickClbck += BindCurrent;
            Debug.Log(m_BtnConnect.m_OnBtnClickClbck.ToString());

            // Subscribed once in Awake; a successful resolve result closes the window.
            GUIEventManager.m_OnResolveSocConflClbck += TryToResolve;
        }

        public override void Localize()
        {
            m_Header.text = LocalizationManager.GetLocalization("win_cf_hdr");

            m_HdrPrev.text = LocalizationManager.GetLocalization("win_cf_hdrp");
            m_HdrCurr.text = LocalizationManager.GetLocalization("win_cf_hdrc");

            m_PrevAction.text = LocalizationManager.GetLocalization("win_cf_pac");
            m_CurrAction.text = LocalizationManager.GetLocalization("win_cf_cac");

            m_BtnLoad.SetText(LocalizationManager.GetLocalization("win_load"));
            m_BtnConnect.SetText(LocalizationManager.GetLocalization("win_bind"));
        }


        public void SetData(JSONClass current, JSONClass connected, JSONClass bindInfo)
        {
            m_Current = current;
            m_currChars = m_Current["chars"].AsArray;
            m_Connected = connected;
            m_connChars = m_Connected["chars"].AsArray;

            m_BindInfo = bindInfo;

            // The "type" string is parsed into BindType, which is used for the hint and in
            // LoadConnected.
            m_BindType = EnumHelper.ParseEnum<BindType>(m_BindInfo["type"]);

            m_Hint.text = LocalizationManager.GetLocalization("win_cf_ht");
            // The localized bind type replaces the hint template's "[name]" placeholder.
            m_Hint.text = m_Hint.text.Replace("[name]", LocalizationManager.GetBindTypeLocalization(m_BindType));;

            // "Prev" fields describe the connected account and "Curr" fields describe the current
            // one.
            m_PrevName.text = m_Connected["public"]["name"];
            m_CurrName.text = m_Current["public"]["name"];

            m_CurrRes.text = m_Current["private"]["Crystals"];
            m_PrevRes.text = m_Connected["private"]["Crystals"];

            SetupHeroes(m_currChars, m_CurrGrid);
            SetupHeroes(m_connChars, m_PrevGrid);
        }

        private void SetupHeroes(JSONArray json, GridLayoutGroup gridLayoutGroup)
        {
            // Destroy takes effect at the end of the frame, so childCount stays the same during
            // this loop and every old icon is removed.
            for(int i = 0; i < gridLayoutGroup.transform.childCount; i++)
            {
                Destroy(gridLayoutGroup.transform.GetChild(i).gameObject);
            }

            GameObject heroObj;

            for(int i = 0; i < json.Count; i++)
            {                
                heroObj = new GameObject("HeroIcon");

                // Each character's "public" "herotype" string selects its face sprite.
                HeroType htype = EnumHelper.ParseEnum<HeroType>(json[i]["public"]["herotype"]);

                heroObj.AddComponent<Image>().sprite = GUIPool.m_Instance.GetHeroFaceIcon(htype);
                heroObj.transform.SetParent(gridLayoutGroup.transform);
                // SetParent keeps the world transform by default, so the scale is reset to fit the
                // grid.
                heroObj.transform.localScale = Vector3.one;
            }
        }


        private void BindCurrent(ComplexButton complexButton)
        {         
            GUIManager.m_Instance.ButtonClick(delegate(bool allow)
                {
                    if(allow)
                    {
                        // Binding keeps the current account, so the current account's id is sent.
                        Resolve((string)m_Current["id"], m_BindType, m_BindInfo["bindid"], m_BindInfo["token"]);
                    }

                }, true);
        }

        private void LoadConnected(ComplexButton complexButton)
        {         
            GUIManager.m_Instance.ButtonClick(delegate(bool allow)
                {
                    if(allow)
                    {
                        // For steam bindings the player sees a warning first, and the resolve runs
                        // from the warning's callback.
                        if(m_BindType == BindType.steam || m_BindType == BindType.steam)
                        {
                            GUIManager.m_Instance.OpenAccountBindWarning(
                                delegate()
                                {
                                    Resolve(m_Connected["id"], m_BindType, m_BindInfo["bindid"], m_BindInfo["token"]);
                                }, m_BindType);
                        }
                        else
                        {
                            Resolve(m_Connected["id"], m_BindType, m_BindInfo["bindid"], m_BindInfo["token"]);
                        }
                    }

                }, true);
        }

        private void Resolve(string loginToUse, BindType type, string id, string token)
        {
            // Only sends the request; the window stays open until the result callback arrives.
            APIClient.Instance.ResolveConflict(loginToUse, type, id, token);
        }


        private void TryToResolve(bool success)
        {
            if(success)
            {
                OnBtnExit();
            }
        }

        private void TryToResolve(JSONClass json)
        {
            // Closes when a JSON reply carries status "OK"; a null reply is ignored.
            if(json != null && string.Equals((string)json["status"], "OK"))
            {
                OnBtnExit();
            }
        }

        protected override void OnDisable()
        {
            // Drops the current account, both character lists and the bind info, so SetData must
            // run again before the buttons are used.
            m_Current = null;
            m_currChars = null;
            m_connChars = null;
            m_BindInfo = null;
        }

        protected override void OnBtnExit()
        {         
            CloseAndOpenPrev();
        }
    }
}
