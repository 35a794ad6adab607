/*
 * Drives a multi-hit dash in which the caster jumps between enemies around a chosen point, led by
 * a shadow marker. The client validates the target in CreateSpell and sends a request. On the side
 * responsible for decisions, CreateSpellFromServer picks the nearest reachable enemy and Next
 * picks every later one. Each damage-free ApplyEffectOnTargetEnemy call starts a segment of
 * duration / count seconds. UpdateSpell animates that segment, applies the real hit when it ends
 * and calls Next until count segments are done; Stop then ends the buff and snaps the caster to
 * the final point.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using DorsaLor.Mobs.Welrora.Sensor;
using static GameGestures;
using FENNOVO;

/// <summary>
/// Spell pro hráče Shadow.
/// </summary>
public class SpellShadowAttack : ActiveSpell
{
    /// <summary>
    /// Number of segments and hits; replaced by the count key and used to size m_UsedCount.
    /// </summary>
    int c_Count = 5;

    /// <summary>
    /// m_Enemies holds candidates not yet hit and m_Used those hit at least once; a target moves
    /// from the first list to the second on its first hit.
    /// </summary>
    List<GameMobBase> m_Enemies = new List<GameMobBase>();
    List<GameMobBase> m_Used = new List<GameMobBase>();

    private float m_Duration;
    private float m_Radius;
    private float m_Distance;

    BuffShadowAttack m_Buff;

    /// <summary>
    /// Each repeat hit multiplies the damage by m_NextDamage once more, but the fraction of
    /// m_Damage never drops below m_MinDamage.
    /// </summary>
    float m_NextDamage;
    float m_MinDamage;
    bool m_MyPlayer;
    float m_DistanceSqr;
    int m_CurrDamage;

    Transform m_Shadow;
    GameMobBase m_Enemy;

    int m_Count;
    int[] m_UsedCount;

    BuffBase m_ActiveBuff;

    /// <summary>
    /// m_Time is the start of the current segment, m_Sec its length, and m_Move whether a segment
    /// is being animated.
    /// </summary>
    float m_Time;
    bool m_Move;
    float m_Sec;

    /// <summary>
    /// m_FirstPoint and m_TargetPoint bound the caster's whole dash; m_LastPoint and m_Point bound
    /// the shadow's current segment.
    /// </summary>
    Vector3 m_LastPoint;
    Vector3 m_FirstPoint;
    Vector3 m_TargetPoint;
    Vector3 m_Point;


    public SpellShadowAttack(SimpleJSONExt.JSONClass json, SimpleJSONExt.JSONClass baseJson) : base(json, baseJson)
    {
        m_Distance = GetValueForKey("distance", json, baseJson).AsFloat;
        m_Radius = GetValueForKey("radius", json, baseJson).AsFloat;
        c_Count = GetValueForKey("count", json, baseJson).AsInt;
        m_UsedCount = new int[c_Count];
        m_NextDamage = GetValueForKey("effectvalue", json, baseJson).AsFloat;
        m_MinDamage = GetValueForKey("effectvalue2", json, baseJson).AsFloat;
        m_Duration = GetValueForKey("duration", json, baseJson).AsFloat;
        m_DamageType = DamageType.Physic;
    }

    protected override void ApplyParentChange()
    {
        m_Buff = new BuffShadowAttack(m_Duration);
        m_Buff.m_ParentSpell = this;
        // Radius 6, duration 2 and count 5 give a speed of 6 / 2 * 5 = 15.
        m_Buff.m_Speed = m_Radius / m_Duration * c_Count;
        m_CurrDamage = m_Damage;

        GameManager manager = GetGameManager();

        if (manager.IsResponsibleForDecisions())
        {
            // The deciding side accepts points up to 3 units further away than the client-side
            // check in CreateSpell does.
            m_Distance += 3f;
        }

        // Squared once so that range checks can compare against SqrMagnitude without a square
        // root.
        m_DistanceSqr = m_Distance * m_Distance;

        m_MyPlayer = manager.IsArena() && manager.m_MyPlayer == m_Parent;
        if (m_MyPlayer)
        {
            RadiusFollower.SetParent(m_Parent);
        }
    }

    public override void CastSpell(BaseObject target, Intellect intellect)
    {
        // AI path that sends the request straight from the caster's position to the target's,
        // without the checks CreateSpell runs.
        m_Parent.SendSpellRequest(this, m_Parent.GetLocalPosition(), target.GetLocalPosition());
    }

    /// <summary>
    /// Picks where the shadow lands next to an enemy: 0.1 to 3 units past the enemy along the
    /// direction from the shadow, then 0.5 to 1 unit to a random side, with sideways taken relative
    /// to the caster's up. With no shadow it returns the enemy's own position.
    /// </summary>
    Vector3 GetPoint(BaseObject enemy)
    {
        Vector3 point = enemy.GetLocalPosition();
        if (m_Shadow != null)
        {
            Vector3 dir = point - m_Shadow.localPosition;
            dir.Normalize();
            Quaternion forward = Quaternion.LookRotation(dir, m_Parent.m_Transform.up);
            point += dir * UnityEngine.Random.Range(0.1f, 3f);
            point += (UnityEngine.Random.value > 0.5 ? forward * Vector3.right: forward * -Vector3.right) * UnityEngine.Random.Range(0.5f, 1f);
        }
        return point;
    }

    void Next()
    {
        GameManager manager = GetGameManager();
        if (manager.IsResponsibleForDecisions())
        {
            // Dead units are pruned from both lists first; i and j step back together because
            // RemoveAt shifts the remaining items down.
            for (int i = 0, j = m_Enemies.Count; i < j; i++)
            {
                if (m_Enemies[i].IsDead())
                {
                    m_Enemies.RemoveAt(i);
                    i--;
                    j--;
                }
            }
            for (int i = 0, j = m_Used.Count; i < j; i++)
            {
                if (m_Used[i].IsDead())
                {
                    m_Used.RemoveAt(i);
                    i--;
                    j--;
                }
            }

            // Segments before the last one prefer enemies not yet hit, picked at random for full
            // damage. Once none are left, a random enemy that was already hit is struck again for
            // reduced damage.
            if (m_Count < c_Count - 1)
            {
                if (m_Enemies.Count > 0)
                {
                    int dice = UnityEngine.Random.Range(0, m_Enemies.Count);
                    m_Enemy = m_Enemies[dice];
                    m_Enemies.Remove(m_Enemy);
                    m_Used.Add(m_Enemy);
                    m_UsedCount[m_Used.Count - 1] = 0;
                    m_CurrDamage = m_Damage;
                    ApplyEffectOnTarget(m_Enemy);

                }
                else if (m_Used.Count > 0)
                {
                    int dice = UnityEngine.Random.Range(0, m_Used.Count);
                    m_Enemy = m_Used[dice];
                    m_UsedCount[dice]++;
                    // With m_Damage 100, effectvalue 0.8 and effectvalue2 0.5, repeat hits deal
                    // 80, 64 and 51, then 50, because 0.8^4 = 0.41 is below the 0.5 floor.
                    m_CurrDamage = (int)(m_Damage * Mathf.Max(m_MinDamage, Mathf.Pow(m_NextDamage, m_UsedCount[dice])));
                    ApplyEffectOnTarget(m_Enemy);
                }
                else
                {
                    Stop();
                }
            }
            else if (m_Count == c_Count - 1 && m_Used.Count > 0)
            {
                // The last segment goes back to m_Used[0], the first target unless it was pruned
                // as dead.
                m_Enemy = m_Used[0];
                m_UsedCount[0]++;
                m_CurrDamage = (int)(m_Damage * Mathf.Max(m_MinDamage, Mathf.Pow(m_NextDamage, m_UsedCount[0])));
                ApplyEffectOnTarget(m_Enemy);
            }
            else
            {
                // Past the last segment, or with nobody left to hit, the dash ends.
                Stop();
            }
        }
    }

    public override bool CreateSpellFromServer(ushort creationTime, UnityEngine.Vector3 firstPoint, UnityEngine.Vector3 secondPoint)
    {
        if (!base.CreateSpellFromServer(creationTime, firstPoint, secondPoint))
            return false;

        // The shadow and the dash start from the cast point, and m_Count restarts at 0 for the new
        // cast.
        m_LastPoint = firstPoint;
        m_Count = 0;
        
        GameManager manager = GetGameManager();
        GameObject obj = GetAppropriatePrefab(PrefabSpellsCommon.ShadowAttack, PrefabSpellsCommon.ShadowAttackEnemy);
        m_Shadow = obj.transform;
        m_Shadow.SetParent(manager.m_Spells);
        m_Shadow.localPosition = firstPoint;
        manager.m_PhysicsManager.PutStaticObjectOnTheSurface(m_Shadow, 0);

        if (manager.IsResponsibleForDecisions())
        {
            m_Used.Clear();

            // Candidates are the enemies within m_Radius of the second point.
            m_Enemies = manager.GetAllEnemiesInRadius(m_Parent, secondPoint, m_Radius);
            if (m_Enemies == null)
                return false;

            int count = m_Enemies.Count;
            if (count == 0)
                return false;

            // Local positions are shifted by the manager transform's position to get world
            // coordinates for Physics.SphereCast.
            Vector3 arenaPos = manager.m_Transform.position;

            Vector3 startPoint = firstPoint + arenaPos;
            int countBackwards = count;
            float minDist = 10000f;

            // Immune enemies and enemies behind a blocking collider are dropped; among the rest,
            // the nearest becomes the first target.
            for (int i = 0; i < countBackwards; i++)
            {
                GameMobBase enemy = m_Enemies[i];
                if (enemy.IsImmune())
                {
                    m_Enemies.RemoveAt(i);
                    i--;
                    countBackwards--;
                    continue;
                }

                Vector3 pos = enemy.GetLocalPosition();
                Vector3 targetPoint = pos + arenaPos;
                Vector3 beam = targetPoint - startPoint;

                float dist = beam.magnitude;
                Vector3 beamDir = beam / dist;

                // A sphere of radius 0.7 is swept from one unit above the start, along the
                // caster's up, toward the enemy; any hit on the charge collision mask blocks that
                // enemy.
                RaycastHit hit;
                //https://stackoverflow.com/questions/28434078/how-to-return-unity-spherecast-distance
                if (Physics.SphereCast(startPoint + m_Parent.m_Transform.up, 0.7f, beamDir, out hit, dist, CollidersLayerHelper.GetChargeCollisionLayerMask(m_Parent.mobTag)))
                {
                    m_Enemies.RemoveAt(i);
                    i--;
                    countBackwards--;
                }
                else if (dist < minDist)
                {
                    m_Enemy = enemy;
                    minDist = dist;
                }
            }

            count = m_Enemies.Count;
            if (count == 0)
                return false;

            // The first target takes slot 0 of m_Used, the slot Next returns to on the last
            // segment.
            m_Enemies.Remove(m_Enemy);
            m_Used.Add(m_Enemy);
            m_UsedCount[0] = 0;
            ApplyEffectOnTarget(m_Enemy);

        }
        
        // The buff is added on every side, and the returned instance is kept so that Stop can end
        // it.
        m_ActiveBuff = m_Parent.AddBuff(m_Buff);
        return true;
    }

    protected override int ApplyEffectOnTargetEnemy(BaseObject target, byte flag = 0, ushort damageFromServer = 0)
    {
        GameManager manager = GetGameManager();
        if (target == null || manager == null)
            return 0;

        // A non-zero damage marks the real hit at the end of a segment: spawn the hit effect and
        // let the base class apply the damage. m_Time is set to -1, before any real segment start.
        if (damageFromServer != 0)
        {
            m_Time = -1;

            GameObject obj1 = GetAppropriatePrefab(PrefabSpellsCommon.ShadowAttackHit, PrefabSpellsCommon.ShadowAttackHitEnemy);
            if (obj1 != null)
            {
                Transform t1 = obj1.transform;
                t1.SetParent(manager.m_Spells);
                t1.localPosition = target.GetLocalPosition();
                t1.localRotation = target.m_Transform.rotation;
            }
            return base.ApplyEffectOnTargetEnemy(target, flag, damageFromServer);
        }

        // Otherwise a new segment starts, so 2 s spread over 5 hits gives 0.4 s per segment.
        m_Move = true;
        m_Sec = m_Duration / c_Count;
        m_Time = UnnyNet.m_LastRealtime;

        // The first segment aims the dash from the cast start at the first target; the last one
        // retargets it at the final enemy so that the caster ends there.
        if (m_Count == 0)
        {
            m_FirstPoint = m_LastPoint;
            m_TargetPoint = target.GetLocalPosition();
        }
        else if (m_Count == c_Count - 1)
        {
            m_TargetPoint = target.GetLocalPosition();
        }

        m_Enemy = target as GameMobBase;
        // Each shadow segment starts where the previous one ended.
        if (m_Count > 0)
        {
            m_LastPoint = m_Point;
        }
        m_Point = GetPoint(target);

        if (m_Count == c_Count)
        {
            m_TargetPoint = m_Point;
        }

        // Only the deciding side broadcasts the segment start, with zero damage, so that receivers
        // take this same branch.
        if (manager.IsResponsibleForDecisions())
        {
            SendSpellEffect(target, flag, 0);
        }


        // Incremented after setup, so during the animation m_Count equals the number of segments
        // already started.
        m_Count++;
        return 0;
    }

    public override bool CreateSpell(GestureTouch gesture, bool sendCustomRequest = true)
    {
        // The request is sent at the end of this method, and only after the range and target
        // checks pass.
        if (!base.CreateSpell(gesture, false))
            return false;

        Vector3 touchPoint;
        GetOnePointOnSurface(gesture, out touchPoint);

        if (Vector3.SqrMagnitude(m_Parent.GetLocalPosition() - touchPoint) > m_DistanceSqr)
        {
            GUIEventManager.OnMessageShow(LocalizationManager.GetSpellCastErrorLocalization(BaseObject.ErrorType.SecondPointToFar), GUICanvasMessage.Kind.Normal);
            return false;
        }

        GameManager manager = GetGameManager();

        List<GameMobBase> enemies = manager.GetAllEnemiesInRadius(m_Parent, touchPoint, m_Radius);
        if (enemies == null)
        {
            GUIEventManager.OnMessageShow(LocalizationManager.GetSpellCastErrorLocalization(BaseObject.ErrorType.NoTargetFound), GUICanvasMessage.Kind.Normal);
            return false;
        }

        int count = enemies.Count;

        Vector3 arenaPos = manager.m_Transform.position;

        Vector3 startPoint = m_Parent.GetLocalPosition() + arenaPos;

        for (int i = 0; i < count; i++)
        {
            GameMobBase enemy = enemies[i];
            // Enemies are dropped if they are immune, out of cast range from the caster, or behind
            // a collider, using the same sphere cast as the server side.
            if (enemy.IsImmune() || Vector3.SqrMagnitude(m_Parent.m_Transform.localPosition - enemy.GetLocalPosition()) > m_DistanceSqr)
            {
                enemies.RemoveAt(i);
                i--;
                count--;
                continue;
            }

            Vector3 pos = enemy.GetLocalPosition();
            Vector3 targetPoint = pos + arenaPos;
            Vector3 beam = targetPoint - startPoint;

            float dist = beam.magnitude;
            Vector3 beamDir = beam / dist;

            RaycastHit hit;
            //https://stackoverflow.com/questions/28434078/how-to-return-unity-spherecast-distance
            if (Physics.SphereCast(startPoint + m_Parent.m_Transform.up, 0.7f, beamDir, out hit, dist, CollidersLayerHelper.GetChargeCollisionLayerMask(m_Parent.mobTag)))
            {
                enemies.RemoveAt(i);
                i--;
                count--;
            }
        }

        count = enemies.Count;
        if (count == 0)
        {
            GUIEventManager.OnMessageShow(LocalizationManager.GetSpellCastErrorLocalization(BaseObject.ErrorType.NoTargetFound), GUICanvasMessage.Kind.Normal);
            return false;
        }

        SendSpellRequest(touchPoint);
        return true;
    }

    public override string InsertParamsInLocalization(string loc, GamePlayer player)
    {
        loc = base.InsertParamsInLocalization(loc, player);
        loc = loc.Replace("[count]", c_Count.ToString());
        // Shown as the percent lost per repeat: effectvalue 0.8 gives (1 - 0.8) * 100 + 0.5 =
        // 20.5, which truncates to 20, so the 0.5 rounds to the nearest whole number.
        loc = loc.Replace("[effectvalue]", ((int)((1f - m_NextDamage) * 100 + .5f)).ToString());
        return loc;
    }

    public override void UpdateSpell(float deltaTime)
    {
        if (m_Move)
        {
            // Once more than m_Sec has passed, the segment ends; until then the caster and the
            // shadow are interpolated.
            float elapsed = Time.realtimeSinceStartup - m_Time;
            if (elapsed > m_Sec)
            {
                m_Move = false;

                GameManager manager = GetGameManager();
                if (manager.IsResponsibleForDecisions())
                {
                    // After the final segment the buff ends and the caster snaps to the final
                    // target point, but the final hit below still lands.
                    if (m_Count == c_Count)
                    {
                        if (manager.IsResponsibleForDecisions())
                        {
                            Stop();
                        }



                        m_Parent.m_Transform.localPosition = m_TargetPoint;

                        if (m_Shadow != null)
                        {
                            PrefabsBuffer.LetPrefabGo(m_Shadow.gameObject);
                            m_Shadow = null;
                        }
                    }

                    if (m_Enemy != null)
                    {
                        if (!m_Enemy.IsDead())
                        {
                            // Replays the hit with the damage Next computed; the non-zero damage
                            // selects the hit branch of ApplyEffectOnTargetEnemy.
                            ApplyEffectOnTarget(m_Enemy, 0, (ushort)m_CurrDamage);

                            if (m_Count < c_Count)
                            {
                                Next();
                            }
                        }
                        else
                        {
                            // A target that died during the segment ends the whole dash.
                            Stop();
                        }
                    }
                    else
                    {
                        Stop();
                    }
                }
            }
            else
            {
                // While segments remain, the caster moves along one straight line at fraction
                // (m_Count + t) / count; with count 5, m_Count 2 and half a segment elapsed, that
                // is 2.5 / 5 = 0.5. On the last segment it instead lerps from its current position
                // toward the target by elapsed / m_Sec / 2 on each update.
                m_Parent.m_Transform.localPosition = m_Count < c_Count ? Vector3.Lerp(m_FirstPoint, m_TargetPoint, (m_Count + (elapsed / m_Sec)) / c_Count) : Vector3.Lerp(m_Parent.GetLocalPosition(), m_TargetPoint, elapsed / m_Sec / 2);
                if (m_Shadow != null)
                {
                    // The shadow eases in with t squared, starting slowly and speeding up toward
                    // m_Point, and the caster is then put back on the surface.
                    m_Shadow.localPosition = Vector3.Lerp(m_LastPoint, m_Point, Mathf.Pow((elapsed / m_Sec), 2));
                    GameManager manager = GetGameManager();
                    manager.m_PhysicsManager.PutOnTheSurface(m_Parent);
                }
            }
        }
    }

    public override BaseObject.ErrorType IsSpellInstantiationAppropriate(ref Vector3 FirstPoint, ref Vector3 SecondPoint, out bool vectorsWereChanged)
    {
        BaseObject.ErrorType error = base.IsSpellInstantiationAppropriate(ref FirstPoint, ref SecondPoint, out vectorsWereChanged);
        if (error != BaseObject.ErrorType.None)
        {
            return error;
        }

        // Server-side check that mirrors CreateSpell but sweeps from FirstPoint instead of the
        // caster's current position.
        if (Vector3.SqrMagnitude(m_Parent.m_Transform.localPosition - SecondPoint) > m_DistanceSqr)
        {
            return BaseObject.ErrorType.SecondPointToFar;
        }

        GameManager manager = GetGameManager();

        List<GameMobBase> enemies = manager.GetAllEnemiesInRadius(m_Parent, SecondPoint, m_Radius);
        if (enemies == null || enemies.Count == 0)
        {
            return BaseObject.ErrorType.NoTargetFound;
        }

        int count = enemies.Count;

        Vector3 arenaPos = manager.m_Transform.position;

        Vector3 startPoint = FirstPoint + arenaPos;

        for (int i = 0; i < count; i++)
        {
            GameMobBase enemy = enemies[i];
            if (enemy.IsImmune() || Vector3.SqrMagnitude(m_Parent.GetLocalPosition() - enemy.GetLocalPosition()) > m_DistanceSqr)
            {
                enemies.RemoveAt(i);
                i--;
                count--;
                continue;
            }

            Vector3 pos = enemy.GetLocalPosition();
            Vector3 targetPoint = pos + arenaPos;
            Vector3 beam = targetPoint - startPoint;

            float dist = beam.magnitude;
            Vector3 beamDir = beam / dist;

            RaycastHit hit;
            //https://stackoverflow.com/questions/28434078/how-to-return-unity-spherecast-distance
            if (Physics.SphereCast(startPoint + m_Parent.m_Transform.up, 0.7f, beamDir, out hit, dist, CollidersLayerHelper.GetChargeCollisionLayerMask(m_Parent.mobTag)))
            {
                enemies.RemoveAt(i);
                i--;
                count--;
            }
        }

        count = enemies.Count;
        if (count == 0)
        {
            // When every candidate has been filtered out, the result is TargetIsTooFar, even if
            // they were dropped for immunity or a blocking collider.
            return BaseObject.ErrorType.TargetIsTooFar;
        }


        return BaseObject.ErrorType.None;
    }

    /// <summary>
    /// Ends the motion and releases the shadow but, unlike Stop, leaves the buff and the caster's
    /// position as they are.
    /// </summary>
    public override void StopSpell()
    {
        base.StopSpell();
        m_Move = false;

        if (m_Shadow != null)
        {
            PrefabsBuffer.LetPrefabGo(m_Shadow.gameObject);
            m_Shadow = null;
        }
    }

    /// <summary>
    /// Ends the dash: stops the active buff, snaps the caster to m_TargetPoint and releases the
    /// shadow.
    /// </summary>
    void Stop()
    {
        if (m_ActiveBuff != null)
        {
            m_ActiveBuff.StopBuff();
        }
        m_ActiveBuff = null;
        m_Move = false;
        m_Parent.m_Transform.localPosition = m_TargetPoint;

        if (m_Shadow != null)
        {
            PrefabsBuffer.LetPrefabGo(m_Shadow.gameObject);
            m_Shadow = null;
        }
    }
}
