/// <summary>
/// Whole-object values for BaseObject.SetObjectState. Live is the state with no flag set.
/// </summary>
public enum GameObjectState
{
	Live = 0,
}
