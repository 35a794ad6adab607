/*
 * Adds menu-screen behaviour to the player animation. On appearing, the character gets a voice
 * asset, unless a shared static deadline is suppressing voices. Each animator reapply clears a Low
 * bool, and Update fires blinks at random intervals.
 */
using UnityEngine;

public class GUICharacterAnimation : PlayerAnimation
{
    protected static int Animation_Low = Animator.StringToHash("Low");

    /// <summary>
    /// Static, so one suppression window covers every instance; until a suppression is requested,
    /// the check compares against zero.
    /// </summary>
    private static float m_TimeForTheNextAppearSound = 0f;

    public static void DontPlayAppearSound(float duration = 5f)
    {
        // Uses UnnyNet.m_LastRealtime, the same clock the appear check reads. For example, a call
        // at 100 with the default duration keeps voices silent until 105.
        m_TimeForTheNextAppearSound = UnnyNet.m_LastRealtime + duration;
    }

    protected override void PlayAppearAnimation()
    {
        base.PlayAppearAnimation();

        // The voice asset is only fetched once the suppression window has passed. It plays at the
        // character, which it follows.
        if (UnnyNet.m_LastRealtime >= m_TimeForTheNextAppearSound)
        {
            var assetObj = PrefabManager.GetHeroAsset(m_HeroType, "Voices");
            if (assetObj != null)
            {
                Transform asset = assetObj.transform;
                asset.parent = m_Transform;
                asset.localPosition = Vector3.zero;
                asset.localRotation = Quaternion.identity;
            }
        }
    }

    public bool m_ApplyLowTrigger = true;

    public override void ReApplyAnimator()
    {
        base.ReApplyAnimator();

        // Set to false on instances that should keep whatever Low value they already have.
        if(m_ApplyLowTrigger)
            m_Animator.SetBool(Animation_Low, false);
    }

    private float m_NextBlinkTime;

    protected override void Update()
    {
        base.Update();

        float realtime = Time.realtimeSinceStartup;

        if (m_NextBlinkTime <= realtime)
        {
            // About three blinks in ten get a second blink 0.2 seconds later, which makes a double
            // blink. Otherwise the next blink waits between 3 and 6 seconds.
            if (Random.value < 0.3f)
            {
                ActivatePassiveTrigger(PlayerAnimation.Animation_Blink);
                m_NextBlinkTime = realtime + 0.2f;
            }
            else
            {
                ActivatePassiveTrigger(PlayerAnimation.Animation_Blink);
                m_NextBlinkTime = realtime + Random.value * 3f + 3f;
            }
        }
    }
}
