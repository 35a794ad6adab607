/*
 * Spawns warning visuals for area spells. On the instance responsible for decisions it also
 * prepares a CastingSpell area. For spell types that have a warning prefab, it places, orients and
 * scales a marker and hands the duration to the marker's destruction component. GetPrefabType
 * picks that prefab from the spell type and the parent's friend status.
 */
using UnityEngine;

public class SpellsWarnings
{
    /// <summary>
    /// Returns PrefabSpellsCommon.Count to mean "no warning" for any unlisted spell type. BloodBoil
    /// and DruidEarthShield use a single prefab whether the parent is a friend or not.
    /// </summary>
    static PrefabSpellsCommon GetPrefabType(SpellType type, bool friend)
    {
        switch (type)
        {
            case SpellType.MonkWaterSphere:
                return friend ? PrefabSpellsCommon.Monk_Water_Sphere_Aoe_Red : PrefabSpellsCommon.Monk_Water_Sphere_Aoe_Blue;
            case SpellType.MonkCleanse:
            case SpellType.MonkWaterShield:
                return friend ? PrefabSpellsCommon.Monk_Water_Circle_Blue : PrefabSpellsCommon.Monk_Water_Circle_Red;
            case SpellType.KarmaShield:
            case SpellType.WaterBomb:
                return friend ? PrefabSpellsCommon.WaterBomb_Aoe_Red : PrefabSpellsCommon.WaterBomb_Aoe_Blue;
            case SpellType.PillarOfFlame:
                return friend ? PrefabSpellsCommon.Aoe_Tracker_Circle_And_Line_Blue : PrefabSpellsCommon.Aoe_Tracker_Circle_And_Line_Red;
            case SpellType.Mortar:
                return friend ? PrefabSpellsCommon.Aoe_Tracker_Circle_Blue : PrefabSpellsCommon.Aoe_Tracker_Circle_Red;
            case SpellType.Phoenix:
                return friend ? PrefabSpellsCommon.Aoe_Tracker_Arrow_Blue : PrefabSpellsCommon.Aoe_Tracker_Arrow_Red;
            case SpellType.Blizzard:
            case SpellType.IceMassCrystalization:
            case SpellType.IceBomb:
                return friend ? PrefabSpellsCommon.Ice_AoE_Blue : PrefabSpellsCommon.Ice_AoE_Red;
            case SpellType.EarthFall:
                return friend ? PrefabSpellsCommon.AOE_Circle_Blue : PrefabSpellsCommon.AOE_Circle_Red;
            case SpellType.ArcherVolley:
                return friend ? PrefabSpellsCommon.AoE_Fire_Arrow_Friend : PrefabSpellsCommon.AoE_Fire_Arrow_Enemy;
            case SpellType.BloodShield:
            case SpellType.BloodWave:
                return friend ? PrefabSpellsCommon.Lamia_BloodWave_Blue : PrefabSpellsCommon.Lamia_BloodWave_Red;
            case SpellType.BloodBoil:
                return PrefabSpellsCommon.Lamia_BloodBoil;
            case SpellType.DruidEarthShield:
                return PrefabSpellsCommon.Druid_GladeOfFlowers_Ring;

        }
        return PrefabSpellsCommon.Count;
        
    }
    /// <summary>
    /// The CastingSpell area is prepared separately from the visual, so a spell type without a
    /// warning prefab can still get an area; in that case the method returns null.
    /// </summary>
    public static GameObject MakeSpellWarning(ActiveSpell spell, Vector3 point, Vector3 upVector, float scale, float duration, 
        BaseObject parent, bool attachToParent = false)
    {
        if (spell.GetGameManager().IsResponsibleForDecisions())
        {
            CastingSpell script = PrefabBufferAdvanced.GetInstantiatedPrefab<CastingSpell>(PrefabSpellsCommon.CastingSpell);
            script.PrepareArea(spell, point, scale, duration, parent, attachToParent);
        }

        // Friend status comes from the parent's own game manager, while the skin comes from the
        // spell's parent.
        bool friend = parent.m_MyGameManager.IsMyFriend(parent);
        PrefabSpellsCommon type = GetPrefabType(spell.m_SpellType, friend);

        if (type != PrefabSpellsCommon.Count)
        {
            GameObject warning = PrefabManager.GetInstantiatedPrefab(type, spell.m_Parent.GetSkinForSpells());
            Transform warningTrm = warning.transform;
            warningTrm.localPosition = point;
            warningTrm.up = upVector;
            warningTrm.localScale = Vector3.one * scale;
            // Setting the parent after placement keeps the world position Unity has already
            // computed, so the warning stays where it was put and then moves with the parent.
            if (attachToParent)
            {
                warningTrm.parent = parent.m_Transform;
            }
            ObjDestructionWithStart script = warning.GetComponent<ObjDestructionWithStart>();
            script.StartCalculation(duration);
            return warning;
        }


        return null;
    }

    /// <summary>
    /// Uses the area's radius as the uniform scale.
    /// </summary>
    public static GameObject MakeSpellWarning(SpellArea spell, Vector3 point, Vector3 upVector, float duration, BaseObject parent, bool attachToParent = false)
    {
        return MakeSpellWarning(spell, point, upVector, spell.m_Radius, duration, parent, attachToParent);
    }
}
