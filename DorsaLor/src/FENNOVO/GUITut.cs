/*
 * Holds the state of the current tutorial step and the overlay widgets that show it. Each Set
 * method first calls Stop, which sets the step to None, sets the owner window to Count and hides
 * the helper, arrow, way helper, focus, device, WSAD, header and talk widgets. It then records the
 * new step type and its parameters in public fields that other code reads. SetParent moves the
 * overlay under a scaling parent and resets its transform, and ForceHide resets it only when that
 * same parent asks. Per-frame updates reach only the arrow, and IsGestureRelevant checks touches
 * against the current Follow or Gesture step.
 */
namespace FENNOVO
{
    using UnityEngine;
    using UnityEngine.UI;
    using UnityEngine.Events;
    using DorsaLor.Quests.Info.ScrollTask;
    using static GameGestures;

    public class GUITut : MonoBehaviour, IUpdateble, IAttachable
    {
        public GUIHelper m_Helper;
        public GUIFocus m_Focus;
        public GUIArrow m_Arrow;
        public GUITutUIBlocker m_TutUIBlocker;
        public WayHelper3D m_WayHelper;
        /// <summary>
        /// Count means no owner window: Stop sets it back to Count, and SetUnlockHeroTalentTutorial
        /// is the only method here that assigns a real window (Talents).
        /// </summary>
        public GUICanvasWindow.WindowType m_TutOwner = GUICanvasWindow.WindowType.Count;
        public RectTransform m_Device;
        public RectTransform m_WSAD;
        public Text m_Header;
        public GUITalk m_Talk;
        /// <summary>
        /// Cached in Awake with an `as` cast, so it is null if the object has no RectTransform, and
        /// SetParent and ResetObjects would then throw.
        /// </summary>
        private RectTransform m_RTransform;
        /// <summary>
        /// Set in Start; together with m_Visible it gates isUpdateAllowed.
        /// </summary>
        private bool m_Started = false;
        private bool m_Visible = false;
        /// <summary>
        /// These non-serialized fields hold the parameters of the current step. Stop does not clear
        /// them, so a value from an earlier step stays until a later Set method overwrites it.
        /// </summary>
        [System.NonSerialized]
        public BuildingType m_BuildingType;
        [System.NonSerialized]
        public int m_Amount;
        [System.NonSerialized]
        public GestureType m_GestureType;
        [System.NonSerialized]
        public BaseObject m_Object;
        /// <summary>
        /// Target used by the proximity checks in IsGestureRelevant; when it is null, any touch
        /// position passes those checks.
        /// </summary>
        [System.NonSerialized]
        public Transform m_TObject;
        [System.NonSerialized]
        public HeroType m_HeroType;
        [System.NonSerialized]
        public SpellType m_SpellType;
        [System.NonSerialized]
        public bool m_AttackMobs;
        [System.NonSerialized]
        public int m_WaveNumber;
        [System.NonSerialized]
        public int m_WaveSlot;
        [System.NonSerialized]
        public MobType m_MType;
        [System.NonSerialized]
        public Vector3 m_Point;
        /// <summary>
        /// Parent from the latest SetParent call; ForceHide compares the caller against it.
        /// </summary>
        private ICanParentScale m_Parent;
        [System.NonSerialized]
        public int m_TalentId;
        [System.NonSerialized]
        public int m_SpellLevel;
        /// <summary>
        /// Assigned by the World, CheckTask, LetsFight, LeagueUpdate, RememberChest, BeforeBuild,
        /// BeforeEnvade and Goodluck setters; this class never invokes it.
        /// </summary>
        [System.NonSerialized]
        public UnityAction m_TutCallback;
        [System.NonSerialized]
        public int m_QuestId;

        /// <summary>
        /// Distance given to SetWalkingPathTutorial.
        /// </summary>
        [System.NonSerialized]
        public float m_PathDistance;
        /// <summary>
        /// Local position of the walking object at the moment SetWalkingPathTutorial runs.
        /// </summary>
        [System.NonSerialized]
        public Vector3 m_IniWayPathPosition;
        [System.NonSerialized]
        public ScrollTaskGroup m_ScrlTskGrp;

