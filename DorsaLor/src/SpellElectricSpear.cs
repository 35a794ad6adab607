/*
 * Sets an electric trap at a point. Mobs held by the trap take damage every m_Period until
 * m_Duration runs out. A mob that leaves is stunned, takes m_GoOutDamage and is then removed
 * through the server. Targets join m_MobsWithSpear through ApplySpecialEffectOnTarget, and the
 * deciding side casts a mobs-only special-effect area when the trap is placed. StopCharges, passed
 * to the trigger's destroy calculation, clears the list and releases the effects.
 */
using UnityEngine;
using SimpleJSONExt;
using System.Collections.Generic;
using static GameGestures;


//электрические копья, активация копья
public class SpellElectricSpear : SpellArea {
  //время действия 'ловушки'
  private float m_Duration;
  private float m_StunDuration;
  /// <summary>
  /// Damage dealt to a mob that leaves the trap; also returned by GetStunDamage and shown as
  /// [damage2].
  /// </summary>
  private ushort m_GoOutDamage;
  private DebuffElectricStun m_Stun;

  private float m_Period;
  private ElectricSpearAnimation m_Animation;
  private float m_DisappearTime;
  private float m_NextHitTime;

  private GameObject m_SpearEffect;
  /// <summary>
  /// Instance id of the target waiting for removal by the server; 0 means none is pending.
  /// </summary>
  private ushort m_StopId;

  /// <summary>
  /// Mobs held by the trap: hit each period and checked when they leave.
  /// </summary>
  private List<BaseObject> m_MobsWithSpear = new List<BaseObject>();

  public SpellElectricSpear(JSONClass json, JSONClass baseJson)
    : base(json, baseJson) {
      m_Duration = ElementBase.GetValueForKey("duration", json, baseJson).AsFloat;
      m_StunDuration = ElementBase.GetValueForKey("effectvalue", json, baseJson).AsFloat;
      m_Period = ElementBase.GetValueForKey("period", json, baseJson).AsFloat;
      m_GoOutDamage = (ushort) ElementBase.GetValueForKey("damage2", json, baseJson).AsInt;
      UpdateFullDamageForPeriodicSpells(m_Duration , m_Period);
    }

  public override bool CreateSpell(GestureTouch gesture, bool sendCustomRequest = true) {
    if (!base.CreateSpell(gesture, false))
      return false;

    var point = GetPhysicsManager().GetProjectionOfThePoint(gesture.GetMiddlePoint());
    SendSpellRequest(point);

    return true;
  }

  public override bool CreateSpellFromServer(ushort creationTime, Vector3 firstPoint, Vector3 secondPoint) {
    if (!base.CreateSpellFromServer(creationTime, firstPoint, secondPoint)) {
      // A failed base check drops any leftover animation and targets.
      m_Animation = null;
      m_MobsWithSpear.Clear();
      return false;
    }

    CreateElectricRing(creationTime, secondPoint);

    return true;
  }

  /// <summary>
  /// Uses the collider-trigger variant so the info can be cast to
  /// PrefabInfoAreaSpellColliderTrigger in CreateElectricRing.
  /// </summary>
  protected override PrefabsBuffer.PrefabInfo GetPrefabInfo(PrefabSpellsCommon type) {
    return PrefabBufferAdvanced.GetInstantiatedSpellColliderTrigger(type, m_Parent.GetSkinForSpells(), this);
  }

  private void CreateElectricRing(ushort creationTime, Vector3 position) {
    var gameManager = GetGameManager();
    var gravity = GetPhysicsManager().GetGravityForPosition(position);

    var static_q = new Quaternion();
    static_q.SetLookRotation(PhysicsManager.GetLookVectorProjection(m_Parent.m_Transform.forward, -gravity), -gravity);

    var info = GetAppropriatePrefabInfo(PrefabSpellsCommon.ElectricSpear, PrefabSpellsCommon.ElectricSpearEnemy) as PrefabBufferAdvanced.PrefabInfoAreaSpellColliderTrigger;
    var trans = info.m_Transform;
    trans.parent = gameManager.m_Spells;
    trans.localRotation = static_q;
    trans.localPosition = position;
    m_SpearEffect = info.m_GameObject;

    m_Animation = info.m_GameObject.GetComponent<ElectricSpearAnimation>();
    m_Animation.PrepareAnimation(m_Parent , m_Radius);

    // The collider radius is m_Radius, while the placement cast below uses the smaller m_Radius -
    // 0.7.
    info.m_SphereCollider.radius = m_Radius;

    // Both times use IxvotraNet.m_LastRealtime. Periodic hits stop after m_DisappearTime.
    m_DisappearTime = UnnyNet.m_LastRealtime + m_Duration;
    // Example: a cast at time 10 with m_Period 1 and m_Duration 3 ticks at 11, 12 and 13. The tick
    // at 13 still counts because the check uses >=.
    m_NextHitTime = UnnyNet.m_LastRealtime + m_Period;


    var triggerCallback = info.m_TriggerCallback;      
    if (gameManager.IsResponsibleForDecisions()) {
      // Only leaving the trigger calls StunObj; entering has no callback.
      triggerCallback.m_ColliderEventFinishCallBack = StunObj;
    }
    else
      triggerCallback.m_ColliderEventFinishCallBack = null;

    if (GetGameManager().IsResponsibleForDecisions())
      SpellCastArea.CastSpellAreaAtPointOnlyMobs_SpecialEffect(this, position, m_Radius - 0.7f);

    PrefabWasInstantiatedForSpell(info.m_GameObject, true);

    triggerCallback.StartDestroyCalculation(m_Duration, gameManager , StopCharges);
  }

