using UnityEngine;

/// <summary>
/// A spell that remembers where its arrows landed, so they can be detonated later.
/// </summary>
public interface IDetonation
{
	void AddArrow(BaseObject parent, Vector3 position, AreaSpellBase spellBase);
}
