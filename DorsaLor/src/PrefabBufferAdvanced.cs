/*
 * Wraps the generic PrefabsBuffer so callers can fetch buffered prefab instances by enum and get
 * back a typed info object with often-used components already looked up. Each request gets a group
 * skin from PrefabManager and turns the enum into a prefab name. It then hands PrefabsBuffer a
 * constructor callback, which receives the buffer's list, the parent and an instance and builds a
 * PrefabsBuffer.PrefabInfo subclass whose Init caches components. Subclasses chain Init and
 * ReturnPrefab through base calls, so each level adds its own lookups or cleanup on top of its
 * parent's.
 */
using FENNOVO;
using UnityEngine;
using UnityEngine.UI;

public class PrefabBufferAdvanced
{
    #region Spells Common
    /// <summary>
    /// Spell prefabs get their name from GetStringFromEnum, while the PrefabUnsorted overloads
    /// below use ToString. The first argument to GetPrefabInfo is the group's skin from
    /// PrefabManager; the third is the caller's skin.
    /// </summary>
    static PrefabsBuffer.PrefabInfo GetInstantiatedPrefab(PrefabSpellsCommon type, string skin, object parent, PrefabsBuffer.PrefabConstructor constructor)
    {
        return PrefabsBuffer.GetPrefabInfo(PrefabManager.GetSkinFromGroup(PrefabGroup.spells_common), type.GetStringFromEnum(), skin, parent, constructor);
    }
    #endregion

    #region PrefabUnsorted

    /// <summary>
    /// Same routing as the spells overload, but in the PrefabUnsorted group, with the enum's
    /// ToString as the prefab name.
    /// </summary>
    static PrefabsBuffer.PrefabInfo GetInstantiatedPrefab(PrefabUnsorted type, string skin, object parent, PrefabsBuffer.PrefabConstructor constructor)
    {
        return PrefabsBuffer.GetPrefabInfo(PrefabManager.GetSkinFromGroup(PrefabGroup.PrefabUnsorted), type.ToString(), skin, parent, constructor);
    }

    /// <summary>
    /// Shares the PrefabUnsorted group with the overload above; only the enum type differs, so both
    /// reach the same buffer group with different names.
    /// </summary>
    static PrefabsBuffer.PrefabInfo GetInstantiatedPrefab(PrfUIUnsortBuffered type, string skin, object parent, PrefabsBuffer.PrefabConstructor constructor)
    {
        return PrefabsBuffer.GetPrefabInfo(PrefabManager.GetSkinFromGroup(PrefabGroup.PrefabUnsorted), type.ToString(), skin, parent, constructor);
    }
    #endregion

    #region heroSkinAssets
    /// <summary>
    /// Unlike the group-based overloads, the first argument here comes from StringBuffer for the
    /// given hero. The caller's skin is expanded by PrefabManager.GetHeroSkinFullName before it
    /// reaches the buffer, and the prefab name is passed as given.
    /// </summary>
    public static PrefabsBuffer.PrefabInfo GetInstantiatedHeroAsset(HeroType hero, string prefabName, string skin, object parent, PrefabsBuffer.PrefabConstructor constructor)
    {
        string buffSkin = StringBuffer.GetHeroAssets(hero);
        string currentSkin = PrefabManager.GetHeroSkinFullName(skin);
        return PrefabsBuffer.GetPrefabInfo(buffSkin, prefabName, currentSkin, parent, constructor);
    }
    #endregion

    /// <summary>
    /// Passes a null constructor, so the kind of info object that comes back is left to
    /// PrefabsBuffer.GetPrefabInfo.
    /// </summary>
    public static PrefabsBuffer.PrefabInfo GetInstantiatedPrefabDefault(PrefabSpellsCommon type, string skin, object parent)
    {
        return PrefabsBuffer.GetPrefabInfo(PrefabManager.GetSkinFromGroup(PrefabGroup.spells_common), type.GetStringFromEnum(), skin, parent, null);
    }

    /// <summary>
    /// Returns just the cached component, or null when no info came back. When addComponent is
    /// false, the result is also null if the instance has no T.
    /// </summary>
    public static T GetInstantiatedPrefab<T>(PrfUIUnsortBuffered type, string skin = null, object parent = null, bool addComponent = false) where T : Component
    {
        TypePrefabInfo<T> info = GetInstantiatedPrefabInfo<T>(type, skin, parent, addComponent);
        if (info != null) return info.m_Component;
        return null;
    }

