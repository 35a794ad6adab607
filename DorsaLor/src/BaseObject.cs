/*
 * Provides the shared base for networked world objects: hit points, a bitmask of combat states,
 * buffs, a spell list and, for buildings, a hex-grid position. Spell use follows one path: the
 * Send*Request methods either validate and create the spell at once when the GameManager is
 * responsible for decisions, or send a client RPC. Server replies arrive through
 * MessageWasReceived, are type-checked in ApplyMessage and dispatched to the S* and Server*
 * handlers. Damage and healing pass through critical chance, the caster's outgoing buff modifiers,
 * this object's incoming modifiers and defence before HitPoints changes, and the deciding side
 * records recent attackers and healers to name a killer and up to two supporters. InitObject must
 * have run (m_Initialized) before UpdateObject proceeds, and each update starts by clearing state
 * flags on living objects.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using SimpleJSONExt;
using UnityEngine;
using DorsaLor.Mobs.Welrora;

/// <summary>
/// Derived classes hook in through the many empty virtual methods and through ApplyMessage, because
/// MessageWasReceived is sealed here.
/// </summary>
public class BaseObject : UnnyNetView, ILocalPosition
{
    /// <summary>
    /// Killed state is dead plus silenced plus stunned (bits 0, 2 and 9, value 517), so a dead
    /// object also fails CanUseAbility. The cant-move bit is not part of it, so CanMove on its own
    /// still returns true for a dead object.
    /// </summary>
    private const int ObjectDeadState = IsObjectDead | IsObjectSilenced | IsObjectStunned;
    /// <summary>
    /// Written by FullyKillObject; bit 10 on top of the dead state (1541 overall) makes IsDeadFully
    /// true while IsDead stays true.
    /// </summary>
    private const int ObjectFullDeadState = 1 << 10 | ObjectDeadState;
    /// <summary>
    /// Mask tested by CanUseAbility: either silence or stun blocks abilities.
    /// </summary>
    private const int CantUseAbilities = IsObjectSilenced | IsObjectStunned;
    //No dead state or cant use abilities state
    private const int ObjectInitialState = 0;

    /// <summary>
    /// Team returned by GetMobTag when serialized data has no "tag" key.
    /// </summary>
    private const MobTag DefaultTeam = MobTag.Team2;

    //state
    private const int IsObjectDead = 1 << 0;
    /// <summary>
    /// Each flag is one bit of m_ObjectState. Several of these values are also reused as buff-type
    /// masks for m_AutoRemoveBuffs and RemoveBuffs, where BuffBase.isBuffIncluded interprets them.
    /// </summary>
    private const int IsObjectCantMove = 1 << 1;
    private const int IsObjectSilenced = 1 << 2;
    private const int IsObjectCanReflectSpell = 1 << 3;
    private const int IsObjectInvisible = 1 << 4;
    private const int IsObjectAlwaysVisible = 1 << 5;
    /// <summary>
    /// Set by FastMoving, read by IsMovingFast and cleared with the other flags in RefreshObject.
    /// </summary>
    private const int IsFastMoving = 1 << 6;
    private const int IsObjectImmune = 1 << 7;
    private const int IsObjectBanned = 1 << 8;
    private const int IsObjectStunned = 1 << 9;
    /// <summary>
    /// Only ever set through ObjectFullDeadState.
    /// </summary>
    private const int IsObjectFullDeath = 1 << 10;

    /// <summary>
    /// Assigned in InitObject from GameManager.GetGameManager when still null, and set back to null
    /// at the end of OnDestroy.
    /// </summary>
    private GameManager _MyGameManager;

    public GameManager m_MyGameManager
    {
        get { return _MyGameManager; }
        set { _MyGameManager = value; }
    }


    /// <summary>
    /// Set by SKill to the resolved killer object; excluded from serialization.
    /// </summary>
    [NonSerialized]
    public BaseObject m_LastKiller;

    public ElementsSolver.HeroEffects m_AdditionalEffects;

    public int m_AggroVal;
    /// <summary>
    /// Multiplier applied to deltaTime when UpdateObject adds to each spell's m_LastUsedTime; at 0
    /// that step adds nothing.
    /// </summary>
    public float m_CastDebuff;
    /// <summary>
    /// When false, InitObject skips CreateInfoAboveTheObject; stored as "show_hp" by
    /// SaveToSceneLoader.
    /// </summary>
    public bool m_ShowHPBar = true;
    /// <summary>
    /// Passed to CreateInfoAboveTheObject as its name-and-level switch.
    /// </summary>
    public bool m_ShowName = true;
    /// <summary>
    /// When false, AddBuff refuses every buff except BuffSpirit; stored as "buffs" by
    /// SaveToSceneLoader.
    /// </summary>
    public bool m_CanApplyBuffs = true;

    /// <summary>
    /// Registers the object with the manager's tracking except during a planet visit. The
    /// m_InstanceId setter calls this after every id change.
    /// </summary>
    protected virtual void SaveObjectForTracking()
    {
        if (!m_MyGameManager.IsPlanetVisit())
        {
            _MyGameManager.AddObjectForTracking(this);
        }
    }

    private GameObject _RealGameObject;

    public GameObject m_RealGameObject
    {
        get { return _RealGameObject; }
        // Keeps m_TrsRealGameObject in step with the assigned object so callers can use the cached
        // Transform; assigning null clears it too.
        set
        {
            _RealGameObject = value;
            if (_RealGameObject != null)
            {
                m_TrsRealGameObject = _RealGameObject.transform;
            }
            else
            {
                m_TrsRealGameObject = null;
            }
        }
    }

    public Transform m_TrsRealGameObject;

    /// <summary>
    /// Invoked by the m_BuildingState setter on every assignment.
    /// </summary>
    public Action OnStateChange;    
    /// <summary>
    /// Invoked at the end of each MoveToPosition that actually moves the object.
    /// </summary>
    public Action OnMakeMove;

    public enum BuildingState
    {
        Normal,
        Construction,
        Selected
    }

    private BuildingState _BuildingState;

    public BuildingState m_BuildingState
    {
        get { return _BuildingState; }
        set
        {            
            // The guard only skips the write; OnStateChange below still fires when the value is
            // unchanged, so reselecting with the same state notifies listeners again.
            if (_BuildingState != value)
            {
                _BuildingState = value;
            }
            if (OnStateChange != null) OnStateChange();
        }
    }

    public virtual void SetBuildingState(BuildingState state)
    {
    }

    //Save for update
    public BuildingPosition m_BuildPosition;
    /// <summary>
    /// Last position committed as occupying cells. m_BuildPosition is where the building stands
    /// while being dragged, and FreeOldCellsAndMarkNew compares the two.
    /// </summary>
    [NonSerialized]
    public BuildingPosition m_TakenPosition;
    /// <summary>
    /// Commits the current placement as the good one that ReturnToLastGoodPosition can restore.
    /// </summary>
    public virtual void SaveThisPositionAsGood()
    {
        m_TakenPosition = m_BuildPosition;
    }

    /// <summary>
    /// Makes this the BuildingManager's selected building and sets the state, which fires
    /// OnStateChange. The current position is committed only on the player's own planet, and the
    /// subclass animation runs last.
    /// </summary>
    public virtual void SelectThisBuilding(BuildingState state)
    {
        m_MyGameManager.m_BuildingManager.m_SelectedBuilding = this;
        m_BuildingState = state;
        if (m_MyGameManager.IsOnMyPlanet())
        {
            SaveThisPositionAsGood();
        }
        AnimateSelection();
    }

    protected virtual void AnimateSelection()
    {
    }

    /// <summary>
    /// Moves cell occupancy from the committed position to the current one, freeing before marking.
    /// Returns false and touches nothing when the building has not left its committed position.
    /// </summary>
    public virtual bool FreeOldCellsAndMarkNew()
    {
        if (!m_TakenPosition.IsTheSamePosition(m_BuildPosition))
        {
            FreeCells(m_TakenPosition);
            MarkCells(m_BuildPosition);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Base objects accept any position; these return true unconditionally.
    /// </summary>
    public virtual bool IsPossitionAppropriate()
    {
        return true;
    }

    public virtual bool IsPossitionAppropriate(BuildingPosition pos)
    {
        return true;
    }

    public virtual void FreeCells(BuildingPosition pos)
    {
    }

    public virtual void MarkCells(BuildingPosition pos)
    {
    }

    /// <summary>
    /// Walks the buff list backwards so removals do not shift entries still to be visited. The
    /// index guard skips positions past the end if one removal shrank the list by more than one
    /// entry. Passive buffs stay, and only buffs that CanBeDispelledFromEnemy are stopped and
    /// removed. Returns how many were removed.
    /// </summary>
    public int RemoveAllPositiveBuffs()
    {
        int count = 0;
        for (int i = m_MobBuffs.Count - 1; i >= 0; i--)
        {
            if (i >= m_MobBuffs.Count)
                continue;

            if (!m_MobBuffs[i].m_Passive && m_MobBuffs[i].CanBeDispelledFromEnemy())
            {
                m_MobBuffs[i].StopAndRemoveBuff();
                count++;
            }
        }
        return count;
    }

    /// <summary>
    /// Same walk as RemoveAllPositiveBuffs, but selects non-passive buffs that
    /// CanBeDispelledFromFriend.
    /// </summary>
    public int RemoveAllNegativeDeBuffs()
    {
        int count = 0;
        for (int i = m_MobBuffs.Count - 1; i >= 0; i--)
        {
            if (i >= m_MobBuffs.Count)
                continue;

            if (!m_MobBuffs[i].m_Passive && m_MobBuffs[i].CanBeDispelledFromFriend())
            {
                m_MobBuffs[i].StopAndRemoveBuff();
                count++;
            }
        }
        return count;
    }

    /// <summary>
    /// Restores the committed build position and places the transform at the caller-supplied pos;
    /// cell occupancy is not changed here.
    /// </summary>
    public virtual void ReturnToLastGoodPosition(Vector3 pos)
    {
        m_BuildPosition = m_TakenPosition;
        m_Transform.position = pos;
        ApplyOrientation();
    }

    /// <summary>
    /// Stores the position, moves there and points the up axis against the physics gravity at that
    /// point, so the object stands upright on the planet surface.
    /// </summary>
    public virtual void SetBuildPosition(BuildingPosition pos)
    {
        m_BuildPosition = pos;
        Vector3 position = pos.m_Position;
        SetLocalPosition(position);
        m_Transform.up = -m_MyGameManager.m_PhysicsManager.GetGravityForPosition(position);
    }

    /// <summary>
    /// Snaps the requested point to the closest hex of the BuildingManager grid. Except on initial
    /// placement, staying on the same hex returns false with nothing changed. Otherwise ApplyHex is
    /// told the hex is acceptable when either the new position equals the committed one and the
    /// manager's last good position lies more than one unit from the origin, or
    /// IsPossitionAppropriate accepts it. A move sound plays when the hex changed.
    /// </summary>
    public virtual bool MoveToPosition(Vector3 position, bool initialPlacing = false)
    {
        var hex = m_MyGameManager.m_BuildingManager.GetClosestPoint(position) as HexGridSphere.PointInfo;
        if (!initialPlacing && hex.m_MyKey == m_BuildPosition.m_Key)
            return false;

        BuildingPosition newPos = new BuildingPosition(hex.m_MyKey,
            m_MyGameManager.m_BuildingManager.GetPosition,
            m_MyGameManager.m_BuildingManager.GetRotation);

        m_MyGameManager.m_BuildingManager.ApplyHex(hex as HexGridSphereWithSkirts.PointInfoSkirt, (newPos.IsTheSamePosition(m_TakenPosition) && m_MyGameManager.m_BuildingManager.m_LastGoodBuildingPosition.sqrMagnitude > 1) || IsPossitionAppropriate(newPos));

        if (!m_BuildPosition.IsTheSamePosition(newPos))
        {
            PlanetAmbientSounds.PlayBuildingMove();
        }

        // m_BuildPosition records the hex while the transform gets the raw requested point, not
        // the hex centre.
        m_BuildPosition = newPos;
        SetLocalPosition(position);
        ApplyOrientation();

        // Cells are marked only on initial placement; later drags leave occupancy to
        // FreeOldCellsAndMarkNew.
        if (initialPlacing)
        {
            MarkCells(m_BuildPosition);
        }

        if (OnMakeMove != null)
            OnMakeMove();

        return true;
    }

    public void ResetSpells()
    {
        for (int i = 0; i < m_AvailableSpells.Count; i++)
        {
            m_AvailableSpells[i].ResetSpell();
        }
    }

    protected virtual void BuildingWasMoved()
    {
    }

    /// <summary>
    /// Callback for a building move request. On success it only notifies BuildingWasMoved.
    /// Otherwise a BuildingPosition is built from request.m_Responce; the cells at the current
    /// position are freed, the building is moved to that position and its cells there are marked.
    /// </summary>
    protected void BuildingMoveResponse(BaseRequest request)
    {
        if (request.m_Status == RequestStatus.Success)
        {
            BuildingWasMoved();
            return;
        }
        BuildingPosition position = new BuildingPosition(request.m_Responce,
            m_MyGameManager.m_BuildingManager.GetPosition,
            m_MyGameManager.m_BuildingManager.GetRotation);
        FreeCells(m_BuildPosition);
        SetBuildPosition(position);
        MarkCells(position);
    }

    /// <summary>
    /// Bitmask of the Is* flags above. SetObjectState, KillObject, FullyKillObject, RessurectObject
    /// and Deserialize overwrite it entirely, the status methods OR single bits in, and
    /// RefreshObject resets it on living objects.
    /// </summary>
    private int m_ObjectState;
    /// <summary>
    /// Buff-type mask checked by AddBuff: a buff whose type is included is refused. RefreshObject
    /// clears it each update, so the Set*DebuffsRemove methods must be called again every update to
    /// stay in effect.
    /// </summary>
    protected int m_AutoRemoveBuffs;

    /// <summary>
    /// True only when m_ObjectState is exactly 0, so any flag at all, including invisibility or
    /// fast moving, makes it false.
    /// </summary>
    protected bool CanPlayHit()
    {
        return m_ObjectState == ObjectInitialState;
    }

    public delegate void EventKill(BaseObject mob);

    /// <summary>
    /// Raised from KillObject with the killed object, after hit points and the dead state are set
    /// but before buffs and spells are stopped.
    /// </summary>
    public event EventKill m_MobWasKilled;

    public virtual float GetCurrentVelocity()
    {
        return 0;
    }

    public virtual Vector3 GetLastVelocity()
    {
        return Vector3.zero;
    }

    /// <summary>
    /// The Set*DebuffsRemove methods OR a state constant into m_AutoRemoveBuffs as a buff-type
    /// value. Each pairs with the Remove*Effects method passing the same constant: slowdown with
    /// RemoveSlowdownEffects, stun with RemoveStunEffects, immobilize with RemoveImmobilizeEffects.
    /// </summary>
    public void SetSlowdownDebuffRemove()
    {
        m_AutoRemoveBuffs |= IsObjectCanReflectSpell;
    }

    public void SetStunDebuffsRemove()
    {
        m_AutoRemoveBuffs |= IsObjectInvisible;
    }

    public void SetSilenceDebuffsRemove()
    {
        m_AutoRemoveBuffs |= IsObjectBanned;
    }

    public void SetImmobilizeDebuffsRemove()
    {
        m_AutoRemoveBuffs |= IsObjectSilenced;
    }

    /// <summary>
    /// Passes the other object first and this second to GameManager.IsMyFriend.
    /// </summary>
    public bool IsFriend(BaseObject person)
    {
        return m_MyGameManager.IsMyFriend(person, this);
    }

    public virtual Vector3 GetCurrentVelocityVector()
    {
        return Vector3.zero;
    }

    //Additional
    public void SetObjectState(int state)
    {
        // Overwrites the whole mask; no existing flag is kept.
        m_ObjectState = state;
    }

    #region Available Spells

    //Attacking
    protected List<ElementBase> m_AvailableSpells = new List<ElementBase>();

    public List<ElementBase> GetAvailableSpells()
    {
        return m_AvailableSpells;
    }

    /// <summary>
    /// slot is one-based while m_SpellSlot is zero-based, so slot 1 finds the spell whose
    /// m_SpellSlot is 0. Entries that are not ActiveSpell are skipped; null when nothing matches.
    /// </summary>
    public ActiveSpell GetSpellInSlot(int slot)
    {
        for (int i = 0; i < m_AvailableSpells.Count; i++)
        {
            ActiveSpell item = m_AvailableSpells[i] as ActiveSpell;
            if (item != null && item.m_SpellSlot == slot - 1)
            {
                return item;
            }
        }
        return null;
    }

    /// <summary>
    /// Zero charges when the slot holds no active spell.
    /// </summary>
    public int GetSpellChargesInSlot(int slot)
    {
        ActiveSpell spell = GetSpellInSlot(slot);
        if (spell != null)
        {
            return spell.SpellChargesCount;
        }
        return 0;
    }

    //List For Networking
    protected List<ElementBase> m_SpellsAndBuffsById = new List<ElementBase>();

    /// <summary>
    /// Appends the spell or buff and returns its list index as the id used in network messages. The
    /// index is cast to byte, so ids are distinct only while the list holds at most 256 entries;
    /// ClearAvailableSpells empties it so ids restart at 0.
    /// </summary>
    public byte RequestSpellId(ElementBase spell)
    {
        m_SpellsAndBuffsById.Add(spell);
        return (byte)(m_SpellsAndBuffsById.Count - 1);
    }

    //Immunes
    private int m_ImmunesCount = 0;

    /// <summary>
    /// Reference-counted: only the first call moves the real object and this object to the immune
    /// collision layer, later calls only count. The IsObjectImmune flag itself is set by
    /// ImmuneObject, not here.
    /// </summary>
    public void AddImmune()
    {
        if (m_ImmunesCount == 0)
        {
            var oneTeamMode = m_MyGameManager.IsOneTeamLayerMode();
            if (m_RealGameObject != null)
            {
                CollidersLayerHelper.SetImmuneLayerForObject(m_RealGameObject, mobTag, oneTeamMode);
            }
            CollidersLayerHelper.SetImmuneLayerForObject(gameObject, mobTag, oneTeamMode);
        }
        m_ImmunesCount++;
    }

    /// <summary>
    /// Each call pairs with an earlier AddImmune. When the count returns to zero the IsObjectImmune
    /// flag is cleared and the normal layer is restored.
    /// </summary>
    public void RemoveImmune()
    {
        m_ImmunesCount--;
        if (m_ImmunesCount == 0)
        {
            RemoveFlag(IsObjectImmune);
            ApplyNormalLayer();
        }
    }

    private void RemoveFlag(int flag)
    {
        // The inverted mask is cast to 16 bits before the AND, which also clears any bit above bit
        // 15; every flag defined here lies below that.
        m_ObjectState &= (ushort)~flag;
    }

    /// <summary>
    /// Tears down combat state: damage and damage-dealt subscribers and spell-used listeners are
    /// dropped, each spell's visuals cleared, and both spell lists emptied so network ids restart
    /// at 0. Buffs are removed through the buff itself, and the while loop ends only because
    /// RemoveBuff takes the entry out of m_MobBuffs.
    /// </summary>
    public void ClearAvailableSpells()
    {
        m_DamageCallback = null;
        m_DamageDealCallback = null;

        RemoveAllSpellUsedListeners();

        for (int i = 0; i < m_AvailableSpells.Count; i++)
        {
            m_AvailableSpells[i].ClearSpellVisualInfo();
        }
        m_AvailableSpells.Clear();
        m_SpellsAndBuffsById.Clear();
        while (m_MobBuffs.Count > 0)
        {
            m_MobBuffs[0].RemoveBuff(m_MobBuffs);
        }
    }

    /// <summary>
    /// Ids come from RequestSpellId; an id at or past the end of the list returns null instead of
    /// throwing.
    /// </summary>
    public ElementBase GetSpellById(byte spellId)
    {
        if (m_SpellsAndBuffsById.Count > spellId)
        {
            return m_SpellsAndBuffsById[spellId];
        }
        return null;
    }

    /// <summary>
    /// First spell of the given type in list order, or null.
    /// </summary>
    public ElementBase GetSpellByType(SpellType type)
    {
        for (int i = 0; i < m_AvailableSpells.Count; i++)
        {
            if (m_AvailableSpells[i].m_SpellType == type)
            {
                return m_AvailableSpells[i];
            }
        }
        return null;
    }

    #endregion

    protected virtual void ApplyMobTag()
    {
        // Only fills in an unset tag, and never in a dungeon: on the player's own planet the
        // object joins Team1, anywhere else Team2. Assigning mobTag also reapplies the layer and
        // calls MobTagWasChanged.
        if (mobTag == MobTag.None && !m_MyGameManager.IsDungeon())
        {
            //If in MyPlanet
            if (m_MyGameManager.IsOnMyPlanet())
            {
                mobTag = MobTag.Team1;
            }
            else
            {
                mobTag = MobTag.Team2;
            }
        }
    }

    //Called from GUI to set color
    public virtual Color GetLifeBarColor(BaseObject obj)
    {
        // Colour depends on the relation between obj and this, not on the actual tag: the same
        // object gets the None colour, a friend the Team1 colour and anyone else the Team2 colour.
        if (obj == this)
        {
            return FENNOVO.GUIColors.GetColor(MobTag.None);
        }
        else if (FENNOVO.GUIManager.m_MyGameManager.IsMyFriend(this, obj))
        {
            return FENNOVO.GUIColors.GetColor(MobTag.Team1);
        }
        else
        {
            return FENNOVO.GUIColors.GetColor(MobTag.Team2);
        }
    }

    /// <summary>
    /// Asks the GUI to create the bars, then hides them at once if the object is already dead, for
    /// instance when it was created from data carrying the dead flag.
    /// </summary>
    protected void CreateAllBars(bool namenLevel, bool showBar)
    {
        GUIEventManager.OnObjInfoCreate(this, namenLevel, showBar);
        if (IsDead())
        {
            HideInfo();
        }
    }

    public virtual void CreateInfoAboveTheObject(bool namenLevel, bool showBar)
    {
        CreateAllBars(namenLevel, showBar);
    }

    public virtual void DeactivateObject()
    {
    }

    public virtual void ActivateObject(BaseObject person, bool fromServer)
    {
        // The base version only re-enables the component; the arguments are for overrides.
        enabled = true;
    }

    protected virtual void GameManagerWasAppliedManually()
    {
    }

    /// <summary>
    /// Set once by InitObject; prevents a second initialization and gates UpdateObject through
    /// CanUpdateObject.
    /// </summary>
    [NonSerialized]
    public bool m_Initialized;

    /// <summary>
    /// True while DelayedInit is registered with GameHelper; OnDestroy uses it to unregister the
    /// callback.
    /// </summary>
    private bool m_WaitingForDelayedInit = false;

    /// <summary>
    /// Runs when the game becomes ready. The flag check stops a run after OnDestroy has already
    /// cleared it, and the gameObject check relies on Unity comparing destroyed objects equal to
    /// null.
    /// </summary>
    private void DelayedInit()
    {
        if (m_WaitingForDelayedInit && gameObject != null)
        {
            m_WaitingForDelayedInit = false;
            InitObject();
        }
    }

    #region Collider

    /// <summary>
    /// Collider taken from m_RealGameObject in InitObject; stays null when that object has none.
    /// </summary>
    protected Collider m_Collider;

    public void ChangeColliderState(bool active)
    {
        if (m_Collider != null)
        {
            m_Collider.enabled = active;
        }
    }

    /// <summary>
    /// Margin added above the collider height by GetBarHeight.
    /// </summary>
    private static float m_Epsilon = 1f;

    /// <summary>
    /// Returns true only on the call that performs initialization. If the game is not ready the
    /// component is disabled and DelayedInit is registered, so this call returns false and
    /// initialization happens later. The first real run measures the real object's collider,
    /// resolves the GameManager, assigns a team, creates GUI info where the mode allows, orients
    /// the object and, on the deciding side, requests an instance id when it has none.
    /// </summary>
    public virtual bool InitObject() //To call from child:Awake. If overrided then call the parent method after
    {//true for controls   
        if (!GameHelper.m_Instance.IsGameReady())
        {
            m_WaitingForDelayedInit = true;
            GameHelper.m_Instance.AddCallbackWhenGameIsReady(DelayedInit);
            enabled = false;
            return false;
        }
        if (!m_Initialized)
        {
            if (m_RealGameObject != null)
            {
                m_Collider = m_RealGameObject.GetComponent<Collider>();
                if (m_Collider != null)
                {
                    // A disabled collider is re-enabled here; buildings under construction switch
                    // it off again further down.
                    if (!m_Collider.enabled) m_Collider.enabled = true;

                    // Sizes are scaled by this object's transform scale, not the real object's. A
                    // sphere of radius 0.5 with scale (2,3,2) gives height 1.5 and radius 1.0.
                    if (m_Collider is SphereCollider)
                    {
                        SphereCollider co = m_Collider as SphereCollider;
                        m_ColliderHeight = co.radius * m_Transform.localScale.y;
                        m_ColliderRadius = co.radius * m_Transform.localScale.x;
                    }
                    else if (m_Collider is BoxCollider)
                    {
                        BoxCollider co = m_Collider as BoxCollider;
                        m_ColliderHeight = co.size.y * m_Transform.localScale.y;
                        // Radius is half the horizontal diagonal: size (2,4,2) gives sqrt(8) / 2,
                        // about 1.41, before multiplying by scale.x.
                        var tempVectorForRadius = co.size;
                        tempVectorForRadius.y = 0;
                        m_ColliderRadius = tempVectorForRadius.magnitude / 2 * m_Transform.localScale.x;
                    }
                    else if (m_Collider is CapsuleCollider)
                    {
                        CapsuleCollider co = m_Collider as CapsuleCollider;
                        m_ColliderHeight = co.height * m_Transform.localScale.y;
                        m_ColliderRadius = co.radius * m_Transform.localScale.x;
                    }
                    else if (m_Collider is MeshCollider)
                    {
                        MeshCollider co = m_Collider as MeshCollider;
                        // Uses the collider's bounds size, with the same horizontal-diagonal
                        // radius as the box case.
                        m_ColliderHeight = co.bounds.size.y * m_Transform.localScale.y;
                        var tempVectorForRadius = co.bounds.size;
                        tempVectorForRadius.y = 0;
                        m_ColliderRadius = tempVectorForRadius.magnitude / 2 * m_Transform.localScale.x;
                    }

                    if (m_BuildingState == BuildingState.Construction)
                    {
                        ChangeColliderState(false);
                    }
				}
            }
            enabled = true;
            m_Initialized = true;
            // Objects placed without a manager pick up the global one, and subclasses react in
            // GameManagerWasAppliedManually.
            if (m_MyGameManager == null)
            {
                m_MyGameManager = GameManager.GetGameManager();
                GameManagerWasAppliedManually();
            }
            ApplyMobTag();
            // No bars or GUI registration in peaceful mode or attack replays, and during a planet
            // attack only once a local player exists.
            if (!m_MyGameManager.IsPeacefulMode() && !m_MyGameManager.IsPlanetAttackReplay())
            {
                if (!m_MyGameManager.IsPlanetAttack() || m_MyGameManager.m_MyPlayer != null)
                {
                    if (m_ShowHPBar)
                        CreateInfoAboveTheObject(m_ShowName, m_ShowHPBar);
                    GUIEventManager.OnObjCreate(this);
                }
            }
            ApplyOrientation();
            // Only the deciding side assigns ids; the m_InstanceId setter then registers the
            // object for tracking.
            if (m_InstanceId == 0 && _MyGameManager.IsResponsibleForDecisions())
            {
                RequestNewInstanceId();
            }
            return true;
        }
        return false;
    }
    #endregion

    protected virtual void RequestNewInstanceId()
    {
        // The m_InstanceId setter unregisters any old id and registers the new one.
        m_InstanceId = _MyGameManager.RequestInstanceId();
    }

    /// <summary>
    /// Cached in Awake, so it is available before InitObject runs.
    /// </summary>
    [NonSerialized]
    public Transform m_Transform;

    /// <summary>
    /// Allocates seven-slot base and buff characteristic arrays indexed by CharacteristicType;
    /// overrides that use characteristics must call this first.
    /// </summary>
    protected virtual void Awake()
    {
        m_Transform = transform;

        m_Characteristics.m_Characteristics = new float[7];
        m_Characteristics.m_BuffCharacteristics = new float[7];
    }

    /// <summary>
    /// Realtime at the last KillObject.
    /// </summary>
    public float m_DeathTime;

    /// <summary>
    /// Seconds left until the arena's full-death time has passed: death at 100 with m_FullDeathTime
    /// 30 and the clock at 110 leaves 20; the result turns negative afterwards.
    /// </summary>
    public float GetTimeToRessurectionLeft()
    {
        return m_DeathTime + m_MyGameManager.m_ArenaManager.m_FullDeathTime - UnnyNet.m_LastRealtime;
    }

    protected virtual void ChangeLayerAndCollider()
    {
        // Moves the real object's hierarchy to the dead layer; requires m_RealGameObject to be
        // set.
        CollidersLayerHelper.SetDeadLayer(m_RealGameObject.transform, false);
    }

    /// <summary>
    /// Returns the buff count before removal, not the number removed. Buffs that CanBeRemoved
    /// rejects always stay; with removeFun false, buffs reporting IsFunny stay as well.
    /// </summary>
    public int RemoveAllBuffs(bool removeFun = true) //true - clear all, false - not funny
    {
        int count = m_MobBuffs.Count;
        if (removeFun)
        {
            for (int i = m_MobBuffs.Count - 1; i >= 0; i--)
            {
                if (i >= m_MobBuffs.Count)
                    continue;

                if (m_MobBuffs[i].CanBeRemoved())
                {
                    m_MobBuffs[i].StopAndRemoveBuff();
                }
            }
        }
        else
        {
            for (int i = m_MobBuffs.Count - 1; i >= 0; i--)
            {
                if (i >= m_MobBuffs.Count)
                    continue;

                if (m_MobBuffs[i].CanBeRemoved() && !m_MobBuffs[i].IsFunny())
                {
                    m_MobBuffs[i].StopAndRemoveBuff();
                }
            }
        }
        return count;
    }

    /// <summary>
    /// Deactivates the GameObject and overwrites state with ObjectFullDeadState, so IsDeadFully and
    /// IsDead both return true.
    /// </summary>
    protected virtual void FullyKillObject()
    {
        gameObject.SetActive(false);
        m_ObjectState = ObjectFullDeadState;//dead with spells
    }

    /// <summary>
    /// Hit points and the dead state are set first so kill listeners already see a dead object. The
    /// deciding side then drops it from every target list, and only after that are buffs, spells,
    /// collision layer and GUI bars cleared.
    /// </summary>
    public virtual void KillObject(ushort killTime, bool dropItems)
    {
        m_HitPoints = 0;
        m_ObjectState = ObjectDeadState;

        if (m_MobWasKilled != null)
        {
            m_MobWasKilled(this);
        }

        m_DeathTime = UnnyNet.m_LastRealtime;

        if (m_MyGameManager.IsResponsibleForDecisions())
        {
            m_MyGameManager.RemoveObjectFromAllTargets(this);
        }

        RemoveAllBuffs();

        StopSpells();

        ChangeLayerAndCollider();

        HideInfo();

        GUIEventManager.OnObjKilled(this, dropItems);
    }

    /// <summary>
    /// Coroutine that waits five seconds of scaled game time, then resurrects at full health.
    /// </summary>
    protected IEnumerator RessurectObjectOnMyPlanet()
    {
        yield return new WaitForSeconds(5);
        RessurectObject(100);//hack
    }

    public void StopSpells()
    {
        // Stops spells from last to first.
        for (int i = m_AvailableSpells.Count - 1; i >= 0; i--)
        {
            m_AvailableSpells[i].StopSpell();
        }
    }

    /// <summary>
    /// Clears every state flag and sets hit points: 100 means exactly MaxHitPoints, otherwise a
    /// rounded share, so 35 with a maximum of 200 gives 70. Buffs are then removed, bars shown
    /// again, the GUI told and the normal layer restored. animate and synch are for overrides.
    /// </summary>
    public virtual void RessurectObject(byte percentage, bool animate = true, bool synch = true)
    {
        m_ObjectState = ObjectInitialState;
        if (percentage == 100)
        {
            HitPoints = MaxHitPoints;
        }
        else
        {
            HitPoints = ElementBase.RoundFloat(MaxHitPoints * percentage * 0.01f);
        }
        RemoveAllBuffs();
        HideInfo(false);
        GUIEventManager.OnObjRessurect(this);
        ApplyNormalLayer();
    }

    public virtual void ImmobilizeObject()
    {
        // Sets only the cant-move bit; the next RefreshObject clears it on a living object.
        m_ObjectState |= IsObjectCantMove;
    }

    public void ImmuneObject()
    {
        m_ObjectState |= IsObjectImmune;
    }

    public virtual void MakeInvisible()
    {
        m_ObjectState |= IsObjectInvisible;
    }

    public virtual void MakeAlwaysVisible()
    {
        m_ObjectState |= IsObjectAlwaysVisible;
    }

    public void AllowToMoveAsSpirit()
    {
        // XOR with the masked bit clears IsObjectCantMove when set and leaves the state unchanged
        // otherwise: state 6 (cant move plus silenced) becomes 4.
        int fastSpeed = m_ObjectState & IsObjectCantMove;
        m_ObjectState ^= fastSpeed;
    }

    [NonSerialized]
    private float m_SilenceDuration = 0;
    [NonSerialized]
    private float m_SilenceDurationMax = 0;

    public virtual void SilenceObject(BuffBase buff)
    {
        // Keeps the longest remaining silence: a shorter buff still sets the flag but does not
        // replace the stored duration and full duration.
        if (buff.GetDuration() > m_SilenceDuration)
        {
            m_SilenceDuration = buff.GetDuration();
            m_SilenceDurationMax = buff.GetFullDuration();
        }
        SilenceObject();
    }

    public float GetSilenceDuration()
    {
        return m_SilenceDuration;
    }

    public float GetSilenceDurationProportion()
    {
        // Remaining share of the stored silence, e.g. 2 of 8 seconds gives 0.25.
        return m_SilenceDuration / m_SilenceDurationMax;
    }

    public void SilenceObject()
    {
        m_ObjectState |= IsObjectSilenced;
    }

    public virtual void BanObject()
    {
        m_ObjectState |= IsObjectBanned;
    }

    public virtual void StunObject()
    {
        // Stunning also immobilizes, so CanMove and CanUseAbility both fail afterwards.
        ImmobilizeObject();
        m_ObjectState |= IsObjectStunned;
    }

    protected float m_MovingFastSpeed;
    private float m_LastMovingFastTime = 0;

    public void FastMoving(float speed)
    {
        // Marks fast movement, stores twice the given speed and stamps the time read by
        // WasMovingFastRecently.
        m_ObjectState |= IsFastMoving;
        m_MovingFastSpeed = speed * 2;
        m_LastMovingFastTime = UnnyNet.m_LastRealtime;
    }

    public bool WasMovingFastRecently()
    {
        // True within half a second of the last FastMoving call, even after RefreshObject has
        // cleared IsFastMoving.
        return UnnyNet.m_LastRealtime - m_LastMovingFastTime < 0.5f;
    }

    public bool IsMovingFast()
    {
        return (m_ObjectState & IsFastMoving) != 0;
    }

    public virtual void AddReflectionAbility()
    {
        m_ObjectState |= IsObjectCanReflectSpell;
    }

    public virtual void RefreshObject()
    {
        // Runs at the start of every UpdateObject: a living object loses every flag while a dead
        // one keeps its whole mask. The auto-remove mask and stored silence durations are cleared
        // in both cases.
        if ((m_ObjectState & IsObjectDead) == 0)
        {
            m_ObjectState = ObjectInitialState;
        }
        m_AutoRemoveBuffs = 0;
        m_SilenceDuration = 0;
        m_SilenceDurationMax = 0;
    }

    public virtual bool CanBeMoved()
    {
        // Movable only while the GameManager is in planet-building mode.
        return m_MyGameManager.IsPlanetBuilding();
    }

    public virtual bool CanMove()
    {
        // ObjectInitialState is 0, so this is true when the cant-move bit is clear.
        return (m_ObjectState & IsObjectCantMove) == ObjectInitialState;
    }

    public virtual bool IsBanned()
    {
        return (m_ObjectState & IsObjectBanned) != 0;
    }

    public bool IsVisible()
    {
        // Visible unless invisible, and always-visible wins over invisible.
        return (m_ObjectState & IsObjectInvisible) == 0 || (m_ObjectState & IsObjectAlwaysVisible) != 0;
    }

    public virtual bool IsAlwaysVisible()
    {
        return (m_ObjectState & IsObjectAlwaysVisible) != 0;
    }

    public bool CanUseAbility(int ignoreStates)
    {
        // ignoreStates lists flags to disregard: for a stunned object, passing the stun bit lets
        // it cast while silence would still block. With 0 the mask is tested as is.
        if (ignoreStates == 0)
            return (m_ObjectState & CantUseAbilities) == 0;
        int state = m_ObjectState & (~ignoreStates);
        return (state & CantUseAbilities) == 0;
    }

    public bool CanTeleport()
    {
        // Any single buff can veto teleporting; an object with no buffs can always teleport.
        for (int i = 0; i < m_MobBuffs.Count; i++)
        {
            if (!m_MobBuffs[i].CanTeleportWithThisBuff())
            {
                return false;
            }
        }
        return true;
    }

    public virtual bool IsDead()
    {
        return (m_ObjectState & IsObjectDead) != 0;
    }

    public bool IsDeadFully()
    {
        return (m_ObjectState & IsObjectFullDeath) != 0;
    }

    public bool CanReflectSpell()
    {
        return (m_ObjectState & IsObjectCanReflectSpell) != 0;
    }

    public virtual bool IsImmune()
    {
        return (m_ObjectState & IsObjectImmune) != 0;
    }

    /// <summary>
    /// Placeholder values until ChangeHitPoints, MaxHitPoints or deserialization set real ones.
    /// </summary>
    private int m_MaxHitPoints = 99999;
    private int m_HitPoints = 99999;

    public void ChangeHitPoints(int newValue)
    {
        // Sets current and maximum together without raising the GUI hit point event.
        m_HitPoints = m_MaxHitPoints = newValue;
    }

    public int MaxHitPoints
    {
        get { return m_MaxHitPoints; }
        set
        {
            // Setting 0 zeroes both values; no GUI event is raised in either branch.
            if (value == 0)
            {
                m_HitPoints = m_MaxHitPoints = 0;
            }
            else
            {
                // Keeps the current health fraction: 50 of 100 with a new maximum of 200 becomes
                // 100 of 200, truncated toward zero.
                float proportion = m_HitPoints / (float)m_MaxHitPoints;
                m_MaxHitPoints = value;
                m_HitPoints = (int)(m_MaxHitPoints * proportion);
            }
        }
    }

    public int HitPoints
    {
        get { return m_HitPoints; }
        set
        {
            // Every assignment notifies the GUI, including the clamps applied in AddHitPoints.
            m_HitPoints = value;
            GUIEventManager.OnObjHPChange(this);
        }
    }

    public float GetHPProgress()
    {
        // Fraction of maximum health, e.g. 30 of 120 gives 0.25.
        return m_HitPoints / (float)m_MaxHitPoints;
    }

    /// <summary>
    /// Tags travel as ints under "tag" and are cast back in GetMobTag, so member order is part of
    /// the data format.
    /// </summary>
    public enum MobTag
    {
        None,
        Team1,
        Team2,
        Team3,
        Team4,
        Team5,
        Team6,
        Team7,
        Team8,
        Team9,
        Team10,
        Team11,
        Team12,
        Team13,
        Team14,
        Team15,
        Team16,
        Team17,
        Team18,
        Team19,
        Team20,
        /// <summary>
        /// Follows Team20, so its value is 21 and every team tag lies below it.
        /// </summary>
        Count,
        Neutral,
        Monster,
        AmPlayer,
        // One past the last tag: the length of arrays indexed by tag.
        MaxValue
    }

    private MobTag m_eMobTag;

    public MobTag mobTag
    {
        get { return m_eMobTag; }
        set
        {
            // Only a real change reapplies the collision layer and calls MobTagWasChanged.
            if (m_eMobTag != value)
            {
                m_eMobTag = value;
                ApplyNormalLayer();
                MobTagWasChanged();
            }
        }
    }

    public virtual void ApplyFallingLayer()
    {
    }

    public virtual void ApplyNormalLayer()
    {
        // Layer comes from the tag and the one-team layer mode and is applied to both the real
        // object and this transform.
        var layer = CollidersLayerHelper.GetLayerForMobFromTag(mobTag, false, m_MyGameManager.IsOneTeamLayerMode());
        if (m_RealGameObject!=null)
        {
            CollidersLayerHelper.SetLayer(m_RealGameObject.transform, layer);
        }
        CollidersLayerHelper.SetLayer(m_Transform, layer);
    }

    /// <summary>
    /// Writes each non-passive buff as parent instance id "p", spell id "id" and, when its
    /// remaining time is under 9999 seconds, "d" in tenths of a second: 3.27 s is stored as 32. j
    /// counts only written entries so the array has no gaps.
    /// </summary>
    private JSONArray SerializeAllBuffs()
    {
        JSONArray param = new JSONArray();
        int j = 0;
        for (int i = 0; i < m_MobBuffs.Count; i++)
        {
            BuffBase buff = m_MobBuffs[i];
            if (!buff.m_Passive)
            {
                param[j]["p"].AsInt = buff.m_Parent.m_InstanceId;
                param[j]["id"].AsInt = buff.GetSpellUniqueId();
                float t = buff.GetDuration();
                if (t < 9999)
                {
                    param[j]["d"].AsInt = (int)(t * 10);
                }
                j++;
            }
        }
        return param;
    }

    /// <summary>
    /// Brings the buff list in line with the received array. A snapshot of current buffs is taken;
    /// for each entry the buff template is resolved from the parent's spell list, matching snapshot
    /// entries are dropped, and AddBuff refreshes an existing buff or adds a new one. A stored "d"
    /// of 32 sets 3.2 s. Non-passive buffs left in the snapshot were not received and are removed.
    /// Entries whose parent or spell cannot be found are skipped.
    /// </summary>
    public void DeserializeAllBuffs(JSONArray param)
    {
        List<BuffBase> oldBuffs = null;
        if (m_MobBuffs != null && m_MobBuffs.Count > 0)
        {
            oldBuffs = new List<BuffBase>(m_MobBuffs);
        }
        for (int i = 0; i < param.Count; i++)
        {
            JSONClass json = param[i].AsObject;
            ushort parentId = (ushort)json["p"].AsInt;
            byte spellId = (byte)json["id"].AsInt;
            BaseObject parent = m_MyGameManager.GetObjectById(parentId);
            if (parent != null)
            {
                BuffBase buff = parent.GetSpellById(spellId) as BuffBase;
                if (buff != null)
                {
                    if (oldBuffs != null && oldBuffs.Count > 0)
                    {
                        for (int j = oldBuffs.Count - 1; j >= 0; j--)
                        {
                            BuffBase oldBuff = oldBuffs[j];
                            if (oldBuff.m_Parent == parent && oldBuff.GetSpellUniqueId() == spellId)
                            {
                                oldBuffs.RemoveAt(j);
                            }
                        }
                    }
                    buff = AddBuff(buff);
                    if (buff != null && json.ContainsKey("d"))
                    {
                        buff.ChangeDuration(json["d"].AsInt * 0.1f);
                    }
                }
            }
        }

        if (oldBuffs != null && oldBuffs.Count > 0)
        {
            for (int i = 0; i < oldBuffs.Count; i++)
            {
                if (!oldBuffs[i].m_Passive)
                {
                    RemoveBuff(oldBuffs[i]);
                }
            }
        }
    }

    public static int GetLevelFromJson(JSONClass json)
    {
        // Level under "l", or DefaultLevel (1) when absent.
        return json.ContainsKey("l") ? json["l"].AsInt : DefaultLevel;
    }

    public virtual void PutSpellInQueue(ElementBase spell, GameGestures.GestureTouch gesture = null)
    {
    }

    public const int DefaultLevel = 1;

    public static MobTag GetMobTag(JSONClass json)
    {
        // Tag under "tag", or Team2 when absent.
        return (MobTag)(json.ContainsKey("tag") ? json["tag"].AsInt : (int)DefaultTeam);
    }

    public int GetHitpoints(JSONClass json)
    {
        // Falls back to the object's current MaxHitPoints.
        return json.ContainsKey("hp") ? json["hp"].AsInt : MaxHitPoints;
    }

    public static int GetState(JSONClass json)
    {
        // State mask under "state", or 0 when absent.
        return json.ContainsKey("state") ? json["state"].AsInt : ObjectInitialState;
    }

    /// <summary>
    /// Applies a full snapshot in order: instance id and network view id, tag, hit points, raw
    /// state mask, then buffs. A dead or zero-health snapshot then runs KillObject, a living
    /// snapshot of a previously dead object runs RessurectObject at 100 percent without animation,
    /// and a fully dead object is deactivated.
    /// </summary>
    public virtual void Deserialize(JSONNode json)
    {
        m_InstanceId = (ushort)json["id"].AsInt;
        int netId = json["net_id"].AsInt;
        UnnyNet.AssignNetViewId(this, m_Owner, (ushort)netId);
        JSONClass tmpParam = json.AsObject;
        mobTag = GetMobTag(tmpParam);

        HitPoints = GetHitpoints(tmpParam);

        // Keeps the old mask so a dead-to-alive transition can be detected below.
        int prevState = m_ObjectState;
        m_ObjectState = GetState(tmpParam);
        // The buff array is read only when the key exists and holds a JSON array.
        if (tmpParam.ContainsKey("buffs") && json["buffs"] as JSONArray != null)
        {
            DeserializeAllBuffs(json["buffs"] as JSONArray);
        }
        if (m_HitPoints <= 0 || IsDead())
        {
            // Passes 0 as the kill time and drops no items.
            KillObject(ObjectInitialState, false);
        }
        else if ((prevState & IsObjectDead) != 0)
        {
            RessurectObject(100, false);
        }
        if (IsDeadFully())
        {
            gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Spells are matched by list index, so both sides must hold the same spells in the same order.
    /// An empty array is accepted silently; any other size mismatch is logged and nothing is
    /// applied.
    /// </summary>
    public void DeserializeSpells(JSONArray param)
    {
        if (param.Count != m_AvailableSpells.Count)
        {
            if (param.Count != 0)
            {
                Debug.LogError("Wrong amount of spells " + param.Count + " <> " + m_AvailableSpells.Count);
            }
        }
        else
        {
            for (int i = 0; i < param.Count; i++)
            {
                m_AvailableSpells[i].DeserializeSpell(param[i].AsObject);
            }
        }
    }

    /// <summary>
    /// Returns the real object to the prefab buffer, clears spells and buffs, then destroys this
    /// GameObject.
    /// </summary>
    public virtual void DestroyObject()
    {
        PrefabsBuffer.LetPrefabGo(m_RealGameObject, null, false);
        ClearAvailableSpells();
        Destroy(gameObject);
    }

    public void DestroyObjectInstantly()
    {
        // Unity destroys at the end of the frame, so tracking is removed now and the id zeroed
        // directly; OnDestroy then sees id 0 and skips a second removal.
        DestroyObject();
        m_MyGameManager.RemoveObjectFromTracking(this);
        _InstanceId = 0;
    }

    public void ShowEffects()
    {
        for (int i = 0; i < m_AvailableSpells.Count; i++)
        {
            if (m_AvailableSpells[i] is IHideEffects)
            {
                (m_AvailableSpells[i] as IHideEffects).ShowEffects();
            }
        }
    }

    public void HideEffects()
    {
        for (int i = 0; i < m_AvailableSpells.Count; i++)
        {
            if (m_AvailableSpells[i] is IHideEffects)
            {
                (m_AvailableSpells[i] as IHideEffects).HideEffects();
            }
        }
    }

    protected virtual void OnDisable()
    {
    }

    protected override void OnDestroy()
    {
        // Cleanup order: base cleanup and GUI notification, then a pending DelayedInit is
        // unregistered. Only with a manager attached does the force field forget the real object,
        // tracking get removed for objects still holding an id, and the object leave every target
        // list; the manager reference is cleared last.
        base.OnDestroy();
        GUIEventManager.OnObjectDestroy(this);

        if (m_WaitingForDelayedInit)
        {
            m_WaitingForDelayedInit = false;
            GameHelper.m_Instance.RemoveCallbackWhenGameIsReady(DelayedInit);
        }

        if (m_MyGameManager == null)
        {
            return;
        }

        if (m_RealGameObject != null)
        {
            m_MyGameManager.m_PhysicsManager.m_ForceField.ObjectWasDestroyed(m_RealGameObject.transform);
        }
        if (_InstanceId != 0)
        {
            m_MyGameManager.RemoveObjectFromTracking(this);
        }
        m_MyGameManager.RemoveObjectFromAllTargets(this);

        m_MyGameManager = null;
    }

    protected virtual void MobTagWasChanged()
    {
        // Living objects refresh their GUI tag visibility; every object is removed from all target
        // lists.
        if (!IsDead())
        {
            GUIEventManager.OnObjTagVsbChange(this);
        }
        m_MyGameManager.RemoveObjectFromAllTargets(this);
    }

    public virtual void ClearTarget(BaseObject target)
    {
    }

    #region Level
    public int m_Level = DefaultLevel;

    public virtual void SetLevel(int level)
    {
        m_Level = level;
    }
    #endregion

    /// <summary>
    /// Active buffs on this object; BuffBase.AddBuff and RemoveBuff take this list and add or
    /// remove themselves.
    /// </summary>
    protected List<BuffBase> m_MobBuffs = new List<BuffBase>();//used for send messages

    public List<BuffBase> GetMobBuffs()
    {
        return m_MobBuffs;
    }

    protected virtual void Start()
    {
        // Initializes only when still enabled; InitObject disables the component while it waits
        // for the game to be ready.
        if (enabled)
        {
            InitObject();
        }
    }

    public virtual void NewObjectWasAttached(GameObject obj)
    {
    }

    public virtual void RemoveAttachedObject(GameObject obj)
    {
    }

    public virtual void RemoveAllAttachedObjects()
    {
    }

    protected virtual void CheckVisibility()
    {
    }

    protected virtual bool CanUpdateObject()
    {
        return m_Initialized;
    }

    public void TryToUpdateObject(float deltaTime)
    {
        if (CanUpdateObject())
        {
            UpdateObject(deltaTime);
        }
    }

    public virtual void UpdateObject(float deltaTime)
    {
        // Clears transient state first, then updates buffs from newest to oldest and handles
        // expiry, then advances spells.
        RefreshObject();
        if (m_MobBuffs.Count > 0)
        {
            //Remove buffs
            for (int i = m_MobBuffs.Count - 1; i >= 0; i--)
            {
                // Stops once a buff update has killed the object, because KillObject has already
                // removed the buffs.
                if (IsDead())
                {
                    break;
                }

                BuffBase buff = m_MobBuffs[i];
                buff.UpdateBuff(deltaTime);

                if (m_MyGameManager.IsResponsibleForDecisions())
                {
                    // On the deciding side an inactive buff is broadcast as ServerRemoveBuff with
                    // its id, parent and destroy type before local removal; other sides remove a
                    // buff early only when ShouldHaveBeenRemoved, otherwise waiting for that
                    // message.
                    if (!buff.isActive())
                    {
                        m_MyGameManager.SendSequencedRPCToAllConnection(this, (byte)UnnyMessages.ServerRemoveBuff, buff.GetSpellUniqueId(), buff.m_Parent.m_InstanceId, (byte)buff.GetDestroyType());
                        buff.RemoveBuff(m_MobBuffs);
                    }
                }
                else if (buff.ShouldHaveBeenRemoved())
                {
                    buff.RemoveBuff(m_MobBuffs);
                }
            }
        }
        for (int i = m_AvailableSpells.Count - 1; i >= 0; i--)
        {
            // With m_CastDebuff 0.5 and a 0.02 s frame, each spell's last-use time grows by an
            // extra 0.01 s.
            m_AvailableSpells[i].m_LastUsedTime += deltaTime * m_CastDebuff;
            m_AvailableSpells[i].UpdateSpell(deltaTime);
        }
    }

    public virtual void FixedUpdateObject(float deltaTime)
    {
    }

    public virtual void FreezeObjectBecauseOfStun()
    {
    }

    public virtual void UnfreezeObjectBecauseOfStun()
    {
    }

    protected Vector3 GetLookVectorProjection(Vector3 lookVector)
    {
        // Removes the component along the local up axis: with up (0,1,0), the vector (1,2,0)
        // becomes (1,0,0).
        lookVector -= Vector3.Dot(lookVector, m_Transform.up) * m_Transform.up;
        return lookVector;
    }

    #region Events

    #region Spells

    public delegate void EventSpellUsedHandler(ElementBase spell);

    public event EventSpellUsedHandler m_SpellUsedCallback;

    public void AddSpellUsedHandlerListener(EventSpellUsedHandler ev)
    {
        m_SpellUsedCallback += ev;
    }

    public void RemoveSpellUsedHandlerListener(EventSpellUsedHandler ev)
    {
        m_SpellUsedCallback -= ev;
    }

    private void RemoveAllSpellUsedListeners()
    {
        // Drops every subscriber at once; ClearAvailableSpells relies on it.
        m_SpellUsedCallback = null;
    }

    public virtual void SpellWasUsed(ElementBase spell)
    {
        if (m_SpellUsedCallback != null)
        {
            m_SpellUsedCallback(spell);
        }
    }

    #endregion

    #region Damage

    /// <summary>
    /// value is the amount after all modifiers; flag carries HitType bits such as Block or Attack.
    /// </summary>
    public delegate void EventHitPointsHandler(BaseObject target, ElementBase spell, int value, byte flag);

    public event EventHitPointsHandler m_DamageCallback;
    public event EventHitPointsHandler m_DamageDealCallback;
    public event EventHitPointsHandler m_HealCallback;
    public event EventHitPointsHandler m_HealDealCallback;

    public void AddDamageHandlerListener(EventHitPointsHandler ev)
    {
        m_DamageCallback += ev;
    }

    public void RemoveDamageHandlerListener(EventHitPointsHandler ev)
    {
        m_DamageCallback -= ev;
    }

    /// <summary>
    /// Raised on the victim, which passes itself as target.
    /// </summary>
    protected virtual void OnDamage(ElementBase spell, int damage, byte flag)
    {
        if (m_DamageCallback != null)
        {
            m_DamageCallback(this, spell, damage, flag);
        }
    }

    public void AddDamageDealHandlerListener(EventHitPointsHandler ev)
    {
        m_DamageDealCallback += ev;
    }

    public void RemoveDamageDealHandlerListener(EventHitPointsHandler ev)
    {
        m_DamageDealCallback -= ev;
    }

    /// <summary>
    /// Raised on the attacker with the victim as target.
    /// </summary>
    protected virtual void OnDealDamage(BaseObject target, ElementBase spell, int damage, byte flag)
    {
        if (m_DamageDealCallback != null)
        {
            m_DamageDealCallback(target, spell, damage, flag);
        }
    }

    public void AddHealHandlerListener(EventHitPointsHandler ev)
    {
        m_HealCallback += ev;
    }

    public void RemoveHealHandlerListener(EventHitPointsHandler ev)
    {
        m_HealCallback -= ev;
    }

    protected void OnHeal(ElementBase spell, int value, byte flag)
    {
        if (m_HealCallback != null)
        {
            m_HealCallback(this, spell, value, flag);
        }
    }

    public void AddHealDealHandlerListener(EventHitPointsHandler ev)
    {
        m_HealDealCallback += ev;
    }

    public void RemoveHealDealHandlerListener(EventHitPointsHandler ev)
    {
        m_HealDealCallback -= ev;
    }

    protected virtual void OnDealHeal(BaseObject target, ElementBase spell, int value, byte flag)
    {
        if (m_HealDealCallback != null)
        {
            m_HealDealCallback(target, spell, value, flag);
        }
    }
    #endregion

    #endregion

    #region Wrappers
    public virtual bool CanBeDamaged()
    {
        // Immune objects cannot be damaged.
        return !IsImmune();
    }

    /// <summary>
    /// Per-player record of recent hits used to assign kill credit.
    /// </summary>
    public class Agressor
    {
        public struct Damage
        {
            public int m_Damage;
            public float m_Time;

            public Damage(int damage, float time)
            {
                m_Damage = damage;
                m_Time = time;
            }
        }
        public List<Damage> m_Hits = new List<Damage>();
        /// <summary>
        /// Before adding, drops hits older than the damage window: with a 10 s window at time 100,
        /// hits before 90 go. Times come from the realtime clock and grow, so pruning from the
        /// front is enough.
        /// </summary>
        public void AddDamage(int damage, float time)
        {
            if (m_Hits.Count > 0)
            {
                float limit = time - CommonParameters.GetDamageTime();
                while (m_Hits.Count > 0 && m_Hits[0].m_Time < limit)
                {
                    m_Hits.RemoveAt(0);
                }
            }
            m_Hits.Add(new Damage(damage, time));
        }
    }

    /// <summary>
    /// Recent damage and healing per player, kept only on the deciding side; m_Agressors is cleared
    /// on each kill.
    /// </summary>
    private Dictionary<GamePlayer, Agressor> m_Agressors = new Dictionary<GamePlayer, Agressor>();
    private Dictionary<GamePlayer, Agressor> m_Healers = new Dictionary<GamePlayer, Agressor>();
    private GamePlayer m_LastAgressor;
    private GamePlayer m_LastHealer;

    /// <summary>
    /// Only GamePlayer sources are recorded; the last player recorded becomes lastPerson.
    /// </summary>
    private void AddDamageDealer(BaseObject obj, Dictionary<GamePlayer, Agressor> dict, int damage,
        ref GamePlayer lastPerson)
    {
        if (m_MyGameManager.IsResponsibleForDecisions())
        {
            GamePlayer damagedBy = obj as GamePlayer;
            if (damagedBy != null)
            {
                Agressor agr;
                if (!dict.ContainsKey(damagedBy))
                {
                    agr = new Agressor();
                    dict.Add(damagedBy, agr);
                }
                else
                {
                    agr = dict[damagedBy];
                }
                agr.AddDamage(damage, UnnyNet.m_LastRealtime);
                lastPerson = damagedBy;
            }
        }
    }

    /// <summary>
    /// Applies an already computed damage value: records the attacker, lowers HitPoints and trims
    /// overkill so events report only the health actually removed. Victim and attacker events fire
    /// next, the spell records the damage, a label may show, and the deciding side resolves the
    /// kill.
    /// </summary>
    public void DealDamageWithoutChecks(ElementBase spell, int damage, byte flag)
    {
        if (m_MyGameManager.IsResponsibleForDecisions())
        {
            AddDamageDealer(spell.m_Parent, m_Agressors, damage, ref m_LastAgressor);
        }
        HitPoints -= damage;
        if (m_HitPoints <= 0)
        {
            // m_HitPoints is negative here, so adding it trims the overkill: 30 HP hit for 50
            // reports 30. The direct field write raises no GUI event.
            damage += m_HitPoints;
            m_HitPoints = 0;
        }
        OnDamage(spell, damage, flag);
        if (spell.m_Parent != null)
        {
            spell.m_Parent.OnDealDamage(this, spell, damage, flag);
        }
        spell.SaveOnDealDamage(damage);
        CreateLabel(spell, damage);
        if (m_HitPoints <= 0 && m_MyGameManager.IsResponsibleForDecisions())
        {
            ObjectWasKilled(spell);
        }
    }

    /// <summary>
    /// Only living objects take damage. On the deciding side crit, the caster's outgoing buffs and
    /// this object's incoming buffs and defence modify damage itself. Elsewhere the same calls run
    /// on a copy of spell.m_Damage only to collect flag bits, and the damage passed in is applied
    /// unchanged. Zero damage shows a block label when the Block flag is set and returns 0.
    /// </summary>
    public virtual int DamageMob(ElementBase spell, ref byte flag, ref int damage)
    {
        if (m_HitPoints > 0)
        {
            if (m_MyGameManager.IsResponsibleForDecisions())
            {
                flag |= spell.ApplyCriticalChance(UnnyNet.m_ServerTime, this, ref damage);

                if (spell.m_Parent != null)
                {
                    flag |= spell.m_Parent.ChangeOutgoingDamage(ref damage, spell);
                }

                ChangeIncomeDamage(ref damage, spell, ref flag);
            }
            else
            {
                int tempDamage = spell.m_Damage;

                flag |= spell.ApplyCriticalChance(UnnyNet.m_ServerTime, this, ref tempDamage);

                if (spell.m_Parent != null)
                {
                    flag |= spell.m_Parent.ChangeOutgoingDamage(ref tempDamage, spell);
                }

                ChangeIncomeDamage(ref tempDamage, spell, ref flag);
            }

            if (damage != 0)
            {
                DealDamageWithoutChecks(spell, damage, flag);
            }
            else
            {
                if ((flag & (byte)HitType.Block) != 0)
                {
                    GUIEventManager.OnLabelBlock(this);
                }
                return 0;
            }
            return damage;
        }
        return 0;
    }

    public virtual int AddHitPoints(ElementBase spell, ref byte flag, ref int hpValue, bool canBeChanged = true)
    {
        // Heals living objects, and on non-deciding sides applies regardless of current health.
        if (HitPoints > 0 || !_MyGameManager.IsResponsibleForDecisions())
        {
            int diff = HitPoints;
            {
                // Crit, the caster's ChangeOutgoingDamage modifiers and this object's incoming
                // heal modifiers adjust hpValue only when allowed and only on the deciding side.
                if (canBeChanged && m_MyGameManager.IsResponsibleForDecisions())
                {
                    flag |= spell.ApplyCriticalChance(UnnyNet.m_ServerTime, this, ref hpValue);

                    if (spell.m_Parent != null)
                    {
                        flag |= spell.m_Parent.ChangeOutgoingDamage(ref hpValue, spell);
                    }
                    hpValue = ChangeIncomeHeal(hpValue, spell);
                }
                if (hpValue != 0)
                {
                    HitPoints += hpValue;
                    // Overheal is clamped: 90 of 100 healed by 25 reports 15.
                    if (HitPoints > m_MaxHitPoints)
                    {
                        hpValue -= HitPoints - m_MaxHitPoints;
                        HitPoints = m_MaxHitPoints;
                    }

                    //Mark as damage dealer
                    if (hpValue > 0 && m_MyGameManager.IsResponsibleForDecisions())
                    {
                        AddDamageDealer(spell.m_Parent, m_Healers, hpValue, ref m_LastHealer);
                    }

                    OnHeal(spell, hpValue, flag);

                    if (spell.m_Parent != null)
                    {
                        spell.m_Parent.OnDealHeal(this, spell, hpValue, flag);
                    }

                    spell.SaveOnMadeHeal(hpValue);
                    // A label appears only when health actually rose compared with before the
                    // heal.
                    if (HitPoints - diff > 0)
                    {
                        CreateLabel(spell, hpValue, true);
                    }
                }
            }
            return hpValue;
        }
        return 0;
    }

    /// <summary>
    /// counter limits how many buffs are examined from the end of the list, not how many are
    /// stopped: with counter 2 only the last two entries are checked. Matching buffs are stopped
    /// via StopBuff rather than removed here.
    /// </summary>
    public void RemoveBuffs(int buffFlags, int counter)
    {
        for (int i = m_MobBuffs.Count - 1; i >= 0; i--)
        {
            if (i >= m_MobBuffs.Count)
                continue;

            if (counter <= 0)
                return;

            counter--;

            if (BuffBase.isBuffIncluded(buffFlags, m_MobBuffs[i].m_BuffType))
            {
                m_MobBuffs[i].StopBuff();
            }
        }
    }

    public void RemoveStunEffects()
    {
        // These pass the same constants the Set*DebuffsRemove methods use as buff-type masks, with
        // no count limit.
        RemoveBuffs(IsObjectInvisible, int.MaxValue);
    }

    public void RemoveImmobilizeEffects()
    {
        RemoveBuffs(IsObjectSilenced, int.MaxValue);
    }

    public void RemoveSlowdownEffects()
    {
        RemoveBuffs(IsObjectCanReflectSpell, int.MaxValue);
    }

    public delegate void BuffEvent(BuffBase buff);

    private event BuffEvent m_OnBuffAddClbck;
    private event BuffEvent m_OnBuffRemoveClbck;

    public void AddBuffAddListener(BuffEvent ev)
    {
        m_OnBuffAddClbck += ev;
    }

    public void RemoveBuffAddListener(BuffEvent ev)
    {
        m_OnBuffAddClbck -= ev;
    }

    private void OnBuffAdd(BuffBase buff)
    {
        if (m_OnBuffAddClbck != null)
        {
            m_OnBuffAddClbck(buff);
        }
    }

    public void AddBuffRemoveListener(BuffEvent ev)
    {
        m_OnBuffRemoveClbck += ev;
    }

    public void RemoveBuffRemoveListener(BuffEvent ev)
    {
        m_OnBuffRemoveClbck -= ev;
    }

    public void OnBuffRemove(BuffBase buff)
    {
        if (m_OnBuffRemoveClbck != null)
        {
            m_OnBuffRemoveClbck(buff);
        }
    }

    public void RemoveBuff(BuffBase buff)
    {
        if (buff != null)
        {
            buff.RemoveBuff(m_MobBuffs);
        }
    }

    public BuffBase AddBuffWithSync(BuffBase buff)
    {
        // Broadcasts ServerAddBuff with the buff's id and parent, then adds locally; receivers
        // resolve the same template in ServerAddBuff.
        m_MyGameManager.SendSequencedRPCToAllConnection(this, (byte)UnnyMessages.ServerAddBuff,
            buff.GetSpellUniqueId(), buff.m_Parent.m_InstanceId);
        return AddBuff(buff);
    }

    /// <summary>
    /// Returns the instance now on this object, or null when refused.
    /// </summary>
    public virtual BuffBase AddBuff(BuffBase buffInst)
    {
        // Dead objects, or ones with buffs disabled, accept only BuffSpirit.
        if ((IsDead() || !m_CanApplyBuffs) && !(buffInst is BuffSpirit))
        {
            return null;
        }
        if (m_AutoRemoveBuffs != ObjectInitialState && 
            BuffBase.isBuffIncluded(m_AutoRemoveBuffs, buffInst.m_BuffType))
        {
            return null;
        }
        
        // An equal buff already present is refreshed and returned instead of being added twice.
        var originalBuff = GetBuff(buffInst);
        if (originalBuff != null)
        {
            originalBuff.UpdateBuffIfNecessary(buffInst);            
            return originalBuff;
        }
        // Any existing buff can veto the new one.
        for (int i = 0; i < m_MobBuffs.Count; i++)
        {
            if (!m_MobBuffs[i].CanAddBuff(buffInst))
            {
                return null;
            }
        }
        // Attaches a shallow copy, so the template in the caster's spell list gets no target of
        // its own.
        BuffBase buff = buffInst.ShallowCopy();
        buff.m_Target = this;
        buff.AddBuff(m_MobBuffs);
        OnBuffAdd(buff);
        return buff;
    }

    public BuffBase GetFastMovementBuff()
    {
        for (int i = 0; i < m_MobBuffs.Count; i++)
        {
            if (m_MobBuffs[i] is BuffFastMovement)
            {
                return m_MobBuffs[i];
            }
        }
        return null;
    }

    /// <summary>
    /// Looks up by parent and unique spell id, the pair the network messages use to name a buff.
    /// </summary>
    public BuffBase GetBuff(BaseObject parent, byte uniqueId)
    {
        if (m_MobBuffs == null)
        {
            return null;
        }
        for (int i = 0; i < m_MobBuffs.Count; i++)
        {
            var buff = m_MobBuffs[i];
            if (buff.IsTheSameBuff(parent, uniqueId))
            {
                return buff;
            }
        }
        return null;
    }

    public BuffBase GetBuff(BuffBase originalBuff)
    {
        if (m_MobBuffs != null && originalBuff != null)
        {
            for (int i = 0; i < m_MobBuffs.Count; i++)
            {
                var buff = m_MobBuffs[i];
                if (buff.IsTheSameBuff(originalBuff))
                {
                    return buff;
                }
            }
        }

        return null;
    }

    /// <summary>
    /// Stays -1 until InitObject measures a collider; GetBarHeight treats values not above 0 as no
    /// height.
    /// </summary>
    protected float m_ColliderHeight = -1;    
    protected float m_ColliderRadius;

    public virtual float GetObjectRadius()
    {
        return m_ColliderRadius;
    }

    public float GetDebuffsHeight()
    {
        return m_ColliderHeight;
    }

    public virtual float GetBarHeight()
    {
        // Height 2 puts the bar at 3; without a measured collider the result is 0.
        return m_ColliderHeight > 0 ? (m_ColliderHeight + m_Epsilon) : 0;
    }

    protected virtual void CreateLabel(ElementBase spell, float value, bool heal = false)
    {
        // Shown for the local player's object, or when the attacker's DoIShowDamageLabel agrees,
        // which by default means the attacker is the local player.
        if (this == m_MyGameManager.m_MyPlayer || (spell.m_Parent != null && spell.m_Parent.DoIShowDamageLabel()))
        {
            GUIEventManager.OnLabelCreate(this, value, heal);
        }
    }

    protected virtual bool DoIShowDamageLabel()
    {
        return m_MyGameManager.m_MyPlayer == this;
    }

    public virtual void HideInfo(bool hide = true)
    {
        GUIEventManager.OnBarHide(this, hide);
    }

    #endregion

    /// <summary>
    /// 0 means no id: OnDestroy and the m_InstanceId setter skip tracking removal for it.
    /// </summary>
    private ushort _InstanceId;

    public void SetInvisibleInstanceId(ushort id)
    {
        // Sets the id without tracking registration or the manager's instance count update.
        _InstanceId = id;
    }

    public ushort m_InstanceId
    {
        get { return _InstanceId; }
        set
        {
            //Add Register / Unregister
            if (_InstanceId != value)
            {
                if (_InstanceId != 0)
                {
                    _MyGameManager.RemoveObjectFromTracking(this);
                }
                _InstanceId = value;
                _MyGameManager.ApplyInstanceCountIfNecessary(_InstanceId);
                SaveObjectForTracking();
            }
        }
    }

    public virtual bool HasControls()
    {
        return false;
    }

    public virtual bool CanShowMessagesToPlayer()
    {
        return false;
    }

    public virtual bool IsCharacterMine()
    {
        return _MyGameManager.IsResponsibleForDecisions();
    }

    public virtual bool IsPlayerMine()
    {
        return _MyGameManager.IsResponsibleForDecisions();
    }

    public virtual void ApplyOrientation()
    {
    }

    protected virtual void UpdateHitPoints()
    {
    }

    #region Buildings
    private const int MaxSupporters = 2;
    #endregion

    #region Characteristics
    /// <summary>
    /// Base values and buff bonuses per CharacteristicType; totals add the two.
    /// </summary>
    protected struct Characteristics
    {
        public float[] m_Characteristics;
        public float[] m_BuffCharacteristics;
    }

    protected Characteristics m_Characteristics;

    public virtual void UpdateMobCharacteristics()
    {
        // Loops over the base array, which Awake sizes the same as the buff array.
        for (int i = 0; i < m_Characteristics.m_Characteristics.Length; i++)
        {
            m_Characteristics.m_BuffCharacteristics[i] =
                m_Characteristics.m_Characteristics[i] = 0;
        }
    }

    public float AddBuffCharacteristicPercentage(CharacteristicType type, float value)
    {
        // Adds a share of the base value as a buff bonus and returns it: base armor 0.2 with value
        // 0.5 adds 0.1.
        float v = m_Characteristics.m_Characteristics[(int)type] * value;
        m_Characteristics.m_BuffCharacteristics[(int)type] += v;
        return v;
    }

    public void AddBuffCharacteristic(CharacteristicType type, float value)
    {
        m_Characteristics.m_BuffCharacteristics[(int)type] += value;
    }

    public float GetTotalCharacteristic(CharacteristicType type)
    {
        return m_Characteristics.m_Characteristics[(int)type] +
               m_Characteristics.m_BuffCharacteristics[(int)type];
    }

    public float GetCritChance()
    {
        return GetTotalCharacteristic(CharacteristicType.CriticalRaiting);
    }

    public float GetHasteValue()
    {
        return 0;
    }

    private float GetArmorValue()
    {
        return GetTotalCharacteristic(CharacteristicType.Armor);
    }

    private float GetResistanceValue()
    {
        return GetTotalCharacteristic(CharacteristicType.Resistance);
    }

    public float GetDefenceValue(ElementBase spell)
    {
        // Magic damage meets resistance; any other damage type meets armor.
        return spell.m_DamageType == DamageType.Magic ? GetResistanceValue() : GetArmorValue();
    }

    private float GetSpellPenetration()
    {
        return GetTotalCharacteristic(CharacteristicType.SpellPenetration);
    }

    private float GetArmorPenetration()
    {
        return GetTotalCharacteristic(CharacteristicType.ArmorPenetration);
    }

    public float GetPenetrationValue(ElementBase spell)
    {
        return spell.m_DamageType == DamageType.Magic ? GetSpellPenetration() : GetArmorPenetration();
    }
    #endregion

    public virtual byte ChangeOutgoingDamage(ref int damage, ElementBase spell)
    {
        byte flag = (byte)(0);
        // Each buff adjusts the outgoing value in list order, and their flag bits are ORed
        // together.
        for (int i = 0; i < m_MobBuffs.Count; i++)
        {
            flag |= m_MobBuffs[i].ChangeOutgoingDamageValue(spell, ref damage);
        }
        return flag;
    }

    public void ChangeIncomeDamage(ref int damage, ElementBase spell, ref byte flag)
    {
        // Incoming buffs adjust damage first, each seeing the flags gathered so far.
        for (int i = 0; i < m_MobBuffs.Count; i++)
        {
            flag |= m_MobBuffs[i].ChangeDamageValue(spell, ref damage, flag);
        }

        // Defence for the damage type is reduced by the spell's penetration and then applied:
        // defence 0.4 and penetration 0.25 give 0.3, so 100 damage becomes 70, truncated toward
        // zero.
        float defence = GetDefenceValue(spell);
        float penetration = spell.GetSpellPenetration();
        defence *= 1 - penetration;

        damage = (int)(damage * (1 - defence));
    }


    public int ChangeIncomeHeal(int value, ElementBase spell)
    {
        // Buffs adjust the heal in order; a buff returning false ends the chain.
        for (int i = 0; i < m_MobBuffs.Count; i++)
        {
            if (!m_MobBuffs[i].ChangeHealValue(spell, ref value))
                break;
        }
        return value;
    }

    protected bool IsClientSpamming()
    {
        return false;
    }

    protected static void ForcePlayerToDisconnect(UnnyNetPlayer player)
    {
    }

    /// <summary>
    /// Cast to byte for ServerError, so member order defines the value sent.
    /// </summary>
    public enum ErrorType
    {
        None,
        WrongCharacter,
        Spam,
        Dead,
        NotAPlayer,
        NoActiveItem,
        FirstPointToFar,
        SecondPointToFar,
        ThirdPointToFar,
        NoSuchSpell,
        SpellIsNotReady,
        GameIsNotStarted,
        NoTargetFound,
        TargetIsTooFar,
        ObjectIsNotReady,
        NoDanger,
        NoDamagedFriends,
        CantUseThisAbilityNow,
        NotEnoughCharges,
        NoDirectSign,
        AdditionalToFar,
        SECONDARY_SPELL_INAPPROPRIATE,
        ActionDenied,
        CastError,
        FromServerOnly,
        AdditionalNotFromSpell,
        SpellMax,
        // Other spellings of None, used where a cast check passes.
        Ok = None,
        Success = None,
        ERROR_NONE = None
    }

    public virtual void SEr(byte errorCode)
    {
    }

    protected void SendErrorToPlayer(ErrorType error, UnnyNetPlayer player)
    {
        // Sends the error only to the given player.
        m_MyGameManager.SendRPCToOnePlayer(this, (byte)UnnyMessages.ServerError, player, (byte)error);
    }

    #region Handle Spell Requests

    /// <summary>
    /// Deciding-side check for targeted casts: the spell must be ready, implement ISpellFocus and
    /// focus on target. Validation errors go back to the sender, or to SEr when called locally, and
    /// put a short cooldown on the spell.
    /// </summary>
    public void CreateSpellMethodTarget(ElementBase spell, BaseObject target, UnnyNet.MessageInfo info)
    {
        ISpellFocus focus = spell as ISpellFocus;
        if (!spell.IsSpellReady() || focus == null || !focus.IsTargetFocused(target))
        {
            return;
        }

        Vector3 firstPoint = focus.GetFirstPoint();
        Vector3 secondPoint = target.GetLocalPosition();
        bool r;

        focus.SetTargetForCheck(target);
        ErrorType errorType = spell.IsSpellInstantiationAppropriate(ref firstPoint, ref secondPoint, out r);
        if (errorType != ErrorType.None)
        {
            if (info != null)
            {
                SendErrorToPlayer(errorType, info.m_Sender);
            }
            else
            {
                SEr((byte)errorType); //hack for not breaking casting...
            }
            spell.PutSmallCD();
            return;
        }

        // Range is measured from centre to centre minus the target's radius: distance 10, radius 1
        // and attack distance 8 give 9, which is too far. This error adds no cooldown.
        if ((GetLocalPosition() - secondPoint).magnitude - target.GetObjectRadius() >= focus.GetAutoAttackDistance())
        {
            if (info != null)
            {
                SendErrorToPlayer(ErrorType.TargetIsTooFar, info.m_Sender);
            }
            return;
        }

        spell.CreateSpellFromServer(UnnyNet.m_ServerTime, firstPoint, target);
    }

    /// <summary>
    /// Snaps both points to the planet surface, validates, then creates the spell at the current
    /// server time; errors go to the sender or to SEr when called locally.
    /// </summary>
    private void CreateSpellMethod(ElementBase spell, Vector3 firstPoint, Vector3 secondPoint, UnnyNet.MessageInfo info)
    {
        firstPoint = m_MyGameManager.m_PhysicsManager.GetPointOnSurface(firstPoint, 0);
        secondPoint = m_MyGameManager.m_PhysicsManager.GetPointOnSurface(secondPoint, 0);
        bool r;
        ErrorType errorType = spell.IsSpellInstantiationAppropriate(ref firstPoint, ref secondPoint, out r);
        if (errorType != ErrorType.None)
        {
            if (info != null)
            {
                SendErrorToPlayer(errorType, info.m_Sender);
            }
            else
            {
                SEr((byte)errorType); //hack for not breaking casting...
            }
            return;
        }
        spell.CreateSpellFromServer(UnnyNet.m_ServerTime, firstPoint, secondPoint);
    }

    /// <summary>
    /// Same flow for the additional cast, using the additional validation and creation calls.
    /// </summary>
    private void CreateSpellMethod2(ElementBase spell, Vector3 firstPoint, Vector3 secondPoint, UnnyNet.MessageInfo info)
    {
        firstPoint = m_MyGameManager.m_PhysicsManager.GetPointOnSurface(firstPoint, 0);
        secondPoint = m_MyGameManager.m_PhysicsManager.GetPointOnSurface(secondPoint, 0);
        ErrorType errorType = spell.IsSpellAdditionalInstantiationAppropriate(ref firstPoint, ref secondPoint);
        if (errorType != ErrorType.None)
        {
            if (info != null)
            {
                SendErrorToPlayer(errorType, info.m_Sender);
            }
            else
            {
                SEr((byte)errorType); //hack for not breaking casting...
            }
            return;
        }
        spell.CreateSpellAdditionalFromServer(UnnyNet.m_ServerTime, firstPoint, secondPoint);
    }

    /// <summary>
    /// Three-point variant: all points are snapped to the surface before validation may adjust
    /// them.
    /// </summary>
    private void CreateSpellMethod(ElementBase spell, Vector3 firstPoint, Vector3 secondPoint, Vector3 thirdPoint,
        UnnyNet.MessageInfo info)
    {
        firstPoint = _MyGameManager.m_PhysicsManager.GetPointOnSurface(firstPoint, 0);
        secondPoint = _MyGameManager.m_PhysicsManager.GetPointOnSurface(secondPoint, 0);
        thirdPoint = _MyGameManager.m_PhysicsManager.GetPointOnSurface(thirdPoint, 0);
        bool r;
        ErrorType errorType = spell.IsSpellInstantiationAppropriate(ref firstPoint, ref secondPoint, ref thirdPoint,
            out r);
        if (errorType != ErrorType.None)
        {
            if (info != null)
            {
                SendErrorToPlayer(errorType, info.m_Sender);
            }
            else
            {
                SEr((byte)errorType); //hack for not breaking casting...
            }
            return;
        }
        spell.CreateSpellFromServer(UnnyNet.m_ServerTime, firstPoint, secondPoint, ref thirdPoint);
    }

    private bool AdjustVectorToBeVisible(Vector3 myPos, ref Vector3 point, UnnyNetPlayer player)
    {
        // rad and mag are both squared lengths; at or beyond rad the point is pulled toward myPos
        // by scaling diff with rad / mag.
        float rad = m_MyGameManager.GetVisualRadiusSqr();
        Vector3 diff = point - myPos;
        float mag = diff.sqrMagnitude;

        #region Check For Distance
        if (mag >= rad)
        {
            point = myPos + diff * rad / mag;
        }
        #endregion

        return true;
    }

    public void AggroSpellOnServer(ElementBase spell, GameObject spellObj, ushort mobInstanceId, Vector3 reflectionPosition)
    {
        // Relays only when the spell object maps to a ball trigger, whose time and parent identify
        // the projectile for nearby clients.
        var ball=m_MyGameManager.GetBallTrigger(spellObj);

        if (ball != null)
        {
            m_MyGameManager.SendSpellsRPCOnlyToCloseTargets(this, spell, (byte) UnnyMessages.ServerAggroSpell, spell.GetSpellUniqueId(), ball.time, ball.parent, mobInstanceId, new Vector3Short(reflectionPosition), UnnyNet.m_ServerTime);
        }
    }

    public void ReflectSpellOnServer(ElementBase spell, GameObject spellObj, ushort mobInstanceId, Vector3 reflectionPosition, Vector3 reflectionVelocity)
    {
        var ball = m_MyGameManager.GetBallTrigger(spellObj);

        if (ball != null)
        {
            // Sent only to clients near the spell, with positions packed as Vector3Short.
            m_MyGameManager.SendSpellsRPCOnlyToCloseTargets(this, spell, (byte)UnnyMessages.ServerReflectSpell,
                spell.GetSpellUniqueId(), ball.time, ball.parent, mobInstanceId, new Vector3Short(reflectionPosition), new Vector3Short(reflectionVelocity), UnnyNet.m_ServerTime);
        }
        else
        {
            Debug.LogError("No Ball to reflect found");
        }
    }

    /// <summary>
    /// Credits the last attacker only when its most recent hit lies inside the damage window;
    /// otherwise id and killerPlayer keep their passed values.
    /// </summary>
    private void CheckAgressor(ref ushort id, ref GamePlayer killerPlayer)
    {
        if (m_LastAgressor != null)
        {
            var agr = m_Agressors[m_LastAgressor];
            if (agr.m_Hits[agr.m_Hits.Count - 1].m_Time > UnnyNet.m_LastRealtime - CommonParameters.GetDamageTime())
            {
                id = m_LastAgressor.m_InstanceId;
                killerPlayer = m_LastAgressor;
            }
        }
    }

    /// <summary>
    /// Adds players from dict, other than exclude and not already listed, whose latest hit lies
    /// inside the window; the list is created on the first match.
    /// </summary>
    private void FindPlayerInList(GamePlayer exclude, ref List<GamePlayer> list, Dictionary<GamePlayer, Agressor> dict)
    {
        float limit = UnnyNet.m_LastRealtime - CommonParameters.GetDamageTime();
        foreach (var agrPair in dict)
        {
            if (agrPair.Key != exclude && (list == null || !list.Contains(agrPair.Key)) &&
                agrPair.Value.m_Hits[agrPair.Value.m_Hits.Count - 1].m_Time > limit)
            {
                if (list == null)
                    list = new List<GamePlayer>();
                list.Add(agrPair.Key);
            }
        }
    }

    private void FindHealSupporters(GamePlayer killer, ref List<GamePlayer> list)
    {
        // Reads the healers recorded on the given player, meaning those who recently healed that
        // player.
        FindPlayerInList(killer, ref list, killer.m_Healers);   
    }

    /// <summary>
    /// Other recent attackers are gathered first. When that yields fewer than two, players who
    /// recently healed those attackers and the killer are added. New entries land beyond the loop's
    /// starting index, so their own healers are not scanned. Returns null when there is no player
    /// killer or nobody qualifies.
    /// </summary>
    private List<GamePlayer> FindSupportKillers(GamePlayer playerKiller)
    {
        List<GamePlayer> list = null;
        if (playerKiller != null)
        {           
            if (m_Agressors.Count > 1)
            {
                FindPlayerInList(playerKiller, ref list, m_Agressors);
            }
            if (list==null || list.Count<2)
            {
                if (list != null)
                {
                    for (int i = list.Count - 1; i >= 0; i--)
                    {
                        FindHealSupporters(list[i], ref list);
                    }
                }
                FindHealSupporters(playerKiller, ref list);                
            }
        }
        return list;
    }

    public virtual float GetVisionRadius()
    {
        return 0;
    }

    /// <summary>
    /// Deciding-side kill resolution: the spell's parent is the killer, falling back to the last
    /// recent attacker when the parent is not a player or there is no parent. Attacker records are
    /// reset, the first two supporters are taken, and the kill is applied locally through SKill and
    /// broadcast as ServerKillObject with the same arguments.
    /// </summary>
    public void ObjectWasKilled(ElementBase spell)
    {
        ushort killerId = 0;
        GamePlayer playerKiller = null;

        if (spell != null && spell.m_Parent != null)
        {
            killerId = spell.m_Parent.m_InstanceId;
            playerKiller = spell.m_Parent as GamePlayer;
            if (playerKiller == null)
            {
                CheckAgressor(ref killerId, ref playerKiller);
            }
        }
        else
        {
            CheckAgressor(ref killerId, ref playerKiller);
        }

        m_LastAgressor = null;
        var supportKillers = FindSupportKillers(playerKiller);
        m_Agressors.Clear();

        ushort support1=0, support2=0;
        if (supportKillers != null && supportKillers.Count > 0)
        {
            support1 = supportKillers[0].m_InstanceId;
            if (supportKillers.Count > 1)
            {
                support2 = supportKillers[1].m_InstanceId;
            }
        }

        SKill(killerId, UnnyNet.m_ServerTime, support1, support2);

        m_MyGameManager.SendSequencedRPCToAllConnection(this, (byte)UnnyMessages.ServerKillObject, killerId,
            UnnyNet.m_ServerTime, support1, support2);
    }

    public void SendSetHPCommand()
    {
        // HitPoints is cast to ushort for the message.
        m_MyGameManager.SendRPCToAllConnection(this, (byte)UnnyMessages.ServerSetHP, (ushort)HitPoints);
    }

    #region Server Commands
    protected void SHP(ushort hitPoints)
    {
        HitPoints = hitPoints;
    }

    /// <summary>
    /// Resolves the killer for experience; a DefenseBuilding passes credit to its creator player. A
    /// support id of 0 means none, and the second is read only when the first is present.
    /// KillObject runs even when the killer is unknown.
    /// </summary>
    public void SKill(ushort killerId, ushort killTime, ushort support1, ushort support2)
    {
        //Need to find out killer for XP calculating
        BaseObject objKiller = m_MyGameManager.GetObjectById(killerId);
        if (objKiller != null)
        {
            m_LastKiller = objKiller;
            GamePlayer gettingXpPlayer = objKiller as GamePlayer;
            if (gettingXpPlayer == null && objKiller is DefenseBuilding)
            {
                var shootingBuilding = objKiller as DefenseBuilding;
                gettingXpPlayer = shootingBuilding.m_ParentCreator as GamePlayer;
            }
            if (gettingXpPlayer != null)
            {
                List<GamePlayer> support = null;
                if (support1 != 0)
                {
                    support = new List<GamePlayer>();
                    support.Add(m_MyGameManager.GetObjectById(support1) as GamePlayer);
                    if (support2 != 0)
                    {
                        support.Add(m_MyGameManager.GetObjectById(support2) as GamePlayer);
                    }
                }
                SObjectWasKilledByPlayer(gettingXpPlayer,support);
            }
        }
        KillObject(killTime, true);
    }

    protected virtual void SObjectWasKilledByPlayer(GamePlayer player, List<GamePlayer> supList)
    {

    }

    public void SAggroSpellFromServer(byte spellId, ushort objTime, ushort objParent, ushort mobId, Vector3Short reflectionPosition, ushort serverTime)
    {
        // Logs instead of acting when either the spell or the mob id is unknown.
        var spell = GetSpellById(spellId);
        var mob = m_MyGameManager.GetObjectById(mobId);
        if (spell != null && mob != null)
        {
            spell.AggroSpellFromServer(serverTime, objTime, objParent, mob, reflectionPosition.GetFloatVector());
        }
        else
        {
            Debug.LogError("?!ERROR:SAggroSpellFromServer spell = "+spell+" ;mob = "+mob);
        }
    }

    public void SRflSpl(byte spellId, ushort objTime, ushort objParent, ushort mobId, Vector3Short reflectionPosition, Vector3Short reflectionVelocity, ushort serverTime)
    {
        var spell = GetSpellById(spellId);
        var mob = m_MyGameManager.GetObjectById(mobId);
        if (spell != null && mob != null)
        {
            // A mob id of 0 is handed on as no mob.
            if (mobId == 0)
            {
                mob = null;
            }
            spell.ReflectSpellFromServer(serverTime, objTime, objParent, mob, reflectionPosition.GetFloatVector(), reflectionVelocity.GetFloatVector());
        }
        else
        {
            Debug.LogError("?!ERROR:SRflSpl spell = " + spell + " ;mob = " + mob);
        }
    }

    protected void SUseItm(Vector3Short firstPoint, Vector3Short secondPoint, ushort serverTime)
    {
    }

    public virtual void SUseSpl(byte spellId, Vector3Short firstPoint, Vector3Short secondPoint, ushort serverTime)
    {
        // Creates the spell at the time chosen by the server rather than the local clock.
        ElementBase spell = GetSpellById(spellId);
        if (spell != null)
        {
            spell.CreateSpellFromServer(serverTime, firstPoint.GetFloatVector(), secondPoint.GetFloatVector());
        }
        else
        {
            Debug.LogError("SUseSpl: spell wasn't found for object " + GetType() + " : " + m_InstanceId + " ;spell = " + spellId);
        }
    }

    public virtual void SUseSpl3(byte spellId, Vector3Short firstPoint, Vector3Short secondPoint, Vector3Short thirdPoint, ushort serverTime)
    {
        ElementBase spell = GetSpellById(spellId);
        if (spell != null)
        {
            Vector3 realThirdPoint = thirdPoint.GetFloatVector();
            spell.CreateSpellFromServer(serverTime, firstPoint.GetFloatVector(), secondPoint.GetFloatVector(), ref realThirdPoint);
        }
        else
        {
            Debug.LogError("SUseSpl3: spell wasn't found for object " + GetType() + " : " + m_InstanceId + " ;spell = " + spellId);
        }
    }

    public void SUseSpl2(byte spellId, Vector3Short firstPoint, Vector3Short secondPoint, ushort serverTime)
    {
        ElementBase spell = GetSpellById(spellId);
        if (spell != null)
        {
            spell.CreateSpellAdditionalFromServer(serverTime, firstPoint.GetFloatVector(), secondPoint.GetFloatVector());
        }
        else
        {
            Debug.LogError("SUseSpl2: spell wasn't found for object " + GetType() + " : " + m_InstanceId + " ;spell = " + spellId);
        }
    }

    public virtual void SUseSplTarget(byte spellId, Vector3Short firstPoint, ushort targetId, ushort serverTime)
    {
        ElementBase spell = GetSpellById(spellId);
        if (spell != null)
        {
            spell.CreateSpellFromServer(serverTime, firstPoint.GetFloatVector(), m_MyGameManager.GetObjectById(targetId));
        }
        else
        {
            Debug.LogError("SUseSplTarget: spell wasn't found for object " + GetType() + " : " + m_InstanceId + " ;spell = " + spellId);
        }
    }

    protected void SActSpl(byte spellId, Vector3Short firstPoint, Vector3Short secondPoint, ushort serverTime)
    {
        // Only activatable spells qualify; anything else is logged as not found.
        SpellActivateBase spell = GetSpellById(spellId) as SpellActivateBase;
        if (spell != null)
        {
            spell.StartUsingSpellFromServer(serverTime, firstPoint.GetFloatVector(), secondPoint.GetFloatVector());
        }
        else
        {
            Debug.LogError("SActSpl: spell wasn't found for object " + GetType() + " : " + m_InstanceId + " ;spell = " + spellId);
        }
    }

    protected void SUpdSpl(byte spellId, Vector3Short touchPoint)
    {
        SpellActivateBase spell = GetSpellById(spellId) as SpellActivateBase;
        if (spell != null)
        {
            spell.UpdateUsingSpellFromServer(touchPoint.GetFloatVector());
        }
        else
        {
            Debug.LogError("SUpdSpl: spell wasn't found for object " + GetType() + " : " + m_InstanceId + " ;spell = " + spellId);
        }
    }

    protected void SStpSpl(byte spellId)
    {
        SpellActivateBase spell = GetSpellById(spellId) as SpellActivateBase;
        if (spell != null)
        {
            spell.StopUsingSpell();
        }
        else
        {
            Debug.LogError("SStpSpl: spell wasn't found for object " + GetType() + " : " + m_InstanceId + " ;spell = " + spellId);
        }
    }

    /// <summary>
    /// Removes the first buff matching parent and spell id, recording reason as its destroy type;
    /// an unknown parent is ignored.
    /// </summary>
    public void SRB(byte spellId, ushort parent, byte reason)
    {
        BaseObject parentObj = m_MyGameManager.GetObjectById(parent);
        if (parentObj != null)
        {
            for (int i = 0; i < m_MobBuffs.Count; i++)
            {
                BuffBase buff = m_MobBuffs[i];
                if (buff.m_Parent == parentObj && buff.GetSpellUniqueId() == spellId)
                {
                    buff.SetDestroyType((SpellTrigger.DestroyType)reason);
                    buff.RemoveBuff(m_MobBuffs);
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Resolves the template from the parent's id list and passes it to AddBuff, which copies it.
    /// </summary>
    public void ServerAddBuff(byte spellId, ushort parent)
    {
        BaseObject parentObj = m_MyGameManager.GetObjectById(parent);
        if (parentObj != null)
        {
            var buff = parentObj.GetSpellById(spellId) as BuffBase;
            if (buff != null)
            {
                AddBuff(buff);
            }
        }
    }

    public void ServerApplySpecialEffect(byte spellId, ushort target)
    {
        var spell = GetSpellById(spellId);
        if (spell != null)
        {
            var mob = m_MyGameManager.GetObjectById(target);
            if (mob != null)
            {
                spell.ApplySpecialEffectOnTarget(mob);
            }
            else
            {
                Debug.LogError("Mob wasn't found in special effect " + target);
            }
        }
        else
        {
            Debug.LogError("Spell wasn't found in special effect " + spellId);
        }
    }

    public void ServerApplySpecialEffect(byte spellId, ushort target, Vector3 firstVector, Vector3 secondVector)
    {
        var spell = GetSpellById(spellId);
        if (spell != null)
        {
            var mob = m_MyGameManager.GetObjectById(target);
            if (mob != null)
            {
                spell.ApplySpecialEffectOnTarget(mob, firstVector, secondVector);
            }
            else
            {
                Debug.LogError("Mob wasn't found in special effect " + target);
            }
        }
        else
        {
            Debug.LogError("Spell wasn't found in special effect " + spellId);
        }
    }

    /// <summary>
    /// arg[0] is the spell id byte; the whole array, id included, goes to the spell.
    /// </summary>
    public void ServerSpellCustomMessage(params object[] arg)
    {
        var spell = GetSpellById((byte) arg[0]);
        if (spell != null)
        {
            spell.CustomMessageReceived(arg);
        }
        else
        {
            Debug.LogError("Spell wasn't found in special effect " + arg[0]);
        }
    }
    #endregion

    #region Send Spell

    public void SendActiveItemRequest(Vector3 firstPoint, Vector3 secondPoint)
    {
        m_MyGameManager.SendRPCToServer(this, (byte)UnnyMessages.ClientUseItem, new Vector3Short(firstPoint), new Vector3Short(secondPoint), UnnyNet.m_ServerTime);
    }

    /// <summary>
    /// Server-time offset for cloned casts.
    /// </summary>
    private const int CloneDifference = 5;

    public void CreateClonedSpellMethod(ElementBase spell, Vector3 firstPoint, Vector3 secondPoint)
    {
        // The ushort cast wraps: server time 65533 plus 5 becomes 2.
        var gameTime = (ushort)(UnnyNet.m_ServerTime + CloneDifference);
        spell.CreateSpellFromServer(gameTime, firstPoint, secondPoint);
    }

    public void CreateClonedSpellMethod(ElementBase spell, Vector3 firstPoint, BaseObject target)
    {
        var gameTime = (ushort)(UnnyNet.m_ServerTime + CloneDifference);
        spell.CreateSpellFromServer(gameTime, firstPoint, target);
    }

    public void CreateClonedSpellMethod(ElementBase spell, Vector3 firstPoint, Vector3 secondPoint, Vector3 thirdPoint)
    {
        var gameTime = (ushort)(UnnyNet.m_ServerTime + CloneDifference);
        spell.CreateSpellFromServer(gameTime, firstPoint, secondPoint, ref thirdPoint);
    }

    /// <summary>
    /// With no target, only a non-deciding side sends a request, carrying target id 0; the deciding
    /// side does nothing. With a target, the deciding side validates at once via
    /// CreateSpellMethodTarget and others send ClientUseSpellTarget.
    /// </summary>
    public void SendSpellRequest(ElementBase spell, BaseObject target)
    {
        if (_MyGameManager != null)
        {
            if (target == null)
            {
                if (!_MyGameManager.IsResponsibleForDecisions())
                {
                    m_MyGameManager.SendRPCToServer(this, (byte)UnnyMessages.ClientUseSpellTarget,
                                                    spell.GetSpellUniqueId(), (ushort)0, UnnyNet.m_ServerTime);
                }
            }
            else if (_MyGameManager.IsResponsibleForDecisions())
            {
                CreateSpellMethodTarget(spell, target, null);
            }
            else
            {
                m_MyGameManager.SendRPCToServer(this, (byte)UnnyMessages.ClientUseSpellTarget, spell.GetSpellUniqueId(), target.m_InstanceId, UnnyNet.m_ServerTime);
            }
        }
    }

    /// <summary>
    /// The deciding side validates and creates at once; others send the points packed as
    /// Vector3Short together with the server time.
    /// </summary>
    public void SendSpellRequest(ElementBase spell, Vector3 firstPoint, Vector3 secondPoint)
    {
        if (_MyGameManager != null)
        {
            if (_MyGameManager.IsResponsibleForDecisions())
            {
                CreateSpellMethod(spell, firstPoint, secondPoint, null);
            }
            else
            {
                m_MyGameManager.SendRPCToServer(this, (byte)UnnyMessages.ClientUseSpell,
                                                spell.GetSpellUniqueId(), new Vector3Short(firstPoint),
                                                new Vector3Short(secondPoint), UnnyNet.m_ServerTime);
            }
        }
    }

    public void SendSpellRequest(ElementBase spell, Vector3 firstPoint, Vector3 secondPoint, Vector3 thirdPoint)
    {
        if (_MyGameManager != null)
        {
            if (_MyGameManager.IsResponsibleForDecisions())
            {
                CreateSpellMethod(spell, firstPoint, secondPoint, thirdPoint, null);
            }
            else
            {
                m_MyGameManager.SendRPCToServer(this, (byte)UnnyMessages.ClientUseSpell3, spell.GetSpellUniqueId(),
                                                new Vector3Short(firstPoint),
                                                new Vector3Short(secondPoint), new Vector3Short(thirdPoint),
                                                UnnyNet.m_ServerTime);
            }
        }
    }

    /// <summary>
    /// The additional request is sent without a server time.
    /// </summary>
    public void SendSpellAdditionalRequest(ElementBase spell, Vector3 firstPoint, Vector3 secondPoint)
    {
        if (_MyGameManager != null)
        {
            if (_MyGameManager.IsResponsibleForDecisions())
            {
                CreateSpellMethod2(spell, firstPoint, secondPoint, null);
            }
            else
            {
                m_MyGameManager.SendRPCToServer(this, (byte)UnnyMessages.ClientUseSpell2,
                                                spell.GetSpellUniqueId(), new Vector3Short(firstPoint),
                                                new Vector3Short(secondPoint));
            }
        }
    }

    /// <summary>
    /// The deciding side broadcasts to nearby clients first, then starts the spell locally.
    /// </summary>
    public void SendActivatedSpellRequest(SpellActivateBase spell, Vector3 firstPoint, Vector3 secondPoint)
    {
        if (_MyGameManager != null)
        {
            if (_MyGameManager.IsResponsibleForDecisions())
            {
                m_MyGameManager.SendSpellsRPCOnlyToCloseTargets(this, spell, (byte)UnnyMessages.ServerActivateSpell,
                                                spell.GetSpellUniqueId(),
                                                new Vector3Short(firstPoint), new Vector3Short(secondPoint),
                                                UnnyNet.m_ServerTime);
                spell.StartUsingSpellFromServer(UnnyNet.m_ServerTime, firstPoint, secondPoint);
            }
            else
            {
                m_MyGameManager.SendRPCToServer(this, (byte)UnnyMessages.ClientActivateSpell,
                                                spell.GetSpellUniqueId(),
                                                new Vector3Short(firstPoint), new Vector3Short(secondPoint));
            }
        }
    }

    /// <summary>
    /// On the deciding side the update or stop is applied first and then broadcast to all
    /// connections; elsewhere the touch point and stopped flag go to the server in one message.
    /// </summary>
    public void SendUpdateSpellRequest(SpellActivateBase spell, Vector3 touchPoint, bool stopped = false)
    {
        if (_MyGameManager != null)
        {
            if (_MyGameManager.IsResponsibleForDecisions())
            {
                if (!stopped)
                {
                    spell.UpdateUsingSpellFromServer(touchPoint);
                    m_MyGameManager.SendRPCToAllConnection(this, (byte)UnnyMessages.ServerUpdateSpell,
                                                           spell.GetSpellUniqueId(),
                                                           new Vector3Short(touchPoint));
                }
                else
                {
                    spell.StopUsingSpell();
                    m_MyGameManager.SendRPCToAllConnection(this, (byte)UnnyMessages.ServerStopSpell,
                                                           spell.GetSpellUniqueId());
                }
            }
            else
            {
                m_MyGameManager.SendRPCToServer(this, (byte)UnnyMessages.ClientUpdateSpell, spell.GetSpellUniqueId(),
                                                new Vector3Short(touchPoint), stopped);
            }
        }
    }

    /// <summary>
    /// Looks for this object's own BuffElectricShield (parent is this) and sends its event to the
    /// mob; does nothing if either is missing.
    /// </summary>
    protected void SSEv(byte spellId, ushort instanceId)
    {
        var buffShield = GetBuff(this, spellId) as BuffElectricShield;
        if (buffShield != null)
        {
            var mob = m_MyGameManager.GetMobById(instanceId);
            if (mob != null)
            {
                buffShield.SpellEventToTarget(mob);
            }
        }
    }

    public void SpellEventToTarget(ElementBase spell, ushort instanceId)
    {
        // Sent only to clients near the spell.
        m_MyGameManager.SendSpellsRPCOnlyToCloseTargets(this, spell, (byte)UnnyMessages.ServerSpellEvent,
            spell.GetSpellUniqueId(), instanceId);
    }
    #endregion

    #endregion

    #region WEAPONS
    public bool DoYouUseWeapon()
    {
        if (DoYouUseBow() || DoYouUseDualSwords() || DoYouUseTwoHandedWeapon())
        {
            return true;
        }
        return false;
    }

    public bool DoYouUseSwordType()
    {
        return true;
    }

    public bool DoYouUseDualSwords()
    {
        return true;
    }

    public bool DoYouUseTwoHandedWeapon()
    {
        return true;
    }

    public bool DoYouUseBow()
    {
        return true;
    }

    public bool DoYouUseShield()
    {
        return true;
    }
    #endregion

    public virtual void SetCooldownOnMainSpell(ElementBase spell)
    {
    }

    #region Save/Load

    /// <summary>
    /// Writes enable, show_hp, level, buff permission and the runtime type name. "buffs" is a bool
    /// here, unlike the array Deserialize reads under the same key.
    /// </summary>
    public virtual JSONClass SaveToSceneLoader()
    {
        JSONClass totalJson = new JSONClass();
        totalJson["enable"].AsBool = enabled;
        totalJson["show_hp"].AsBool = m_ShowHPBar;
        totalJson["l"].AsInt = m_Level;
        totalJson["buffs"].AsBool = m_CanApplyBuffs;
        totalJson["class"] = GetType().ToString();
        return totalJson;
    }

    public virtual void LoadFromSceneLoader(JSONClass node, SceneLoader loader)
    {
        // Reads the same keys except "class"; SetLevel is called so overrides can react to the
        // level.
        enabled = node["enable"].AsBool;
        m_ShowHPBar = node["show_hp"].AsBool;        
        m_CanApplyBuffs = node["buffs"].AsBool;
        SetLevel(node["l"].AsInt);
    }

    public virtual JSONClass GetMyJson(JSONClass totalJson)
    {
        return null;
    }

    public virtual JSONClass GetMyJsonInPlanet()
    {
        return null;
    }
    #endregion

    public virtual Vector3 GetLocalPosition()
    {
        // Zero before Awake has cached the transform.
        return m_Transform != null ? m_Transform.localPosition : Vector3.zero;
    }

    public virtual Vector3 GetPosition()
    {
        // Adds the manager transform's local position to this object's local position.
        return m_Transform.localPosition + m_MyGameManager.m_Transform.localPosition;
    }

    public virtual void SetLocalPosition(Vector3 position)
    {
        m_Transform.localPosition = position;
    }

    public virtual bool TryToSetLocalPosition(Vector3 pos)
    {
        SetLocalPosition(pos);
        return true;
    }

    public virtual void ApplyBaseBuildingInfo(BuildingsInfo.BuildingInfoCommon info)
    {
        SetLevel(info.m_Level);
        // Building health is scaled by the manager's factor and rounded to nearest: 1000 at scale
        // 1.25 gives 1250. Armor and resistance go into the base characteristics.
        MaxHitPoints = (int)(info.m_HitPoints * m_MyGameManager.GetBuildingsHPScale() + 0.5f);
        m_Characteristics.m_Characteristics[(int)CharacteristicType.Armor] = info.m_Armor;        
        m_Characteristics.m_Characteristics[(int)CharacteristicType.Resistance] = info.m_Resistance;
    }

    public virtual string GetName()
    {
        return string.Empty;
    }

    public virtual bool isShowShield()
    {
        return false;
    }

    public virtual string GetSkinForSpells()
    {
        return null;
    }

    public virtual string GetSkinForModel()
    {
        return null;
    }

    //Moving buildings

    public virtual bool IsStandingAtPoint(int key)
    {
        // Compares with the hex key being dragged over, not the committed one.
        return m_BuildPosition.m_Key == key;
    }

    public BaseObject GiveSpellRealParent()
    {
        // While an electric clone spell is cloning, the clone stands in as the spell parent;
        // otherwise this object.
        var clone = GetSpellByType(SpellType.ElectricClone) as SpellElectricClone;
        if (clone != null && clone.IsCloningSpellRightNow())
        {
            return clone.m_MyClone;
        }
        return this;
    }

    #region Trampoline At Spaceport
    public void TrampolineObject(Vector3 m_JumpFrom, Vector3 m_JumpTo)
    {
        m_MyGameManager.m_ZeroPlayer.ApplyTrampoline(this, m_JumpFrom, m_JumpTo);
    }
    #endregion

    #region Server Spell Effects
    /// <summary>
    /// Sent as bytes, so each member's position is its id on the wire; inserting or reordering
    /// shifts every later id for all peers.
    /// </summary>
    public enum UnnyMessages
    {
        ClientUseItem,
        ClientUseSpell,
        ClientUseSpell2,
        ClientUseSpell3,
        ClientActivateSpell,
        ClientUpdateSpell,

        ServerActivateSpell,
        ServerUseSpell,
        ServerUseSpell2,
        ServerUseSpell3,
        ServerUpdateSpell,
        ServerStopSpell,

        ServerRemoveBuff,
        ServerKillObject,
        ServerReflectSpell,
        ServerUseItem,
        ServerSpellEvent,
        ServerSetHP,
        ServerError,
        ServerSyncActiveTrap,
        ServerPauseTrap,
        ServerRemoveSpellObject,
        ClientAskedForCemetery,
        ServerItemTakeOff,
        ServerItemPutOn,

        ServerMovePlayer,
        ServerPickUpActiveItem,
        ServerPickUpItem,
        ServerGivePlayerItem,

        SyncPositionFromServer,
        SyncPositionFromClient,
        ServerPushMob,
        SyncGlobalState,
        ServerCastSpell,
        ServerRotateTowerAroundX,
        ServerRotateTower,
        ServerTransformFromTree,
        ServerUpdateForceField,
        ServerRessurectObject,
        TreeMobTransform,
        ClientUsePortal,
        ServerTeleport,
        ClientPressButton,
        ClientUpdateGuildInfo,
        ServerUpdateGuildInfo,
        ClientDropFlag,
        ClientCharWasRemovedFromGuild,
        ServerAddBuff,
        ServerSpeedHackMessage,
        ServerSpeedHackBan,
        ServerSpeedHackWallBreak,
        ServerRessurectObjectInPosition,
        TrampolineObject,
        ServerSpecialEffect,
        ServerCustomSpellMessage,
        ClientUseSpellTarget,
        ServerUseSpellTarget,
        ServerAggroSpell,
        ServerFullDeath,
        ServerApplyEffect,
        Teleport,
        ClientLetTeleport2,
        ActiveItemWasUsed,
        Count
    };

    /// <summary>
    /// The Attack bit in flag chooses the enemy path, otherwise the friend path; a missing target
    /// or spell is logged.
    /// </summary>
    private void ServerApplyEffect(ushort targetId, byte spellId, ushort damage, byte flag)
    {
        var target = m_MyGameManager.GetObjectById(targetId);
        if (target != null)
        {
            var spell = GetSpellById(spellId);
            if (spell != null)
            {
                if ((flag & (byte)HitType.Attack) != 0)//Hack to make sure that it was attack
                {
                    spell.ApplyEffectOnTargetEnemyForced(target, flag, damage);
                }
                else
                {
                    spell.ApplyEffectOnTargetFriendForced(target, flag, damage);
                }
            }
            else
            {
                Debug.LogError("No spell found for attack "+gameObject+" > "+spellId);
            }
        }
        else
        {
            Debug.LogError("No target found for attack " + gameObject + " > " + targetId);
        }
    }

    protected bool CanApplyCommands()
    {
        // Commands apply only after the arena stops waiting, before game over, and when the object
        // is not banned.
        return !m_MyGameManager.m_ArenaManager.IsArenaStillWaiting() && !IsBanned() &&
            !m_MyGameManager.m_ArenaManager.m_GameOver;
    }

    public sealed override object[] MessageWasReceived(byte cmdId, UnnyNet.MessageInfo info)
    {
        // The base class decodes the arguments, ApplyMessage acts on them, and the same array is
        // returned.
        object[] arg = base.MessageWasReceived(cmdId, info);
        ApplyMessage(cmdId, info, arg);
        return arg;
    }

    public virtual void ApplyMessage(byte cmdId, UnnyNet.MessageInfo info, object[] arg)
    {        
        // Each case checks info.m_DataSize and the runtime type of every argument before casting;
        // a mismatch is reported through WrongParameterError and nothing is applied. Ids with no
        // case fall through silently, so overrides can handle them.
        switch ((int)cmdId)
        {
            // Carries no arguments and is applied without checks.
            case (byte)UnnyMessages.ServerFullDeath:
                FullyKillObject();
                break;
            case (byte)UnnyMessages.ServerRessurectObject:
                // Only arg[1] is read as the percentage. Revival happens when dead or below
                // maximum health; malformed data is ignored without an error report.
                if (info.m_DataSize == 2 && arg[1] is byte)
                {
                    if (IsDead() || HitPoints < MaxHitPoints)
                    {
                        RessurectObject((byte)arg[1]);
                    }
                }
                break;
            case (byte)UnnyMessages.ServerActivateSpell:
                if (info.m_DataSize == 4 && arg[0] is byte && arg[1] is Vector3Short && arg[2] is Vector3Short &&
                    arg[3] is ushort)
                {
                    SActSpl((byte)arg[0], (Vector3Short)arg[1], (Vector3Short)arg[2], (ushort)arg[3]);
                }
                else
                {
                    UnnyNet.WrongParameterError(this, ((UnnyMessages)cmdId).ToString());
                }
                break;
            case (byte)UnnyMessages.ServerUseSpell:
                if (info.m_DataSize == 4 && arg[0] is byte && arg[1] is Vector3Short && arg[2] is Vector3Short &&
                    arg[3] is ushort)
                {
                    SUseSpl((byte)arg[0], (Vector3Short)arg[1], (Vector3Short)arg[2], (ushort)arg[3]);
                }
                else
                {
                    UnnyNet.WrongParameterError(this, ((UnnyMessages)cmdId).ToString());
                }
                break;
            case (byte)UnnyMessages.ServerUseSpell2:
                if (info.m_DataSize == 4 && arg[0] is byte && arg[1] is Vector3Short && arg[2] is Vector3Short &&
                    arg[3] is ushort)
                {
                    SUseSpl2((byte)arg[0], (Vector3Short)arg[1], (Vector3Short)arg[2], (ushort)arg[3]);
                }
                else
                {
                    UnnyNet.WrongParameterError(this, ((UnnyMessages)cmdId).ToString());
                }
                break;
            case (byte)UnnyMessages.ServerUseSpell3:
                if (info.m_DataSize == 5 && arg[0] is byte && arg[1] is Vector3Short && arg[2] is Vector3Short &&
                    arg[3] is Vector3Short && arg[4] is ushort)
                {
                    SUseSpl3((byte)arg[0], (Vector3Short)arg[1], (Vector3Short)arg[2], (Vector3Short)arg[3],
                             (ushort)arg[4]);
                }
                else
                {
                    UnnyNet.WrongParameterError(this, ((UnnyMessages)cmdId).ToString());
                }
                break;
            // Arguments are spell id, first point, target id and server time.
            case (byte)UnnyMessages.ServerUseSpellTarget:
                if (info.m_DataSize == 4 && arg[0] is byte && arg[1] is Vector3Short && arg[2] is ushort &&
                    arg[3] is ushort)
                {
                    SUseSplTarget((byte)arg[0], (Vector3Short)arg[1], (ushort)arg[2], (ushort)arg[3]);
                }
                else
                {
                    UnnyNet.WrongParameterError(this, ((UnnyMessages)cmdId).ToString());
                }
                break;
            case (byte)UnnyMessages.ServerUpdateSpell:
                if (info.m_DataSize == 2 && arg[0] is byte && arg[1] is Vector3Short)
                {
                    SUpdSpl((byte)arg[0], (Vector3Short)arg[1]);
                }
                else
                {
                    UnnyNet.WrongParameterError(this, ((UnnyMessages)cmdId).ToString());
                }
                break;
            case (byte)UnnyMessages.ServerStopSpell:
                if (info.m_DataSize == 1 && arg[0] is byte)
                {
                    SStpSpl((byte)arg[0]);
                }
                else
                {
                    UnnyNet.WrongParameterError(this, ((UnnyMessages)cmdId).ToString());
                }
                break;
            // Arguments are spell id, parent instance id and destroy reason.
            case (byte)UnnyMessages.ServerRemoveBuff:
                if (info.m_DataSize == 3 && arg[0] is byte && arg[1] is ushort && arg[2] is byte)
                {
                    SRB((byte)arg[0], (ushort)arg[1], (byte)arg[2]);
                }
                else
                {
                    UnnyNet.WrongParameterError(this, ((UnnyMessages)cmdId).ToString());
                }
                break;
            case (byte)UnnyMessages.ServerAddBuff:
                if (info.m_DataSize == 2 && arg[0] is byte && arg[1] is ushort)
                {
                    ServerAddBuff((byte)arg[0], (ushort)arg[1]);
                }
                else
                {
                    UnnyNet.WrongParameterError(this, ((UnnyMessages)cmdId).ToString());
                }
                break;
            // Arguments are killer id, kill time and two support ids, in the order ObjectWasKilled
            // sends them.
            case (byte)UnnyMessages.ServerKillObject:
                if (info.m_DataSize == 4 && arg[0] is ushort && arg[1] is ushort && arg[2] is ushort && arg[3] is ushort)
                {
                    SKill((ushort)arg[0], (ushort)arg[1], (ushort)arg[2], (ushort)arg[3]);
                }
                else
                {
                    UnnyNet.WrongParameterError(this, ((UnnyMessages)cmdId).ToString());
                }
                break;
            case (byte)UnnyMessages.ServerReflectSpell:
                if (info.m_DataSize == 7 && arg[0] is byte && arg[1] is ushort && arg[2] is ushort && arg[3] is ushort &&
                    arg[4] is Vector3Short && arg[5] is Vector3Short && arg[6] is ushort)
                {
                    SRflSpl((byte)arg[0], (ushort)arg[1], (ushort)arg[2], (ushort)arg[3], (Vector3Short)arg[4],
                            (Vector3Short)arg[5], (ushort)arg[6]);
                }
                else
                {
                    UnnyNet.WrongParameterError(this, ((UnnyMessages)cmdId).ToString());
                }
                break;
            case (byte)UnnyMessages.ServerAggroSpell:
                if (info.m_DataSize == 6 && arg[0] is byte && arg[1] is ushort && arg[2] is ushort && arg[3] is ushort &&
                    arg[4] is Vector3Short && arg[5] is ushort)
                {
                    SAggroSpellFromServer((byte)arg[0], (ushort)arg[1], (ushort)arg[2], (ushort)arg[3],
                            (Vector3Short)arg[4], (ushort)arg[5]);
                }
                else
                {
                    UnnyNet.WrongParameterError(this, ((UnnyMessages)cmdId).ToString());
                }
                break;
            case (byte)UnnyMessages.ServerUseItem:
                if (info.m_DataSize == 3 && arg[0] is Vector3Short && arg[1] is Vector3Short && arg[2] is ushort)
                {
                    SUseItm((Vector3Short)arg[0], (Vector3Short)arg[1], (ushort)arg[2]);
                }
                else
                {
                    UnnyNet.WrongParameterError(this, ((UnnyMessages)cmdId).ToString());
                }
                break;
            case (byte)UnnyMessages.ServerSpellEvent:
                if (info.m_DataSize == 2 && arg[0] is byte && arg[1] is ushort)
                {
                    SSEv((byte)arg[0], (ushort)arg[1]);
                }
                else
                {
                    UnnyNet.WrongParameterError(this, ((UnnyMessages)cmdId).ToString());
                }
                break;
            case (byte)UnnyMessages.ServerSetHP:
                if (info.m_DataSize == 1 && arg[0] is ushort)
                {
                    SHP((ushort)arg[0]);
                }
                else
                {
                    UnnyNet.WrongParameterError(this, ((UnnyMessages)cmdId).ToString());
                }
                break;
            case (byte)UnnyMessages.ServerError:
                if (info.m_DataSize == 1 && arg[0] is byte)
                {
                    SEr((byte)arg[0]);
                }
                else
                {
                    UnnyNet.WrongParameterError(this, ((UnnyMessages)cmdId).ToString());
                }
                break;
            case (byte)UnnyMessages.TrampolineObject:
                if (info.m_DataSize == 2 && arg[0] is Vector3Short && arg[1] is Vector3Short)
                {
                    TrampolineObject(((Vector3Short)arg[0]).GetFloatVector(), ((Vector3Short)arg[1]).GetFloatVector());
                }
                else
                {
                    UnnyNet.WrongParameterError(this, ((UnnyMessages)cmdId).ToString());
                }
                break;
            case (byte)UnnyMessages.ServerSpecialEffect:
                // Two layouts share this id and are told apart by size: five values carry two
                // vectors, three values carry none.
                if (info.m_DataSize == 5 && arg[0] is byte && arg[1] is ushort && arg[2] is Vector3Short && arg[3] is Vector3Short && arg[4] is ushort)
                {
                    ServerApplySpecialEffect((byte)arg[0], (ushort)arg[1], ((Vector3Short)arg[2]).GetFloatVector(), ((Vector3Short)arg[3]).GetFloatVector());
                }
                else if (info.m_DataSize == 3 && arg[0] is byte && arg[1] is ushort && arg[2] is ushort)
                {
                    ServerApplySpecialEffect((byte)arg[0], (ushort)arg[1]);
                }
                else
                {
                    UnnyNet.WrongParameterError(this, ((UnnyMessages)cmdId).ToString());
                }
                break;
            case (byte)UnnyMessages.ServerCustomSpellMessage:
                if (info.m_DataSize >= 1 && arg[0] is byte)
                {
                    ServerSpellCustomMessage(arg);
                }
                else
                {
                    UnnyNet.WrongParameterError(this, ((UnnyMessages)cmdId).ToString());
                }
                break;
            case (byte) UnnyMessages.ServerApplyEffect:
                // Arguments arrive as target, spell, amount and flag and are passed on in that
                // order.
                if (info.m_DataSize == 4 && arg[0] is ushort && arg[1] is byte && arg[2] is ushort && arg[3] is byte)
                {
                    ServerApplyEffect((ushort)arg[0], (byte)arg[1], (ushort)arg[2], (byte)arg[3]);
                }
                else
                {
                    UnnyNet.WrongParameterError(this, ((UnnyMessages)cmdId).ToString());
                }
                break;
        }
    }
    #endregion
}
