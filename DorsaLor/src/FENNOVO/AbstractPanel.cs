/*
 * Base for UI panels where each concrete type T keeps one cached instance, created lazily from a
 * prefab. The Instance getter spawns a new one whenever the cached instance is null or its
 * component is disabled. SetParent attaches the panel under a parent's RectTransform and brings it
 * to the front. Hide toggles the GameObject's active state. ForceHide lets only the current parent
 * close the panel.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace FENNOVO
{
    public abstract class AbstractPanel<T> : MonoBehaviour, IAttachable where T : AbstractPanel<T>
    {
        public RectTransform m_RTransform;

        /// <summary>
        /// Set only by SetParent; ForceHide compares callers against it.
        /// </summary>
        private ICanParentScale m_Parent;

        private static T s_Instance;
        public static T Instance
        {
            // The class name of T is parsed into a PrefabUnsorted value, so each subclass loads
            // the prefab matching its own type name. Hiding deactivates the GameObject but leaves
            // the component enabled, so a hidden panel is reused rather than recreated.
            get { if (s_Instance == null || !s_Instance.enabled) s_Instance = InstantiatePanel(typeof(T).Name.ParseEnum<PrefabUnsorted>()); return s_Instance; }
            set { s_Instance = value; }
        }
        /// <summary>
        /// Starts true, so a Hide(true) before any Hide(false) returns early and changes nothing.
        /// </summary>
        private bool m_Hidden = true;

        protected virtual void Awake() { }

        public ICanParentScale Parent { get { return m_Parent; } }

        public bool Hidden { get { return m_Hidden; } }

        private static T InstantiatePanel(PrefabUnsorted unsorted)
        {
            Object prefab = PrefabManager.LoadUnsortedPrefab(unsorted);
            GameObject go = Instantiate(prefab) as GameObject;
            // The panel script must sit on the prefab's root object for GetComponent to find it.
            return go.GetComponent<T>();
        }

        public void ForceHide(ICanParentScale parent)
        {
            // A parent that no longer owns the panel cannot hide it after it has been reattached
            // elsewhere.
            if (m_Parent != parent) return;
            Hide(true);
        }

        public void Hide(bool hide)
        {
            if (m_Hidden == hide) return;

            m_Hidden = hide;
            gameObject.SetActive(!hide);
        }

        protected virtual void OnEnable()
        {
        }

        /// <summary>
        /// ATTACH
        /// </summary>
        /// <param name="parent"></param>
        public virtual void SetParent(ICanParentScale parent)
        {
            m_Parent = parent;
            // With false, the panel keeps its local layout values instead of its world position.
            m_RTransform.SetParent(Parent.GetRTransform(), false);
            m_RTransform.SetAsLastSibling();
        }
    }
}
