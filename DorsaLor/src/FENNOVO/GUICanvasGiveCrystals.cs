/*
 * Shows a crystal-gift dialog. GiveData stores the amount, and it must run before enabling because
 * OnEnable builds the greeting and crystal display from it. The greeting uses the player's name
 * when a player exists. OK triggers the fake crystal-change animation with the same amount and
 * returns to the previous window.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace FENNOVO
{
    public class GUICanvasGiveCrystals : GUICanvasDialogBox
    {
        public Text m_Header;
        public Text m_Message;
        public ResourceInfo m_Crystals;
        public TextButton m_BtnOk;

        static string c_HelloSimple;
        static string c_HelloComplex;

        int m_CrystalCount;

        protected override void Awake()
        {
            m_WType = WindowType.GiveCrystals;
            base.Awake();

            m_BtnOk.m_OnBtnClickClbck += OkClick;
        }

        public override void Localize()
        {
            c_HelloSimple = LocalizationManager.GetLocalization("win_hello");
            c_HelloComplex = LocalizationManager.GetLocalization("w_gc_h");

            m_Message.text = LocalizationManager.GetLocalization("w_gc_m");
        }

        public override void GiveData(object obj)
        {
            // obj must be a boxed int; any other type makes the cast throw.
            m_CrystalCount = (int)obj;
        }

        protected override void OnEnable()
        {
            if (GUIManager.m_MyGameManager.m_MyPlayer != null)
            {
                // The "[name]" token in the localized text is replaced with the player's name.
                m_Header.text = StringBuffer.Replace(c_HelloComplex, "[name]", GUIManager.m_MyGameManager.m_MyPlayer.GetName());
            }
            else
            {
                m_Header.text = c_HelloSimple;
            }

            m_Crystals.SetInfo(PriceType.Crystals, m_CrystalCount, false);
        }

        void OkClick(ComplexButton btn)
        {
            GUIManager.m_Instance.ButtonClick((allow) =>
            {
                if (allow)
                {
                    GUIEventManager.OnFakeAnimateCrystalChange(m_CrystalCount);
                    CloseAndOpenPrev(true);
                }
            });
        }

        protected override void OnBackground()
        {

        }
    }
}
