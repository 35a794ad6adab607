/*
 * An electric ball that can be reflected. After the base launches it, the ball's trigger component
 * gets the configured life time and is switched to non-trigger mode. CanReflect reports true.
 */
using UnityEngine;

public class SpellReflectBall : SpellBallBase
{
	private float m_LifeTime;

	public SpellReflectBall(SimpleJSONExt.JSONClass json, SimpleJSONExt.JSONClass baseJson) : base(json, baseJson)
	{
		// Read from "time" and applied in LaunchSpellBall as the trigger ball's life time.
		m_LifeTime = GetValueForKey("time", json, baseJson).AsFloat;
	}

	protected override PrefabBufferAdvanced.PrefabInfoBallObject GetPrefab()
	{
		return GetAppropriatePrefabInfoBall(PrefabSpellsCommon.ElectricBall, PrefabSpellsCommon.ElectricBallEnemy);
	}

	protected override PrefabBufferAdvanced.PrefabInfoBallObject LaunchSpellBall(ushort creationTime, Vector3 location, Vector3 forward, Vector3 up, PrefabBufferAdvanced.PrefabInfoBallObject prefabInfo)
	{
		var res = base.LaunchSpellBall(creationTime, location, forward, up, prefabInfo);

		SpellTriggerBall triggerBall = prefabInfo.m_TriggerBall;
		// A prefab without a trigger ball keeps whatever settings it already has.
		if (triggerBall != null)
		{
			triggerBall.SetLifeTime(m_LifeTime);
			triggerBall.MakeItNonTrigger();
		}

		return res;
	}

	public override bool CanReflect()
	{
		return true;
	}
}
