/*
 * Immunity that also hides the target's info while attached and shows it again on detach.
 */
using UnityEngine;

public class BuffImmuneNoHP : BuffImmune
{
    public BuffImmuneNoHP()
    {
    }

    protected override void AttachAnimation()
    {
        base.AttachAnimation();
        m_Target.HideInfo();
    }

    protected override void DetachAnimation()
    {
        base.DetachAnimation();
        m_Target.HideInfo(false);
    }
}
