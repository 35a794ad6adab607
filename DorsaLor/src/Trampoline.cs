/*
 * An undamageable scene object that, after base initialization succeeds, makes itself the parent
 * of its SpellAirBlow and registers that spell with the game manager as a scene-object trigger
 * area.
 */
using UnityEngine;

public class Trampoline  : BaseObject
{

    public SpellAirBlow m_SpellAirBlow;
		
	public override bool CanBeDamaged()
	{
		return false;
	}
    
    protected override void ApplyMobTag()
    {
	    //Do Nothing
    }
    
    public override bool InitObject()
    {
        // If base setup fails, the spell is never registered.
        if(!base.InitObject())
            return false;
        
        m_SpellAirBlow.m_Parent = this;
        
        m_MyGameManager.PrepareTriggerAreaFullMethod_SceneObjects(
	        m_InstanceId,
	        gameObject,
	        m_SpellAirBlow,
	        float.MaxValue,
	        1,
	        false,
	        true);
        

        return true;
    }
}