    /// <summary>
    /// addComponent only chooses the callback: the Add variant attaches a new T to the instance,
    /// and the Get variant looks up an existing one. The as cast yields null if the buffer returns
    /// an info object of another type.
    /// </summary>
    public static TypePrefabInfo<T> GetInstantiatedPrefabInfo<T>(PrfUIUnsortBuffered type, string skin = null, object parent = null, bool addComponent = false) where T : Component
    {
        if (addComponent)
            return PrefabsBuffer.GetPrefabInfo(PrefabManager.GetSkinFromGroup(PrefabGroup.PrefabUnsorted), type.ToString(), skin, parent, TypePrefabInfoObjectConstructorAdd<T>) as TypePrefabInfo<T>;
        return PrefabsBuffer.GetPrefabInfo(PrefabManager.GetSkinFromGroup(PrefabGroup.PrefabUnsorted), type.ToString(), skin, parent, TypePrefabInfoObjectConstructorGet<T>) as TypePrefabInfo<T>;
    }

    /// <summary>
    /// Returns null when there is neither an existing instance nor a prefab to make one from, so
    /// the caller gets no info. m_AddComponent has to be set before Init, because
    /// TypePrefabInfo.Init reads it to choose between AddComponent and GetComponent.
    /// </summary>
    static TypePrefabInfo<T> TypePrefabInfoObjectConstructorAdd<T>(PrefabsBuffer.ListOfGameObjects list, object parent, GameObject instantiatedObject) where T : Component
    {
        if (instantiatedObject == null && list.m_Prefab == null) return null;

        TypePrefabInfo<T> info = new TypePrefabInfo<T>();
        info.m_AddComponent = true;
        info.Init(list, parent, instantiatedObject);
        return info;
    }

    /// <summary>
    /// Leaves m_AddComponent at its false default, so Init looks up an existing T; m_Component ends
    /// up null if the object has none. This variant is public, unlike the Add variant, so it can be
    /// passed as a constructor from elsewhere.
    /// </summary>
    public static TypePrefabInfo<T> TypePrefabInfoObjectConstructorGet<T>(PrefabsBuffer.ListOfGameObjects list, object parent, GameObject instantiatedObject) where T : Component
    {
        if (instantiatedObject == null && list.m_Prefab == null) return null;

        TypePrefabInfo<T> info = new TypePrefabInfo<T>();
        info.Init(list, parent, instantiatedObject);
        return info;
    }

    /// <summary>
    /// Spells version of the PrfUIUnsortBuffered wrapper above: it unwraps the typed info to its
    /// component, or returns null.
    /// </summary>
    public static T GetInstantiatedPrefab<T>(PrefabSpellsCommon type, string skin = null, object parent = null, bool addComponent = false) where T : Component
    {
        TypePrefabInfo<T> info = GetInstantiatedPrefabInfo<T>(type, skin, parent, addComponent);
        if (info != null) return info.m_Component;
        return null;
    }

    /// <summary>
    /// Uses the spells_common group with names from GetStringFromEnum; otherwise it matches the
    /// PrfUIUnsortBuffered version, including the null result from the as cast on a type mismatch.
    /// </summary>
    public static TypePrefabInfo<T> GetInstantiatedPrefabInfo<T>(PrefabSpellsCommon type, string skin = null, object parent = null, bool addComponent = false) where T : Component
    {
        if (addComponent)
            return PrefabsBuffer.GetPrefabInfo(PrefabManager.GetSkinFromGroup(PrefabGroup.spells_common), type.GetStringFromEnum(), skin, parent, TypePrefabInfoObjectConstructorAdd<T>) as TypePrefabInfo<T>;
        return PrefabsBuffer.GetPrefabInfo(PrefabManager.GetSkinFromGroup(PrefabGroup.spells_common), type.GetStringFromEnum(), skin, parent, TypePrefabInfoObjectConstructorGet<T>) as TypePrefabInfo<T>;
    }

