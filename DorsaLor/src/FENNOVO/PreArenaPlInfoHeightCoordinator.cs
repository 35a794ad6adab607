/*
 * Keeps a group of PreArenaPlInfo panels at one shared height. Each panel first recalculates its
 * own HeightByHero. The largest value, capped at 260, is then pushed back to every panel. If a
 * height update is asked for while the 3D world is animating, only a flag is set. When the
 * animation-done event fires, a coroutine recomputes every frame while animation continues and
 * once more after it stops.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace FENNOVO
{
    public class PreArenaPlInfoHeightCoordinator : MonoBehaviour
    {
        //region INSPECTOR FIELDS

        public List<PreArenaPlInfo> m_PreArenaPlInfos;

        //endregion
        //region PRIVATE FIELDS

        private bool m_IsNeedToUpdate = false;
        private float m_HeightByHero = 0;
        /// <summary>
        /// This is the upper bound for the shared height, whatever a panel reports.
        /// </summary>
        private const float m_MaxPos = 260f;
        //endregion

        //region EVENT HANDLERS
        private void Awake()
        {
            GUI3DWorld_New.m_AnimationDoneCallback += AnimationDoneCallback;
        }

        private void OnDestroy()
        {
            // The event is static, so unsubscribing here stops it from calling into a destroyed
            // component.
            GUI3DWorld_New.m_AnimationDoneCallback -= AnimationDoneCallback;
        }

        private void AnimationDoneCallback()
        {
            if(m_IsNeedToUpdate)
            {
                StartCoroutine(UpdateHeightsCor());
                // Clearing the flag means repeated animation-done events do not start extra
                // coroutines until another deferred request arrives.
                m_IsNeedToUpdate = false;
            }
        }

        //endregion
        //region METHODS

        private IEnumerator UpdateHeightsCor()
        {
            // Recomputing each frame keeps panels aligned while the 3D models move, and the final
            // call after the loop catches the settled position.
            while (GUI3DWorld_New.IsAnimating())
            {
                UpdateHeights();
                yield return PrefabManager.Coroutine_WaitForEndOfFrame;
            }
            
            UpdateHeights();
        }

        public void UpdateHeight(PreArenaPlInfo info)
        {
            // During animation the work is only deferred; the info argument is not read, because
            // the whole group is always recomputed.
            if (GUI3DWorld_New.IsAnimating())
            {
                m_IsNeedToUpdate = true;
                return;
            }
            UpdateHeights();
        }

        public void UpdateHeights()
        {
            for (int i = 0; i < m_PreArenaPlInfos.Count; i++)
            {
                // Each panel must refresh its own height before the maximum is taken, or the
                // maximum would use stale values.
                m_PreArenaPlInfos[i].UpdateHeight();
            }

            FindMaxHeight();
            SetNewHeightByHero();
        }

        private void FindMaxHeight()
        {
            // The list needs at least one panel; when it is empty, maxHero stays null and reading
            // its height throws.
            PreArenaPlInfo maxHero = null;
            
            for (int j = 0; j < m_PreArenaPlInfos.Count; j++)
            {
                if (maxHero == null)
                {
                    maxHero = m_PreArenaPlInfos[j];
                }
                
                if (maxHero.HeightByHero < m_PreArenaPlInfos[j].HeightByHero)
                {
                    maxHero = m_PreArenaPlInfos[j];
                }
            }

            // Example: heights 180 and 300 give 260, because the cap applies; heights 180 and 240
            // give 240.
            m_HeightByHero = maxHero.HeightByHero > m_MaxPos ? m_MaxPos : maxHero.HeightByHero;
        }

        private void SetNewHeightByHero()
        {
            for (int j = 0; j < m_PreArenaPlInfos.Count; j++)
            {
                m_PreArenaPlInfos[j].SetNewHeightByHero(m_HeightByHero);
            }
        }

        //endregion
    }
}
