/*
 * Turns the global state of a GameAIBase on the same GameObject into trigger states: Fighting
 * becomes Fight, Won becomes Won and Dead becomes Dead, and other states are ignored. The listener
 * is added in Awake and removed in OnDestroy.
 */
using UnityEngine;
using SimpleJSONExt;

public class TriggerConditionMobState : TriggerConditionBase
{
    private void MobStateWasChanged(GameAIBase.MobGlobalState state)
    {
        switch (state)
        {
            case GameAIBase.MobGlobalState.Fighting:
                ActivateTrigger(ObjectState.Fight, null);
                break;
            case GameAIBase.MobGlobalState.Won:
                ActivateTrigger(ObjectState.Won, null);
                break;
            case GameAIBase.MobGlobalState.Dead:
                ActivateTrigger(ObjectState.Dead, null);
                break;
        }
    }

    public override void LoadFromSceneLoader(JSONClass json, SceneLoader loader)
    {
        base.LoadFromSceneLoader(json, loader);
        // Forced off after loading, so the server keeps the state its own AI produces rather than
        // the snapshot's.
        m_Synchronizable = false;
    }

    protected override void Awake()
    {
        base.Awake();
        var ai = GetComponent<GameAIBase>();
        if (ai != null)
        {
            ai.AddGlobalStateListener(MobStateWasChanged);
        }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        var ai = GetComponent<GameAIBase>();
        if (ai != null)
        {
            ai.RemoveGlobalStateListener(MobStateWasChanged);
        }
    }
}
