/*
 * Immunity for buildings that also shows an immunity effect on a BuildingBase target. The effect
 * is coloured by whether the local player is friendly to that building, and it is hidden on
 * detach.
 */
using UnityEngine;

public class BuildingImmune : BuffImmune {

	readonly Color FRIENDLY_COLOR = DorsaLor.ColorExtension.FromRGB(0x115F77u);
	readonly Color ENEMY_COLOR = DorsaLor.ColorExtension.FromRGB(0xFE0000u);


	public BuildingImmune(float duration) : base(duration) {
	}

	protected override void AttachAnimation ()
	{
		base.AttachAnimation ();

		BuildingBase buildingBase = m_Target as BuildingBase;
		if (buildingBase != null)
		{
			GameManager gameManager = GameManager.GetGameManager ();
			// The colour depends on the viewer's side, so the same building can show different
			// colours to different players.
			bool iAmOnFriendSide = gameManager.IsMyFriend (gameManager.m_MyPlayer, m_Target);
			Color color = iAmOnFriendSide ? FRIENDLY_COLOR : ENEMY_COLOR;
			buildingBase.ShowImmunityEffect (color);
		}
	}

	protected override void DetachAnimation ()
	{
		base.DetachAnimation ();

		BuildingBase buildingBase = m_Target as BuildingBase;
		if (buildingBase != null)
		{
			buildingBase.HideImmunityEffect ();
		}
	}
}
