/*
 * Maps teams and object roles to Unity physics layers and layer masks, so gameplay code does not
 * handle raw layer numbers. Getters return a layer for a mob, building, spell or falling mob from
 * its MobTag, and a oneTeam flag collapses every team choice to the Team1 variant. Setters write a
 * layer onto a GameObject, alone or across its whole child hierarchy. Mask getters combine layers
 * for friend, enemy or all targets, and GetObjectType reads a layer back into a coarse category.
 * The GetBaseObject and GetSpellTrigger helpers find the owning component from a collider or
 * collision.
 */
using UnityEngine;

// Helper to be sure that correct layers will be setted for correct colliders
public static class CollidersLayerHelper 
{
    /// <summary>
    /// Coarse categories returned by GetObjectType; several layers share one value, and unlisted
    /// layers give None.
    /// </summary>
    public enum ObjectType
    {
        None,
        Object,
        Spell,
        Building,
        Earth,
        Immune,
        ArenaObject,
        CastingSpell,
        DeadLayer
    };

    // Do not forget refresh it in ProjectSettings/Tags and Layers in Inspector also
    // (if you change it)!!!!
    // Also don't forget refresh pyhysic settings
    // Also don't forget refresh CollidersLayerHelperTests
    const int Layer_Default = 0;
    const int Layer_Water   = 4;
    
    const int Layer_Mob_Team1               = 8;
    const int Layer_Mob_Team2               = 9;
    const int Layer_Building_Team1          = 10;
    const int Layer_Building_Team2          = 11;
    const int Layer_Spell_Team1             = 12;
    const int Layer_Spell_Team2             = 13;
    const int Layer_Field_Team1             = 14;
    const int Layer_Field_Team2             = 15;
    const int Layer_SpellArea               = 16;
    const int Layer_ArenaObject             = 17;
    const int Layer_Dead                    = 18;
    const int Layer_ForceField              = 19;
    const int Layer_Team1_Collision         = 20;
    const int Layer_Team2_Collision         = 21;
    const int Layer_Immune_Team1            = 22;
    const int Layer_Immune_Team2            = 24;
    const int Layer_CastingSpell            = 25;
    const int Layer_MobFalling_Team1        = 26;
    const int Layer_MobFalling_Team2        = 27;
    const int Layer_GUI                     = 28;
    const int Layer_Clicks                  = 29;
    const int Layer_Camera                  = 23;
    const int Layer_Debris                  = 30;
    const int Layer_Earth                   = 31;

    /////////////////////////////////////////////////
    // Masks - don't forget change it in project settings also!!!
    /////////////////////////////////////////////////
    const int MaskRaycast               = (1 << Layer_Earth | 1 << Layer_Building_Team1);

    /// <summary>
    /// Team1's charge mask holds both building layers and the Team2 field layer but not Team1's own
    /// field layer; Team2 mirrors this.
    /// </summary>
    const int MaskCollisionCharge_Team1 = (1 << Layer_Default | 1 << Layer_Building_Team1 | 1 << Layer_Building_Team2 | 1 << Layer_Field_Team2);
    const int MaskCollisionCharge_Team2 = (1 << Layer_Default | 1 << Layer_Building_Team1 | 1 << Layer_Building_Team2 | 1 << Layer_Field_Team1);

    /// <summary>
    /// Immune layers count as friendly and are in MaskAll but are never enemies, so enemy-only
    /// queries skip immune objects.
    /// </summary>
    const int MaskAll               = (1 << Layer_Mob_Team1 | 1 << Layer_Mob_Team2 | 1 << Layer_Building_Team1 | 1 << Layer_Building_Team2 | 1 << Layer_Immune_Team1 | 1 << Layer_Immune_Team2);
    const int MaskFriend_Team1      = (1 << Layer_Mob_Team1  | 1 << Layer_Building_Team1 | 1 << Layer_Immune_Team1 );
    /// <summary>
    /// Team1's enemy mask sets bits 9 and 11, value 512 + 2048 = 2560.
    /// </summary>
    const int MaskEnemy_Team1       = (1 << Layer_Mob_Team2  | 1 << Layer_Building_Team2 );
    const int MaskFriend_Team2      = (1 << Layer_Mob_Team2  | 1 << Layer_Building_Team2 | 1 << Layer_Immune_Team2 );
    const int MaskEnemy_Team2       = (1 << Layer_Mob_Team1  | 1 << Layer_Building_Team1 );

