/*
 * Makes a fast-movement spell whose buff is a BuffWaterWaveForm and which heals the friends it
 * touches. It also carries the AI aiming logic. CastSpell picks one of three aim points, with the
 * choices depending on the bot's intellect, and sends a normal spell request toward it.
 */
using UnityEngine;
using System;
using DorsaLor;


using SensorIntellect = DorsaLor.Mobs.Welrora.Sensor.Intellect;

using Type = System.Int32;
using Types = System.Byte;

public class SpellMonkWaveForm : FastMovement, IHealSpell
{
    private int m_HealVal = 0;

    public SpellMonkWaveForm(SimpleJSONExt.JSONClass json, SimpleJSONExt.JSONClass baseJson)
        : base(json, baseJson)
    {
        m_HealVal = GetValueForKey("hitpoints", json, baseJson).AsInt;
    }

    protected override void MakeBuff()
    {
        // The buff is built with a fixed 10.0, not a JSON value.
        m_FastBuff = new BuffWaterWaveForm(10.0f);
    }
    
    override protected int ApplyEffectOnTargetFriend(BaseObject target, byte flag = 0, UInt16 damageFromServer = 0)
    {
        SpellWaterBall.ApplyHealEffect(target, this);

        // Server heal wins when positive; otherwise the local "hitpoints" value is used.
        int healVal = damageFromServer > 0 ? damageFromServer : m_HealVal;
        target.AddHitPoints(this, ref flag, ref healVal, true);
        return SyncEffectOnTargetFriend(target, flag, (UInt16)healVal);
    }

    public void AddHealVal(int healVal)
    {
        m_HealVal += healVal;
    }

    public int GetHealVal()
    {
        return m_HealVal;
    }

    public override void CastSpell(BaseObject target, SensorIntellect intellect)
    {
        int option = 0; //choose the position to fire

        Vector3 pred = GetPredictedPosition(target);
        Vector3 targetCurrPos = target.GetLocalPosition();
        Vector3 parentPos = m_Parent.GetLocalPosition();

        // Random.Range with int bounds excludes the maximum. Imbecile and Lardhead get options 0
        // or 1, the other listed levels 0 to 2, and any other value stays at 0.
        switch (intellect)
        {
            case SensorIntellect.Imbecile:
            case SensorIntellect.Lardhead:
                option = UnityEngine.Random.Range(0, 2); // 0 or 1
                break;
            case SensorIntellect.Stupid:
            case SensorIntellect.Smart:
            case SensorIntellect.Genius:
                option = UnityEngine.Random.Range(0, 3); // 0,1 or 2
                break;
        }

        Vector3 direction = Vector3.zero;

        switch (option)
        {
            case 0:
                // Option 0 aims at a random point around the prediction, option 1 at where the
                // target is now, and option 2 at the predicted position.
                direction = GetRandomShootPoint(pred, target) - parentPos;
                break;
            case 1:
                direction = targetCurrPos - parentPos;
                break;
            case 2:
                direction = pred - parentPos;
                break;
        }

        // The second point is the chosen aim point itself, since it is parentPos plus a direction
        // measured from parentPos.
        m_Parent.SendSpellRequest(this, parentPos, parentPos + direction);
    }

    public override string InsertParamsInLocalization(string loc, GamePlayer player)
    {
        // Fills "[hitpoints]" before the base replacements run.
        loc = loc.Replace("[hitpoints]", m_HealVal.ToString());
        return base.InsertParamsInLocalization(loc, player);
    }

    public override float GetHitpointForUI()
    {
        return GetHealVal();
    }
}
