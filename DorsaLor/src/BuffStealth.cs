using UnityEngine;

/// <summary>
/// Stealth that hides the mesh and ends when the holder deals damage from anything other than a
/// buff. Damage ends it only after at least one second of the stealth has elapsed. The damage
/// listener exists only on the decision-making side.
/// </summary>
public class BuffStealth : BuffHideMesh {
	private const float BonusTimeToFinishAttack = 1f;
	
	public BuffStealth(float duration) {
		
		SetDuration(duration);
		
		m_CanStopAutoAttack = true;
		m_ShowIcon = false;
	}
	
	public override void AddBuff (System.Collections.Generic.List<BuffBase> buffList)
	{
		base.AddBuff (buffList);
		
		if (GetGameManager().IsResponsibleForDecisions())
		{
			m_Target.AddDamageDealHandlerListener(DamageDeal);
		}
	}
	
	public override void RemoveBuff (System.Collections.Generic.List<BuffBase> buffList)
	{
		base.RemoveBuff (buffList);
		
		if (GetGameManager().IsResponsibleForDecisions())
		{
			m_Target.RemoveDamageDealHandlerListener(DamageDeal);
		}
	}
	
	private void DamageDeal(BaseObject target, ElementBase spell, int damage, byte flag)
	{
		if (spell is BuffBase == false)
		{
			// Elapsed time is full minus current duration. For a 5 s stealth with 4.5 s left, an
			// attack keeps stealth; with 3.9 s left, it ends it.
			if (GetFullDuration() - GetDuration() >= BonusTimeToFinishAttack)
			{
				StopBuff ();
			}
		}
	}
}
