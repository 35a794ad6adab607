/*
 * Trigger volumes that set the footstep type of any SoundsSource in the entering object's
 * hierarchy, passing themselves as the queue key so leaving undoes only their own entry. The water
 * subclass forces its step name and also spawns splash prefabs on entry and exit.
 */
using UnityEngine;

public class SoundsStepsTrigger : MonoBehaviour
{
    public string m_StepsName = "Grass";

    protected virtual void OnTriggerEnter(Collider collider)
    {
        SoundsSource soundSource = collider.gameObject.GetComponentInChildren<SoundsSource>();
        if (soundSource != null)
        {
            soundSource.SwitchStepsType(m_StepsName, this);
        }
    }

    protected virtual void OnTriggerExit(Collider collider)
    {
        SoundsSource soundSource = collider.gameObject.GetComponentInChildren<SoundsSource>();
        if (soundSource != null)
        {
            soundSource.ResetStepsType(m_StepsName, this);
        }
    }
}

public class SoundsWaterStepsTrigger : SoundsStepsTrigger
{
    public const string WaterSteps = "StepWater";

    private void Awake()
    {
        // Overrides any inspector value, so water triggers always use the key that SoundsSource
        // gives priority to.
        m_StepsName = WaterSteps;
    }

    protected override void OnTriggerEnter(Collider collider)
    {
        SoundsSource soundSource = collider.GetComponentInChildren<SoundsSource>();
        if (soundSource != null)
        {
            soundSource.SwitchStepsType(m_StepsName, this);
        }

        // Splash prefabs spawn only where the manager reports the point as visible, placed at the
        // collider's world position.
        if (GameManager.GetGameManager().IsPointVisible(collider.transform.localPosition))
        {
            var prefab = PrefabManager.GetClientOnlyPrefab(PrefabPlayerClient.WaterInBig);
            if (prefab != null)
            {
                prefab.transform.position = collider.transform.position;
            }
        }
    }

    protected override void OnTriggerExit(Collider collider)
    {
        SoundsSource soundSource = collider.GetComponentInChildren<SoundsSource>();
        if (soundSource != null)
        {
            soundSource.ResetStepsType(m_StepsName, this);
        }

        if (GameManager.GetGameManager().IsPointVisible(collider.transform.localPosition))
        {
            var prefab = PrefabManager.GetClientOnlyPrefab(PrefabPlayerClient.WaterOutBig);
            if (prefab != null)
            {
                prefab.transform.position = collider.transform.position;
            }
        }
    }
}
