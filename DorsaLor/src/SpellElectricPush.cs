/*
 * Dash spell that stuns the mobs the caster runs into. MakeBuff builds a stun debuff and a
 * BuffFastPush that carries it. ApplyBuffOnParent stores the push vector taken from the swipe.
 * CreateSpellFromServer attaches an area trigger to the caster for as long as the active buff
 * lasts. When a mob is met, the deciding side runs ApplySpecialEffectOnTarget along the stored
 * vector and hands the resulting path to the fast buff's charge.
 */
using UnityEngine;
using SimpleJSONExt;


//оттолкновение от себя
public class SpellElectricPush : FastMovement, IDecCooldownSpell {
  private float m_StunDuration;
  private DebuffStun m_Stun;
  private Vector3 m_Direction;

  public SpellElectricPush(JSONClass json, JSONClass baseJson)
    : base(json, baseJson) {
      // Config duration feeds only the stun debuff and the [duration] text.
      m_StunDuration = ElementBase.GetValueForKey("duration", json, baseJson).AsFloat;
    }

  protected override float GetVelocity() {
    return m_ChargeSpeed;
  }

  protected override void MakeBuff() {
    m_Stun = new DebuffStun(m_StunDuration);
    m_FastBuff = new BuffFastPush(10, m_Stun);
  }

  public void AddDecreaseCooldownEffect(float value) {
    // Cuts the cooldown by a fraction of its current value, so repeated calls compound: 10 with
    // 0.2 becomes 8, then 6.4.
    c_CooldownSpell = c_CooldownSpell - c_CooldownSpell * value;
  }

  public override BaseObject.ErrorType IsSpellAdditionalInstantiationAppropriate(ref Vector3 FirstPoint, ref Vector3 SecondPoint) {
    // Always refuses an additional instantiation.
    return BaseObject.ErrorType.NoActiveItem;
  }

  protected override void ApplyBuffOnParent(Vector3 firstPoint, Vector3 secondPoint) {
    base.ApplyBuffOnParent(firstPoint, secondPoint);
    // The unit swipe direction is scaled to GetDistance() and reused for every target. Example: a
    // distance of 5 gives a 5-unit push.
    m_Direction = (secondPoint - firstPoint).normalized * GetDistance();
  }

  public override void ApplySpecialEffectOnTarget(BaseObject target) {
    ApplySpecialEffectOnTarget(target, target.GetLocalPosition(), target.GetLocalPosition() + m_Direction);
  }

  public override void ApplySpecialEffectOnTarget(BaseObject target, Vector3 firstVector, Vector3 secondVector) {
    if (GetGameManager().IsResponsibleForDecisions()) {
      bool collided;
      // On the deciding side, collision checks may pull the end point back. The reach is
      // GetDistance() scaled by the active buff's duration proportion, so 6 and 0.5 allow 3.
      CheckPointsForCollisionStatic(target, GetDistance() * m_ActiveBuff.GetDurationProportion(),  firstVector, ref secondVector, out collided, 0f);
    }
    base.ApplySpecialEffectOnTarget(target, firstVector, secondVector);

    if (m_FastBuff != null)
      m_FastBuff.PrepareCharging(firstVector, secondVector, target);
  }

  protected override int ApplyEffectOnTargetEnemy(BaseObject target, byte flag = 0, ushort damageFromServer = 0) {
    // Only mobs get the push and the damage; any other target returns 0.
    if (target is GameMobBase) {
      if (GetGameManager().IsResponsibleForDecisions())
        ApplySpecialEffectOnTarget(target);

      return base.ApplyEffectOnTargetEnemy(target, flag, damageFromServer);
    }

    return 0;
  }

  public override bool CreateSpellFromServer(ushort creationTime, Vector3 firstPoint, Vector3 secondPoint) {
    if (!base.CreateSpellFromServer(creationTime, firstPoint, secondPoint))
      return false;

    var gameManager = GetGameManager();

    var realPrefab = GetAppropriatePrefabInfoArea(PrefabSpellsCommon.ElectricPush, PrefabSpellsCommon.ElectricPushEnemy);
    var trans = realPrefab.m_Transform;
    trans.parent = m_Parent.m_Transform;
    trans.localRotation = Quaternion.identity;
    trans.localPosition = Vector3.zero;

    // The trigger lives as long as the active buff, with float.MaxValue passed as its period.
    gameManager.PrepareTriggerAreaFullMethod(creationTime, realPrefab , this, m_ActiveBuff.GetDuration(), float.MaxValue, false);

    return true;
  }

  public override string InsertParamsInLocalization(string loc, GamePlayer player) {
    // Fills [duration] with the stun length before the base substitutions run.
    loc = loc.Replace("[duration]", m_StunDuration.ToString());
    return base.InsertParamsInLocalization(loc, player);
  }
}
