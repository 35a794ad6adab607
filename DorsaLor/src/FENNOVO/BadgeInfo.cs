/*
 * Base component pairing a UI Image with a badge id; Awake is an empty virtual hook for
 * subclasses.
 */
using UnityEngine;
using UnityEngine.UI;

namespace FENNOVO
{
    public class BadgeInfo : MonoBehaviour
    {
        public Image m_Image;
        
        public int m_Id;
        
        protected virtual void Awake()
        {
        }
    }
}
