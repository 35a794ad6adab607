using UnityEngine;

#region Resources
/// <summary>
/// Values are implicit and index StringBuffer's m_PrefabPlanetCharacters, so the order follows it.
/// </summary>
public enum PrefabPlanetCharacters
{
	Fairy,
	Baron,
	Captain,
	Collector,
	Evil,
	Scientist,
	Gladiator,
	Count,
}
#endregion
