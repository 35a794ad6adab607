/// <summary>
/// Base for spells that place a networked object at a touch point. Subclasses override the hooks
/// for prefab, object tracking, creation limits and destruction. TryToCreateObject first checks
/// CanCreateObject. Then, on the deciding side only, it waits one fixed update and requests a
/// network instantiation tagged with the caster's tag, the caster's instance id and this spell's
/// unique id.
/// </summary>
public class SpellWithObject : ActiveSpell
{
	public SpellWithObject(SimpleJSONExt.JSONClass json, SimpleJSONExt.JSONClass baseJson)
		: base(json, baseJson)
	{
	}

	public override bool CheckForDistanceBeforeSending()
	{
		return false;
	}

	public virtual UnityEngine.GameObject GetObjectPrefab()
	{
		return null;
	}

	public virtual void AddSpellObject(BaseObject obj)
	{
	}

	protected virtual bool CanCreateObject()
	{
		return true;
	}

	public virtual void ObjectWasDestroyed(BaseObject stone)
	{
	}

	protected void TryToCreateObject(UnityEngine.Vector3 touchPoint)
	{
		if (!CanCreateObject())
		{
			return;
		}
		GameManager gameManager = GetGameManager();
		if (gameManager.IsResponsibleForDecisions())
		{
			gameManager.StartCoroutine(CreateObject(touchPoint));
		}
	}

	private System.Collections.IEnumerator CreateObject(UnityEngine.Vector3 touchPoint)
	{
		// Waits for the next physics step before sending the request.
		yield return PrefabManager.Coroutine_WaitForFixedUpdate;
		GameManager gameManager = GetGameManager();
		gameManager.m_NetworkInstantiate.InstantiateOnNetworkSpellObject(new Vector3Short(touchPoint), m_Parent.mobTag, m_Parent.m_InstanceId, GetSpellUniqueId());
	}
}
