/*
 * Wraps a mob's Animator so that gameplay code can drive it through named actions: movement speed,
 * hit, death, resurrection, buffs, eating, dancing, stun, victory and spell casts. Most parameter
 * writes go through helpers that do nothing while a Judgement controller has replaced the default
 * one. That swap is undone after a delay, on disable, or at once if the animator is inactive, and
 * it replays the death state if the mob died in the meantime. Update runs a weighted
 * idle-animation picker while the mob stands still. The class also owns a blob shadow that scales
 * with model height, a temporary hero asset, and sound cooldowns kept per mob and across all mobs.
 */
using UnityEngine;
using System.Collections;

public class MobAnimation : VisualAnimation
{
    protected int DefaultAnimation;

    /// <summary>
    /// A cast sound needs 1.5 seconds since this mob's last one and 0.5 seconds since any mob's
    /// last one. The global timestamp is static, so all mobs share it.
    /// </summary>
    private const float CastSoundCooldown = 1.5f;
    private float LastTime_CastSound = 0f;
    private static float LastTime_CastSound_Global = 0f;
    private const float CastSoundCooldown_Global = 0.5f;

    void ResetTimers()
    {
        ActivateTrigger(Animation_Hit);
    }

    /// <summary>
    /// Returns true, and stamps both clocks, only when both cooldowns have passed and the mob is
    /// close enough to be visible. For example, with this mob's last cast at 10.0 and another mob's
    /// at 10.8: at 11.4 the local check fails, because it needs more than 11.5; at 11.6 both checks
    /// pass.
    /// </summary>
    protected bool TryToPlayCastSound()
    {
        float realtime = Time.realtimeSinceStartup;

        if (realtime > CastSoundCooldown + LastTime_CastSound && realtime > CastSoundCooldown_Global + LastTime_CastSound_Global &&
            GameManager.GetGameManager().IsPointCloseToBeVisible(m_Transform.localPosition))
        {
            // Stamping the shared time here blocks cast sounds from every other mob for the next
            // half second.
            LastTime_CastSound_Global = LastTime_CastSound = realtime;
            return true;
        }

        return false;
    }

    private const float DeadSoundCooldown = 2f;
    private float LastTime_DeadSound = 0f;
    private static float LastTime_DeadSound_Global = 0f;
    private const float DeadSoundCooldown_Global = 0f;

    private const float HitSoundCooldown = 2f;
    private float LastTime_HitSound = 0f;
    private static float LastTime_HitSound_Global = 0f;
    private const float HitSoundCooldown_Global = 0.5f;

    private bool TryToPlayDeadSound()
    {
        float realtime = Time.realtimeSinceStartup;

        // Unlike the cast and hit checks, the shared check adds no cooldown. It only needs the
        // clock to have moved past the last death stamp of any mob, while this mob still waits 2
        // seconds between its own death sounds.
        if (realtime > DeadSoundCooldown + LastTime_DeadSound && realtime > LastTime_DeadSound_Global &&
          GameManager.GetGameManager().IsPointCloseToBeVisible(m_Transform.localPosition))
        {
            LastTime_DeadSound_Global = LastTime_DeadSound = realtime;
            return true;
        }

        return false;
    }

    private bool TryToPlayHitSound()
    {
        float realtime = Time.realtimeSinceStartup;

        // Hit sounds wait 2 seconds per mob and 0.5 seconds across all mobs.
        if (realtime > HitSoundCooldown + LastTime_HitSound && realtime > HitSoundCooldown_Global + LastTime_HitSound_Global &&
          GameManager.GetGameManager().IsPointCloseToBeVisible(m_Transform.localPosition))
        {
            LastTime_HitSound_Global = LastTime_HitSound = realtime;
            return true;
        }

        return false;
    }

    protected virtual void PlayCastSound(ActiveSpell spell)
    {
       
    }

    protected virtual void PlayDeadSound()
    {
        if (TryToPlayDeadSound())
        {
            // Players choose the death clip by hero type and model skin; other mobs choose by mob
            // type and spell skin.
            if (m_MobBase is GamePlayer) PrefabManager.GetInstantiatedDeathSound(m_HeroType, m_Transform, m_MobBase.GetSkinForModel());
            else PrefabManager.GetInstantiatedDeathSound(m_MobBase.m_MobType, m_Transform, m_MobBase.GetSkinForSpells());
        }
    }

