using UnityEngine;

/// <summary>
/// Planet grid of the battle royale scene: the cells are made only when StartInitialization is
/// called, once the building manager has set the depth and radius from the map.
/// </summary>
public class HexGridDelayedLoad : HexGridEditable
{
	protected override void Start()
	{
	}

	public void StartInitialization()
	{
		base.Start();
	}
}
