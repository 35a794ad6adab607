/*
 * Buff-on-parent spell whose BuffMassAttack receives the time, count and an internal fire ball;
 * ApplyParentChange gives that fire ball the same parent as this spell.
 */
using SimpleJSONExt;

public sealed class SpellMob_MassAttack : SpellApplyBuffOnParent
{
    private SpellBallBase m_BallSpell;

    public SpellMob_MassAttack(JSONClass json, JSONClass baseJson) : base(json, baseJson)
    {
        m_BallSpell = new SpellFireBall(json, baseJson);

        var time = GetValueForKey("time", json, baseJson).AsFloat;
        var count = GetValueForKey("count", json, baseJson).AsInt;

        m_Buff = new BuffMassAttack(time, count, m_BallSpell);
    }

    protected override void ApplyParentChange()
    {
        base.ApplyParentChange();

        m_BallSpell.m_Parent = m_Parent;

        m_Buff.m_ParentSpell = this;
    }
}
