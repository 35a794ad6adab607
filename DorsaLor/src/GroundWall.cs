/*
 * Gives a wall very high hit points and parents it under the spells container.
 */
using UnityEngine;

public class GroundWall : BaseObject 
{
    protected override void Start()
    {
        base.Start();

        MaxHitPoints = 99999;
        m_Transform.parent = m_MyGameManager.m_Spells;
    }
}