    protected virtual void PlayHitSound()
    {
        // The cooldown is checked first, so a hit on a mob that is not a player still stamps the
        // hit timestamps, even though no sound plays.
        if (TryToPlayHitSound() && m_MobBase is GamePlayer) PrefabManager.GetInstantiatedHitSound(m_HeroType, m_Transform, m_MobBase.GetSkinForModel());
    }


    /// <summary>
    /// Normal means the mob's own controller is loaded. The three Judgement values name the shared
    /// controller chosen by hero size.
    /// </summary>
    public enum ControllerType
    {
        Normal = 0,
        Judgement = 1,
        JudgementGirl = 2,
        JudgementSmall = 3,

        Count = 4
    }

    public static int Animation_Speed = Animator.StringToHash("Speed");
    public static int Animation_Appear = Animator.StringToHash("Appear");
    public static int Animation_Disappear = Animator.StringToHash("Disappear");

    protected static int Animation_Side = Animator.StringToHash("Side");
    protected static int Animation_Die = Animator.StringToHash("Die");
    protected static int Animation_Attack = Animator.StringToHash("Attack");
    protected static int Animation_Hit = Animator.StringToHash("Hit");
    protected static int Animation_Eat = Animator.StringToHash("Eat");
    protected static int Animation_EatTrigger = Animator.StringToHash("EatT");
    protected static int Animation_Dance = Animator.StringToHash("Dance");
    protected static int Animation_Buff = Animator.StringToHash("Buff");
    protected static int Animation_Stun = Animator.StringToHash("Stun");
    protected static int Animation_Stealth = Animator.StringToHash("Stealth");

    protected static int Animation_BuffPower = Animator.StringToHash("BuffPower");
    protected static int Animation_BuffSpeed = Animator.StringToHash("BuffSpeed");
    protected static int Animation_BuffRegen = Animator.StringToHash("BuffHealth");
    protected static int Animation_BuffArmor = Animator.StringToHash("BuffShield");

    protected static int Animation_JudgementVictim = Animator.StringToHash("JudgementVictim");
    protected static int Animation_JudgementVictimTrigger = Animator.StringToHash("JudgementVictimT");

    protected static int Animation_Battle = Animator.StringToHash("BattleAnimation");
    protected static int Animation_BattleT = Animator.StringToHash("BattleAnimationT");
    protected static int Animation_Attack_Mirror = Animator.StringToHash("Attack_Mirror");

    protected static int Animation_Random = Animator.StringToHash("Random");

    protected static int Animation_WinCalm = Animator.StringToHash("WinCalm1");
    protected static int Animation_WinActive = Animator.StringToHash("WinActive1");
    protected static int Animation_WinDefeat = Animator.StringToHash("Defeat");

    protected static int Animation_FlyAway = Animator.StringToHash("FlyAway");

    public static int Animation_Anims = Animator.StringToHash("Anims");

    public static int Animation_Active = Animator.StringToHash("Active");
    public static int Animation_TurnOn = Animator.StringToHash("TurnOn");
    public static int Animation_Fire = Animator.StringToHash("Fire");
    public static int Animation_Start = Animator.StringToHash("Start");
    public static int Animation_Open = Animator.StringToHash("Open");

    protected static int Animation_Resurrect = Animator.StringToHash("Resurrect");
    protected static int Animation_ResurrectT = Animator.StringToHash("ResurrectT");

    public HeroType m_Hero;

    /// <summary>
    /// The setter recomputes the default shadow scale. Writing m_Hero directly skips that step.
    /// </summary>
    public HeroType m_HeroType
    {
        get { return m_Hero; }
        set { m_Hero = value; HeroTypeWasUpdated(); }
    }

    GameMobBase _MobBase;

    /// <summary>
    /// Each assignment calls the MobBaseWasUpdated hook, which is empty here.
    /// </summary>
    public GameMobBase m_MobBase
    {
        get { return _MobBase; }
        set { _MobBase = value; MobBaseWasUpdated(); }
    }

    protected virtual void MobBaseWasUpdated()
    {
      
    }

    protected virtual void HeroTypeWasUpdated()
    {
        m_DefaultShadowScale = CommonParameters.GetShadowScale(m_HeroType);
    }