    /// <summary>
    /// Arena prefabs are looked up in the arenastuff group, also named through GetStringFromEnum.
    /// </summary>
    public static TypePrefabInfo<T> GetInstantiatedPrefabInfo<T>(PrefabArenaStuff type, string skin = null, object parent = null, bool addComponent = false) where T : Component
    {
        if (addComponent)
            return PrefabsBuffer.GetPrefabInfo(PrefabManager.GetSkinFromGroup(PrefabGroup.arenastuff), type.GetStringFromEnum(), skin, parent, TypePrefabInfoObjectConstructorAdd<T>) as TypePrefabInfo<T>;
        return PrefabsBuffer.GetPrefabInfo(PrefabManager.GetSkinFromGroup(PrefabGroup.arenastuff), type.GetStringFromEnum(), skin, parent, TypePrefabInfoObjectConstructorGet<T>) as TypePrefabInfo<T>;
    }

    #region Constructors

    /// <summary>
    /// Info object that exposes one component of type T on the instance; m_AddComponent decides
    /// whether Init adds T or fetches it.
    /// </summary>
    public class TypePrefabInfo<T> : PrefabsBuffer.PrefabInfo where T : Component
    {
        public T m_Component;
        public bool m_AddComponent = false;

        public override void Init(PrefabsBuffer.ListOfGameObjects home, object parent, GameObject instantiatedObject)
        {
            base.Init(home, parent, instantiatedObject);
            // base.Init runs first, and this line reads m_GameObject after it. With m_AddComponent
            // true, the instance gets a new T from AddComponent rather than an existing one.
            m_Component = m_AddComponent ? m_GameObject.AddComponent<T>() : m_GameObject.GetComponent<T>();
        }
    }

    /// <summary>
    /// Base for spell visuals; it caches the AreaSpellBaseVisual, which is null when the prefab has
    /// none.
    /// </summary>
    public class PrefabInfoSpell : PrefabsBuffer.PrefabInfo
    {
        public AreaSpellBaseVisual m_AreaVisual;

        public override void Init(PrefabsBuffer.ListOfGameObjects home, object parent, GameObject instantiatedObject)
        {
            base.Init(home, parent, instantiatedObject);
            m_AreaVisual = m_GameObject.GetComponent<AreaSpellBaseVisual>();
        }

        /// <summary>
        /// Forwards the spell to the cached visual; for a prefab without AreaSpellBaseVisual this
        /// does nothing rather than throwing.
        /// </summary>
        public void InitWithSpell(ElementBase spell)
        {
            if (m_AreaVisual != null)
                m_AreaVisual.InitWithSpell(spell);
        }
    }


    /// <summary>
    /// Floor item info that caches the sphere collider, LOD object and ItemOnTheFloor in one Init,
    /// so later users skip the GetComponent calls; any of them is null if absent.
    /// </summary>
    public class PrefabInfoFloorItem : PrefabsBuffer.PrefabInfo
    {
        public SphereCollider m_Collider;
        public LODObject m_LodObject;
        public ItemOnTheFloor m_FloorItem;

        public override void Init(PrefabsBuffer.ListOfGameObjects home, object parent, GameObject instantiatedObject)
        {
            base.Init(home, parent, instantiatedObject);
            m_Collider = m_GameObject.GetComponent<SphereCollider>();
            m_LodObject = m_GameObject.GetComponent<LODObject>();
            m_FloorItem = m_GameObject.GetComponent<ItemOnTheFloor>();
        }
    }

    /// <summary>
    /// UI info that caches the RectTransform and five optional interfaces. GetComponent with an
    /// interface type returns a component implementing it, or null.
    /// </summary>
    public class PrefabInfoRUI : PrefabsBuffer.PrefabInfo
    {
        public RectTransform m_RectTransform;
        public IBufferable m_IBufferable;
        public IUpdateble m_IUpdateble;
        public ITutorialBlocker m_ITutBlocker;
        public ISwitchable m_ISwitchable;
        public iDatable m_IDatable;

        public override void Init(PrefabsBuffer.ListOfGameObjects home, object parent, GameObject instantiatedObject)
        {
            base.Init(home, parent, instantiatedObject);
            // The as cast yields null when the transform is a plain Transform rather than a
            // RectTransform.
            m_RectTransform = m_Transform as RectTransform;
            m_IBufferable = m_GameObject.GetComponent<IBufferable>();
            m_IUpdateble = m_GameObject.GetComponent<IUpdateble>();
            m_ITutBlocker = m_GameObject.GetComponent<ITutorialBlocker>();
            m_ISwitchable = m_GameObject.GetComponent<ISwitchable>();
            m_IDatable = m_GameObject.GetComponent<iDatable>();
        }

