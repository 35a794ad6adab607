/*
 * Keeps arrow animations in step. The first active instance becomes the shared reference. Each
 * later instance, enabled while that reference is active, starts playing at the reference's
 * current normalized time on layer 0.
 */
using UnityEngine;

public class ArrowAnimationSync : AnimatorResetter {
    public static ArrowAnimationSync s_ArrowAnimationSync = null;

    protected override void OnEnable() {
        if (m_Animator != null) {
            
            if (m_Animator.isInitialized == false) {
                m_Animator.Rebind();
            }
            
            SyncAnimation(this);
        }
        else {
            Debug.LogError("There is no Animator " + gameObject);
        }
    }

    public static void SyncAnimation(ArrowAnimationSync sync) {
        if (s_ArrowAnimationSync == null) {
            s_ArrowAnimationSync = sync;
        }
        else if (s_ArrowAnimationSync.gameObject.activeInHierarchy == false) {
            s_ArrowAnimationSync = sync;
        }
        else
        {
            float lastNormalizedTime = s_ArrowAnimationSync.m_Animator.GetCurrentAnimatorStateInfo(0).normalizedTime;
            sync.m_Animator.Play(0, -1, lastNormalizedTime);
        }
    }
}