    protected Animator m_Animator;
    /// <summary>
    /// Stored by ReApplyAnimator so that ApplyDefaultController can restore it after a Judgement
    /// swap.
    /// </summary>
    private RuntimeAnimatorController m_DefaultController;
    private ControllerType m_ControllerType;

    /// <summary>
    /// The trigger enters the resurrect state, and the bool holds it until StopResurrectAnimation.
    /// Both writes are dropped while a Judgement controller is loaded.
    /// </summary>
    public void StartResurrectAnimation()
    {
        ActivateTrigger(Animation_ResurrectT);
        SetBoolValue(Animation_Resurrect, true);
    }

    public void StopResurrectAnimation()
    {
        SetBoolValue(Animation_Resurrect, false);
    }

    /// <summary>
    /// Returns every animator parameter to its controller default and clears pending triggers, so a
    /// re-enabled object starts from defaults. Bool and int values are written only when they
    /// differ; float values are always written.
    /// </summary>
    private void ResetAllParameters()
    {
        for (int i = 0; i < m_Animator.parameterCount; i++)
        {
            AnimatorControllerParameter param = m_Animator.parameters[i];
            switch (param.type)
            {
                case AnimatorControllerParameterType.Bool:
                    if (m_Animator.GetBool(param.nameHash) != param.defaultBool)
                        m_Animator.SetBool(param.nameHash, param.defaultBool);
                    break;
                case AnimatorControllerParameterType.Int:
                    if (m_Animator.GetInteger(param.nameHash) != param.defaultInt)
                        m_Animator.SetInteger(param.nameHash, param.defaultInt);
                    break;
                case AnimatorControllerParameterType.Float:
                    m_Animator.SetFloat(param.nameHash, param.defaultFloat);
                    break;
                case AnimatorControllerParameterType.Trigger:
                    m_Animator.ResetTrigger(param.nameHash);
                    break;
            }
        }
    }

    /// <summary>
    /// Fires the trigger like ActivateTrigger but leaves any idle random animation running; the GUI
    /// blink uses this.
    /// </summary>
    public void ActivatePassiveTrigger(int hash)
    {
        if (CanWorkWithAnimator())
        {
            m_Animator.SetTrigger(hash);
        }
    }

    /// <summary>
    /// In the None state, this is the time the idle wait counts from. In the Playing state, it is
    /// when the current idle clip ends.
    /// </summary>
    private float m_LastRadomAnimationTime = 0;
    private const float RandomAnimationPeriod = 10f;
    /// <summary>
    /// Relative weights for the idle animations; index i is sent to Random as i + 1. When this is
    /// null, the idle system does nothing.
    /// </summary>
    protected float[] m_RandomAnimations;

    /// <summary>
    /// None means waiting. Started means a Random value has just been set and Update reads the clip
    /// length on its next run. Playing means waiting for that length to pass.
    /// </summary>
    private enum RandomAnimState
    {
        None,
        Started,
        Playing
    }

    private RandomAnimState m_RandomAnimState;
    /// <summary>
    /// False while a Judgement controller is loaded, so the helper writes are dropped.
    /// </summary>
    protected bool CanWorkWithAnimator()
    {
        return m_ControllerType == ControllerType.Normal;
    }

    /// <summary>
    /// Any explicit trigger also interrupts a running idle animation.
    /// </summary>
    public virtual void ActivateTrigger(int hash)
    {
        if (CanWorkWithAnimator())
        {
            m_Animator.SetTrigger(hash);
            TryToStopRandomAnimation();
        }
    }

    bool m_IsDead = false;

    /// <summary>
    /// Spell animations stop and the death sound plays before the Die bool is set. The bool is
    /// written directly only with the normal controller, and m_IsDead lets ApplyDefaultController
    /// replay the death once a Judgement swap ends.
    /// </summary>
    public void MobWasKilled()
    {
        StopAllSpellAnimation();
        PlayDeadSound();
        if(m_ControllerType == ControllerType.Normal) m_Animator.SetBool(Animation_Die, true);
        SetSpeedValue(0f, 0f);
        m_IsDead = true;
    }

    public virtual void StopAllSpellAnimation()
    {

    }

