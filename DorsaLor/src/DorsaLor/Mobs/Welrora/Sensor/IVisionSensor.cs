/*
 * Vision queries a brain can ask: nearest enemy, with or without non-player targets, visible and
 * dying allies, visibility tests for a world position, the nearest spell object and the flag
 * state. Players and flags are fed in through AddPlayer, RemovePlayer and AddFlags, and listeners
 * passed to AddOnPlayersChangesListener take no arguments.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using BotMessage = DorsaLor.Mobs.Welrora.Messages.BotMessage;

namespace DorsaLor.Mobs.Welrora.Sensor
{
    public interface IVisionSensor : ISensor
    {
        BaseObject GetNearestEnemy(bool onlyPlayers = true);
        BaseObject GetNearestEnemyPrioritizePlayers();
        List<GamePlayer> GetVisibleAlliesBeside();
        GamePlayer GetVisibleDyingAlly(float radiusSqr);
        void AddOnPlayersChangesListener(UnityAction ac);
        List<GamePlayer> GetAllies();
        bool IsAllyVisible(Vector3 pos);
        bool HasVisibleAlliesBesideWithLowerHealth();
        bool HasVisibleEnemy();
        float GetVisionRadius();
        GameObject GetNearestSpell();
        bool IsEnemyVisible(Vector3 position);

        void AddPlayer(PlayersInfo player);
        void AddFlags(List<ArenaFlag> flags);
        bool IsMyFlagDroppedBeside();
        void RemovePlayer(PlayersInfo player);
    }
}
