/*
 * Base class for a button with a counter label and a background object; every member is an empty
 * virtual for subclasses to fill.
 */
using UnityEngine;

namespace FENNOVO
{
    public class CounterButton : MonoBehaviour
    {
        public GameObject m_BgCounter;
        public UnityEngine.UI.Text m_Counter;

        protected virtual void Awake()
        { }

        protected virtual void OnEnable()
        { }

        public virtual void SetCounter( )
        { }

        public virtual void SetCounter( int amount )
        { }

        public virtual void ClearCounter()
        { }
    }
}
