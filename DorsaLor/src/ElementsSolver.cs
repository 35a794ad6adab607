/// <summary>
/// The heroes' element passives: each hero's spells put its element debuff (burn, wet, sand,
/// frost, electric …, CommonParameters.GetDebuffForHero) on the enemies they touch. The debuffs
/// then work on each other through their own BuffInterfere rules.
/// </summary>
public static class ElementsSolver
{
    public class HeroEffects
    {
        /// <summary>
        /// The hero's passive debuff, or null for a hero without one.
        /// </summary>
        public BuffBase m_AppliedDebuff;
    }

    /// <summary>
    /// Runs after the player's spells are set up, so the debuff's spell id comes after theirs on
    /// every side.
    /// </summary>
    public static void PrepareEffectForPlayer(GamePlayer player)
    {
        player.m_AdditionalEffects = new HeroEffects();
        BuffBase debuff = CommonParameters.GetDebuffForHero(player.m_HeroType);
        if (debuff != null)
        {
            debuff.m_Parent = player;
            player.m_AdditionalEffects.m_AppliedDebuff = debuff;
        }
    }

    /// <summary>
    /// A spell of a hero touched target (on the deciding side). Buffs themselves pass nothing on.
    /// </summary>
    public static void SpellContactedObject(ElementBase spell, BaseObject target)
    {
        if (spell is BuffBase || spell.m_Parent == null)
            return;
        HeroEffects effects = spell.m_Parent.m_AdditionalEffects;
        if (effects == null || effects.m_AppliedDebuff == null)
            return;
        if (!spell.GetGameManager().IsMyEnemy(target, spell.m_Parent))
            return;
        target.AddBuffWithSync(effects.m_AppliedDebuff);
    }
}
