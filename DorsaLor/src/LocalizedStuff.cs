using UnityEngine;

#region Resources
/// <summary>
/// Values are implicit and index StringBuffer's m_PrefabLocalizedStuff.
/// </summary>
public enum LocalizedStuff
{
	Announcer,
	Count,
}
#endregion