    /// <summary>
    /// Clears death only when the animator is active and enabled. Otherwise it returns false and
    /// changes nothing. The Die bool is written directly, without the controller check.
    /// </summary>
    public virtual bool RessurectMob()
    {
        if (m_Animator.isActiveAndEnabled)
        {
            m_IsDead = false;

            m_Animator.SetBool(Animation_Die, false);

            return true;
        }

        return false;
    }

    public virtual void PlayHitAnimation()
    {
        PlayHitSound();
        ActivateTrigger(Animation_Hit);
    }

    float m_LastSpeed = 0f;
    Vector2 m_LastSavedSpeed;

    /// <summary>
    /// x holds forward speed and y holds side speed, as last sent to the animator.
    /// </summary>
    public float GetSpeed()
    {
        return m_LastSavedSpeed.x;
    }
    public float GetSideSpeed()
    {
        return m_LastSavedSpeed.y;
    }

    public void SetSpeedValue(float speed, float side = 0f)
    {
        // Changes of 0.01 or less on both axes are ignored. For example, going from (1.0, 0) to
        // (1.005, 0) writes nothing.
        if (Mathf.Abs(speed - m_LastSavedSpeed.x) > 0.01f || Mathf.Abs(side - m_LastSavedSpeed.y) > 0.01f)
        {
            m_LastSavedSpeed.x = speed;
            m_LastSavedSpeed.y = side;

            // Sum of the absolute values. Update reads it to decide whether the mob counts as
            // standing still, which means below 0.1.
            m_LastSpeed = Mathf.Abs(speed) + Mathf.Abs(side);

            // The animator receives speed plus 0.1, so a stopped mob reports 0.1.
            SetFloatValue(Animation_Speed, speed + 0.1f);

            // Only players get the Side parameter, and only a player's forward speed of 0.1 or
            // more cancels an idle animation.
            if (m_MobBase is GamePlayer)
            {
                SetFloatValue(Animation_Side, side);
                if (speed >= 0.1f)
                    TryToStopRandomAnimation();
            }
        }
    }

    protected float m_DefaultShadowScale = 1f;

    public void PlayEatAnimation()
    {
        // The bool holds the eating state and the trigger enters it; StopEatAnimation clears only
        // the bool.
        SetBoolValue(Animation_Eat, true);
        ActivateTrigger(Animation_EatTrigger);
    }

    public void StopEatAnimation()
    {
        SetBoolValue(Animation_Eat, false);
    }

    public virtual void PlayDanceAnimation()
    {
        SetBoolValue(Animation_Dance, true);
    }

    public void StopDanceAnimation()
    {
        SetBoolValue(Animation_Dance, false);
    }

    public void PlayStunAnimation()
    {
        SetBoolValue(Animation_Stun, true);
    }

    public void StopStunAnimation()
    {
        SetBoolValue(Animation_Stun, false);
    }

    public virtual void PlayStealthAnimation()
    {

    }

    public virtual void StopStealthAnimation()
    {

    }

    public virtual void StopBattleAnimation()
    {
        SetBoolValue(Animation_Battle, false);
    }

    public virtual void PlaySpellAnimation(ActiveSpell spell, int animation = 0)
    {
        PlayCastSound(spell);
        ActivateTrigger(Animation_Attack);
    }

    public virtual void StopSpellAnimation(SpellType type)
    {

    }


    public void PlayTalentAnimation()
    {
        ActivateTrigger(Animation_Attack);
    }

    public virtual void PlaySpellAnimation(ElementBase spell)
    {
        
    }

    public void PlayBuffEffectPower()
    {
        ActivateTrigger(Animation_BuffPower);
    }

    public void PlayBuffEffectRegen()
    {
        ActivateTrigger(Animation_BuffRegen);
    }

    public void PlayBuffEffectArmor()
    {
        ActivateTrigger(Animation_BuffArmor);
    }

    public void PlayBuffEffectSpeed()
    {
        ActivateTrigger(Animation_BuffSpeed);
    }

