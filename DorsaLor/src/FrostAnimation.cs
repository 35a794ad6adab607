/*
 * Plays the cast sound for a frost spell, then sets the animator parameter that matches it. Most
 * spells fire a one-shot trigger. Crystalization instead holds a bool on until StopCrystalization
 * clears it. The snowball fires a start trigger and an end trigger, and a flag pairs each start
 * with at most one end.
 */
using UnityEngine;

public class FrostAnimation : PlayerAnimation
{
    protected static int Animation_FrostRoad = Animator.StringToHash("FrostRoad");
    protected static int Animation_IceWall = Animator.StringToHash("IceWall");
    protected static int Animation_VolleyOfIce = Animator.StringToHash("VolleyOfIce");
    protected static int Animation_Crystalization = Animator.StringToHash("Crystalization");
    protected static int Animation_FrostShield = Animator.StringToHash("FrostShield");
    protected static int Animation_IceBomb = Animator.StringToHash("IceBomb");
    protected static int Animation_IceStorm = Animator.StringToHash("IceStorm");
    protected static int Animation_FrostNova = Animator.StringToHash("FrostNova");
    protected static int Animation_Blizzard = Animator.StringToHash("Blizzard");
    protected static int Animation_Snowball = Animator.StringToHash("Snowball");
    protected static int Animation_SnowballEnd = Animator.StringToHash("Snowball_End");

    /// <summary>
    /// True between the Snowball trigger and the Snowball_End trigger. It stops repeated
    /// FrostSnowBall casts from restarting the roll, and stops StopSnowBall from firing an end when
    /// nothing started.
    /// </summary>
    private bool m_SnowBallAnimated;

    public void StopCrystalization()
    {
        SetBoolValue(Animation_Crystalization, false);
    }

    public void StopSnowBall()
    {
        // With no snowball running this call does nothing, so it can be made at any time.
        if (m_SnowBallAnimated)
        {
            ActivateTrigger(Animation_SnowballEnd);
            m_SnowBallAnimated = false;
        }
    }

    public override void PlaySpellAnimation(ActiveSpell spell, int animation = 0)
    {
        PlayCastSound(spell);

        switch (spell.m_SpellType)
        {
            case SpellType.FrostIceRoad: ActivateTrigger(Animation_FrostRoad); break;
            case SpellType.IceWall: ActivateTrigger(Animation_IceWall); break;
            case SpellType.VolleyOfIce: ActivateTrigger(Animation_VolleyOfIce); break;
            case SpellType.Crystalization:
                // A bool rather than a trigger, so the state lasts until StopCrystalization sets
                // it back to false.
                SetBoolValue(Animation_Crystalization, true);
                break;
            case SpellType.FrostShield: ActivateTrigger(Animation_FrostShield); break;
            case SpellType.FrostNova: ActivateTrigger(Animation_FrostNova); break;
            // IceMassCrystalization has no case of its own and shares the IceBomb trigger.
            case SpellType.IceBomb:
            case SpellType.IceMassCrystalization:
                ActivateTrigger(Animation_IceBomb);
                break;
            case SpellType.IceStorm: ActivateTrigger(Animation_IceStorm); break;
            case SpellType.Blizzard: ActivateTrigger(Animation_Blizzard); break;
            case SpellType.FrostSnowBall:
                // A FrostSnowBall cast while the flag is already set only plays the cast sound.
                if (!m_SnowBallAnimated)
                {
                    ActivateTrigger(Animation_Snowball);
                    m_SnowBallAnimated = true;
                }
                break;
            case SpellType.FrostBall: ActivateTrigger(Animation_Attack); break;
        }
    }
}
