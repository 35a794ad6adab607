/*
 * Base for visual components: it caches the transform in Awake for subclasses, which override
 * Awake or Start and call the base version.
 */
using UnityEngine;

public class VisualAnimation : MonoBehaviour {
	protected Transform		m_Transform;

	// Use this for initialization
	virtual protected void Awake () {
		m_Transform = transform;
	}

	virtual protected void Start () {
	}
}
