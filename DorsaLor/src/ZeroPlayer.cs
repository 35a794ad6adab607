using System.Collections.Generic;
using SimpleJSONExt;
using UnityEngine;

/// <summary>
/// The map's own player (GameManager.m_ZeroPlayer): the caster of what the arena itself does. It
/// holds the templates of the map buffs, the flag carrier's slowdown and the landing, trampoline,
/// MOBA and building immunity buffs (a buff on an object is a copy of its caster's template, found
/// on every peer by the template's id), and the spells of heal regions, plague and rockets.
/// The templates are made on first use, all at once and in a fixed order, so that every peer gives
/// them the same ids.
/// </summary>
public class ZeroPlayer : BaseObject
{
	public float m_FlagCarrierSlowdown = 0.3f;
	public float m_LandingBuffDuration = 7f;
	public float m_TrampolineDuration = 3f;
	public float m_ImmuneDuration = 5f;
	public float m_ImmuneCooldown = 60f;
	public int m_PlagueDamage = 10;
	public float m_PlaguePeriod = 1f;

	private BuffBase m_MapBuffSpeed;
	private BuffBase m_MapBuffArmor;
	private BuffBase m_MapBuffDamage;
	private BuffBase m_FlagDebuff;
	private BuffBase m_LandingBuff;
	private BuffBase m_TrampolineBuff;
	private BuffBase m_MOBABuff;
	private BuffBase m_ImmuneBuff;

	/// <summary>
	/// Per player (by instance id): the time (Time.time) from which the barrier can be used again.
	/// </summary>
	private Dictionary<ushort, float> m_ImmuneReadyTime = new Dictionary<ushort, float>();

	void PrepareTemplates()
	{
		if (m_MapBuffSpeed != null)
			return;
		m_MapBuffSpeed = AddTemplate(CommonParameters.GetMapBuff_Speed());
		m_MapBuffArmor = AddTemplate(CommonParameters.GetMapBuff_Armor());
		m_MapBuffDamage = AddTemplate(CommonParameters.GetMapBuff_Damage());
		m_FlagDebuff = AddTemplate(new DebuffFlagCarrier(float.MaxValue, m_FlagCarrierSlowdown));
		m_LandingBuff = AddTemplate(new BuffLanding(m_LandingBuffDuration));
		m_TrampolineBuff = AddTemplate(new BuffTrampoline(m_TrampolineDuration));
		m_MOBABuff = AddTemplate(new BuffMOBA());
		m_ImmuneBuff = AddTemplate(new BuildingImmune(m_ImmuneDuration));
	}

	BuffBase AddTemplate(BuffBase buff)
	{
		buff.m_Parent = this;
		return buff;
	}

	#region Map buffs
	public BuffBase GetMapBuffSpeed()
	{
		PrepareTemplates();
		return m_MapBuffSpeed;
	}

	public BuffBase GetMapBuffArmor()
	{
		PrepareTemplates();
		return m_MapBuffArmor;
	}

	public BuffBase GetMapBuffDamage()
	{
		PrepareTemplates();
		return m_MapBuffDamage;
	}
	#endregion

	#region Flag
	/// <summary>
	/// Returns the player's own copy, which the flag removes when it is dropped or captured.
	/// </summary>
	public BuffBase ApplyFlagDebuff(GamePlayer player)
	{
		PrepareTemplates();
		return player.AddBuffWithSync(m_FlagDebuff);
	}

	/// <summary>
	/// The slowdown the player carries already (a flag taken before the scene was loaded).
	/// </summary>
	public BuffBase GetFlagDebuffFromObject(GamePlayer player)
	{
		PrepareTemplates();
		return player.GetBuff(m_FlagDebuff);
	}
	#endregion

	#region Landing, trampolines, bans
	public BuffBase ApplyLandingBuff(GamePlayer player)
	{
		PrepareTemplates();
		return player.AddBuff(m_LandingBuff);
	}

