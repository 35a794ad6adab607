/*
 * Puts a timed BuffElectricRush, with a periodic area effect, on the caster, or on the electric
 * clone when the spell is cast again while the buff is active. The constructor reads duration,
 * effect value and period and updates the periodic damage total. ApplyParentChange builds the buff
 * template. CreateSpellFromServer picks the body, adds the buff and keeps the returned instance.
 * It then starts the area trigger for m_Duration, ticking every m_Period.
 */
using UnityEngine;
using SimpleJSONExt;

//беспечка - оболочка
public class SpellElectricRush : ActiveSpell, ICloneSpell {
  protected BuffBase m_Buff;
  /// <summary>
  /// Instance returned by AddBuff on the last successful cast; while it is active, a new cast
  /// targets the clone.
  /// </summary>
  protected BuffBase m_ActiveBuff;
  protected float m_Duration;

  private float m_SpeedVal = 0.5f;
  private float m_Period = 0.5f;

  public SpellElectricRush(JSONClass json, JSONClass baseJson)
    : base(json, baseJson) {
      m_Duration = ElementBase.GetValueForKey("duration", json, baseJson).AsFloat;
      m_SpeedVal = ElementBase.GetValueForKey("effectvalue", json, baseJson).AsFloat;
      m_Period = ElementBase.GetValueForKey("period", json, baseJson).AsFloat;
      UpdateFullDamageForPeriodicSpells(m_Duration, m_Period);
    }

  public float GetCloneDistance() {
    return 0;
  }

  protected override void ApplyParentChange() {
    base.ApplyParentChange();
    m_Buff = new BuffElectricRush(m_Duration, m_SpeedVal);
    m_Buff.m_ParentSpell = this;
  }
    
  public override bool CreateSpellFromServer(ushort creationTime, Vector3 firstPoint, Vector3 secondPoint) {
    if (!base.CreateSpellFromServer(creationTime, firstPoint, secondPoint))
      return false;

    BaseObject baseObj = null;

    // When the previous buff is still active the clone is the target. With no ElectricClone spell
    // or no clone body, the cast adds nothing but still returns true.
    if (m_ActiveBuff != null && m_ActiveBuff.isActive()) {
      var clone = m_Parent.GetSpellByType(SpellType.ElectricClone) as SpellElectricClone;
      if (clone != null)
        baseObj = clone.m_MyClone;
    }
    else
      baseObj = m_Parent;

    if (baseObj != null) {
      m_ActiveBuff = baseObj.AddBuff(m_Buff);

      var gameManager = GetGameManager();

      var realPrefab = GetAppropriatePrefabInfoArea(PrefabSpellsCommon.ElectricRush, PrefabSpellsCommon.ElectricRushEnemy);
      var trans = realPrefab.m_Transform;
      trans.parent = baseObj.m_Transform;
      trans.localRotation = Quaternion.identity;
      trans.localPosition = Vector3.zero;


      gameManager.PrepareTriggerAreaFullMethod(creationTime, realPrefab, this, m_Duration, m_Period, false);
    }

    return true;
  }

  public override string InsertParamsInLocalization(string loc, GamePlayer player) {
    loc = loc.Replace("[duration]", m_Duration.ToString());
    return base.InsertParamsInLocalization(loc, player);
  }
}