        /// <summary>
        /// base.ReturnPrefab runs before the bufferable component clears itself; objects without
        /// IBufferable are returned with no extra cleanup.
        /// </summary>
        public override void ReturnPrefab()
        {
            base.ReturnPrefab();
            if (m_IBufferable != null)
                m_IBufferable.ClearForBuffer();
        }
    }

    /// <summary>
    /// Adds the CharButton on top of everything PrefabInfoRUI caches; GetInstantiatedRUI builds
    /// this type for BtnChar.
    /// </summary>
    public class PrefabInfoButton : PrefabInfoRUI
    {
        public CharButton m_CharButton;

        public override void Init(PrefabsBuffer.ListOfGameObjects home, object parent, GameObject instantiatedObject)
        {
            base.Init(home, parent, instantiatedObject);
            m_CharButton = m_GameObject.GetComponent<CharButton>();
        }
    }

    /// <summary>
    /// Toggle variant that GetInstantiatedRUI builds for the two TglCharCountTime types.
    /// </summary>
    public class PrefabInfoToggle : PrefabInfoRUI
    {
        public CharToggle m_CharToggle;

        public override void Init(PrefabsBuffer.ListOfGameObjects home, object parent, GameObject instantiatedObject)
        {
            base.Init(home, parent, instantiatedObject);
            m_CharToggle = m_GameObject.GetComponent<CharToggle>();
        }
    }

    /// <summary>
    /// Shield info holding its transform follower and particle settings; PrefabInfoShieldsFire
    /// extends it.
    /// </summary>
    public class PrefabInfoShields : PrefabsBuffer.PrefabInfo
    {
        public LocalTransformFollower m_Follower;
        public ParticlesSettingsChange m_Particles;

        public override void Init(PrefabsBuffer.ListOfGameObjects home, object parent, GameObject instantiatedObject)
        {
            base.Init(home, parent, instantiatedObject);
            m_Follower = m_GameObject.GetComponent<LocalTransformFollower>();
            m_Particles = m_GameObject.GetComponent<ParticlesSettingsChange>();
        }
    }

    public class PrefabInfoShieldsFire : PrefabInfoShields
    {
        public SoundPlayerWithActivation m_Sounds;

        public override void Init(PrefabsBuffer.ListOfGameObjects home, object parent, GameObject instantiatedObject)
        {
            base.Init(home, parent, instantiatedObject);
            // Found with GetComponentInChildren, so the sound player can be on the root or on a
            // child. The other lookups in this class hierarchy only check the root object.
            m_Sounds = m_GameObject.GetComponentInChildren<SoundPlayerWithActivation>();
        }
    }

    /// <summary>
    /// Ball spell info. Its Init adds the trigger component in code rather than expecting it on the
    /// prefab.
    /// </summary>
    public class PrefabInfoBallObject : PrefabInfoSpell
    {
        public BallMovement m_BallMovement;
        public SpellTriggerBallTarget m_TriggerBall;

        public override void Init(PrefabsBuffer.ListOfGameObjects home, object parent, GameObject instantiatedObject)
        {
            base.Init(home, parent, instantiatedObject);
            m_BallMovement = m_GameObject.GetComponent<BallMovement>();
            // AddComponent runs in every Init, so the trigger is created in code and linked to the
            // ball's movement at once. It starts disabled and stays off until something enables
            // it. If the prefab has no BallMovement, m_BallMove is set to null.
            m_TriggerBall = m_GameObject.AddComponent<SpellTriggerBallTarget>();
            m_TriggerBall.m_BallMove = m_BallMovement;
            m_TriggerBall.enabled = false;
        }


        /// <summary>
        /// Clears the trigger and the ball movement after the base return. A missing BallMovement
        /// is logged with the object and its home prefab instead of throwing.
        /// </summary>
        public override void ReturnPrefab()
        {
            base.ReturnPrefab();
            m_TriggerBall.ClearEffect();
            if (m_BallMovement == null)
                Debug.LogError("ERROR: NO BallMovement for " + m_GameObject + " ? " + m_HomeList.m_Prefab);
            else
                m_BallMovement.ClearEffect();
        }
    }

    #region Areas

    /// <summary>
    /// Area spell that also caches its SphereCollider; it inherits the added SpellTriggerArea from
    /// PrefabInfoAreaSpell.
    /// </summary>
    public class PrefabInfoAreaSphereCollider : PrefabInfoAreaSpell
    {
        public SphereCollider m_Collider;

