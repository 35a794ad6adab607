using UnityEngine;

/// <summary>
/// A scene object driven by the scene's triggers: TriggerEffectBase on the same object passes each
/// new trigger state on as a command.
/// </summary>
public class ScriptedBoss : BaseObject
{
	/// <summary>
	/// target made the trigger fire, or is null.
	/// </summary>
	public virtual void ApplyCommand(BaseObject target, ObjectState newState)
	{
	}
}
