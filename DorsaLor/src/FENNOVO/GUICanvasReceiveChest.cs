/*
 * Shows a congratulation dialog for a received chest. SetData fills resource slots from a JSON
 * payload. The open button, the escape button or the Enter key each close it and reopen the
 * previous window once GUIManager.ButtonClick passes true to its callback. Awake sets the window
 * type before base.Awake runs, then wires both buttons.
 */
using UnityEngine;
using SimpleJSONExt;
using FENNOVO;
using UnityEngine.Events;
using UnityEngine.UI;

namespace FENNOVO
{
    public class GUICanvasReceiveChest : GUICanvasDialogBox
    {
        public UnityEngine.UI.CommonButton m_BtnEscape;
        public UnityEngine.UI.Text m_Header;
        public UnityEngine.UI.Text m_Message;
        public RectTransform m_RTrsGlow;
        public TextButton m_BtnOpen;

        public ResourceInfo[] m_Resources;
        ChestLinksToStones m_ChestLink;

        protected override void Awake()
        {
            m_WType = GUICanvasWindow.WindowType.ReceiveChest;
            base.Awake();
            m_BtnEscape.onClick.AddListener(OnBtnExit);
            m_BtnOpen.m_OnBtnClickClbck += OpenChest;
        }

        public override void Localize()
        {
            m_Header.text = LocalizationManager.c_Gratz;
            m_Message.text = LocalizationManager.GetLocalization("win_rc_m");
            m_BtnOpen.SetText(LocalizationManager.GetLocalization("win_ok"));
        }

        public override void HandleEnter()
        {
            // OpenChest ignores its button argument, so the Enter key can pass null and take the
            // same close path as the open button.
            OpenChest(null);
        }

        private void OpenChest(ComplexButton cbtn)
        {
            GUIManager.m_Instance.ButtonClick(delegate (bool allow)
            {
                if (allow)
                {
                    CloseAndOpenPrev(true);
                }
            }, true);
        }

        public void SetData(JSONClass data)
        {
            if (data == null)
            {
                return;
            }

            // resIndex is the next free slot. Crystals fill first, then magic, and a key that is
            // missing or zero takes no slot. For example, Crystals 50 and magic 0 put crystals in
            // slot 0 and leave slots 1 onward to the loop below.
            int resIndex = 0;
            // The length check keeps the payload from writing past the slots set on the component;
            // with no slots, nothing is filled.
            if (data.ContainsKey("Crystals") && data["Crystals"].AsInt != 0 && resIndex < m_Resources.Length)
            {
                m_Resources[resIndex].Switch(false);
                m_Resources[resIndex].SetInfo(PriceType.Crystals, data["Crystals"].AsInt, false);
                resIndex++;
            
            }
            if (data.ContainsKey("magic") && data["magic"].AsInt != 0 && resIndex < m_Resources.Length)
            {
                m_Resources[resIndex].Switch(false);
                m_Resources[resIndex].SetInfo(PriceType.Magic, data["magic"].AsInt, false);
                resIndex++;

            }

            // Every slot not filled above gets Switch(true), while filled slots got Switch(false),
            // so each SetData call sets every slot whatever an earlier call left there.
            for (int i = resIndex; i < m_Resources.Length; i++)
                m_Resources[i].Switch(true);
        }

        protected override void OnBtnExit()
        {
            GUIManager.m_Instance.ButtonClick(delegate (bool allow)
            {
                if (allow)
                {
                    CloseAndOpenPrev(true);
                }
            }, true);
        }
    }
}
