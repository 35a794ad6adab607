using UnityEngine;

/// <summary>
/// A spell that locks on a target and attacks it again and again (auto attack), driven by
/// TargetFocusHelper.
/// </summary>
public interface ISpellFocus
{
	Vector3 GetFirstPoint();

	void SetTargetForCheck(BaseObject target);

	bool IsTargetFocused(BaseObject target);

	bool CanAutoAttackBack();

	bool CanAttackWithoutTarget();

	bool CanCast();

	float GetAutoAttackDistance();

	float GetAutoAttackDistanceSqr();

	void SendSpellRequestTarget(BaseObject focus);

	void CancelAutoAttack();
}