    /// <summary>
    /// Keeps at most one hero asset attached. The previous asset goes back to the buffer before the
    /// new one is parented at this transform's origin with unit scale. If the new asset has no
    /// AnimatorHelper, a coroutine releases it once the animator starts a transition.
    /// </summary>
    public void ActivateAnimation(string prefabName)
    {
        if (m_LastCreatedObject != null)
            PrefabsBuffer.LetPrefabGo(m_LastCreatedObject, null, false);

        m_LastCreatedObject = PrefabManager.GetHeroAsset(m_HeroType, prefabName);

        if (m_LastCreatedObject != null)
        {
            Transform trans = m_LastCreatedObject.transform;
            trans.parent = m_Transform;
            trans.localPosition = Vector3.zero;
            trans.localRotation = Quaternion.identity;
            trans.localScale = Vector3.one;

            m_AnimHelper = m_LastCreatedObject.GetComponentInChildren<AnimatorHelper>();

            if (m_AnimHelper == null)
                StartCoroutine(WaitTillTransactionToDestroy());
        }
    }

    /// <summary>
    /// With an AnimatorHelper, the asset is handed to its Disappear method; otherwise it is
    /// released at once. The reference is dropped in both cases.
    /// </summary>
    public void DeactivateAnimation()
    {
        if (m_LastCreatedObject != null)
        {
            if (m_AnimHelper != null)
                m_AnimHelper.Disappear(m_LastCreatedObject);
            else PrefabsBuffer.LetPrefabGo(m_LastCreatedObject, null, false);

            m_LastCreatedObject = null;
        }
    }

    IEnumerator WaitTillTransactionToDestroy()
    {
        // The asset is captured so that, if ActivateAnimation or DeactivateAnimation replaced or
        // cleared it during the wait, the coroutine leaves the newer state alone.
        GameObject obj = m_LastCreatedObject;
        if (obj != null)
        {
            // Checks on each fixed update until layer 0 begins a transition.
            while (!m_Animator.IsInTransition(0))
                yield return PrefabManager.Coroutine_WaitForFixedUpdate;

            if (m_LastCreatedObject == obj)
            {
                PrefabsBuffer.LetPrefabGo(obj, null, false);
                m_LastCreatedObject = null;
            }
        }
    }

    GameObject m_LastCreatedObject;
    AnimatorHelper m_AnimHelper;

    protected override void Awake()
    {
        base.Awake();

        ReApplyAnimator();
    }

    /// <summary>
    /// Caches the first Animator found among the children, along with its controller, which is the
    /// default restored after a Judgement swap. Call this again if the model's animator changes.
    /// </summary>
    public virtual void ReApplyAnimator()
    {
        m_Animator = base.GetComponentInChildren<Animator>();
        m_DefaultController = m_Animator.runtimeAnimatorController;
    }

    /// <summary>
    /// Does nothing for mobs not marked visible. It picks a Judgement controller by hero size, and
    /// from then on the helper writes are blocked until the default is restored.
    /// </summary>
    public void StartJudgementAnimation()
    {
        if (!m_MobBase.m_Visible) return;

        switch (PrefabManager.GetHeroSize(m_HeroType))
        {
            case PrefabManager.HeroSizeType.Small: m_ControllerType = ControllerType.JudgementSmall; break;
            case PrefabManager.HeroSizeType.Girl: m_ControllerType = ControllerType.JudgementGirl; break;
            default: m_ControllerType = ControllerType.Judgement; break;
        }
        m_Animator.runtimeAnimatorController = PrefabManager.GetCommonController(m_ControllerType);

        if (m_Animator.isActiveAndEnabled)
        {
            // Written directly because CanWorkWithAnimator now returns false.
            m_Animator.SetBool(Animation_JudgementVictim, true);
            m_Animator.SetTrigger(Animation_JudgementVictimTrigger);
        }
    }

    public void StopJudgementAnimation()
    {
        if (m_ControllerType != ControllerType.Normal)
        {
            if (m_Animator.isActiveAndEnabled)
            {
                m_Animator.SetBool(Animation_JudgementVictim, false);
                // Gives the victim animation 1.2 seconds before the controller is restored; an
                // inactive animator is restored immediately instead.
                StartCoroutine(ChangeToDefaultAnimator(1.2f));
            }
            else ApplyDefaultController();
        }
    }

    IEnumerator ChangeToDefaultAnimator(float time)
    {
        yield return new WaitForSeconds(time);
        ApplyDefaultController();
    }

    private void ApplyDefaultController()
    {
        m_ControllerType = ControllerType.Normal;
        m_Animator.runtimeAnimatorController = m_DefaultController;
        // Clearing the saved speed means the next nonzero SetSpeedValue reaches the newly loaded
        // controller, but a speed of 0 is not written again.
        m_LastSavedSpeed = Vector2.zero;

        // Re-runs the death sequence so the default controller shows the Die state. This also
        // tries the death sound again, subject to its cooldown.
        if (m_IsDead) MobWasKilled();
    }

