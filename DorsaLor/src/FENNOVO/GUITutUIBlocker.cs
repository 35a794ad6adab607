/*
 * Records which blockable elements each owner has blocked, using the owner MonoBehaviour as the
 * key. Adding an element blocks it once per owner, and releasing it unblocks it. Owners whose
 * lists become empty are removed from the map.
 */
namespace FENNOVO
{
    using System.Collections.Generic;
    using UnityEngine;
    using UnityEngine.UI;

    public class GUITutUIBlocker : MonoBehaviour
    {
        /// <summary>
        /// Created in Awake; any call before Awake finds it null and throws.
        /// </summary>
        Dictionary<MonoBehaviour, List<ITutorialBlocker>> m_Elements;

        public void Awake()
        {
            m_Elements = new Dictionary<MonoBehaviour, List<ITutorialBlocker>>();
        }

        public void AddElement(MonoBehaviour parent, ITutorialBlocker elemToAdd)
        {
            if ( ! m_Elements.ContainsKey(parent))
            {
                m_Elements.Add(parent, new List<ITutorialBlocker>());
            }

            // A duplicate add for the same owner is ignored, so BlockForTutorial(true) runs once
            // per element per owner.
            if( ! m_Elements[parent].Contains(elemToAdd))
            {
                m_Elements[parent].Add(elemToAdd);
                elemToAdd.BlockForTutorial(true);
            }
        }

        /// <summary>
        /// An unknown owner or an element that is not listed changes nothing, apart from removing
        /// an owner whose list is already empty.
        /// </summary>
        public void ReleaseElement(MonoBehaviour parent, ITutorialBlocker elemToRelease)
        {
            if( ! m_Elements.ContainsKey(parent)) return;
            if(m_Elements[parent].Contains(elemToRelease))
            {
                m_Elements[parent].Remove(elemToRelease);
                elemToRelease.BlockForTutorial(false);
            }
            
            if(m_Elements[parent].Count == 0)
            {
                m_Elements.Remove(parent);
            }
        }

        public void ReleaseAllElements(MonoBehaviour parent)
        {
            if(!m_Elements.ContainsKey(parent)) return;

            // Walks backwards so that RemoveAt does not shift the indices still to be visited;
            // null entries are removed without being unblocked.
            for (int i = m_Elements[parent].Count - 1; i >= 0; i--)
            {
                if(m_Elements[parent][i] != null)
                {
                   m_Elements[parent][i].BlockForTutorial(false);
                }

                m_Elements[parent].RemoveAt(i);
            }

            m_Elements.Remove(parent);
        }
    }
}
