/*
 * A temporary copy of the caster that mirrors its model, team tag and movement, can take damage,
 * and repeats the caster's clone-capable spells. Init builds the character model and sets hit
 * points and lifetime from SpellElectricClone. On the deciding side it also subscribes to the
 * three server creation callbacks of each ICloneSpell. KillObject removes those subscriptions, and
 * Destroy returns the model to the pool, spawns a disappear effect and reports back to the spell.
 * Spell-use messages sent to the clone are forwarded to the caster.
 */
using System.Collections.Generic;
using SimpleJSONExt;
using UnityEngine;

public class ElectricClone : SpellObject, ISpellObject
{
    private SpellElectricClone m_Spell;
    private GamePlayer m_ParentPlayer;
    private float m_LifeTime;
    public Vector3 m_InitialDistance;
    private MobAnimation m_MobAnimation;

    public bool m_CloningSpell;

    protected override void OnDisable()
    {
        base.OnDisable();
        // Releases the added MobAnimation whenever the object is disabled.
        PrepareToDestroy();
    }

    private void PrepareToDestroy()
    {
        if (m_MobAnimation != null)
        {
            m_MobAnimation.ReleaseAssets();
            Destroy(m_MobAnimation);
            m_MobAnimation = null;
        }
    }

    public void PlaySpellAnimation(ActiveSpell spell)
    {
        if (m_MobAnimation != null)
            m_MobAnimation.PlaySpellAnimation(spell);
    }

    public override int DamageMob(ElementBase spell, ref byte flag, ref int damage)
    {
        base.DamageMob(spell, ref flag, ref damage);

        // Damage is read after the base has processed it, so the hit animation plays only for a
        // surviving clone that actually took damage.
        if (HitPoints > 0 && damage != 0)
            m_MobAnimation.PlayHitAnimation();

        return damage;
    }

    public override void UpdateObject(float deltaTime)
    {
        base.UpdateObject(deltaTime);
        // Expiry kills the clone only on the deciding side and only when it is not immune.
        // Otherwise, while not moving fast, it follows the caster at the fixed offset, and copies
        // the caster's rotation and movement speeds except during recording playback.
        if (UnnyNet.m_LastRealtime > m_LifeTime && m_MyGameManager.IsResponsibleForDecisions() && !IsImmune())
            KillObject();
        else if (!IsMovingFast())
        {
            m_Transform.localPosition = m_ParentPlayer.GetLocalPosition() + m_InitialDistance;
            if (m_MyGameManager.m_GameRecordPlayer == null && m_MobAnimation != null)
            {
                m_Transform.localRotation = m_ParentPlayer.m_Transform.localRotation;
                m_MobAnimation.SetSpeedValue(m_ParentPlayer.m_MobAnimation.GetSpeed(), m_ParentPlayer.m_MobAnimation.GetSideSpeed());
            }
        }
    }

    public void Init(SpellElectricClone spell)
    {
        m_InitialDistance = Vector3.zero;
        m_Spell = spell;
        m_ParentPlayer = spell.m_Parent as GamePlayer;
        var anim = PrefabManager.GetInstantiatedCharacter(m_ParentPlayer.m_HeroType, m_ParentPlayer.GetSkinForModel());
        m_Transform.localPosition = m_ParentPlayer.GetLocalPosition();
        m_Transform.localRotation = m_ParentPlayer.m_Transform.localRotation;
        var animTrans = anim.transform;
        animTrans.parent = m_Transform;
        animTrans.localPosition = Vector3.zero;
        animTrans.localRotation = Quaternion.identity;
        animTrans.localScale = Vector3.one;
        m_RealGameObject = anim;

        // Drops any MobAnimation left over from earlier use of this object before adding a new one
        // on the model's Animator.
        PrepareToDestroy();

        var animator = GetComponentInChildren<Animator>();
        m_MobAnimation = animator.gameObject.AddComponent<MobAnimation>();

        SetObjectState((int)GameObjectState.Live);

        MaxHitPoints = spell.m_HP;
        HitPoints = spell.m_HP;

        // When the tag already matches the caster's, ApplyNormalLayer is called directly instead.
        if (mobTag != m_ParentPlayer.mobTag)
            mobTag = m_ParentPlayer.mobTag;
        else
            ApplyNormalLayer();
        // Lifetime is stored as an absolute UnnyNet realtime deadline.
        m_LifeTime = UnnyNet.m_LastRealtime + spell.m_LifeTime;

        // The clone subscribes to all three creation callbacks of each ICloneSpell, and KillObject
        // removes the same handlers, so the two loops must stay in step.
        if (m_MyGameManager.IsResponsibleForDecisions())
        {
            List<ElementBase> spells = m_ParentPlayer.GetAvailableSpells();
            for (int i = 0; i < spells.Count; ++i)
            {
                if (spells[i] as ICloneSpell != null)
                {
                    ActiveSpell activeSp = spells[i] as ActiveSpell;
                    activeSp.m_CreateSpellFromServerCallBack += CreateSpellFromServer;
                    activeSp.m_CreateSpellFromServerCallBack3 += CreateSpellFromServer;
                    activeSp.m_CreateSpellFromServerCallBackTarget += CreateSpellFromServer;
                }
            }
        }
        m_CloningSpell = false;

        // InitObject runs last, after the state, hit points and tag have been set.
        if (!InitObject())
        {
            Debug.LogError("OOPS");
            return;
        }
    }

