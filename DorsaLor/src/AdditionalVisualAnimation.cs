using SimpleJSONExt;
using UnityEngine;

/// <summary>
/// A visual that a level adds to its objects (flag points, bases): SceneLoader creates it from the
/// level's "a_anim" entries by its "class" name. It is told when the arena's map info arrives.
/// </summary>
public class AdditionalVisualAnimation : VisualAnimation
{
	private ArenaManager m_ArenaManager;

	protected override void Start()
	{
		base.Start();
		GameManager gameManager = GameManager.GetGameManager();
		if (gameManager != null && gameManager.m_ArenaManager != null)
		{
			m_ArenaManager = gameManager.m_ArenaManager;
			m_ArenaManager.AddMapInfoListener(MapInfoWasLoaded);
		}
	}

	protected virtual void OnDestroy()
	{
		if (m_ArenaManager != null)
		{
			m_ArenaManager.RemoveMapInfoListener(MapInfoWasLoaded);
			m_ArenaManager = null;
		}
	}

	/// <summary>
	/// The arena's players and objects are known now.
	/// </summary>
	protected virtual void MapInfoWasLoaded()
	{
	}

	/// <summary>
	/// The entry SceneLoader reads back: "class" names the component to add.
	/// </summary>
	public virtual JSONClass SaveForSceneLoader()
	{
		JSONClass json = new JSONClass();
		json["class"] = GetType().Name;
		return json;
	}

	public virtual void LoadFromSceneLoader(JSONClass json, SceneLoader loader)
	{
	}
}
