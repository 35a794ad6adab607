/*
 * Grants a smoke buff to the caster and each teammate after a delay. Server-side creation goes
 * through the base area spell first. Then, only on the side responsible for decisions, a coroutine
 * on the game manager waits m_Time seconds and routes each target through ApplyEffectOnTarget. For
 * friends that lands in ApplyEffectOnTargetFriend, which may show a smoke burst, adds the shared
 * buff and syncs it. The buff object is built once per parent change and reused for every target.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class SpellNinjaMassStealth : SpellArea, IDurationSpell
{
    float m_Duration;
    float m_Time;

    BuffSmokeGrenade m_Buff;
    GameManager m_Manager;

    public SpellNinjaMassStealth(SimpleJSONExt.JSONClass json, SimpleJSONExt.JSONClass baseJson) :
            base(json, baseJson)
    {
        // duration sets the buff length and the UI value; time is the delay before the buff is
        // handed out.
        m_Duration = GetValueForKey("duration", json, baseJson).AsFloat;
        m_Time = GetValueForKey("time", json, baseJson).AsFloat;
    }

    protected override void ApplyParentChange()
    {
        base.ApplyParentChange();
        m_Buff = new BuffSmokeGrenade(m_Duration);
        m_Buff.m_ParentSpell = this;
    }

    public override SpellClass CheckSpellClass()
    {
        return SpellClass.Neutral;
    }


    protected override int ApplyEffectOnTargetFriend(BaseObject target, byte flag = 0, ushort damageFromServer = 0)
    {
        // The burst is spawned only where the manager reports the point visible; the buff and the
        // sync happen either way.
        if (GetGameManager().IsPointVisible(target.GetLocalPosition()))
        {
            CreateSmokeExplosion(target.GetLocalPosition());
        }

        target.AddBuff(m_Buff);
        return SyncEffectOnTargetFriend(target, flag, damageFromServer);
    }

    public override bool CreateSpellFromServer(ushort creationTime, UnityEngine.Vector3 firstPoint, UnityEngine.Vector3 secondPoint)
    {
        if (!base.CreateSpellFromServer(creationTime, firstPoint, secondPoint))
            return false;

        m_Manager = GetGameManager();
        if (m_Manager.IsResponsibleForDecisions())
        {
            m_Manager.StartCoroutine(CreateMassStealth());
        }
        return true;
    }

    IEnumerator CreateMassStealth()
    {
        GamePlayer player = m_Parent as GamePlayer;
        // A caster that is not a GamePlayer ends the coroutine without applying anything.
        if(player != null)
        {
            yield return new WaitForSeconds(m_Time);
            for (int i = 0; i < player.m_TeamMates.Count; i++)
            {
                ApplyEffectOnTarget(player.m_TeamMates[i]);
            }
            ApplyEffectOnTarget(player);
        }
    }

    void CreateSmokeExplosion(Vector3 pos)
    {
        GameManager manager = GetGameManager();
        GameObject obj = PrefabManager.GetInstantiatedPrefab(PrefabSpellsCommon.NinjaBlink, m_Parent.GetSkinForSpells());
        Transform t = obj.transform;
        t.SetParent(manager.m_Spells);
        t.localPosition = pos;
        t.localRotation = m_Parent.m_Transform.localRotation;
    }

    public override string InsertParamsInLocalization(string loc, GamePlayer player)
    {
        loc = base.InsertParamsInLocalization(loc, player);
        loc = loc.Replace("[duration]", m_Duration.ToString());
        return loc;
    }

    public override float GetDurationForUI()
    {
        return m_Duration;
    }

    public void AddDuration(float duration)
    {
        m_Duration += duration;
    }

    public float GetDuration()
    {
        return m_Duration;
    }



}