        /// <summary>
        /// Values are implicit, so the trailing comments give each entry's number; inserting an
        /// entry in the middle shifts the value of every later entry.
        /// </summary>
        public enum Tut
        {
            None,   // 0
            Joystick,   // 1
            Building,   // 2
            Gesture,    // 3
            Follow,     // 4
            BeforeLearnSpells,  // 5
            DealVictory,// 6
            DestroyMainHouse,   // 7
            ChangeName, // 8
            World,  // 9
            HireArmy,   // 10
            Way,    // 11
            PointToArenaBase,   // 12
            GoToArena,  // 13
            LearnTalent,    // 14
            WalkingPath,    // 15
            UnlockHeroTalent,   // 16
            CollectTaskReward,  // 17
            UpgradeSpell,   // 18
            CheckTask,  // 19
            LetsFight,   // 20
            PointToQuest,   // 21
            LeagueUpdate,   // 22
            RememberChest,  // 23
            BeforeBuild,    // 24
            BeforeEnvade,    // 25
            Envade,     // 26
            Goodluck,   // 27
            BattleRoyal_Fly,    // 28
            Blocking    // 29
        }

        private Tut m_TType;
        /// <summary>
        /// The private setter means only Awake, Stop and the Set methods change the step.
        /// </summary>
        public Tut TType
        {
            get { return m_TType; }
            private set { m_TType = value; }
        }

        public void ScaleChange()
        {
        }

        /// <summary>
        /// DontDestroyOnLoad keeps the overlay and its step state alive across scene loads; m_Talk
        /// is initialised before any Stop can call m_Talk.Stop.
        /// </summary>
        private void Awake()
        {
            m_RTransform = transform as RectTransform;
            TType = Tut.None;
            m_Talk.Init();
            DontDestroyOnLoad(gameObject);
        }

        private void Start()
        {
            m_Started = true;
        }

        private void OnEnable()
        {
            m_Visible = true;
        }

        public virtual bool isInitialized()
        {
            return m_Started;
        }

        /// <summary>
        /// False before Start has run and whenever the object is disabled, since OnEnable and
        /// OnDisable toggle m_Visible.
        /// </summary>
        public virtual bool isUpdateAllowed()
        {
            return isInitialized() && m_Visible;
        }

        /// <summary>
        /// Only the arrow is driven per frame, and only when its own gate allows it.
        /// </summary>
        public virtual void UpdateObject(float time)
        {
            if (m_Arrow != null && m_Arrow.isUpdateAllowed())
            {
                m_Arrow.UpdateObject(time);
            }
        }

        /// <summary>
        /// Registers with the parent, then reparents with worldPositionStays false so the local
        /// values stay. SetAsLastSibling puts the overlay after its siblings, which draws it on top
        /// of them. ResetObjects then restores the transform and hides the widgets.
        /// </summary>
        public void SetParent(ICanParentScale parent)
        {
            m_Parent = parent;
            m_Parent.AddAttachable(this);
            m_RTransform.SetParent(parent.GetRTransform(), false);
            m_RTransform.SetAsLastSibling();
            ResetObjects();
        }

        public void SetBuildingTutorial(BuildingType btype, int amount)
        {
            Stop();
            TType = Tut.Building;
            m_BuildingType = btype;
            m_Amount = amount;
        }

        public void SetJoystickTutorial()
        {
            Stop();
            TType = Tut.Joystick;
        }

        /// <summary>
        /// bobject must not be null, because its m_Transform is read.
        /// </summary>
        public void SetGestureTutorial(GestureType gesture, BaseObject bobject, HeroType htype, SpellType stype)
        {
            Stop();
            TType = Tut.Gesture;
            m_GestureType = gesture;
            m_Object = bobject;
            m_TObject = bobject.m_Transform;
            m_HeroType = htype;
            m_SpellType = stype;
        }
        
        /// <summary>
        /// This overload clears m_TObject, so the proximity checks in IsGestureRelevant are
        /// skipped; the other overload leaves m_Point at its earlier value.
        /// </summary>
        public void SetWayTutorial(BaseObject bobject, Vector3 point)
        {
            Stop();
            TType = Tut.Way;
            m_Object = bobject;
            m_Point = point;
            m_TObject = null;
        }

        public void SetWayTutorial(BaseObject bobject, Transform tgoal)
        {
            Stop();
            TType = Tut.Way;
            m_Object = bobject;
            m_TObject = tgoal;
        }

        public void SetPointToArenaBaseTutorial()
        {
            Stop();
            TType = Tut.PointToArenaBase;
        }
        
        public void SetBeforeLearnSpellsTutorial()
        {
            Stop();
            TType = Tut.BeforeLearnSpells;
        }
        
        public void SetFollowTutorial(Transform tobject, HeroType htype, SpellType stype)
        {
            Stop();
            TType = Tut.Follow;
            m_TObject = tobject;
            m_HeroType = htype;
            m_SpellType = stype;
        }
        