    public virtual void StartKickAnimation()
    {

    }

    public virtual void StopKickAnimation()
    {

    }

    public void PlayDefeatAnimation()
    {
        // Defeat is an integer parameter: 1 plays it and 0 stops it.
        SetIntValue(Animation_WinDefeat, 1);
    }

    public void StopDefeatAnimation()
    {
        SetIntValue(Animation_WinDefeat, 0);
    }

    public void PlayVictoryAnimationActive()
    {
        SetBoolValue(Animation_WinActive, true);
    }

    public void StopVictoryAnimationActive()
    {
        SetBoolValue(Animation_WinActive, false);
    }

    public void SetFlyAway(bool flyAway)
    {
        SetBoolValue(Animation_FlyAway, flyAway);
    }
   
    public void PlayAnimation(int anim)
    {
        SetIntValue(Animation_Anims, anim);
    }

    protected void SetBoolValue(int hash, bool value)
    {
        if (CanWorkWithAnimator())
        {
            m_Animator.SetBool(hash, value);

            TryToStopRandomAnimation();
        }
    }
    /// <summary>
    /// Returns whether the value was written. Unlike the bool helper, it leaves idle animations
    /// alone, which lets Update set Random through it.
    /// </summary>
    protected bool SetIntValue(int hash, int value)
    {
        if (CanWorkWithAnimator())
        {
            m_Animator.SetInteger(hash, value);
            return true;
        }

        return false;
    }

    protected void SetFloatValue(int hash, float value)
    {
        if (CanWorkWithAnimator())
        {
            m_Animator.SetFloat(hash, value);
        }
    }

    /// <summary>
    /// Sets Random to 0, returns to None, and moves the idle clock up to 5 seconds ahead, so the
    /// next idle pick comes 10 to 15 seconds from now.
    /// </summary>
    private void TryToStopRandomAnimation()
    {
        // Checking the state first makes calls with no idle animation running do nothing.
        if (m_RandomAnimations != null && m_RandomAnimState != RandomAnimState.None)
        {
            SetIntValue(Animation_Random, 0);
            m_RandomAnimState = RandomAnimState.None;
            m_LastRadomAnimationTime = UnnyNet.m_LastRealtime + Random.value * 5f;
        }
    }

