/*
 * Manages a panel of icons, one for each game element, keyed by the element itself. Init loads the
 * icon prefabs into static fields once, shared by every panel. Show initialises the panel and
 * activates it. ElemAdd picks a prefab by element kind, parents the new icon and binds it.
 * UpdateObject runs each icon's CalcLogic, and the update is allowed only once the panel is
 * initialised and its GameObject is enabled. ElemRemove and Clear destroy icons and drop their
 * entries.
 */
using System.Collections.Generic;
using UnityEngine;

namespace FENNOVO
{
    public class PnlElements : MonoBehaviour, IUpdateble
    {
        public RectTransform m_RTransform;

        /// <summary>
        /// Static prefab fields shared by all panels; each one is loaded only while it is still
        /// null.
        /// </summary>
        private static GameObject m_PrfIcoSpell;
        private static GameObject m_PrfIcoSpellCharge;
        private static GameObject m_PrfIcoSpellPriced;
        private static GameObject m_PrfIcoSpellSomersault;
        private static GameObject m_PrfIcoBuff;

        /// <summary>
        /// Starts true, so the first Show's Hide(false) actually activates the GameObject.
        /// </summary>
        private bool m_Hidden = true;
        private bool m_Initialized;
        /// <summary>
        /// Set true in OnEnable and false in OnDisable.
        /// </summary>
        private bool m_Visible;

        protected ICanParentScale m_Parent;

        protected Dictionary<ElementBase, IcoElem> m_Elements = new Dictionary<ElementBase, IcoElem>();

        /// <summary>
        /// A single static enumerator shared by every panel's UpdateObject.
        /// </summary>
        protected static Dictionary<ElementBase, IcoElem>.Enumerator m_Iter;

        protected virtual void Init()
        {
            if (m_Initialized) return;

            m_RTransform = transform as RectTransform;

            if (m_PrfIcoSpell == null)
                m_PrfIcoSpell = PrefabManager.LoadUnsortedPrefab(PrefabUnsorted.IcoSpell) as GameObject;
            if (m_PrfIcoSpellSomersault == null)
                m_PrfIcoSpellSomersault = PrefabManager.LoadUnsortedPrefab(PrefabUnsorted.IcoSpellSomersault) as GameObject;
            if (m_PrfIcoSpellCharge == null)
                m_PrfIcoSpellCharge = PrefabManager.LoadUnsortedPrefab(PrefabUnsorted.IcoSpellCharge) as GameObject;
            if (m_PrfIcoSpellPriced == null)
                m_PrfIcoSpellPriced = PrefabManager.LoadUnsortedPrefab(PrefabUnsorted.IcoSpellPrice) as GameObject;
            if (m_PrfIcoBuff == null)
                m_PrfIcoBuff = PrefabManager.LoadUnsortedPrefab(PrefabUnsorted.IcoBuff) as GameObject;

            m_Initialized = true;
        }

        protected virtual void OnEnable()
        {
            m_Visible = true;
        }

        public virtual void Show(ICanParentScale parent)
        {
            Init();

            m_Parent = parent;

            PreShow();
            Hide(false);
        }

        protected virtual void PreShow() { }

        public void ForceHide()
        {
            Hide(true);
        }

        private void Hide(bool hide)
        {
            // Does nothing if the state already matches, so repeated Show or ForceHide calls do
            // not toggle SetActive again.
            if (m_Hidden == hide) return;

            m_Hidden = hide;
            gameObject.SetActive(!m_Hidden);
        }

        public bool isInitialized()
        {
            return m_Initialized;
        }

        public bool isUpdateAllowed()
        {
            return isInitialized() && m_Visible;
        }
        
        public virtual void UpdateObject(float time)
        {
            m_Iter = m_Elements.GetEnumerator();

            while (m_Iter.MoveNext())
                m_Iter.Current.Value.CalcLogic();
        }

        public virtual void ElemAdd(ElementBase el, bool animate = false)
        {
            // An element that is already shown is ignored, so each element gets at most one icon.
            if (m_Elements.ContainsKey(el)) return;

            GameObject ob = null;
            RectTransform rt = null;
            IcoElem ico = null;

            // Prefab choice is checked in this order: buff, then charge element, then priced
            // spell, then somersault, and otherwise the plain spell icon. An element that is both
            // charged and priced gets the charge icon.
            if (el is BuffBase)
            {
                ob = Instantiate<GameObject>(m_PrfIcoBuff);
                rt = ob.transform as RectTransform;
                ico = ob.GetComponent<IcoBuff>();
            }
            else
            {
                var charge = el as IChargeElement;
                if (charge != null)
                {
                    ob = Instantiate<GameObject>(m_PrfIcoSpellCharge);
                }
                else
                {
                    var price = el as ISpellWithPrice;
                    if (price != null)
                    {
                        ob = Instantiate<GameObject>(m_PrfIcoSpellPriced);
                    }
                    else if (el.m_SpellType == SpellType.Somersault)
                    {
                        ob = Instantiate<GameObject>(m_PrfIcoSpellSomersault);
                    }
                    else
                    {
                        ob = Instantiate<GameObject>(m_PrfIcoSpell);
                    }
                }
                rt = ob.transform as RectTransform;
                ico = ob.GetComponent<IcoElem>();
            }

            m_Elements.Add(el, ico);
            // Passing false keeps the prefab's local layout under the panel instead of its world
            // position.
            rt.SetParent(m_RTransform, false);
            // Bound after parenting, so the icon is already in the panel when SetEffect runs.
            ico.SetEffect(el);
        }

        public void ElemRemove(ElementBase el)
        {
            // Unknown elements are ignored. The entry is removed even when its icon has already
            // been destroyed.
            if (!m_Elements.ContainsKey(el)) return;

            var icoElem = m_Elements[el];
            if (icoElem != null)
            {
                Destroy(icoElem.gameObject);
            }
            m_Elements.Remove(el);
        }

        public void ElemIconChange(ElementBase el)
        {
            // Only refreshes the sprite, from the element's current icon type; unknown elements
            // are ignored.
            if (!m_Elements.ContainsKey(el)) return;

            var icoElem = m_Elements[el];

            icoElem.SetIcon();
        }

        public virtual void Clear()
        {
            var iter = m_Elements.GetEnumerator();
            while (iter.MoveNext())
            {
                // Destroys every icon before emptying the map, so no icons are left orphaned after
                // Clear.
                Destroy(iter.Current.Value.gameObject);
            }

            m_Elements.Clear();
        }

        protected virtual void OnDisable()
        {
            m_Visible = false;            
        }
    }
}