        public override void Init(PrefabsBuffer.ListOfGameObjects home, object parent, GameObject instantiatedObject)
        {
            base.Init(home, parent, instantiatedObject);
            m_Collider = m_GameObject.GetComponent<SphereCollider>();
        }
    }

    /// <summary>
    /// Area spell that also caches a BallMovement; GetInstantiatedIceStorm builds this type.
    /// </summary>
    public class PrefabInfoBallMovementArea : PrefabInfoAreaSpell
    {
        public BallMovement m_BallMovement;

        public override void Init(PrefabsBuffer.ListOfGameObjects home, object parent, GameObject instantiatedObject)
        {
            base.Init(home, parent, instantiatedObject);
            m_BallMovement = m_GameObject.GetComponent<BallMovement>();
        }
    }

    /// <summary>
    /// Base for the area variants: each instance gets a SpellTriggerArea added in Init, and
    /// ReturnPrefab clears that trigger's effect after the base return.
    /// </summary>
    public class PrefabInfoAreaSpell : PrefabInfoSpell
    {
        public SpellTriggerArea m_TriggerArea;

        public override void Init(PrefabsBuffer.ListOfGameObjects home, object parent, GameObject instantiatedObject)
        {
            base.Init(home, parent, instantiatedObject);
            // Subclasses rely on this field being set once their base.Init returns, as the
            // ColliderAlwaysOn variant does.
            m_TriggerArea = m_GameObject.AddComponent<SpellTriggerArea>();
        }
        public override void ReturnPrefab()
        {
            base.ReturnPrefab();
            m_TriggerArea.ClearEffect();
        }
    }

    public class PrefabInfoAreaSpellColliderAlwaysOn : PrefabInfoAreaSpell
    {
        public override void Init(PrefabsBuffer.ListOfGameObjects home, object parent, GameObject instantiatedObject)
        {
            base.Init(home, parent, instantiatedObject);
            // Must come after base.Init, because m_TriggerArea exists only once
            // PrefabInfoAreaSpell.Init has added it. This replaces whatever the trigger held for
            // the flag.
            m_TriggerArea.m_TurnOffColliderForClient = false;
        }
    }

    /// <summary>
    /// FireWallAppearanceAnimation is added in code, not looked up, so the prefab does not need to
    /// carry it.
    /// </summary>
    public class PrefabInfoAreaSpellFireWall : PrefabInfoAreaSpell
    {
        public FireWallAppearanceAnimation m_FireWallAppearanceAnimation;

        public override void Init(PrefabsBuffer.ListOfGameObjects home, object parent, GameObject instantiatedObject)
        {
            base.Init(home, parent, instantiatedObject);
            m_FireWallAppearanceAnimation = m_GameObject.AddComponent<FireWallAppearanceAnimation>();
        }
    }

    public class PrefabInfoAreaSpellWave : PrefabInfoAreaSpell
    {
        public Distribution m_Distribution;

        public override void Init(PrefabsBuffer.ListOfGameObjects home, object parent, GameObject instantiatedObject)
        {
            base.Init(home, parent, instantiatedObject);
            m_Distribution = m_GameObject.GetComponent<Distribution>();
        }
    }

    /// <summary>
    /// Caches the wave's ParticleSystem components from the root and its children in one array; the
    /// array is empty, not null, when there are none.
    /// </summary>
    public class PrefabInfoAreaSpellFireWave : PrefabInfoAreaSpellWave
    {
        public ParticleSystem[] m_Particles;

        public override void Init(PrefabsBuffer.ListOfGameObjects home, object parent, GameObject instantiatedObject)
        {
            base.Init(home, parent, instantiatedObject);
            m_Particles = m_GameObject.GetComponentsInChildren<ParticleSystem>();
        }
    }

    public class PrefabInfoAreaSpellDestructionStart : PrefabInfoAreaSpell
    {
        public ObjDestructionWithStart m_DestructionWithStart;

        public override void Init(PrefabsBuffer.ListOfGameObjects home, object parent, GameObject instantiatedObject)
        {
            base.Init(home, parent, instantiatedObject);
            m_DestructionWithStart = m_GameObject.GetComponent<ObjDestructionWithStart>();
        }
    }

