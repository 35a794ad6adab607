using UnityEngine;

/// <summary>
/// Headquarters building of the battle royale map. It is placed from the map's JSON like the other
/// buildings and then readied for its spot.
/// </summary>
public class BuildingHQ : BuildingBase
{
	/// <summary>
	/// placed: the building stands on the map from the start, so it is shown at once.
	/// </summary>
	public void PrepareForPlace(bool placed)
	{
		gameObject.SetActive(placed);
	}
}
