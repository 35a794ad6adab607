/*
 * Mob charge built on FastMovement with a 10 s BuffMob_FastMove. After a confirmed cast it
 * attaches the Warrior_Charge area to the caster, scaled by m_Radius, and keeps its trigger for
 * the active buff's duration.
 */
using SimpleJSONExt;
using UnityEngine;

public sealed class SpellMob_Charge : FastMovement
{
    public SpellMob_Charge(JSONClass json, JSONClass baseJson) : base(json, baseJson)
    {

    }

    protected override void MakeBuff()
    {
        m_FastBuff = new BuffMob_FastMove(10f);
    }

    public override bool CreateSpellFromServer(ushort creationTime, Vector3 firstPoint, Vector3 secondPoint)
    {
        if (!base.CreateSpellFromServer(creationTime, firstPoint, secondPoint))
        {
            return false;
        }

        var gameManager = GetGameManager();


        // The same prefab serves friendly and enemy casters.
        var prefab = GetAppropriatePrefabInfoArea(PrefabSpellsCommon.Warrior_Charge, PrefabSpellsCommon.Warrior_Charge);

        var prefabTransform = prefab.m_Transform;
        prefabTransform.parent = m_Parent.m_Transform;
        prefabTransform.localRotation = Quaternion.identity;
        prefabTransform.localPosition = Vector3.zero;
        prefabTransform.localScale = Vector3.one * m_Radius;

        gameManager.PrepareTriggerAreaFullMethod(creationTime, prefab, this, m_ActiveBuff.GetDuration(), float.MaxValue, false, true);

        return true;
    }
}
