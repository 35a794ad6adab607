/*
 * Base scroll page that subscribes to language changes on Awake and localizes itself immediately.
 */
using UnityEngine;
namespace FENNOVO
{
    public class ScrollPage : MonoBehaviour, ILocalizable
    {
        protected virtual void Awake()
        {
            GUIManager.m_Instance.SubscribeToLocalChange( this );
            Localize();
        }
        public virtual void Localize()
        {
        }
    }
}
