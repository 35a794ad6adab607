/*
 * Drives the animations for earth spells and leaves out hit and death sounds. Most spells fire one
 * trigger. UndergroundWalk, EarthWorm and EarthRun fire an entry trigger and set a bool that stays
 * on until the matching Stop method clears it. PrepareSecondaryAnimation sets a flag that switches
 * the cast voice to its "2" variant and makes EarthFall play the EarthLoosen trigger instead.
 */
using UnityEngine;

public class MageAnimation : PlayerAnimation
{
    protected static int Animation_StoneRun = Animator.StringToHash("StoneRun");
    protected static int Animation_EarthStone = Animator.StringToHash("EarthStone");
    protected static int Animation_EarthLoosen = Animator.StringToHash("EarthLoosen");
    protected static int Animation_Underground = Animator.StringToHash("Underground");
    protected static int Animation_UndergroundT = Animator.StringToHash("UndergroundT");
    protected static int Animation_EarthShield = Animator.StringToHash("EarthShield");
    protected static int Animation_EarthPush = Animator.StringToHash("EarthPush");
    protected static int Animation_EarthFall = Animator.StringToHash("EarthFall");
    protected static int Animation_LastWord = Animator.StringToHash("LastWord");
    protected static int Animation_EarthRun = Animator.StringToHash("EarthRun");
    protected static int Animation_EarthRunT = Animator.StringToHash("EarthRunT");

    public void StopUndergroundWalk()
    {
        // UndergroundWalk and EarthWorm both set this bool, so this single stop ends either one.
        SetBoolValue(Animation_Underground, false);
    }

    public void StopEarthRun()
    {
        SetBoolValue(Animation_EarthRun, false);
    }

    protected override void PlayHitSound()
    {
        //Mages have no any hit sounds!
    }

    protected override void PlayDeadSound()
    {
        //Mages have no any dead sounds
    }

    /// <summary>
    /// Only an EarthFall cast clears this flag. Any other spell cast while it is set plays the "2"
    /// voice but leaves the flag set for the next cast.
    /// </summary>
    private bool m_SecondaryAnimation = false;

    public void PrepareSecondaryAnimation()
    {
        m_SecondaryAnimation = true;
    }

    protected override void PlayCastSound(ActiveSpell spell)
    {
        if (m_SecondaryAnimation)
            PrepareSound(SpellManager.GetVoiceForSpell(spell.m_SpellType) + "2");
        else base.PlayCastSound(spell);
    }

    public override void PlaySpellAnimation(ActiveSpell spell, int animation = 0)
    {
        // The sound is chosen before the switch, so the secondary flag is still set when the voice
        // is picked, even for the EarthFall cast that clears it.
        PlayCastSound(spell);

        switch (spell.m_SpellType)
        {
            case SpellType.StoneRun: ActivateTrigger(Animation_StoneRun); break;
            case SpellType.LastWord: ActivateTrigger(Animation_LastWord); break;
            case SpellType.EarthStones: ActivateTrigger(Animation_EarthStone); break;
            case SpellType.EarthLoosen: ActivateTrigger(Animation_EarthLoosen); break;
            case SpellType.EarthShield: ActivateTrigger(Animation_EarthShield); break;
            case SpellType.EarthPush: ActivateTrigger(Animation_EarthPush); break;
            case SpellType.EarthFall:
                if (m_SecondaryAnimation)
                {
                    // The flag is used up here, so the next EarthFall plays its own trigger unless
                    // PrepareSecondaryAnimation is called again.
                    ActivateTrigger(Animation_EarthLoosen);
                    m_SecondaryAnimation = false;
                }
                else ActivateTrigger(Animation_EarthFall); 
                break;
            case SpellType.UndergroundWalk:
            case SpellType.EarthWorm: 
                // The trigger plays the entry, and the bool holds the looping state until
                // StopUndergroundWalk.
                ActivateTrigger(Animation_UndergroundT);
                SetBoolValue(Animation_Underground, true);
                break;
            case SpellType.EarthRun:
                // The same entry-trigger-plus-bool pattern applies, ended by StopEarthRun.
                ActivateTrigger(Animation_EarthRunT);
                SetBoolValue(Animation_EarthRun, true);
                break;
            // Any other spell type falls back to the Attack trigger.
            default: ActivateTrigger(Animation_Attack); break;
        }
    }
}
