/*
 * Shows a yes/no prompt whose header, message, button labels, callbacks and exit permission are
 * supplied by the caller. Either answer runs its callback, if set, before the window closes and
 * reopens the previous one. When exit is not allowed, the escape button is hidden and background
 * taps are ignored.
 */
using UnityEngine;
using UnityEngine.UI;

namespace FENNOVO
{
    public class GUICanvasPush : GUICanvasWindow
    {
        public IcoTextButton_New m_BtnYes;
        public IcoTextButton_New m_BtnNo;
        public Text m_Message;
        public Text m_Header;
        public CommonButton m_BtnEscape;

        UnityEngine.Events.UnityAction m_AffirmClbck;
        UnityEngine.Events.UnityAction m_DenyClbck;

        /// <summary>
        /// Not serialized, so it holds only what the last AllowExit call set.
        /// </summary>
        [System.NonSerialized]
        public bool m_AllowExit;

        protected override void Awake()
        {
            m_WType = WindowType.DoubleGeneric;
            base.Awake();

            m_BtnYes.onClick.AddListener(YesClick);
            m_BtnNo.onClick.AddListener(NoClick);

            m_BtnEscape.onClick.AddListener(OnBtnExit);
        }

        //UnityAction affirmClbck, UnityAction denyClbck, string header, string message, string yes, string no, bool allowExit
        public override void GiveData(params object[] objects)
        {
            // Expects the seven values in the order of the comment above; a null array or any
            // other length is ignored and keeps the previous data. A value of the wrong type
            // throws at its cast, after the earlier fields are already set.
            if (objects == null)
                return;

            if (objects.Length != 7)
                return;


            //custom cb
            m_AffirmClbck = (UnityEngine.Events.UnityAction)objects[0];
            m_DenyClbck = (UnityEngine.Events.UnityAction)objects[1];
            //text string
            m_Header.text = (string)objects[2];
            m_Message.text = (string)objects[3];
            m_BtnYes.GiveData((string)objects[4]);
            m_BtnNo.GiveData((string)objects[5]);
            //bool
            AllowExit((bool)objects[6]);
        }

        public void GiveData_Old(UnityEngine.Events.UnityAction affirmClbck ,UnityEngine.Events.UnityAction denyClbck, string header, string message, string yes, string no, bool allowExit)
        {
            m_Header.text = header;
            m_Message.text = message;
            m_BtnYes.GiveData(yes);
            m_BtnNo.GiveData(no);
            m_AffirmClbck = affirmClbck;
            m_DenyClbck = denyClbck;

            AllowExit(allowExit);
        }

        /// <summary>
        /// Keeps the flag and the escape button in step: false hides the button and makes
        /// OnBackground do nothing.
        /// </summary>
        void AllowExit(bool allow)
        {
            m_AllowExit = allow;
            m_BtnEscape.Hide(!m_AllowExit);
        }

        void YesClick()
        {
            // The callback runs before CloseAndOpenPrev, so it executes while this window is still
            // open.
            if(m_AffirmClbck != null)
            {
                m_AffirmClbck();
            }
            CloseAndOpenPrev();
        }

        void NoClick()
        {
            if (m_DenyClbck != null)
            {
                m_DenyClbck();
            }
            CloseAndOpenPrev();
        }

        protected override void OnBackground()
        {
            if (!m_AllowExit)
                return;

            CloseAndOpenPrev();
        }

        /// <summary>
        /// Goes through ButtonClick, whereas the yes/no buttons and the background tap close at
        /// once.
        /// </summary>
        protected override void OnBtnExit()
        {
            GUIManager.m_Instance.ButtonClick((allow) =>
            {
                if (allow)
                {
                    CloseAndOpenPrev();
                }
            });
        }

    }
}
