/// <summary>
/// Team buff spell. On server creation the deciding side applies it to all players through
/// SpellCastArea, and each friendly target receives the same BuffWarriorHymn instance. The visual
/// is attached to the caster's Head child when one exists. The configured duration also fills the
/// [duration] placeholder and the UI.
/// </summary>
public class SpellWarriorHymn : ActiveSpell
{
	private BuffWarriorHymn m_Hymn;

	private float m_Duration;

	public SpellWarriorHymn(SimpleJSONExt.JSONClass json, SimpleJSONExt.JSONClass baseJson)
		: base(json, baseJson)
	{
		m_Duration = ElementBase.GetValueForKey("duration", json, baseJson).AsFloat;
	}

	public override SpellClass CheckSpellClass()
	{
		return SpellClass.Buff;
	}

	protected override void ApplyParentChange()
	{
		base.ApplyParentChange();
		// Rebuilt on each parent change and linked back to this spell. Every target is given this
		// one instance.
		m_Hymn = new BuffWarriorHymn(m_Duration);
		m_Hymn.m_ParentSpell = this;
	}

	protected override int ApplyEffectOnTargetFriend(BaseObject target, byte flag = 0, ushort damageFromServer = 0)
	{
		target.AddBuff(m_Hymn);
		return SyncEffectOnTargetFriend(target, flag, damageFromServer);
	}

	public override bool CreateSpellFromServer(ushort creationTime, UnityEngine.Vector3 firstPoint, UnityEngine.Vector3 secondPoint)
	{
		if (!base.CreateSpellFromServer(creationTime, firstPoint, secondPoint))
		{
			return false;
		}
		if (GetGameManager().IsResponsibleForDecisions())
		{
			// Only the side responsible for decisions spreads the buff to players.
			SpellCastArea.ApplySpellForAllPlayers(this, 1);
		}
		UnityEngine.Transform transform = PrefabManager.FindChild(m_Parent.m_Transform, "Head");
		if (transform != null)
		{
			InstantiatedPrefabAtParent(PrefabSpellsCommon.Warrior_Hymn, transform);
		}
		return true;
	}

	public override string InsertParamsInLocalization(string loc, GamePlayer player)
	{
		loc = base.InsertParamsInLocalization(loc, player);
		return loc.Replace("[duration]", ElementBase.RoundFloat(m_Duration).ToString());
	}

	public override float GetDurationForUI()
	{
		return m_Duration;
	}
}