    const int MaskAll_Mobs          = (1 << Layer_Mob_Team1 | 1 << Layer_Mob_Team2);
    const int MaskFriend_Team1_Mobs = (1 << Layer_Mob_Team1);
    const int MaskEnemy_Team1_Mobs  = (1 << Layer_Mob_Team2);
    const int MaskFriend_Team2_Mobs = (1 << Layer_Mob_Team2);
    const int MaskEnemy_Team2_Mobs  = (1 << Layer_Mob_Team1);

    const int MaskAll_Buildings         = (1 << Layer_Building_Team1 | 1 << Layer_Building_Team2);
    const int MaskFriend_Team1_Buildings= (1 << Layer_Building_Team1);
    const int MaskEnemy_Team1_Buildings = (1 << Layer_Building_Team2);
    const int MaskFriend_Team2_Buildings= (1 << Layer_Building_Team2);
    const int MaskEnemy_Team2_Buildings = (1 << Layer_Building_Team1);

    /////////////////////////////////////////////////

    public static bool IsEnemyLayers(int myPlayerLayer, int otherLayer)
    {
        // Only the two mob layers have enemies here; any other layer as myPlayerLayer gives false.
        // Field layers count as enemy targets, spell layers do not.
        if (myPlayerLayer == Layer_Mob_Team1)
        {
            return (otherLayer == Layer_Mob_Team2 || otherLayer == Layer_Building_Team2 || otherLayer == Layer_Field_Team2);
        }
        else if (myPlayerLayer == Layer_Mob_Team2)
        {
            return (otherLayer == Layer_Mob_Team1 || otherLayer == Layer_Building_Team1 || otherLayer == Layer_Field_Team1);
        }
        return false;
    }
    
    public static int GetLayerForMobFromTag(BaseObject.MobTag tag, bool building, bool oneTeam)
    {
        // In one-team play every mob and building shares the Team1 layers, whatever the tag.
        if ( oneTeam )
        {
            if ( building )
            {
                return Layer_Building_Team1;
            }
            return Layer_Mob_Team1;
        }

        switch (tag)
        {
        case BaseObject.MobTag.Team1:
            if ( building )
            {
                return Layer_Building_Team1;
            }
            return Layer_Mob_Team1;
        case BaseObject.MobTag.Team2:
            if (building)
            {
                return Layer_Building_Team2;
            }
            return Layer_Mob_Team2;        
        // Any tag other than Team1 or Team2 falls back to the Default layer.
        default:
            return Layer_Default;
        }
    }

    public static int GetFallingLayer(BaseObject.MobTag tag, bool oneTeam)
    {
        if ( oneTeam )
        {
            return Layer_MobFalling_Team1;
        }

        switch (tag)
        {
            case BaseObject.MobTag.Team1:                
                return Layer_MobFalling_Team1;
            case BaseObject.MobTag.Team2:
                return Layer_MobFalling_Team2;
            default:
                return Layer_Default;
        }
    }

    public static int GetLayerForSpellFromTag (BaseObject.MobTag tag, bool areaSpell, bool oneTeam)
    {
        // Area spells share one layer for both teams, and this is checked before oneTeam.
        if (areaSpell)
        {
            return Layer_SpellArea;
        }

        if ( oneTeam )
        {
            return Layer_Spell_Team1;
        }

        // Unlike the mob mapping, any tag other than Team1 lands on the Team2 spell layer rather
        // than Default.
        if (tag == BaseObject.MobTag.Team1)
        {
            return Layer_Spell_Team1;
        }
        else
        {
            return Layer_Spell_Team2;
        }
    }

    /// <summary>
    /// There is no oneTeam handling: the field layer always follows the tag, and non-Team1 tags get
    /// Team2.
    /// </summary>
    public static int GetHardLayerForSpellFromTag(BaseObject.MobTag tag)
    {
        if (tag == BaseObject.MobTag.Team1)
        {
            return Layer_Field_Team1;
        }
        else
        {
            return Layer_Field_Team2;
        }
    }