    /// <summary>
    /// Follower base for fire rings, electric cage and destruction with effect; each of those adds
    /// one more lookup after the follower.
    /// </summary>
    public class PrefabInfoAreaSpellFollower : PrefabInfoAreaSpell
    {
        public LocalTransformFollower m_Follower;

        public override void Init(PrefabsBuffer.ListOfGameObjects home, object parent, GameObject instantiatedObject)
        {
            base.Init(home, parent, instantiatedObject);
            m_Follower = m_GameObject.GetComponent<LocalTransformFollower>();
        }
    }

    public class PrefabInfoAreaSpellFireRings : PrefabInfoAreaSpellFollower
    {
        public FireRingsBehaviour m_RingsBehavior;
        public override void Init(PrefabsBuffer.ListOfGameObjects home, object parent, GameObject instantiatedObject)
        {
            base.Init(home, parent, instantiatedObject);
            m_RingsBehavior = m_GameObject.GetComponent<FireRingsBehaviour>();
        }
    }

    public class PrefabInfoAreaSpellElectricCage : PrefabInfoAreaSpellFollower
    {
        public ElectricCageAnimation m_ElectricCageAnimation;

        public override void Init(PrefabsBuffer.ListOfGameObjects home, object parent, GameObject instantiatedObject)
        {
            base.Init(home, parent, instantiatedObject);
            m_ElectricCageAnimation = m_GameObject.GetComponent<ElectricCageAnimation>();
        }
    }

    public class PrefabInfoAreaSpellDestructionWithEffect : PrefabInfoAreaSpellFollower
    {
        public ObjDestructionWithEffect m_DestructionEffect;

        public override void Init(PrefabsBuffer.ListOfGameObjects home, object parent, GameObject instantiatedObject)
        {
            base.Init(home, parent, instantiatedObject);
            m_DestructionEffect = m_GameObject.GetComponent<ObjDestructionWithEffect>();
        }
    }

    /// <summary>
    /// Same ObjDestructionWithStart lookup as PrefabInfoAreaSpellDestructionStart, but it derives
    /// directly from PrefabsBuffer.PrefabInfo, so it has no spell visual and gets no
    /// SpellTriggerArea.
    /// </summary>
    public class PrefabInfoDestructionStart : PrefabsBuffer.PrefabInfo
    {
        public ObjDestructionWithStart m_DestructionWithStart;

        public override void Init(PrefabsBuffer.ListOfGameObjects home, object parent, GameObject instantiatedObject)
        {
            base.Init(home, parent, instantiatedObject);
            m_DestructionWithStart = m_GameObject.GetComponent<ObjDestructionWithStart>();
        }
    }

    /// <summary>
    /// Derives directly from PrefabsBuffer.PrefabInfo, so no SpellTriggerArea is added; it caches
    /// the prefab's own SphereCollider and TriggerCallback instead.
    /// </summary>
    public class PrefabInfoAreaSpellColliderTrigger : PrefabsBuffer.PrefabInfo
    {
        public SphereCollider m_SphereCollider;
        public TriggerCallback m_TriggerCallback;

        public override void Init(PrefabsBuffer.ListOfGameObjects home, object parent, GameObject instantiatedObject)
        {
            base.Init(home, parent, instantiatedObject);
            m_SphereCollider = m_GameObject.GetComponent<SphereCollider>();
            m_TriggerCallback = m_GameObject.GetComponent<TriggerCallback>();
        }

        /// <summary>
        /// Drops the callbacks registered on TriggerCallback once the base return has run.
        /// </summary>
        public override void ReturnPrefab()
        {
            base.ReturnPrefab();
            m_TriggerCallback.ClearCallbacks();
        }
    }

    /// <summary>
    /// Generic callback used by every typed getter below. The new() constraint lets it build any
    /// info subclass, and Init then runs that subclass's whole override chain. It returns null when
    /// there is neither an instance nor a prefab.
    /// </summary>
    public static T MainObjectConstructor<T>(PrefabsBuffer.ListOfGameObjects list, object parent, GameObject instantiatedObject) where T : PrefabsBuffer.PrefabInfo, new()
    {
        if (instantiatedObject == null && list.m_Prefab == null) return null;

        T info = new T();
        info.Init(list, parent, instantiatedObject);
        return info;
    }

    #endregion
    #endregion

    #region GetInstantiatedObjects

    #region Floor

