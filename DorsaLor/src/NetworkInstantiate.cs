using UnityEngine;
using DorsaLor.AI;

/// <summary>
/// Creates the scene's networked objects (mobs, heroes and spell objects) and gives them their
/// instance and net ids. The deciding side makes a mob or spell object and tells every peer
/// (InstantiateMob, InstantiateOnNetworkSpellObject); peers, saved scenes and replays make the
/// same object with the ids they are given (the "Everywhere" and "FromServer" methods).
/// </summary>
public class NetworkInstantiate
{
    private GameManager m_MyGameManager;

    public NetworkInstantiate(GameManager manager)
    {
        m_MyGameManager = manager;
    }

    /// <summary>
    /// Puts a created object into the scene: under the game manager, at its place, with its team,
    /// instance id (which registers it with the game manager) and net id.
    /// </summary>
    private void PlaceObject(BaseObject obj, Vector3 position, Quaternion rotation, BaseObject.MobTag tag, ushort net, ushort instanceId)
    {
        obj.m_MyGameManager = m_MyGameManager;
        obj.transform.SetParent(m_MyGameManager.m_Transform, false);
        obj.transform.localRotation = rotation;
        obj.SetLocalPosition(position);
        obj.mobTag = tag;
        obj.m_InstanceId = instanceId;
        if (net != 0)
            UnnyNet.AssignNetViewId(obj, null, net);
    }

    /// <summary>
    /// A mob of the given type and level, made on this side only. Returns null when the mob's
    /// prefab has no mob script.
    /// </summary>
    public GameMobBase InstantiateMobEverywhere(Vector3 position, BaseObject.MobTag tag, MobType type, int level, ushort net, ushort instanceId, string skin, Vector3 placementPosition, string nickName)
    {
        bool enemy = m_MyGameManager.m_MyPlayer != null && m_MyGameManager.IsMyEnemy(m_MyGameManager.m_MyPlayer.mobTag, tag);
        GameObject prefab = PrefabManager.GetInstantiatedMobPrefab(type, skin, false, enemy);
        GameMobBase mob = prefab != null ? prefab.GetComponent<GameMobBase>() : null;
        if (mob == null)
        {
            Debug.LogError("No mob script on the prefab of " + type);
            if (prefab != null)
                PrefabsBuffer.LetPrefabGo(prefab);
            return null;
        }
        mob.m_MobType = type;
        mob.m_Level = level;
        PlaceObject(mob, position, Quaternion.identity, tag, net, instanceId);
        if (placementPosition != Vector3.zero)
            mob.SetLocalPosition(placementPosition);
        if (!string.IsNullOrEmpty(nickName))
            prefab.name = nickName;
        return mob;
    }

    /// <summary>
    /// rotation holds Euler angles.
    /// </summary>
    public GameMobBase InstantiateMobEverywhere(Vector3 position, BaseObject.MobTag tag, MobType type, int level, ushort net, ushort id, string skin, Vector3 rotation)
    {
        GameMobBase mob = InstantiateMobEverywhere(position, tag, type, level, net, id, skin, Vector3.zero, null);
        if (mob != null)
            mob.transform.localRotation = Quaternion.Euler(rotation);
        return mob;
    }

    /// <summary>
    /// The deciding side makes a new mob and sends it to every peer. A lane mob gets its behaviour
    /// tree.
    /// </summary>
    public GameMobBase InstantiateMob(Vector3 position, BaseObject.MobTag tag, MobType type, int level, string skin, Quaternion rotation, IBehaviourTree behaviour = null)
    {
        if (!m_MyGameManager.IsResponsibleForDecisions())
            return null;
        ushort net = UnnyNet.RequestNetId();
        GameMobBase mob = InstantiateMobEverywhere(position, tag, type, level, net, m_MyGameManager.RequestInstanceId(), skin, Vector3.zero, null);
        if (mob == null)
            return null;
        mob.transform.localRotation = rotation;
        DorsaLor.BehTreeMob treeMob = mob as DorsaLor.BehTreeMob;
        if (treeMob != null && behaviour != null)
            treeMob.SetAI(behaviour);
        m_MyGameManager.SendRPCToAllConnection(m_MyGameManager, (byte)GameManager.UnnyMessages.ServerInstantiateMob,
            new Vector3Short(position), (byte)tag, (byte)type, (byte)level, net, mob.m_InstanceId, skin ?? string.Empty);
        return mob;
    }

    /// <summary>
    /// A hero. team is the mob tag and hero the HeroType; the hero's prefab carries its player
    /// script. Returns the hero's object, or null.
    /// </summary>
    public GameObject SInstPlayer(Vector3Short pos, ushort net, string charId, ushort id, ushort team, ushort hero, string skin, Vector3Short rotation, string nickName = null)
    {
        GameObject prefab = PrefabManager.GetInstantiatedCharacter((HeroType)hero, skin);
        GamePlayer player = prefab != null ? prefab.GetComponent<GamePlayer>() : null;
        if (player == null)
        {
            Debug.LogError("No player script on the prefab of " + (HeroType)hero);
            if (prefab != null)
                PrefabsBuffer.LetPrefabGo(prefab);
            return null;
        }
        player.m_HeroType = (HeroType)hero;
        Quaternion look = rotation.IsZero() ? Quaternion.identity : Quaternion.LookRotation(rotation.GetFloatVector());
        PlaceObject(player, pos.GetFloatVector(), look, (BaseObject.MobTag)team, net, id);
        if (!string.IsNullOrEmpty(nickName))
            prefab.name = nickName;
        player.InitPlayerInfo(charId);
        return prefab;
    }

    /// <summary>
    /// The object of a spell (turret, clone, stone …) of the caster parent, made from the spell's
    /// own prefab and handed to the spell.
    /// </summary>
    public BaseObject InstantiateSpellObjectFromServer(Vector3Short pos, ushort net, ushort id, ushort parent, byte spId)
    {
        BaseObject caster = m_MyGameManager.GetObjectById(parent);
        SpellWithObject spell = caster != null ? caster.GetSpellById(spId) as SpellWithObject : null;
        if (spell == null)
        {
            Debug.LogError("No spell " + spId + " of " + parent + " for a spell object");
            return null;
        }
        GameObject prefab = spell.GetObjectPrefab();
        BaseObject obj = prefab != null ? prefab.GetComponent<BaseObject>() : null;
        if (obj == null)
        {
            if (prefab != null)
                PrefabsBuffer.LetPrefabGo(prefab);
            return null;
        }
        PlaceObject(obj, pos.GetFloatVector(), Quaternion.identity, caster.mobTag, net, id);
        spell.AddSpellObject(obj);
        return obj;
    }

    /// <summary>
    /// The deciding side makes a spell object and sends it to every peer.
    /// </summary>
    public BaseObject InstantiateOnNetworkSpellObject(Vector3Short pos, BaseObject.MobTag tag, ushort parent, byte spellId)
    {
        if (!m_MyGameManager.IsResponsibleForDecisions())
            return null;
        ushort net = UnnyNet.RequestNetId();
        ushort id = m_MyGameManager.RequestInstanceId();
        BaseObject obj = InstantiateSpellObjectFromServer(pos, net, id, parent, spellId);
        if (obj != null)
        {
            obj.mobTag = tag;
            m_MyGameManager.SendRPCToAllConnection(m_MyGameManager, (byte)GameManager.UnnyMessages.ServerInstantiateSpellObject,
                pos, net, id, parent, spellId);
        }
        return obj;
    }
}
