/*
 * A brain holds one IBot through SetBot and GetBot, is advanced by FixedUpdateObject with a delta
 * time, and exposes its move sensor, movement targets, spell target and vision radius through
 * getters. ISensor is the per-step contract for the parts a brain drives, each receiving its brain
 * through SetBrain.
 */
using UnityEngine;
using DorsaLor.Mobs.Welrora.Sensor.Move;
using DorsaLor.Network;
using DorsaLor.Network.InApp;


namespace DorsaLor.Mobs.Welrora.Sensor
{
    public interface IBrain
    {
        void OnPlayerStreakPlayer(GamePlayer gamePlayer, GamePlayer player, int streak);
        void FixedUpdateObject(float deltaTime);
        Intellect GetIntellect();
        IBot GetBot();
        void SetBot(IBot bot);
        void Clear();
        void SetIntellect(Intellect intellect);
        MoveSensor GetMoveSensor();
        bool ShouldStop();
        Vector3 GetPostMoveTarget();
        Vector3 GetResultMoveVector();
        Vector3 GetSpellTarget();
        ILocalPosition GetPreMoveTarget();
        float GetVisionRadius();
        void AddPlayer(PlayersInfo player);
        void RemovePlayer(PlayersInfo player);
    }

    /// <summary>
    /// IVisionSensor and IMoveSensor both extend this, so both carry the same FixedUpdateObject and
    /// SetBrain members.
    /// </summary>
    public interface ISensor
    {
        void FixedUpdateObject(float deltaTime);
        void SetBrain(IBrain brain);
    }
}