    public override void KillObject(ushort killTime = 0, bool dropItems = false)
    {
        base.KillObject(killTime, dropItems);
        if (m_MyGameManager.IsResponsibleForDecisions())
        {
            List<ElementBase> spells = m_ParentPlayer.GetAvailableSpells();
            for (int i = 0; i < spells.Count; ++i)
            {
                if (spells[i] as ICloneSpell != null)
                {
                    ActiveSpell activeSp = spells[i] as ActiveSpell;
                    activeSp.m_CreateSpellFromServerCallBack -= CreateSpellFromServer;
                    activeSp.m_CreateSpellFromServerCallBack3 -= CreateSpellFromServer;
                    activeSp.m_CreateSpellFromServerCallBackTarget -= CreateSpellFromServer;
                }
            }
        }
        DestroyObject();
    }

    protected override void Destroy()
    {
        PrefabsBuffer.LetPrefabGo(m_RealGameObject);
        base.Destroy();
        // The disappear effect is spawned only while the caster and its game manager still exist,
        // at the clone's last position and rotation. The spell is told of the destruction in every
        // case.
        if (m_Spell.m_Parent != null && m_Spell.m_Parent.m_MyGameManager != null)
        {
            var disappear = m_Spell.GetAppropriatePrefab(PrefabSpellsCommon.ElectricCloneDisappear, PrefabSpellsCommon.ElectricCloneDisappearEnemy);
            var disTrans = disappear.transform;
            disTrans.localPosition = GetLocalPosition();
            disTrans.localRotation = m_Transform.localRotation;
        }
        m_Spell.ObjectWasDestroyed(this);
    }

    public void CreateSpellFromServer(ActiveSpell spell, Vector3 firstPoint, Vector3 secondPoint)
    {
        // The flag blocks re-entry: if creating the cloned spell raises these callbacks again, the
        // clone does not clone its own cast.
        if (!m_CloningSpell)
        {
            m_CloningSpell = true;
            // The cast starts from the clone, and the aim point is shifted by the offset times the
            // spell's clone distance. An offset of (1, 0, 0), a distance of 2 and an aim of (5, 0,
            // 5) give (7, 0, 5). firstPoint is not used.
            CreateClonedSpellMethod(spell, GetLocalPosition(), secondPoint + m_InitialDistance * (spell as ICloneSpell).GetCloneDistance());
            m_CloningSpell = false;
        }
    }

    public void CreateSpellFromServer(ActiveSpell spell, Vector3 firstPoint, BaseObject target)
    {
        if (!m_CloningSpell)
        {
            m_CloningSpell = true;
            // A targeted cast reuses the same target, starting from the clone's position.
            CreateClonedSpellMethod(spell, GetLocalPosition(), target);
            m_CloningSpell = false;
        }
    }

    public void CreateSpellFromServer(ActiveSpell spell, Vector3 firstPoint, Vector3 secondPoint, Vector3 thirdPoint)
    {
        if (!m_CloningSpell)
        {
            m_CloningSpell = true;
            // The three-point form passes both later points on unshifted.
            CreateClonedSpellMethod(spell, GetLocalPosition(), secondPoint, thirdPoint);
            m_CloningSpell = false;
        }
    }

    public override void Deserialize(JSONNode json)
    {
        base.Deserialize(json);
        // The synced state holds the remaining seconds under timeleft, which become a deadline,
        // and the offset as a Vector3Short.
        JSONClass spellDescGM2GM = json["Stones"].AsObject;
        m_LifeTime = UnnyNet.m_LastRealtime + spellDescGM2GM["timeleft"].AsFloat;
        m_InitialDistance = new Vector3Short(spellDescGM2GM).GetFloatVector();
    }

    public override void SUseSpl(byte spellId, Vector3Short firstPoint, Vector3Short secondPoint, ushort serverTime)
    {
        // Spell-use messages addressed to the clone are passed on to the caster.
        m_ParentPlayer.SUseSpl(spellId, firstPoint, secondPoint, serverTime);
    }

    public override void SUseSpl3(byte spellId, Vector3Short firstPoint, Vector3Short secondPoint, Vector3Short thirdPoint, ushort serverTime)
    {
        m_ParentPlayer.SUseSpl3(spellId, firstPoint, secondPoint, thirdPoint, serverTime);
    }

    public override void SUseSplTarget(byte spellId, Vector3Short firstPoint, ushort targetId, ushort serverTime)
    {
        m_ParentPlayer.SUseSplTarget(spellId, firstPoint, targetId, serverTime);
    }
}
