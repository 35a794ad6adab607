/*
 * Plays the attached AudioSource whenever the object's state changes to Active; an object without
 * one stays silent.
 */
using UnityEngine;

public class SoundPlayingAnimation : ObjectsAnimationBase
{
    protected override void StateWasChanged()
    {
        base.StateWasChanged();
        if(m_State == ObjectState.Active)
        {
            AudioSource source = GetComponent<AudioSource>();
            if(source != null)
            {
                source.Play();
            }
        }
    }
}