    /// <summary>
    /// The floor item is fetched from the arenastuff group by the fixed name "ItemOnTheFloor", with
    /// no skin.
    /// </summary>
    public static PrefabInfoFloorItem GetInstantiatedFloorItem(object parent = null)
    {
        return PrefabsBuffer.GetPrefabInfo(PrefabManager.GetSkinFromGroup(PrefabGroup.arenastuff), "ItemOnTheFloor", null, parent, MainObjectConstructor<PrefabInfoFloorItem>) as PrefabInfoFloorItem;
    }

    #endregion

    #region RUI

    /// <summary>
    /// Picks the info type from the enum: TglCharCountTimePre and TglCharCountTimeScroll get
    /// PrefabInfoToggle, and BtnChar gets PrefabInfoButton. Any other value returns null without
    /// calling the buffer, so asking for an unlisted type yields null and takes no instance.
    /// </summary>
    public static PrefabInfoRUI GetInstantiatedRUI(PrfUIUnsortBuffered type, string skin = null, object parent = null)
    {
        switch (type)
        {
            case PrfUIUnsortBuffered.TglCharCountTimePre:
            case PrfUIUnsortBuffered.TglCharCountTimeScroll:
                return GetInstantiatedPrefab(type, skin, parent, MainObjectConstructor<PrefabInfoToggle>) as PrefabInfoToggle;
            case PrfUIUnsortBuffered.BtnChar:
                return GetInstantiatedPrefab(type, skin, parent, MainObjectConstructor<PrefabInfoButton>) as PrefabInfoButton;
        }
        return null;
    }

    #endregion


    #region Spells

    #region Common

    /// <summary>
    /// The shield getters differ only in the info type passed to MainObjectConstructor; the fire
    /// version also finds a sound player among the children.
    /// </summary>
    public static PrefabInfoShields GetInstantiatedShield(PrefabSpellsCommon type, string skin, object parent)
    {
        return GetInstantiatedPrefab(type, skin, parent, MainObjectConstructor<PrefabInfoShields>) as PrefabInfoShields;
    }

    public static PrefabInfoShieldsFire GetInstantiatedShieldFire(PrefabSpellsCommon type, string skin, object parent)
    {
        return GetInstantiatedPrefab(type, skin, parent, MainObjectConstructor<PrefabInfoShieldsFire>) as PrefabInfoShieldsFire;
    }

    /// <summary>
    /// Each call yields an info whose SpellTriggerBallTarget was added during Init and starts
    /// disabled.
    /// </summary>
    public static PrefabInfoBallObject GetInstantiatedBallObject(PrefabSpellsCommon type, string skin, object parent)
    {
        return GetInstantiatedPrefab(type, skin, parent, MainObjectConstructor<PrefabInfoBallObject>) as PrefabInfoBallObject;
    }

    #region Areas

    public static PrefabInfoAreaSphereCollider GetInstantiatedSphereColliderArea(PrefabSpellsCommon type, string skin, object parent)
    {
        return GetInstantiatedPrefab(type, skin, parent, MainObjectConstructor<PrefabInfoAreaSphereCollider>) as PrefabInfoAreaSphereCollider;
    }

    /// <summary>
    /// Accepts any PrefabSpellsCommon value. It builds a PrefabInfoBallMovementArea, which caches
    /// BallMovement on top of the area spell setup.
    /// </summary>
    public static PrefabInfoBallMovementArea GetInstantiatedIceStorm(PrefabSpellsCommon type, string skin, object parent)
    {
        return GetInstantiatedPrefab(type, skin, parent, MainObjectConstructor<PrefabInfoBallMovementArea>) as PrefabInfoBallMovementArea;
    }

    /// <summary>
    /// The only area getter with default skin and parent, so GetInstantiatedSpellArea(type) on its
    /// own is a valid call.
    /// </summary>
    public static PrefabInfoAreaSpell GetInstantiatedSpellArea(PrefabSpellsCommon type, string skin = null, object parent = null)
    {
        return GetInstantiatedPrefab(type, skin, parent, MainObjectConstructor<PrefabInfoAreaSpell>) as PrefabInfoAreaSpell;
    }

    /// <summary>
    /// Builds the always-on subclass but returns it typed as PrefabInfoAreaSpell. Callers see only
    /// the base fields, with m_TurnOffColliderForClient already set to false.
    /// </summary>
    public static PrefabInfoAreaSpell GetInstantiatedSpellAreaColliderAlwaysOn(PrefabSpellsCommon type, string skin, object parent)
    {
        return GetInstantiatedPrefab(type, skin, parent, MainObjectConstructor<PrefabInfoAreaSpellColliderAlwaysOn>) as PrefabInfoAreaSpell;
    }