    protected virtual void Update()
    {
        if (m_RandomAnimations != null)
        {
            switch (m_RandomAnimState)
            {
                case RandomAnimState.Started:
                    // On the run after a pick, the current state length on layer 0 sets when
                    // Playing ends.
                    m_LastRadomAnimationTime = UnnyNet.m_LastRealtime + m_Animator.GetCurrentAnimatorStateInfo(0).length;
                    m_RandomAnimState = RandomAnimState.Playing;

                    SetIntValue(Animation_Random, 666);
                    break;

                case RandomAnimState.Playing:
                    if (m_LastRadomAnimationTime <= UnnyNet.m_LastRealtime)
                    {
                        TryToStopRandomAnimation();
                    }
                    break;

                case RandomAnimState.None:
                    // Only a mob moving slower than 0.1 counts toward the idle wait; any movement
                    // restarts the 10-second wait from now.
                    if (m_LastSpeed < 0.1f)
                    {
                        if (m_LastRadomAnimationTime + RandomAnimationPeriod <= UnnyNet.m_LastRealtime)
                        {
                            // If no clip starts, the next check comes 20 seconds from now; when a
                            // clip does start, the Started step overwrites this time.
                            m_LastRadomAnimationTime = UnnyNet.m_LastRealtime + RandomAnimationPeriod;

                            if (m_RandomAnimations != null && m_RandomAnimations.Length > 0)
                            {
                                float sum = 0f;

                                for (int i = 0; i < m_RandomAnimations.Length; i++)
                                    sum += m_RandomAnimations[i];

                                float rnd = Random.value;

                                // Weighted pick: scale the total weight by a value in [0, 1], then
                                // subtract weights until the remainder reaches zero or below. For
                                // example, weights {1, 3} with rnd 0.5 give 2; minus 1 leaves 1,
                                // minus 3 leaves -2, so index 1 is chosen and Random becomes 2.
                                sum *= rnd;

                                for (int i = 0; i < m_RandomAnimations.Length; i++)
                                {
                                    sum -= m_RandomAnimations[i];
                                    if (sum <= 0f)
                                    {
                                        // Stored one-based, because 0 is what
                                        // TryToStopRandomAnimation writes when no idle animation
                                        // is playing.
                                        SetIntValue(Animation_Random, i + 1);
                                        m_RandomAnimState = RandomAnimState.Started;
                                        break;
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        m_LastRadomAnimationTime = UnnyNet.m_LastRealtime;
                    }

                    break;
            }
        }
    }

    protected GameObject m_ShadowBlob;
    protected LocalTransformFollowerPlane m_ShadowPlane;

    private const float MaxHeight = 5f;
    private const float MaxSize = 2f;

    /// <summary>
    /// Creates the blob shadow as a child at the mob's origin, scaled to cancel the mob's own x
    /// scale, and keeps its follower component for later height changes.
    /// </summary>
    protected virtual void PrepareShadow()
    {
        //Shadow
        m_ShadowBlob = PrefabManager.GetClientOnlyPrefab(PrefabPlayerClient.BlobShadowProjector_Plane, true);
        Transform trans = m_ShadowBlob.transform;
        trans.parent = m_Transform;
        trans.localPosition = Vector3.zero;
        trans.localScale = Vector3.one * GetFinalShadowScale();
        trans.localRotation = Quaternion.identity;

        m_ShadowPlane = m_ShadowBlob.GetComponent<LocalTransformFollowerPlane>();
    }

    /// <summary>
    /// For example, a default scale of 1.5 on a mob with x scale 3 gives 0.5, so with uniform
    /// scaling the shadow ends up at 1.5 in world size.
    /// </summary>
    protected float GetFinalShadowScale()
    {
        return m_DefaultShadowScale / m_Transform.localScale.x;
    }

    /// <summary>
    /// Moves the shadow plane down by the height in local units and grows the shadow by 1 for every
    /// 5 units of height, up to 2 times. For example, h = 2.5 gives 1.5 times the final shadow
    /// scale, and h = 10 is capped at 2.
    /// </summary>
    public void HeightOfTheModelWasChanged(float h)
    {
        if (m_ShadowPlane != null)
        {
            m_ShadowPlane.ChangeOffset(-h / m_Transform.localScale.y);

            m_ShadowBlob.transform.localScale = Vector3.one * (Mathf.Min(1f + 1f * h / MaxHeight, MaxSize) * GetFinalShadowScale());
        }
    }

    protected override void Start()
    {
        base.Start();

        // Created in Start, after Awake has cached the animator, using the shadow scale of the
        // current hero type.
        PrepareShadow();
    }

    /// <summary>
    /// A Judgement controller is not kept across a disable; the default comes back at once and
    /// replays death if needed.
    /// </summary>
    protected virtual void OnDisable()
    {
        if (m_ControllerType != ControllerType.Normal)
        {
            ApplyDefaultController();
        }
    }

    protected virtual void PlayAppearAnimation()
    {
        if(m_ControllerType == ControllerType.Normal)
            m_Animator.SetTrigger(Animation_Appear);
    }

    /// <summary>
    /// On each enable, parameters return to their defaults before the Appear trigger fires, the
    /// idle clock restarts from now, and any leftover hero asset is released.
    /// </summary>
    protected virtual void OnEnable()
    {
        ResetAllParameters();
        PlayAppearAnimation();
        m_LastRadomAnimationTime = UnnyNet.m_LastRealtime;
        if (m_LastCreatedObject != null)
        {
            PrefabsBuffer.LetPrefabGo(m_LastCreatedObject, null, true);
            m_LastCreatedObject = null;
        }
    }

    /// <summary>
    /// Returns the shadow to the buffer and drops the reference, so ShowShadow does nothing
    /// afterwards.
    /// </summary>
    public void ReleaseAssets()
    {
        if (m_ShadowBlob != null)
        {
            PrefabsBuffer.LetPrefabGo(m_ShadowBlob, null, false);
            m_ShadowBlob = null;
        }
    }

    public void ShowShadow(bool show)
    {
        if (m_ShadowBlob != null)
        {
            m_ShadowBlob.SetActive(show);
        }
    }
}