    public static int GetLayerToCollideOnlyWithMobs()
    {
        return Layer_ForceField;
    }

    public static void SetEarthLayerForObject(GameObject obj)
    {
        obj.layer = Layer_Earth;
    }

    public static void SetImmuneLayerForObject(GameObject obj, BaseObject.MobTag tag, bool oneTeam)
    {
        if (oneTeam)
        {
            obj.layer = Layer_Immune_Team1;
        }
        else obj.layer = (tag == BaseObject.MobTag.Team1) ? Layer_Immune_Team1 : Layer_Immune_Team2;
    }

    public static void SetArenaObjectLayerForObject(GameObject obj)
    {
        obj.layer = Layer_ArenaObject;
    }
            
    public static void SetLayerRecursively(Transform trm, int layer)
    {
        trm.gameObject.layer = layer;
        // Enumerating a Transform yields its direct children, so the recursion reaches every
        // descendant depth-first.
        foreach

            (Transform child in trm)
        {
            SetLayerRecursively(child, layer);
        }
    }

    public static void SetLayer(Transform trm, int layer, bool recursively = false)
    {
        if (recursively)
        {
            SetLayerRecursively(trm, layer);
        }
        else
        {
            trm.gameObject.layer = layer;
        }
    }

    /// <summary>
    /// This GameObject overload is private; the public wrappers below each pass a fixed layer.
    /// </summary>
    static void SetLayer(GameObject obj, int layer, bool recursively)
    {
        if (recursively)
        {
            SetLayerRecursively(obj.transform, layer);
        }
        else
        {
            obj.layer = layer;
        }
    }

    public static void SetDeadLayer(Transform trm, bool recursively = true)
    {
        SetLayer(trm, Layer_Dead, recursively);
    }

    public static void SetWaterLayer(GameObject obj, bool recursively = true)
    {
        SetLayer(obj, Layer_Water, recursively);
    }

    public static void SetForceFieldLayer(GameObject obj)
    {
        SetLayer(obj, Layer_ForceField, false);
    }

    public static void SetClickLayer(GameObject obj)
    {
        SetLayer(obj, Layer_Clicks, false);
    }

    public static void SetCastingSpellLayer(GameObject obj)
    {
        SetLayer(obj, Layer_CastingSpell, false);
    }

    public static void SetVisibilityCheckerLayer(GameObject obj)
    {
        SetLayer(obj, Layer_CastingSpell, false);   // Используем слой каста спелла для объекта видимости
    }
            
    // For objects which will be near buildings
    public static void SetTeamCollision(GameObject obj, BaseObject.MobTag team, bool recursively = false)
    {
        // Each team's objects go on the other team's collision layer: Team1 gets Team2_Collision,
        // and every other tag gets Team1_Collision.
        var newLayer = (team == BaseObject.MobTag.Team1) ? Layer_Team2_Collision : Layer_Team1_Collision;
        if (!recursively)            
        {
            obj.layer = newLayer;
        }
        else
        {
            SetLayerRecursively(obj.transform, newLayer);
        }
    }

    /// <summary>
    /// targetFlag 3 gives all teams, 2 enemies and 1 friends; any other value returns 0, an empty
    /// mask, and oneTeam ignores the flag. For example, Team2 with flag 2 sets bits 8 and 10, 256 +
    /// 1024 = 1280.
    /// </summary>
    public static int GetLayerMask(int targetFlag, BaseObject.MobTag myTag, bool oneTeam)
    {        
        if (oneTeam)
        {
            return MaskAll;
        }

        switch (targetFlag)
        {
        case 3:
            return MaskAll;
        case 2:
            return ((myTag == BaseObject.MobTag.Team1) ? MaskEnemy_Team1 : MaskEnemy_Team2);
        case 1:
            return ((myTag == BaseObject.MobTag.Team1) ? MaskFriend_Team1 : MaskFriend_Team2);
        }
        return 0;
    }

