using UnityEngine;

public class GolemAnimation : MobAnimation
{
    protected override void PlayDeadSound()
    {
        //Not Playing Any Sound!
    }

    /// <summary>
    /// Empty on purpose: no Appear trigger is fired when a golem is enabled.
    /// </summary>
    protected override void PlayAppearAnimation()
    {
    }
}
