/*
 * Declares what a bot-controlled mob exposes to the AI code: its own state (position, transform,
 * team tag, health, items, buffs, spells, velocity and cooldowns), arena-wide collections such as
 * mobs, trampolines, buildings and map buffs, and a few actions such as activating an item slot or
 * sending an emoji. Intellect grades bot skill and is what IBrain stores through SetIntellect.
 */
using System.Collections.Generic;
using UnityEngine;
using DorsaLor.Network;
using BotMessage = DorsaLor.Mobs.Welrora.Messages.BotMessage;
using BotMessageManager = DorsaLor.Mobs.Welrora.Messages.BotMessageManager;


namespace DorsaLor.Mobs.Welrora.Sensor
{
    /// <summary>
    /// Members take the values 0 to 4 in declaration order, so numeric comparisons rank Imbecile
    /// lowest and Genius highest, and inserting a member renumbers every one after it.
    /// </summary>
    public enum Intellect
    {
        Imbecile,
        Lardhead,
        Stupid,
        Smart,
        Genius
    }

    public interface IBot
    {        
        bool CanIMove();
        Vector3 GetMyLocalPosition();
        Vector3 GetMyPosition();
        Transform GetTransform();
        BaseObject.MobTag GetMobTag();
        float GetHealth();
        ItemNewSlot[] GetItems();
        InstanceErrors ActivateSlotItem(int number, int key, byte rotation);
        InstanceErrors CanITakeItem(ItemNewSlot slot);
        Vector3 GetLastVelocity();
        float GetRating();
        string GetBotId();
        void SendEmoji(byte id);
        bool IsTutorial();
        float GetComfortableDistanceFromTarget();
        Dictionary<ushort, GameMobBase> GetMobs();
        List<ArenaTrampoline> GetTrampolines();
        Dictionary<ushort, BuildingBase> GetAllBuildings();
        BotMessageManager GetMessageManager();
        float GetMaxHealth();
        int GetLayer();
        AIMesh GetAIMesh();
        ArenaMode GetArenaType();
        string GetArenaName();
        List<MapBuff> GetMapBuffs();
        GameManager GetGameManager();
        List<BuffBase> GetMyBuffs();
        List<ElementBase> GetSpells();
        HeroType GetHeroType();
        bool CanIUseAbility();
        bool IsMeDead();
        float GetMyCurrentVelocity();
        float GetGlobalCooldown();
        float GetCurrentCooldown();
    }
}
