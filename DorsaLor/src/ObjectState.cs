/// <summary>
/// State of a scene trigger, portal or animated object. Scene files save it by name, and
/// ScenePortal sends it as a byte. None is 0, so an unset field reads None.
/// </summary>
public enum ObjectState
{
	None,
	Active,
	Fight,
	Won,
	Dead,
}
