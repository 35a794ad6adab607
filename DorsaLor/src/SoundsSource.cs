/*
 * Chooses which footstep prefab an object spawns by tracking the step triggers it currently
 * overlaps. A non-empty m_ForcedStepType fixes the type and makes the trigger calls do nothing.
 * Otherwise the manager's default applies. Water steps take priority over other triggers, and
 * StepWasMade spawns the chosen prefab only where the manager reports the position visible.
 */
using System.Collections.Generic;
using UnityEngine;

public class SoundsSource : MonoBehaviour
{
    public enum ObjectSize
    {
        Light,
        Medium,
        Heavy
    }

    public ObjectSize m_ObjectSize = ObjectSize.Medium;

    public string m_ForcedStepType;

    /// <summary>
    /// Prefab key passed to PrefabManager. It stays null if Start found no manager, in which case
    /// StepWasMade does nothing.
    /// </summary>
    private string _StepsType;

    /// <summary>
    /// One entry per overlapping trigger, holding that trigger's step name.
    /// </summary>
    private Dictionary<SoundsStepsTrigger, string> m_Queue = new Dictionary<SoundsStepsTrigger, string>();

    Transform m_Transform;

    void Start()
    {
        m_Transform = transform;
        if (string.IsNullOrEmpty(m_ForcedStepType))
        {
            var manager = GameManager.GetGameManager();
            if (manager != null)
            {
                _StepsType = manager.m_DefaultStepsType;
            }
        }
        else
        {
            _StepsType = m_ForcedStepType;
        }
    }

    /// <summary>
    /// Switch step type.
    /// </summary>
    /// <param name="newType">New type.</param>
    /// <param name="trigger">Trigger.</param>
    public void SwitchStepsType(string newType, SoundsStepsTrigger trigger)
    {
        if (!string.IsNullOrEmpty(m_ForcedStepType))
        {
            return;
        }
        // A null trigger sets the type directly without queueing, so no later reset undoes it.
        if (trigger == null)
        {
            _StepsType = newType;
            return;
        }
        if (m_Queue.ContainsKey(trigger))
        {
            return;
        }
        m_Queue.Add(trigger, newType);
        // While on water steps, entering another area is queued but does not take over.
        if (!string.Equals(_StepsType, SoundsWaterStepsTrigger.WaterSteps))
        {
            _StepsType = newType;
        }
    }

    /// <summary>
    /// Resets steps type.
    /// </summary>
    /// <param name="type">Type.</param>
    /// <param name="trigger">Trigger.</param>
    public void ResetStepsType(string type, SoundsStepsTrigger trigger)
    {
        if (!string.IsNullOrEmpty(m_ForcedStepType))
        {
            return;
        }
        if (!m_Queue.ContainsKey(trigger))
        {
            return;
        }
        m_Queue.Remove(trigger);
        // Rebuilds the type from scratch: the default first, then the remaining triggers, where
        // the last in enumeration order wins unless a water entry stops the loop. Leaving grass
        // while still in water gives water steps.
        _StepsType = GameManager.GetGameManager().m_DefaultStepsType;
        foreach (var pair in m_Queue)
        {
            _StepsType = pair.Value;
            if (string.Equals(SoundsWaterStepsTrigger.WaterSteps, pair.Value))
            {
                break;
            }
        }
    }

    public void StepWasMade()
    {
        if (_StepsType != null && GameManager.GetGameManager().IsPointVisible(m_Transform.position))
        {
            var prefab = PrefabManager.GetClientOnlyPrefab(_StepsType);
            if (prefab != null)
            {
                // Parented under the manager's sounds transform rather than the moving object.
                prefab.transform.parent = GameManager.GetGameManager().m_SoundsTransform;
            }
        }
    }
}
