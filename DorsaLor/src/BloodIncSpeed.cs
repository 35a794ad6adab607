/*
 * Adds to the speed buff a passive effect prefab attached to the target for the buff's full
 * duration. Adding the buff spawns the effect, and refreshing it restarts the effect's destruction
 * timer at the full duration minus 0.2 s. Removing it returns the prefab to the pool unless the
 * effect is already destroying itself, and drops the reference either way.
 */
using System.Collections.Generic;
using UnityEngine;

public class BloodIncSpeed : BuffIncSpeed
{
    private GameObject m_PassiveObj;
    private ObjDestructionWithEffect m_DestrEffect;

    public BloodIncSpeed(float duration, float incSpeedVal) : base(duration, incSpeedVal)
    {
    }

    private void TryToCreateBuff()
    {

        // m_Parent and m_Target must already be set when AddBuff runs, because the skin and the
        // parent transform come from them.
        m_PassiveObj = PrefabManager.GetInstantiatedPrefab(PrefabSpellsCommon.Lamia_PassiveBuff, m_Parent.GetSkinForSpells(), true);
        Transform t = m_PassiveObj.transform;
        t.parent = m_Target.m_Transform;
        t.localPosition = Vector3.zero;
        t.localRotation = Quaternion.identity;

        m_DestrEffect = m_PassiveObj.GetComponent<ObjDestructionWithEffect>();
        m_DestrEffect.StartCalculation(GetFullDuration(), SpellTrigger.DestroyType.Normal);
    }

    public override void AddBuff(List<BuffBase> buffList)
    {
        base.AddBuff(buffList);
        TryToCreateBuff();
    }

    public override void UpdateBuffIfNecessary(BuffBase spell)
    {
        base.UpdateBuffIfNecessary(spell);
        if (m_DestrEffect != null)
        {
            m_DestrEffect.RestartCalculation(GetFullDuration() - 0.2f, SpellTrigger.DestroyType.Normal);
        }
    }

    public override void RemoveBuff(List<BuffBase> buffList)
    {
        base.RemoveBuff(buffList);

        if (m_DestrEffect != null)
        {
            if (!m_DestrEffect.IsDestroying())
            {
                PrefabsBuffer.LetPrefabGo(m_PassiveObj);
            }

            m_DestrEffect = null;
        }
    }
}
