/*
 * A mob house always tagged Team1, with its bar 2.5 units above its vertically scaled sphere
 * radius.
 */
using UnityEngine;
using SimpleJSONExt;

public class BuildingHouse : BuildingMobHouse
{
	protected override void ConstructionFinished (bool updateDB)
	{
		base.ConstructionFinished (updateDB);
	}

	protected override float GetBarHeightForSphere (float r)
	{
		return r * m_Transform.localScale.y + 2.5f;
	}

	protected override MobTag GetMobTag ()
	{
		return MobTag.Team1;
	}
}
