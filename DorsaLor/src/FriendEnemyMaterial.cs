/*
 * Swaps the renderer's shared material between the friend and enemy materials according to
 * SetMaterial's flag.
 */
using UnityEngine;

public class FriendEnemyMaterial : VisualAnimation
{
	[SerializeField]
	private Material m_Friend;

	[SerializeField]
	private Material m_Enemy;

	[SerializeField]
	private MeshRenderer m_Renderer;

	public void SetMaterial(bool friend)
	{
		m_Renderer.sharedMaterial = (friend ? m_Friend : m_Enemy);
	}
}
