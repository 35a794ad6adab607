using UnityEngine;

public class GoblinAnimation : MobAnimation
{
    /// <summary>
    /// Overrides the base completely, so neither the hit sound nor the Hit trigger fires.
    /// </summary>
    public override void PlayHitAnimation()
    {
        //Not Playing Any Sound!
    }

    protected override void PlayDeadSound()
    {
        //Not Playing Any Sound!
    }
}