    public static PrefabInfoAreaSpellFireWall GetInstantiatedFireWall(PrefabSpellsCommon type, string skin, object parent)
    {
        return GetInstantiatedPrefab(type, skin, parent, MainObjectConstructor<PrefabInfoAreaSpellFireWall>) as PrefabInfoAreaSpellFireWall;
    }

    /// <summary>
    /// Wave and fire wave share the Distribution lookup; the fire wave getter below adds the
    /// particle array.
    /// </summary>
    public static PrefabInfoAreaSpellWave GetInstantiatedWave(PrefabSpellsCommon type, string skin, object parent)
    {
        return GetInstantiatedPrefab(type, skin, parent, MainObjectConstructor<PrefabInfoAreaSpellWave>) as PrefabInfoAreaSpellWave;
    }
    public static PrefabInfoAreaSpellFireWave GetInstantiatedFireWave(PrefabSpellsCommon type, string skin, object parent)
    {
        return GetInstantiatedPrefab(type, skin, parent, MainObjectConstructor<PrefabInfoAreaSpellFireWave>) as PrefabInfoAreaSpellFireWave;
    }

    /// <summary>
    /// Builds the area-spell destruction variant, which has a SpellTriggerArea added.
    /// GetInstantiatedDestructionStartPrefab below builds the plain one without it.
    /// </summary>
    public static PrefabInfoAreaSpellDestructionStart GetInstantiatedDestructionStart(PrefabSpellsCommon type, string skin, object parent)
    {
        return GetInstantiatedPrefab(type, skin, parent, MainObjectConstructor<PrefabInfoAreaSpellDestructionStart>) as PrefabInfoAreaSpellDestructionStart;
    }

    /// <summary>
    /// This getter and the three after it build subclasses of PrefabInfoAreaSpellFollower; each
    /// cast keeps the subclass's extra field visible to the caller.
    /// </summary>
    public static PrefabInfoAreaSpellFollower GetInstantiatedFollower(PrefabSpellsCommon type, string skin, object parent)
    {
        return GetInstantiatedPrefab(type, skin, parent, MainObjectConstructor<PrefabInfoAreaSpellFollower>) as PrefabInfoAreaSpellFollower;
    }

    public static PrefabInfoAreaSpellFireRings GetInstantiatedFireRings(PrefabSpellsCommon type, string skin, object parent)
    {
        return GetInstantiatedPrefab(type, skin, parent, MainObjectConstructor<PrefabInfoAreaSpellFireRings>) as PrefabInfoAreaSpellFireRings;
    }

    public static PrefabInfoAreaSpellElectricCage GetInstantiatedElectricCage(PrefabSpellsCommon type, string skin, object parent)
    {
        return GetInstantiatedPrefab(type, skin, parent, MainObjectConstructor<PrefabInfoAreaSpellElectricCage>) as PrefabInfoAreaSpellElectricCage;
    }

    public static PrefabInfoAreaSpellDestructionWithEffect GetInstantiatedDestructionEffect(PrefabSpellsCommon type, string skin, object parent)
    {
        return GetInstantiatedPrefab(type, skin, parent, MainObjectConstructor<PrefabInfoAreaSpellDestructionWithEffect>) as PrefabInfoAreaSpellDestructionWithEffect;
    }

    public static PrefabInfoDestructionStart GetInstantiatedDestructionStartPrefab(PrefabSpellsCommon type, string skin, object parent)
    {
        return GetInstantiatedPrefab(type, skin, parent, MainObjectConstructor<PrefabInfoDestructionStart>) as PrefabInfoDestructionStart;
    }

    /// <summary>
    /// Returns the trigger-callback info, whose ReturnPrefab clears the callbacks after the base
    /// return.
    /// </summary>
    public static PrefabInfoAreaSpellColliderTrigger GetInstantiatedSpellColliderTrigger(PrefabSpellsCommon type, string skin, object parent)
    {
        return GetInstantiatedPrefab(type, skin, parent, MainObjectConstructor<PrefabInfoAreaSpellColliderTrigger>) as PrefabInfoAreaSpellColliderTrigger;
    }


    #endregion
    #endregion
    #endregion
    #endregion
}
