/*
 * Passive spell that never reacts to gestures. Once it has a parent, it adds to that parent a
 * BuffElectricShield built from damage, power scale, charge count and cooldown.
 */
using UnityEngine;
using SimpleJSONExt;
using static GameGestures;

//электрическая защита
public class SpellElectricShield : ElementBase, ICloneSpell {
  private BuffElectricShield m_Shield;
  /// <summary>
  /// Holds AddBuff's result cast with as, so it is null if AddBuff returns anything that is not a
  /// BuffElectricShield.
  /// </summary>
  public BuffElectricShield m_BuffOnPlayer;
  private short m_ChargesCount;

  public SpellElectricShield(JSONClass json, JSONClass baseJson)
    : base(json, baseJson) {
      m_ChargesCount = (short) ElementBase.GetValueForKey("charges", json, baseJson).AsInt;
      m_ShowIcon = false;
    }

  public override SpellClass CheckSpellClass() {
    return SpellClass.Passive;
  }

  public float GetCloneDistance() {
    return 0;
  }

  public override bool CheckGesture(GestureTouch gesture) {
    return false;
  }
  public override string InsertParamsInLocalization(string loc, GamePlayer player) {
    var locFinal = base.InsertParamsInLocalization(loc, player);
    // The cooldown is truncated to an int before it is formatted into [time].
    var timeLoc = LocalizationManager.GetTimeLocalization((int) c_CooldownSpell);
    return locFinal.Replace("[time]", timeLoc);
  }

  protected override void ApplyParentChange() {
    m_Shield = new BuffElectricShield(m_Damage, m_PowerScale, m_ChargesCount, c_CooldownSpell);
    m_Shield.m_ParentSpell = this;
    m_BuffOnPlayer = m_Parent.AddBuff(m_Shield) as BuffElectricShield;
  }
}
