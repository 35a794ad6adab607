/*
 * CapturingTarget describes a capture point by its center, radius, local position, current team
 * and active or captured state. IStrategy gives a strategy its lifecycle calls: Start, a per-step
 * FixedUpdate taking a delta, Complete and Resume, with an untyped target passed through
 * SetTarget.
 */
using UnityEngine;
using BotMessage = DorsaLor.Mobs.Welrora.Messages.BotMessage;

namespace DorsaLor.Mobs.Welrora.Strategy
{
    public interface CapturingTarget
    {
        object GetTarget();     
        Vector3 GetCapturingPointCenter();
        Vector3 GetLocalPosition();
        float GetCapturingPointRadius();        
        bool IsCaptured();
        bool IsActive();
        BaseObject.MobTag GetCurrentTeam();
    }

    public interface IStrategy
    {               
        bool Completed();
        bool FixedUpdate(float delta);       
        void Start();
        void Complete();
        void SetTarget(object target);
        void Resume();
        string GetName();
    }
}