  private void StopCharges() {
    m_MobsWithSpear.Clear();
    if (m_Animation != null) {
      m_Animation.LetAllPrefabsGo();
    }
    if (m_SpearEffect != null) {
      PrefabsBuffer.LetPrefabGo(m_SpearEffect);
      m_SpearEffect = null;
    }
  }

  public override void ApplySpecialEffectOnTarget(BaseObject target) {
    base.ApplySpecialEffectOnTarget(target);

    m_MobsWithSpear.Add(target);
    if (m_Animation != null)
      m_Animation.AddTargetToAttack(target);
  }

  protected override void ApplyParentChange() {
    base.ApplyParentChange();
    m_Stun = new DebuffElectricStun(m_StunDuration);
    m_Stun.m_ParentSpell = this;
  }

  public override void UpdateSpell(float deltaTime) {
    base.UpdateSpell(deltaTime);
    //нанесение урона монстрам, попавших в 'ловушку'
    if (GetGameManager().IsResponsibleForDecisions() && m_DisappearTime >= UnnyNet.m_LastRealtime && UnnyNet.m_LastRealtime >= m_NextHitTime) {
      m_NextHitTime += m_Period;
      for (int i = 0; i < m_MobsWithSpear.Count; ++i) {
        ApplyEffectOnTarget(m_MobsWithSpear[i]);
      }
    }
  }

  private void RemoveTarget(BaseObject baseObj) {
    m_MobsWithSpear.Remove(baseObj);
    if (m_Animation != null)
      m_Animation.RemoveTargetFromAttack(baseObj);
  }

  private void StunObj(GameObject obj) {
    var type = CollidersLayerHelper.GetObjectType(obj);
    switch(type) {
      case CollidersLayerHelper.ObjectType.Earth:
      case CollidersLayerHelper.ObjectType.Spell:
      case CollidersLayerHelper.ObjectType.None: return;
    }

    var baseObj = CollidersLayerHelper.GetBaseObject(obj);
    if (baseObj != null) {
      // Only listed mobs are stunned and hurt on exit. The stun is applied through
      // ApplyDebuffEffect directly, and the exit damage is passed as damageFromServer.
      if (m_MobsWithSpear.Contains(baseObj)) {
        m_Stun.ApplyDebuffEffect(baseObj);
        ApplyEffectOnTarget(baseObj, 0, m_GoOutDamage);

        // Holds one pending id, which the additional request carries to the server;
        // CreateSpellAdditionalFromServer clears it.
        m_StopId = baseObj.m_InstanceId;

        m_Parent.SendSpellAdditionalRequest(this, m_Parent.GetLocalPosition(), m_Parent.GetLocalPosition());
      }
    }
  }

  public override BaseObject.ErrorType IsSpellAdditionalInstantiationAppropriate(ref Vector3 FirstPoint, ref Vector3 SecondPoint) {
    if (m_StopId == 0)
      return BaseObject.ErrorType.NoActiveItem;

    // The id is packed into a vector by GetVectorFromId and unpacked by GetIdFromVector.
    FirstPoint = GetVectorFromId(m_StopId);
    return BaseObject.ErrorType.None;
  }

  public override bool CreateSpellAdditionalFromServer(ushort creationTime, Vector3 firstPoint, Vector3 secondPoint) {
    if (!base.CreateSpellAdditionalFromServer(creationTime, firstPoint, secondPoint))
      return false;

    var id = GetIdFromVector(firstPoint);

    // Removes only the first entry that has that id.
    for (int i = 0; i < m_MobsWithSpear.Count; ++i) {
      if (m_MobsWithSpear[i].m_InstanceId == id) {
        RemoveTarget(m_MobsWithSpear[i]);
        break;
      }
    }

    m_StopId = 0;

    return true;
  }

  public override string InsertParamsInLocalization(string loc, GamePlayer player) {
    loc = loc.Replace("[damage2]", m_GoOutDamage.ToString());
    // [time] is filled with the stun length and [duration] with the trap lifetime.
    loc = loc.Replace("[time]", m_StunDuration.ToString());
    loc = loc.Replace("[duration]", m_Duration.ToString());
    return base.InsertParamsInLocalization(loc, player);
  }

  public override int GetStunDamage() {
    return m_GoOutDamage;
  }
}
