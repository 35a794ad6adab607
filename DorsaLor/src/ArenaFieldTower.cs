using UnityEngine;

/// <summary>
/// Has no behaviour; both Unity callbacks below are empty.
/// </summary>
public class ArenaFieldTower : MonoBehaviour
{
	void Start () 
	{
	
	}

	// Update is called once per frame
	void Update () 
	{
	
	}
}
