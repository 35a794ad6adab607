/*
 * Holds a reference to a child transform for other code and adds no behavior.
 */
using UnityEngine;

public class LinkToChild : VisualAnimation
{
	public Transform m_Child;
}