        public void SetMainHouseDestroyTutorial()
        {
            Stop();
            TType = Tut.DestroyMainHouse;
        }
        
        public void SetDealVictoryTutorial()
        {
            Stop();
            TType = Tut.DealVictory;
        }
        
        public void SetChangeNameTutorial()
        {
            Stop();
            TType = Tut.ChangeName;
        }

        public void SetWorldTutorial(UnityAction callback)
        {
            Stop();
            TType = Tut.World;
            m_TutCallback = callback;
        }
        
        public void SetHireArmyTutorial(bool attack, int waveNum, int waveSlot, MobType mtype)
        {
            Stop();
            TType = Tut.HireArmy;
            m_AttackMobs = attack;
            m_WaveNumber = waveNum;
            m_WaveSlot = waveSlot;
            m_MType = mtype;
        }
        
        public void SetArenaTutorial()
        {
            Stop();
            TType = Tut.GoToArena;
        }
        
        public void SetLearnTalentTutorial(int talId, HeroType ht)
        {
            Stop();
            TType = Tut.LearnTalent;
            m_TalentId = talId;
            m_HeroType = ht;
        }
        
        /// <summary>
        /// Clears m_TObject, like the point overload of SetWayTutorial, and records where the
        /// object stands as the step begins.
        /// </summary>
        public void SetWalkingPathTutorial(BaseObject bobj, Vector3 point, float distance)
        {
            Stop();
            TType = Tut.WalkingPath;
            m_Object = bobj;
            m_Point = point;
            m_TObject = null;
            m_PathDistance = distance;
            m_IniWayPathPosition = m_Object.GetLocalPosition();
        }
        
        public void SetUnlockHeroTalentTutorial(int talId, HeroType ht)
        {
            Stop();
            TType = Tut.UnlockHeroTalent;
            m_TalentId = talId;
            m_HeroType = ht;
            m_TutOwner = GUICanvasWindow.WindowType.Talents;
        }

        public void SetCollectTaskRewardTut(ScrollTaskGroup group)
        {
            Stop();
            TType = Tut.CollectTaskReward;
            m_ScrlTskGrp = group;
        }
        
        public void SetUpgradeSpellTut(HeroType ht, int talId, int spellLvl)
        {
            Stop();
            TType = Tut.UpgradeSpell;
            m_TalentId = talId;
            m_SpellLevel = spellLvl;
            m_HeroType = ht;
        }

        public void SetCheckTastTut(UnityAction tutComplete)
        {
            Stop();
            TType = Tut.CheckTask;
            m_TutCallback = tutComplete;
        }

        public void SetLetsFightTut(UnityAction tutComplete)
        {
            Stop();
            TType = Tut.LetsFight;
            m_TutCallback = tutComplete;
        }

        public void SetPointToQuestTut(int questId)
        {
            Stop();
            TType = Tut.PointToQuest;
            m_QuestId = questId;
        }

        public void SetLeagueUpdate(UnityAction tutComplete)
        {
            Stop();
            TType = Tut.LeagueUpdate;
            m_TutCallback = tutComplete;
        }

        public void SetRememberAboutChestTut(UnityAction tutComplete)
        {
            Stop();
            TType = Tut.RememberChest;
            m_TutCallback = tutComplete;
        }

        public void SetBeforeBuildTut(UnityAction tutComplete)
        {
            Stop();
            TType = Tut.BeforeBuild;
            m_TutCallback = tutComplete;
        }

        public void SetBeforeEnvadeTut(UnityAction tutComplete)
        {
            Stop();
            TType = Tut.BeforeEnvade;
            m_TutCallback = tutComplete;
        }

        public void SetEnvadeTut()
        {
            Stop();
            TType = Tut.Envade;
        }

        public void SetGoodluckTut(UnityAction tutComplete)
        {
            Stop();
            TType = Tut.Goodluck;
            m_TutCallback = tutComplete;
        }

        public void SetBattleRoyalFly()
        {
            Stop();
            TType = Tut.BattleRoyal_Fly;
        }
        
        public void SetBlockingTutorial()
        {
            Stop();
            TType = Tut.Blocking;
        }

        /// <summary>
        /// Resets the type and owner before hiding the widgets, so every Set method starts from a
        /// blank step.
        /// </summary>
        public void Stop()
        {
            TType = Tut.None;
            m_TutOwner = GUICanvasWindow.WindowType.Count;
            DeactivateChildren();
        }

