using UnityEngine;

#region Resources
/// <summary>
/// Values are implicit and index StringBuffer's m_PrefabArenaStuff, so the order follows it.
/// </summary>
public enum PrefabArenaStuff
{
	Flag_Blue,
	Flag_Red,
	FlagFollowHelper,
	FlagTurtle,
	FlagTurtle_Model,
	TurtlesLogic,
	Buff_Armor,
	Buff_IncDamage,
	Buff_Renew,
	Buff_Speed,
	Buff_Armor_Visual,
	Buff_IncDamage_Visual,
	Buff_Speed_Visual,
	Trampoline,
	Buff_Animation_Shield,
	Buff_Animation_Speed,
	Buff_Animation_Power,
	Buff_Animation_Health,
	BuffBaseShield,
	Plague_Infected,
	Plague_Progress,
	GeneratedNumber,
	Count,
}
#endregion
