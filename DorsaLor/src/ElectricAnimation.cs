/*
 * Plays the cast sound for an electric spell, then fires the animator trigger that matches the
 * spell type. The trigger hashes are computed once as static fields, so the switch passes
 * ready-made ints to the animator.
 */
using UnityEngine;

public class ElectricAnimation : PlayerAnimation
{
    protected static int Animation_Lightning = Animator.StringToHash("Lightning");
    protected static int Animation_Tower = Animator.StringToHash("Tower");
    protected static int Animation_Gun = Animator.StringToHash("Gun");
    protected static int Animation_Wave = Animator.StringToHash("Wave");
    protected static int Animation_Rush = Animator.StringToHash("Rush");
    protected static int Animation_Spear = Animator.StringToHash("Spear");
    protected static int Animation_Ring = Animator.StringToHash("Ring");
    protected static int Animation_Cage = Animator.StringToHash("Cage");

    public override void PlaySpellAnimation(ActiveSpell spell, int animation = 0)
    {
        // The sound plays before the switch, so a spell type with no case here still gets its cast
        // sound but fires no trigger.
        PlayCastSound(spell);

        switch (spell.m_SpellType)
        {
            case SpellType.ElectricRush: ActivateTrigger(Animation_Rush); break;
            case SpellType.ElectricSpear: ActivateTrigger(Animation_Spear); break;
            case SpellType.ElectricWave: ActivateTrigger(Animation_Wave); break;
            case SpellType.ElectricGun: ActivateTrigger(Animation_Gun); break;
            case SpellType.ElectricCage: ActivateTrigger(Animation_Cage); break;
            case SpellType.ElectricRing: ActivateTrigger(Animation_Ring); break;
            case SpellType.ElectricLightning: ActivateTrigger(Animation_Lightning); break;
            // ElectricBall has no trigger of its own and reuses the generic Attack trigger.
            case SpellType.ElectricBall: ActivateTrigger(Animation_Attack); break;
            case SpellType.ElectricTower: ActivateTrigger(Animation_Tower); break;
        }
    }
}
