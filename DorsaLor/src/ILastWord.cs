using UnityEngine;

/// <summary>
/// A spell whose objects SpellLastWord can set off.
/// </summary>
public interface ILastWord
{
	bool HasAnyObjects();

	void ActivateLastWord(ushort creationTime, Vector3 playerLocation);
}
