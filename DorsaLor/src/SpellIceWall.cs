/*
 * Hard wall spell that uses the ice wall prefab. After the base preparations, it plays a crack
 * animation at the wall's start position and rotation.
 */
using UnityEngine;
using SimpleJSONExt;

public class SpellIceWall : SpellHardWall, IDurationSpell
{
    public SpellIceWall(JSONClass json, JSONClass baseJson) : base(json, baseJson) { }

    protected override PrefabBufferAdvanced.PrefabInfoAreaSpell GetPrefab(Vector3 start, Quaternion q)
    {
        return GetAndPreparePrefabInfoArea(PrefabSpellsCommon.IceWall, start, q);
    }

    protected override void Preparations(Vector3 start, Quaternion q, ushort creationTime)
    {
        base.Preparations(start, q, creationTime);
        PrefabManager.GetInstantiatedPrefab(PrefabSpellsCommon.FrostIceWallCrackAnimation, start, q, m_Parent.GetSkinForSpells());
    }
}
