/*
 * Respawn base that sets its mob type to goblin and respawns at the centre of its capturing point.
 */
using UnityEngine;

public class MOBA_GoblinBase : MobsRespawnBase
{
    protected override Vector3 GetRespawnPoint()
    {
        return GetCapturingPointCenter();
    }

    protected override void Awake()
    {
        base.Awake();
        m_MobType = MobType.Goblin;
    }
}
