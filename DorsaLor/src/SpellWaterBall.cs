/*
 * Reads the heal amount from hitpoints and lets the ball target all sides. When it lands on a
 * friend, a heal splash is shown on the target, hit points are added and the result is synced. The
 * prefabs for the ball and its explosions are picked by whether the caster counts as friend or
 * enemy of the local side.
 */
using SimpleJSONExt;
using UnityEngine;

/// <summary>
/// The monk's ball: damages the enemy it hits and heals a friend it hits by m_HealVal.
/// </summary>
public class SpellWaterBall : SpellBallBaseFocus, IHealSpell
{
	protected int m_HealVal;

	public SpellWaterBall(JSONClass json, JSONClass baseJson)
		: base(json, baseJson)
	{
		m_HealVal = GetValueForKey("hitpoints", json, baseJson).AsInt;
		m_IcoType = PrefabUnsorted.IcoWaterBall;
	}

	/// <summary>
	/// The heal splash on a visible target, in the colour of the healer's side.
	/// </summary>
	public static void ApplyHealEffect(BaseObject target, ElementBase spell)
	{
		GameManager gameManager = spell.GetGameManager();
		if (target == null || spell.m_Parent == null || !gameManager.IsPointVisible(target.GetLocalPosition()))
		{
			return;
		}
		PrefabSpellsCommon prefab = gameManager.IsMyFriend(spell.m_Parent) ? PrefabSpellsCommon.WaterHeal : PrefabSpellsCommon.WaterHealEnemy;
		GameObject effect = PrefabManager.GetInstantiatedPrefab(prefab, target.m_Transform, spell.m_Parent.GetSkinForSpells());
		if (effect != null)
		{
			Transform effectTransform = effect.transform;
			// The splash is a child of the target and is reset to its origin, so it moves with the
			// target.
			effectTransform.localPosition = Vector3.zero;
			effectTransform.localRotation = Quaternion.identity;
		}
	}

	public void AddHealVal(int healVal)
	{
		m_HealVal += healVal;
	}

	/// <summary>
	/// AllFlag lets the ball go to friends as well as enemies, so it can heal.
	/// </summary>
	public override int GetTargetFlag()
	{
		return SpellCastArea.AllFlag;
	}

	/// <summary>
	/// The UI's hitpoint figure is the heal amount, which AddHealVal raises.
	/// </summary>
	public override float GetHitpointForUI()
	{
		return m_HealVal;
	}

	protected override int ApplyEffectOnTargetFriend(BaseObject target, byte flag = 0, ushort damageFromServer = 0)
	{
		ApplyHealEffect(target, this);
		// A nonzero value from the server wins, so every side heals the same amount.
		int healValue = (damageFromServer > 0) ? damageFromServer : m_HealVal;
		// AddHitPoints may change flag and healValue by reference; the changed amount is what gets
		// synced, cast to ushort.
		target.AddHitPoints(this, ref flag, ref healValue);
		return SyncEffectOnTargetFriend(target, flag, (ushort)healValue);
	}

	public override string InsertParamsInLocalization(string loc, GamePlayer player)
	{
		loc = base.InsertParamsInLocalization(loc, player);
		loc = loc.Replace("[hitpoints]", m_HealVal.ToString());
		return loc;
	}

	protected override PrefabBufferAdvanced.PrefabInfoBallObject GetPrefab()
	{
		return GetAppropriatePrefabInfoBall(PrefabSpellsCommon.WaterBall, PrefabSpellsCommon.WaterBallEnemy);
	}

	protected override GameObject GetExplosionPrefab()
	{
		return PrefabManager.GetInstantiatedPrefab(GetGameManager().IsMyEnemy(m_Parent) ? PrefabSpellsCommon.WaterBallExplosionEnemy : PrefabSpellsCommon.WaterBallExplosion, m_Parent.GetSkinForSpells(), true);
	}

	protected override GameObject GetExplosionDirectedPrefab()
	{
		return PrefabManager.GetInstantiatedPrefab(GetGameManager().IsMyEnemy(m_Parent) ? PrefabSpellsCommon.WaterBallExplosionDirectedEnemy : PrefabSpellsCommon.WaterBallExplosionDirected, m_Parent.GetSkinForSpells(), true);
	}
}
