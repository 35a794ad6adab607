/*
 * Shows a loading screen that persists across scene loads. It is built from a prefab chosen by
 * PrefabUnsorted type, with an optional localized hint and a message line. Show swaps in the
 * prefab for the given type, and Hide tears it down. The hint text is looked up for the current
 * loader type, so it follows the most recent Show. Visible mirrors whether Show or Hide ran last.
 */
namespace FENNOVO
{
    using UnityEngine;
    using UnityEngine.UI;

    public class GUICanvasLoader : MonoBehaviour
    {
        public GameObject m_GrHint;
        public Text m_Hint;

        public GameObject m_GrMessage;
        public Text m_Message;

        /// <summary>
        /// None means no prefab instance is alive; DestroyLoader relies on this to skip
        /// destruction.
        /// </summary>
        PrefabUnsorted m_LoaderType = PrefabUnsorted.None;
        GameObject m_LoaderPrefab;
        RectTransform m_RTrsLoader;

        bool m_Visible = false;

        public bool Visible { get { return m_Visible; } protected set { m_Visible = value; } }

        void Awake()
        {
            // Kept across scene loads so the loader can cover transitions.
            DontDestroyOnLoad(gameObject);
        }

        public void Show(PrefabUnsorted type, bool showHint = false)
        {
            // Calling Show again with the type already shown changes nothing, including the hint
            // flag.
            if (m_LoaderType == type)
                return;

            if (m_RTrsLoader != null)
                DestroyLoader();

            m_LoaderType = type;
            InstantiateSplashArt();
            SwitchHint(showHint);
            SwitchMessage(false);

            gameObject.SetActive(true);

            Visible = true;
        }
        void InstantiateSplashArt()
        {
            // Loads the prefab for m_LoaderType, so the type must be set before this call.
            m_LoaderPrefab = PrefabManager.LoadUnsortedPrefab(m_LoaderType) as GameObject;

            GameObject go = Instantiate(m_LoaderPrefab);

            m_RTrsLoader = go.GetComponent<RectTransform>();
            m_RTrsLoader.SetParent(transform, false);
            // The first sibling is drawn first, which leaves the hint and message groups above the
            // art.
            m_RTrsLoader.SetAsFirstSibling();
        }
        public void ShowHint()
        {
            SwitchHint(true);
        }
        void SwitchHint(bool on, PrefabUnsorted pu)
        {
            m_GrHint.SetActive(on);

            if (on)
            {
                // Looks up the hint by the given type rather than by m_LoaderType.
                m_Hint.text = LocalizationManager.GetSplashScreenHint(pu);
            }
            else
            {
                m_Hint.text = null;
            }
        }

        void SwitchHint(bool on)
        {
            m_GrHint.SetActive(on);

            if (on)
            {
                m_Hint.text = LocalizationManager.GetSplashScreenHint(m_LoaderType);
            }
            else
            {
                m_Hint.text = null;
            }
        }

        public void HideHint()
        {
            SwitchHint(false);
        }

        public void ShowMessage(string message)
        {
            SwitchMessage(true, message);
        }

        public void HideMessage()
        {
            SwitchMessage(false);
        }

        void SwitchMessage(bool on, string message = null)
        {
            m_GrMessage.SetActive(on);

            if (on)
            {
                m_Message.text = message;
            }
            else
            {
                m_Message.text = null;
            }
        }

        public void Hide()
        {
            DestroyLoader();
            // Runs after DestroyLoader has reset the type to None. The hint is switched off, so no
            // lookup with that type happens.
            SwitchHint(false);
            SwitchMessage(false);
            gameObject.SetActive(false);

            Visible = false;
        }

        void DestroyLoader()
        {
            if (m_LoaderType == PrefabUnsorted.None)
                return;

            Destroy(m_RTrsLoader.gameObject);

            // Resetting the type lets a later Show with the same type build the loader again.
            m_LoaderType = PrefabUnsorted.None;
        }
    }
}
