/*
 * Makes a hidden passive buff that grants its holder a BloodIncSpeed buff when an enemy player
 * nearby is at or below a fraction of their max HP. On the decision side, attaching to a parent
 * creates a trigger sphere of the given radius that follows the target and keeps a list of enemy
 * players inside it. Removing the buff destroys the sphere and clears the list.
 */
using System.Collections.Generic;
using UnityEngine;

public class BuffThirstOfBlood : BuffBase
{
    const float PeriodCheck = 0.5f;
    private float m_Time;
    private BuffIncSpeed m_SpeedInc;
    private float m_Radius;
    private float m_HPCondition;
    private GameObject m_ColliderCheck;
    private List<GamePlayer> m_PlayersClose;

    public BuffThirstOfBlood(float condition, float speedInc, float duration, float distance)
    {
        m_SpeedInc = new BloodIncSpeed(duration, speedInc);
        m_Radius = distance;
        m_HPCondition = condition;

        m_IcoType = PrefabUnsorted.IcoThirstOfBlood;
        m_ShowIcon = false;
        m_Passive = true;
    }

    protected override void ApplyParentChange()
    {
        base.ApplyParentChange();
        // The same BloodIncSpeed instance is reused for every grant, with this buff as its parent
        // spell.
        m_SpeedInc.m_ParentSpell = this;

        if (GetGameManager().IsResponsibleForDecisions())
        {
            m_ColliderCheck = new GameObject();
            ColliderCallbackBasic scr = m_ColliderCheck.AddComponent<ColliderCallbackBasic>();
            scr.m_ColliderEventStartCallBack = SomeoneCameClose;
            scr.m_ColliderEventFinishCallBack = SomeoneWentFar;

            LocalTransformFollowerWithRotation follower = m_ColliderCheck.AddComponent<LocalTransformFollowerWithRotation>();
            follower.SetParent(m_Target.m_Transform);

            SphereCollider collider = m_ColliderCheck.AddComponent<SphereCollider>();
            collider.isTrigger = true;
            collider.radius = m_Radius;

            CollidersLayerHelper.SetArenaObjectLayerForObject(m_ColliderCheck);

            m_PlayersClose = new List<GamePlayer>();
        }
    }

    public override void RemoveBuff(List<BuffBase> buffList)
    {
        base.RemoveBuff(buffList);
        if (m_ColliderCheck != null)
        {
            Object.Destroy(m_ColliderCheck);
        }

        if (m_PlayersClose != null)
        {
            m_PlayersClose.Clear();
        }
    }

    private void SomeoneCameClose(BaseObject obj)
    {
        GamePlayer player = obj as GamePlayer;
        if (player != null && GetGameManager().IsMyEnemy(m_Target, obj))
        {
            m_PlayersClose.Add(player);           
        }
    }

    private void SomeoneWentFar(BaseObject obj)
    {
        GamePlayer player = obj as GamePlayer;
        if (player != null && GetGameManager().IsMyEnemy(m_Target, obj))
        {
            m_PlayersClose.Remove(player);
        }
    }

    public override void UpdateBuff(float deltaTime)
    {
        base.UpdateBuff(deltaTime);

        if (GetGameManager().IsResponsibleForDecisions())
        {
            // m_Time starts at 0, so the first check happens on the first update and then every
            // 0.5 s.
            m_Time -= deltaTime;

            if (m_Time <= 0)
            {
                m_Time = PeriodCheck;
                // Walks backwards so that RemoveAt on dead players does not skip the next entry.
                for (int i = m_PlayersClose.Count - 1; i >= 0; i--)
                {
                    if (m_PlayersClose[i].IsDead())
                    {
                        m_PlayersClose.RemoveAt(i);
                        continue;
                    }

                    // Example: a condition of 0.3 with MaxHitPoints 1000 triggers at 300 HP or
                    // less. The break means at most one grant happens per check, however many
                    // players qualify.
                    if (m_PlayersClose[i].HitPoints <= m_PlayersClose[i].MaxHitPoints*m_HPCondition)
                    {
                        m_Target.AddBuffWithSync(m_SpeedInc);
                        break;
                    }
                }
            }
        }
    }
}