        private void ResetObjects()
        {
            // Zero offsets make the rect match its anchors exactly, undoing any size it held under
            // an earlier parent.
            m_RTransform.localScale = new Vector3(1f, 1f, 1f);
            m_RTransform.localRotation = Quaternion.identity;
            m_RTransform.offsetMin = Vector2.zero;
            m_RTransform.offsetMax = Vector2.zero;
            DeactivateChildren();
        }

        private void DeactivateChildren()
        {
            m_Helper.StopAnimation();
            m_Arrow.StopAnimation();
            m_WayHelper.StopAnimation();
            m_Focus.Stop();
            m_Device.gameObject.SetActive(false);
            m_WSAD.gameObject.SetActive(false);
            m_Header.gameObject.SetActive(false);
            m_Talk.Stop();
        }

        /// <summary>
        /// Returns true for every step other than Follow and Gesture, so those are the only steps
        /// that filter touches.
        /// </summary>
        public bool IsGestureRelevant(GestureTouch touch)
        {
            switch (TType)
            {
                case Tut.Follow:
                    // Follow accepts only taps. The cast point is projected onto the surface, and
                    // a squared distance above 4 (farther than 2 units) from the target rejects
                    // the tap; a tap 1.5 units away gives 2.25 and passes.
                    if (touch.type != GestureType.Tap) return false;
                    var pm = GameManager.GetGameManager().m_PhysicsManager;
                    var ht = m_TObject;
                    var pt = pm.GetPointOnSurface(pm.GetProjectionOfThePoint(touch.GetCastPoint()), 0f);
                    // When there is no target, every tap passes, even though the surface point was
                    // already computed.
                    if (ht == null) return true;
                    if ((pt - ht.position).sqrMagnitude > 4) return false;
                    break;
                case Tut.Gesture:
                    // The touch type must match the step's gesture, except that a Swipe step also
                    // accepts SwipeFromPerson touches.
                    if ((m_GestureType != touch.type) &&
                        (m_GestureType != GestureType.Swipe || 
                        (touch.type != GestureType.Swipe && touch.type != GestureType.SwipeFromPerson))) return false;
                    pm = GameManager.GetGameManager().m_PhysicsManager;
                    switch (m_GestureType) {
                        case GestureType.Swipe:
                            var point = pm.GetProjectionOfThePoint(touch.GetFirstPoint());
                            var lstPnt = pm.GetProjectionOfThePoint(touch.GetLastPoint());
                            const float halfSwipeDst = 10f / 2f;
                            // Takes the point 5 units along the swipe from its first projected
                            // point and puts it on the surface; this point is then compared with
                            // the target.
                            var dirPnt = pm.GetPointOnSurface(point + (lstPnt - point).normalized * halfSwipeDst, 0);
                            var pdirn = m_Helper.GetLineDirection();
                            var cdirn = touch.GetTouchDirection();
                            var d = Vector3.Dot(pdirn, cdirn);
                            // Checked only when a target exists. The swipe is rejected if its
                            // direction's dot product with the helper line falls below 0.9, or if
                            // the midpoint is at least √30 ≈ 5.48 units from the target.
                            if(m_TObject != null && ( d < 0.9f || (dirPnt - m_TObject.position).sqrMagnitude >= 30)) return false;
                            break;
                        case GestureType.SwipeFromPerson:
                            pdirn = m_Helper.GetLineDirection();
                            cdirn = touch.GetTouchDirection();
                            d = Vector3.Dot(pdirn, cdirn);
                            // Uses a stricter direction threshold of 0.95 and no position check.
                            if (d < 0.95f) return false;
                            break;
                        default:
                            pt = pm.GetPointOnSurface(pm.GetProjectionOfThePoint(touch.GetCastPoint()), 0f);
                            ht = m_TObject;
                            if (ht == null) return true;
                            // Any other gesture must land within √20 ≈ 4.47 units; because the
                            // test is >=, a touch exactly on that boundary is rejected.
                            if ((pt - ht.position).sqrMagnitude >= 20) return false;
                            break;
                    }
                    break;
            }
            return true;
        }

        /// <summary>
        /// Ignores calls from any parent other than the current one. It hides the widgets but keeps
        /// TType, unlike Stop.
        /// </summary>
        public void ForceHide(ICanParentScale parent)
        {
            if (m_Parent != parent) return;
            ResetObjects();
        }

        private void OnDisable()
        {
            m_Visible = false;
        }
    }
}