	public void ApplyTrampoline(BaseObject obj, Vector3 jumpFrom, Vector3 jumpTo)
	{
		PrepareTemplates();
		BuffTrampoline buff = obj.AddBuff(m_TrampolineBuff) as BuffTrampoline;
		if (buff != null)
			buff.LaunchTrampoline(jumpFrom, jumpTo, obj);
	}

	/// <summary>
	/// A cheater is banned for duration seconds; the reason is shown to the banned player.
	/// </summary>
	public void ApplyBan(BaseObject obj, float duration, string reason)
	{
		DebuffBan ban = new DebuffBan();
		ban.SetDuration(duration);
		ban.m_Reason = reason;
		ban.m_Parent = this;
		obj.AddBuffWithSync(ban);
	}
	#endregion

	#region MOBA
	/// <summary>
	/// One more stack of the MOBA buff, up to its stack limit.
	/// </summary>
	public void ApplyMOBABuff(GamePlayer player)
	{
		PrepareTemplates();
		player.AddBuffWithSync(m_MOBABuff);
	}

	public int GetMOBABuffCount(BaseObject player)
	{
		PrepareTemplates();
		BuffBase buff = player.GetBuff(m_MOBABuff);
		return buff != null ? buff.m_StacksCount : 0;
	}
	#endregion

	#region Building immunity (barrier)
	/// <summary>
	/// Makes the buildings of the player's team immune, then starts the player's cooldown.
	/// </summary>
	public void ActivateImmune(BaseObject player)
	{
		PrepareTemplates();
		foreach (KeyValuePair<ushort, BuildingBase> building in m_MyGameManager.m_BuildingManager.GetAllBuildings())
		{
			if (building.Value.mobTag == player.mobTag && !building.Value.IsDead())
				building.Value.AddBuffWithSync(m_ImmuneBuff);
		}
		m_ImmuneReadyTime[player.m_InstanceId] = Time.time + m_ImmuneCooldown;
	}

	public float GetImmuneCooldown(BaseObject player)
	{
		return m_ImmuneCooldown;
	}

	/// <summary>
	/// Seconds until the player can use the barrier again; 0 when ready.
	/// </summary>
	public float GetCurrentImmuneCooldown(BaseObject player)
	{
		float readyTime;
		if (player == null || !m_ImmuneReadyTime.TryGetValue(player.m_InstanceId, out readyTime))
			return 0f;
		return Mathf.Max(readyTime - Time.time, 0f);
	}
	#endregion

	#region Spells of the map
	/// <summary>
	/// Heals the team standing in the area (the arena's heal spheres at gates and landing points).
	/// </summary>
	public void CreateHealRegion(PrefabBufferAdvanced.PrefabInfoAreaSpell area, MobTag team)
	{
		SpellMobaBaseHeal heal = new SpellMobaBaseHeal();
		heal.m_Parent = this;
		heal.m_TeamToHeal = team;
		heal.CreateHealArea(area);
	}

	/// <summary>
	/// A spell of the map that deals damage (a rocket of the train station).
	/// </summary>
	public ElementBase AddSpellWithDamage(int damage)
	{
		ElementBase spell = new ElementBase(damage, 0f, 0f);
		spell.m_Parent = this;
		return spell;
	}

	/// <summary>
	/// The plague hurts whoever stays in the area, every m_PlaguePeriod seconds. Only the deciding
	/// side has the area; the others get null and do nothing.
	/// </summary>
	public void CreatePlague(GameObject damageArea)
	{
		if (damageArea == null)
			return;
		SpellTriggerArea trigger = damageArea.GetComponent<SpellTriggerArea>();
		if (trigger == null)
			trigger = damageArea.AddComponent<SpellTriggerArea>();
		trigger.SetEffect(AddSpellWithDamage(m_PlagueDamage), float.MaxValue, m_PlaguePeriod);
	}

	public new void DeserializeSpells(JSONArray jArr)
	{
		base.DeserializeSpells(jArr);
	}
	#endregion
}