    public static int GetMobsLayerMask(int targetFlag, BaseObject.MobTag myTag, bool oneTeam)
    {
        if (oneTeam)
        {
            return MaskAll_Mobs;
        }

        switch (targetFlag)
        {
            case 3:
                return MaskAll_Mobs;
            case 2:
                return ((myTag == BaseObject.MobTag.Team1) ? MaskEnemy_Team1_Mobs : MaskEnemy_Team2_Mobs);
            case 1:
                return ((myTag == BaseObject.MobTag.Team1) ? MaskFriend_Team1_Mobs : MaskFriend_Team2_Mobs);
        }
        return 0;
    }

    public static int GetBuildingLayerMask(int targetFlag, BaseObject.MobTag myTag, bool oneTeam)
    {
        if (oneTeam)
        {
            return MaskAll_Buildings;
        }

        switch (targetFlag)
        {
            case 3:
                return MaskAll_Buildings;
            case 2:
                return ((myTag == BaseObject.MobTag.Team1) ? MaskEnemy_Team1_Buildings : MaskEnemy_Team2_Buildings);
            case 1:
                return ((myTag == BaseObject.MobTag.Team1) ? MaskFriend_Team1_Buildings : MaskFriend_Team2_Buildings);
        }
        return 0;
    }
    
    /// <summary>
    /// Any tag other than Team1 gets Team2's mask.
    /// </summary>
    public static int GetChargeCollisionLayerMask(BaseObject.MobTag team)
    {
        if (team == BaseObject.MobTag.Team1)
        {
            return MaskCollisionCharge_Team1;
        }
        return MaskCollisionCharge_Team2;
    }

    public static int GetSpellAreaLayer()
    {
        return Layer_SpellArea;
    }
    


    public static ObjectType GetObjectType(GameObject obj)
    {
        // Falling mobs count as Object and area spells as Spell. Visibility checkers share the
        // casting-spell layer, so they report CastingSpell. Water, field, force-field, collision,
        // GUI, click, camera and debris layers and Default give None.
        switch (obj.layer)
        {
            case Layer_Mob_Team1:
            case Layer_Mob_Team2:
            case Layer_MobFalling_Team1:
            case Layer_MobFalling_Team2:
                return ObjectType.Object;
            case Layer_Building_Team1:
            case Layer_Building_Team2:
                return ObjectType.Building;
            case Layer_Spell_Team1:
            case Layer_Spell_Team2:
            case Layer_SpellArea:
                return ObjectType.Spell;
            case Layer_Earth:
                return ObjectType.Earth; 
            case Layer_Immune_Team1:
            case Layer_Immune_Team2:
                return ObjectType.Immune;
            case Layer_ArenaObject:
                return ObjectType.ArenaObject;
            case Layer_CastingSpell:
                return ObjectType.CastingSpell;
            case Layer_Dead:
                return ObjectType.DeadLayer;
            default:
                return ObjectType.None;                
        }
    }

    /// <summary>
    /// MaskRaycast includes bit 31, so the int is negative; treat it as a bit pattern, not a
    /// number.
    /// </summary>
    public static int GetLayerForClickRaycast()
    {
        return MaskRaycast;
    }


    /// <summary>
    /// GetComponentInParent checks the object itself, then its ancestors, so a child collider
    /// resolves to the BaseObject that owns it.
    /// </summary>
    public static BaseObject GetBaseObject(GameObject obj)
    {
        return obj.GetComponentInParent<BaseObject>();
    }

    public static BaseObject GetBaseObject(Collider collider)
    {
        return collider.GetComponentInParent<BaseObject>();
    }

    public static BaseObject GetBaseObject(Collision collision)
    {        
        return collision.gameObject.GetComponentInParent<BaseObject>();
    }

    /// <summary>
    /// Looks only on the collider's own GameObject, not on its parents.
    /// </summary>
    public static SpellTrigger GetSpellTrigger(Collider collider)
    {
        return collider.GetComponent<SpellTrigger>();
    }

    public static SpellTrigger GetSpellTrigger(Collision collision)
    {
        return collision.gameObject.GetComponent<SpellTrigger>();
    }
}
