/*
 * Builds an electric ring area that stuns objects entering or leaving it. CreateSpell sends the
 * gesture's projected middle point. The ring is built only in the branch where the base
 * CreateSpellFromServer returns false, and that branch also returns false. It attaches a ring
 * effect to the caster and places a trigger ring at the second point. On the deciding side both
 * enter and exit call StunObj, and ApplyEffectOnTargetEnemy adds the stun made in
 * ApplyParentChange.
 */
using UnityEngine;
using SimpleJSONExt;
using static GameGestures;


//электрический кольцо, активация кольцо
public class SpellElectricRing : SpellArea {
  private float m_Duration;
  private float m_StunDuration;
  /// <summary>
  /// Declared as DebuffStun but holds a DebuffElectricStun. It stays null until ApplyParentChange
  /// runs, and until then enemies get no stun.
  /// </summary>
  private DebuffStun m_Stun;

  private GameObject m_CastingRing;//кольцо, которе летает вокруг игрока

  public SpellElectricRing(JSONClass json, JSONClass baseJson)
    : base(json, baseJson) {
      m_Duration = ElementBase.GetValueForKey("duration", json, baseJson).AsFloat;
      m_StunDuration = ElementBase.GetValueForKey("effectvalue", json, baseJson).AsFloat;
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
      var ringPref = GetAppropriatePrefab(PrefabSpellsCommon.ElectricRingEffect, PrefabSpellsCommon.ElectricRingEffectEnemy);
      var trans = ringPref.transform;
      trans.parent = m_Parent.m_Transform;
      trans.localRotation = Quaternion.identity;
      trans.localPosition = Vector3.zero;

      CreateElectricRing(creationTime, secondPoint);
      return false;
    }

    return true;
  }

  public override void StopSpell() {
    base.StopSpell();
    // The ring is released here only while m_ExecutionDelayInfo.m_Casting is set.
    if(m_ExecutionDelayInfo.m_Casting && m_CastingRing != null) {
      PrefabsBuffer.LetPrefabGo(m_CastingRing);
      m_CastingRing = null;
    }
  }

  private void CreateElectricRing(ushort creationTime, Vector3 position) {
    var gameManager = GetGameManager();
    var gravity = GetPhysicsManager().GetGravityForPosition(position);

    var static_q = new Quaternion();
    // The ring faces the caster's forward direction projected against up, which is negated
    // gravity.
    static_q.SetLookRotation(PhysicsManager.GetLookVectorProjection(m_Parent.m_Transform.forward, -gravity), -gravity);

    // Lifts the ring 1.5 units along up and scales it by m_Radius.
    position = position - gravity * 1.5f;

    var realPrefab = GetAppropriatePrefab(PrefabSpellsCommon.ElectricRing, PrefabSpellsCommon.ElectricRingEnemy);
    var trans = realPrefab.transform;
    trans.parent = gameManager.m_Spells;
    trans.localRotation = static_q;
    trans.localPosition = position;
    trans.localScale = Vector3.one * m_Radius;

    var triggerCallback = realPrefab.GetComponent<TriggerCallback>();      
    // Enter and exit both run StunObj on the deciding side. Clients clear both callbacks, so only
    // the deciding side applies effects.
    if (gameManager.IsResponsibleForDecisions()) {
      triggerCallback.m_ColliderEventStartCallBack = StunObj;
      triggerCallback.m_ColliderEventFinishCallBack = StunObj;
    }
    else
      triggerCallback.m_ColliderEventStartCallBack = triggerCallback.m_ColliderEventFinishCallBack = null;


    PrefabWasInstantiatedForSpell(realPrefab, true);
    // Kept so that StopSpell can release this ring.
    m_CastingRing = realPrefab;

    triggerCallback.StartDestroyCalculation(m_Duration, gameManager);
  }

  protected override void ApplyParentChange() {
    base.ApplyParentChange();
    m_Stun = new DebuffElectricStun(m_StunDuration);
    m_Stun.m_ParentSpell = this;
	}

  protected override int ApplyEffectOnTargetEnemy(BaseObject target, byte flag = 0, ushort damageFromServer = 0) {
    if (m_Stun != null)
      target.AddBuff(m_Stun);

    return base.ApplyEffectOnTargetEnemy(target, flag, damageFromServer);
  }

  private void StunObj(GameObject obj) {
    // Ignores contacts while m_ExecutionDelayInfo.m_Casting is set, and ignores terrain, spell and
    // untyped colliders.
    if (m_ExecutionDelayInfo.m_Casting)
      return;

    var type = CollidersLayerHelper.GetObjectType(obj);
    switch(type) {
      case CollidersLayerHelper.ObjectType.Earth:
      case CollidersLayerHelper.ObjectType.Spell:
      case CollidersLayerHelper.ObjectType.None: return;
    }

    var baseObj = CollidersLayerHelper.GetBaseObject(obj);
    if (baseObj != null) {
      ApplyEffectOnTarget(baseObj);
    }
  }

  public override string InsertParamsInLocalization(string loc, GamePlayer player) {
    // [duration] is filled with the stun length, not the ring lifetime m_Duration.
    loc = loc.Replace("[duration]", m_StunDuration.ToString());
    return base.InsertParamsInLocalization(loc, player);
  }
}
