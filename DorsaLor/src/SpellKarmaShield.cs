/*
 * Configures a mass buff that gives friends a damage-reducing shield. The constructor reads the
 * reduction from the hitpoints key, and MakeFriendBuff builds the shield buff from it and the
 * inherited duration. The same reduction feeds the localization text and the UI resistance value.
 */
using System;
using SimpleJSONExt;

public class SpellKarmaShield : SpellMassBuff, IAbsortDamageSpell
{
	int m_DamageDecrease;

	public SpellKarmaShield( JSONClass json, JSONClass baseJson ) : base( json, baseJson )
	{
		m_DamageDecrease = GetValueForKey( "hitpoints", json, baseJson ).AsInt;
	}
		
	protected override BuffBase MakeFriendBuff()
	{
		return new BuffDecDamageKarmaShield( m_Duration, m_DamageDecrease );
	}

	public override string InsertParamsInLocalization( string loc, GamePlayer player )
	{
		loc = base.InsertParamsInLocalization( loc, player );
		
		loc = loc.Replace( "[hitpoints]", m_DamageDecrease.ToString() );
		loc = loc.Replace( "[duration]", m_Duration.ToString() );
		return loc;
	}

	////////////////////////////////////////////////////////
	////////////////////////////////////////////////////////
	////////////////////////////////////////////////////////

	//////////////////////////////////
	//////////Panda Alchemy - call from server
	public void DecDamage( int damageDecrease )
	{
		// Adds to the reduction, so a positive argument strengthens the shield, and buffs made
		// afterwards use the new total.
		m_DamageDecrease += damageDecrease;
	}
	//////////////////////////////////

	public int GetDamageDecrease()
	{
		return m_DamageDecrease;
	}

	public override float GetResistanceForUI()
	{
		return GetDamageDecrease();
	}
}
