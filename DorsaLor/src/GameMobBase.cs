/*
 * Moves a networked mob over a surface whose gravity depends on position. Each update it keeps the
 * body on the surface, turns it toward its spell or move direction and sets the rigidbody
 * velocity. On the owning side, fixed updates either send the position to the server or record it
 * into a ring of timestamped states. Other sides fill the same ring from SyncPositionFromServer
 * messages, and UpdateStateForClient interpolates or extrapolates from it with a delay that adapts
 * to measured lag. Visibility is shared by many members: hiding saves the last real position,
 * parks and freezes the body and turns off renderers and attached objects, while showing refills
 * the ring.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Security.Cryptography;
using System;
using SimpleJSONExt;

public class GameMobBase : ObjectWithDrop
{	
	/// <summary>
	/// Rotation stays frozen so physics never tips the mob over; stun and hiding add FreezePosition
	/// on top and restore this value when they end.
	/// </summary>
	public const RigidbodyConstraints MobDefaultConstraints = RigidbodyConstraints.FreezeRotation;

	public const int DefaultInterpolation = 2;

	/// <summary>
	/// Delay, in server time units, between the newest server time and the moment drawn for remote
	/// mobs; S recomputes it as DefaultInterpolation plus the average of the last 20 lag samples.
	/// </summary>
	private float NetworkInterpolationBackTime = 2;	/// 2 frames interpolation

	public bool m_Visible = true;
	/// <summary>
	/// Seconds on UnnyNet.m_LastRealtime after the last visibility change; past this, a hidden mob
	/// that still receives position messages is shown again at the received position (see S).
	/// </summary>
	public const float VisibilityUpdateErrorDelay = 10.0f;

	/// <summary>
	/// Bit mask indexed by MobTag, read by IsVisibleForTeam and loaded from the "visible" field in
	/// Deserialize.
	/// </summary>
	public int m_VisibleForEnemy;

	/// <summary>
	/// Saved when the mob is hidden, so GetLocalPosition keeps reporting where it was rather than
	/// the parking spot used while hidden.
	/// </summary>
	private Vector3 m_LastVisiblePosition;

	#region MobAnimation

	#region Public members

	/// <summary>
	/// Direction the mob turns to while a spell turn runs; CalculateMovement projects it against
	/// gravity before using it.
	/// </summary>
	public Vector3 m_SpellAnimationDirection = Vector3.forward;
	/// <summary>
	/// Serves both as the squared-length limit below which a look or move vector counts as too
	/// short and as the turn time ForceOrientation sets.
	/// </summary>
	private const float AnimationAttackLengthShort = 0.1f;

	/// <summary>
	/// Reading the property while the field is null calls UpdateAnimationScript, so the null checks
	/// on it elsewhere in this class create the component rather than skip, unless an override
	/// leaves the field null.
	/// </summary>
	public MobAnimation m_MobAnimation
	{
		get
		{
			if (_MobAnimation == null) {
				UpdateAnimationScript ();
			}
			return _MobAnimation;
		}
		set
		{
			_MobAnimation = value;
		}
	}
	#endregion

	#region Private members

	private MobAnimation _MobAnimation;
	#endregion



	#region Overriden methods, callbacks

	/// <summary>
	/// While hidden the transform sits at a parking spot, so callers get the last visible position
	/// instead.
	/// </summary>
	public override Vector3 GetLocalPosition()
	{
		if (m_Visible) {
			return base.GetLocalPosition ();
		}
		else
		{
			return m_LastVisiblePosition;
		}
	}

	#region Spells

	/// <summary>
	/// A callback still pending from an earlier spell animation fires first, so each callback runs
	/// once even when animations overlap. The turn lasts GetLookAtDuration, counted down in
	/// CalculateMovement, which fires the new callback when it reaches zero.
	/// </summary>
	public void PlaySpellAnimation(ActiveSpell spell, Vector3 point, EventOnAnimationStopped callback = null, int animation = 0)
	{
		if (m_OnAnimationStopped != null) {
			m_OnAnimationStopped ();
			m_OnAnimationStopped = null;
		}
		if(callback != null)
		{
			// The event was just cleared above, so this callback becomes its only subscriber.
			m_OnAnimationStopped += callback;
		}
		
		m_MobAnimation.PlaySpellAnimation(spell,animation);

		
		m_SpellAnimationDirection = (point - m_Transform.localPosition).normalized;
		m_SpellAnimationTime = spell.GetLookAtDuration ();
		Vector3 gravity = m_Transform.up;
		// If the direction to the target, projected by GetLookVectorProjection against up, has
		// squared length under 0.1, the current forward is kept instead.
		if(PhysicsManager.GetLookVectorProjection(m_SpellAnimationDirection, gravity).sqrMagnitude<AnimationAttackLengthShort)
		{
			m_SpellAnimationDirection = m_Transform.forward;
		}
		m_SpellAnimationRight = Vector3.Cross (gravity, m_SpellAnimationDirection).normalized;
	}
	private float m_SpellAnimationTime = 0;
	public Vector3 m_SpellAnimationRight;
	public MobType m_MobType;

	/// <summary>
	/// Rotation the mob will face after the spell turn, using the transform's current up rather
	/// than gravity at the position.
	/// </summary>
	public Quaternion GetFutureOrientationForSpell()
	{
		return Quaternion.LookRotation (m_SpellAnimationDirection, m_Transform.up);
	}

	/// <summary>
	/// Makes CalculateMovement hold dir for 0.1 seconds of deltaTime; a pending animation callback
	/// is left in place and fires when that short time runs out.
	/// </summary>
	public void ForceOrientation(Vector3 dir)
	{
		m_SpellAnimationDirection = dir;
		m_SpellAnimationTime = AnimationAttackLengthShort;
	}

	public void StopSpellAnimation(SpellType spellType)
	{
		m_MobAnimation.StopSpellAnimation (spellType);
	}

	/// <summary>
	/// Callback fired once when a spell turn ends or when another spell animation replaces it.
	/// </summary>
	public delegate void EventOnAnimationStopped();

	private event EventOnAnimationStopped m_OnAnimationStopped;

	#endregion

	#region Mob common callbacks

	public override void DestroyObject ()
	{
		// Animation assets are released before the base destroys the object.
		ReleaseAssets();
		base.DestroyObject ();
	}

	protected void ReleaseAssets()
	{
		if (m_MobAnimation != null) {
			m_MobAnimation.ReleaseAssets ();
		}
	}

	public override Vector3 GetLastVelocity ()
	{
		return m_RigidBody.velocity;
	}

	/// <summary>
	/// The death animation starts only for an active GameObject; velocity is zeroed after the base
	/// kill, and the force field is told the collider object is gone.
	/// </summary>
	public override void KillObject (ushort killTime, bool dropItems)
	{
		if (this.gameObject.activeSelf)
		{
			ApplyDeathAnimation ();
		}
		base.KillObject (killTime, dropItems);
		if (m_RigidBody != null) {
			m_RigidBody.velocity = Vector3.zero;
		}
		if(m_RealGameObject != null)
		{
			m_MyGameManager.m_PhysicsManager.m_ForceField.ObjectWasDestroyed(m_RealGameObject.transform);
		}
		HideEffects ();
	}

	#endregion

	#region Mob commands

	public virtual MobManager.MobCommonInfo ApplyNeutralMobParameters()
	{
		// Level is clamped to the range the mob type supports before the table lookup; for
		// example, level 12 for a type whose maximum is 10 becomes 10.
		m_Level = Mathf.Clamp (m_Level, 0, MobManager.GetMaxLevelForMobType (m_MobType));
		MobManager.MobCommonInfo info = MobManager.GetInfoForMobType (m_MobType, m_Level);
		MaxHitPoints = info.m_HitPoints;
		m_Characteristics.m_Characteristics [(int)CharacteristicType.Power] = info.m_Power;
		m_Characteristics.m_Characteristics [(int)CharacteristicType.Armor] = info.m_Armor;
		// Armor penetration and spell penetration share one table value.
		m_Characteristics.m_Characteristics [(int)CharacteristicType.ArmorPenetration] = m_Characteristics.m_Characteristics [(int)CharacteristicType.SpellPenetration] = info.m_Penetration;
		m_Characteristics.m_Characteristics [(int)CharacteristicType.Resistance] = info.m_Resistance;
		return info;
	}
	public override void RessurectObject (byte percentage, bool animate = true, bool synch = true)
	{
		base.RessurectObject (percentage, animate, synch);
		// Velocity is cleared so the revived body does not keep momentum from before death.
		if (m_RigidBody != null) {
			m_RigidBody.velocity = Vector3.zero;
		}
		if (m_MobAnimation != null) {
			m_MobAnimation.RessurectMob();
		}
		ShowEffects ();
	}

	public override void RefreshObject ()
	{
		base.RefreshObject ();
		// The Set...Value setters only raise these values, so this is the only place in this class
		// that lowers them.
		m_VelocityBuff = m_VelocityDebuff = m_FastMovementDebuff = 0;
		m_CastDebuff = 0;
	}

	#endregion

	#region Velocity applies

	private bool isInWater;

	public float m_NormalMovementVelocity;

	private float m_LastMovementVelocity;

	protected float m_VelocityBuff;

	protected float m_VelocityDebuff;

	protected float m_FastMovementDebuff;

	/// <summary>
	/// Scale from the general velocity debuff: a debuff of 0.25 gives 0.75.
	/// </summary>
	public float GetFastMovementScale()
	{
		return 1-m_VelocityDebuff;
	}

	/// <summary>
	/// Always starts from the table speed, so calls do not compound: x = 0.2 on a table speed of 5
	/// gives 6, and a second call with 0.2 still gives 6.
	/// </summary>
	public virtual void SetNormMovVel(float x)
	{
		ResetNormMovVel ();
		m_NormalMovementVelocity *= (1 + x);	//x increase speed
	}

	public virtual void ResetNormMovVel()
	{
		m_NormalMovementVelocity = MobManager.GetMobVelocity (m_MobType, m_Level);
	}

	/// <summary>
	/// The multiplier is (1 + buff)(1 − debuff), times 0.6 in water, applied to the normal speed;
	/// buff 0.5, debuff 0.2, in water, normal 5 gives 1.5·0.8·0.6·5 = 3.6.
	/// </summary>
	public override float GetCurrentVelocity ()
	{
		float value = 1.0f + m_VelocityBuff;
		value *= 1.0f - m_VelocityDebuff;
		if (isInWater)
		{
			value *= 0.6f;
		}
		if(Mathf.Abs(m_LastMovementVelocity - value)>0.01f)
		{
			m_LastMovementVelocity = value;
		}
		return value * m_NormalMovementVelocity;
	}

	/// <summary>
	/// Returns the requested move vector; GetLastVelocity gives the rigidbody velocity instead.
	/// </summary>
	public override Vector3 GetCurrentVelocityVector ()
	{
		return m_MoveVector;
	}

	#endregion

	#region Move

	private bool isGrounded = true;

	private float m_LastVerticalVelocity;

	public Vector3 m_MoveVector = Vector3.zero;

	/// <summary>
	/// Ground axes of the mob's control frame; CalculateMovement rebuilds them perpendicular to the
	/// transform's up each update.
	/// </summary>
	[NonSerialized]
	public Vector3 m_VectorRight = -Vector3.right;

	[NonSerialized]
	public Vector3 m_VectorForward = -Vector3.forward;

	/// <summary>
	/// Diagonal axes: forward is right + forward and right is right − forward, both normalized, so
	/// the face frame is turned 45 degrees from the ground axes; GetMoveVector builds directions
	/// from these.
	/// </summary>
	private Vector3 m_FaceForwardVector = (Vector3.right + Vector3.forward).normalized;

	private Vector3 m_FaceRightVector = (Vector3.right - Vector3.forward).normalized;

	public Vector3 GetFaceForwardVector()
	{
		return m_FaceForwardVector;
	}

	public Vector3 GetFaceRightVector()
	{
		return m_FaceRightVector;
	}
	
	public void RecalculateFaceVectors()
	{
		m_FaceForwardVector = (m_VectorRight + m_VectorForward).normalized;
		m_FaceRightVector = (m_VectorRight - m_VectorForward).normalized;
	}

	public void SetOrientation(Vector3 right, Vector3 forward)
	{
		m_VectorRight = right;
		m_VectorForward = forward;
		RecalculateFaceVectors ();
	}
	
	/// <summary>
	/// These four setters keep the larger of the current and new value, so overlapping effects do
	/// not stack; the strongest one holds until RefreshObject.
	/// </summary>
	public void SetVelocityBuffValue(float value)
	{
		if(value>m_VelocityBuff)
		{
			m_VelocityBuff = value;
		}
	}
	
	public void SetVelocityDebuffValue(float value)
	{
		if(value>m_VelocityDebuff)
		{
			m_VelocityDebuff = value;
		}
	}
	
	public void SetFastMovementDebuffValue(float value)
	{
		if(value>m_FastMovementDebuff)
		{
			m_FastMovementDebuff = value;
		}
	}

	public void SetCastDebuffValue(float value)
	{
		if(value>m_CastDebuff)
		{
			m_CastDebuff = value;
		}
	}
	
	public void AddPushVelocity(Vector3 velocity, float maxVelocity = -1)
	{
	}

	#endregion

	#region Init

	private AudioSource m_AudioSource;

	[NonSerialized]
	public Rigidbody m_RigidBody;

	[NonSerialized]
	public CapsuleCollider m_CapCollider;

	/// <summary>
	/// Does nothing more if the base init fails. Otherwise it ensures an audio source with linear
	/// rolloff, seeds the lag history with the default back time and gives the capsule the
	/// character material. It fills the state ring with the current position so interpolation does
	/// not begin at the origin, and loads the table speed only if none was set (below 0.01).
	/// </summary>
	public override bool InitObject ()
	{
		if (!base.InitObject())
			return false;

		//	 init audio
        m_AudioSource = GetComponent<AudioSource>();
        if (m_AudioSource == null)
            m_AudioSource = gameObject.AddComponent<AudioSource>();
		m_AudioSource.rolloffMode = AudioRolloffMode.Linear;

		if(IsCharacterMine())
		{
            for (int i = 0; i < m_LastPingValues.Length; i++ )
			    m_LastPingValues [i] = BaseNetwork.NetworkInterpolationBackTime;
		}
		else
		{
            for (int i = 0; i < m_LastPingValues.Length; i++)
    			m_LastPingValues [i] = BaseNetwork.NetworkInterpolationBackTime;
		}

		if(m_RealGameObject != null)
		{
			CapsuleCollider capsule = m_RealGameObject.GetComponent<CapsuleCollider>();
			if(capsule!=null)
			{
				capsule.sharedMaterial = PrefabManager.m_CharacterMaterial;
			}
			m_CapCollider = capsule;
		}
		ResetBufferState();
		MarkCells(m_BuildPosition);
		if (m_NormalMovementVelocity < 0.01f) {
			ResetNormMovVel();
		}
		return true;
    }

    protected void ResetBufferState()
    {
        Vector3 pos = GetLocalPosition();
        // Timestamps and rotations are left as they are; only positions change, so any
        // interpolation step lands on this one spot.
        for (int i = 0; i < m_BufferedState.Length; i++)
        {
            m_BufferedState[i].pos = pos;
        }
    }

	protected override void OnDestroy ()
	{
		// Spells are cleared before the base runs; RemoveAdditionalScripts reads the backing
		// field, so no new animation component is created while destroying.
		m_SpellsAndBuffsById.Clear ();
		base.OnDestroy ();
		RemoveAdditionalScripts ();
	}

	/// <summary>
	/// Zero when no capsule collider was found on the real object.
	/// </summary>
	public override float GetObjectRadius()
	{
		if (m_CapCollider != null) {
			return m_CapCollider.radius;
		} else {
			return 0;
		}
	}

    #endregion

	#region Bar

    /// <summary>
    /// Negative means unset; a positive value set for a spell overrides the collider-based height.
    /// </summary>
    private float m_SpellHPHeight = -1;

	public void SetSpellHPHeight(float height)
	{
		m_SpellHPHeight = height;
	}

	public void ResetSpellHPHeight()
	{
		m_SpellHPHeight = -1;
	}

	public override float GetBarHeight()
	{
		if (m_SpellHPHeight > 0) {
			return m_SpellHPHeight;		
		}
		if(m_CapCollider == null)
		{
			return 0;
		}
		// Example: capsule height 2 and scale y 1.5 give 2·1.5 + 0.5 = 3.5.
		return m_CapCollider.height * m_Transform.localScale.y + 0.5f;
	}

	#endregion

	#region Animations

    protected virtual void ApplyDeathAnimation()
    {
        m_MobAnimation.MobWasKilled();
    }

	protected void ApplyTakeDamageAnimation()
	{
		if(CanPlayHit ()){
			m_MobAnimation.PlayHitAnimation ();
		}
	}

	#endregion

	#region Visibility

	/// <summary>
	/// Objects attached to this mob whose active state follows its visibility for the local player.
	/// </summary>
	private List<GameObject> m_AddedObjects = new List<GameObject>();

	public bool m_ObjectsVisible = true;

    /// <summary>
    /// Duplicates are ignored. A new object is deactivated at once if this mob is the local
    /// player's enemy and its attached objects are hidden, so it does not appear while the mob is
    /// invisible.
    /// </summary>
    public override void NewObjectWasAttached(GameObject obj)
    {
        if (!m_AddedObjects.Contains(obj))
        {
			if(m_MyGameManager.IsMyEnemy(m_MyGameManager.m_MyPlayer, this) && !m_ObjectsVisible)
            {
                obj.SetActive(false);
            }
            m_AddedObjects.Add(obj);
        }
    }

    public override void RemoveAttachedObject(GameObject obj)
    {
        if (m_AddedObjects.Contains(obj))
        {
            m_AddedObjects.Remove(obj);
        }
    }

	public override void RemoveAllAttachedObjects()
	{
		m_AddedObjects.Clear ();
	}
    
    protected override void CheckVisibility()
    {
        base.CheckVisibility();
        bool visible = m_Visible;
		// Attached objects are toggled only when visibility changed and this mob is an enemy;
		// otherwise m_ObjectsVisible keeps its old value.
		if (visible != m_ObjectsVisible && m_MyGameManager.IsMyEnemy(this))
        {
            m_ObjectsVisible = visible;
            for (int i = 0; i < m_AddedObjects.Count; i++)
            {
                this.m_AddedObjects[i].SetActive(visible);
            }
        }
    }

	#endregion

	#region Damage

	public override int DamageMob (ElementBase spell, ref byte flag, ref int damage)
	{
		base.DamageMob (spell, ref flag, ref damage);
		// The hit animation plays only if the mob survives, the damage left after the base call is
		// non-zero and the source is not a buff.
		if (HitPoints > 0 && damage != 0 && !(spell is BuffBase)) {
			ApplyTakeDamageAnimation();		
		}
		return damage;
	}

	#endregion

	#endregion

	#endregion

	#region Mob formula

    protected virtual void KeepMobOnTheEarth()
    {
		// The returned flag marks water, which GetCurrentVelocity uses for its 0.6 factor.
		isInWater = m_MyGameManager.m_PhysicsManager.KeepAtTheSurface (m_Transform, 0.9f);
    }

	#endregion

	#region Move

    public virtual bool IsPaused()
    {
		return m_MyGameManager.m_Paused || m_MyGameManager.m_PausedMobs;
	}

    public override bool CanMove()
    {
        return base.CanMove() && !IsPaused();
    }

	/// <summary>
	/// With m_InitRotation set, returns the stored smoothed rotation; otherwise it returns one that
	/// keeps the current forward but stands upright against gravity at the mob's position.
	/// </summary>
	public Quaternion LerpRotation()
	{
		if (m_InitRotation) {
			return m_LerpRotation;		
		}
		Vector3 gravity = m_MyGameManager.m_PhysicsManager.GetGravityForPosition(GetLocalPosition());
		return Quaternion.LookRotation (PhysicsManager.GetLookVectorProjection(m_Transform.forward, -gravity), -gravity);
	}

	private bool m_InitRotation = false;

	/// <summary>
	/// Share of the remaining turn applied per CalculateMovement call; 0.3 closes 30 percent of the
	/// gap each time.
	/// </summary>
	public float lertSpeed = 0.3f;

	private Quaternion m_LerpRotation;

	/// <summary>
	/// Kinematic bodies are skipped unless moving fast. Only an owned, unbanned mob steers: it
	/// turns toward the spell direction while the timer runs, else toward the move vector when its
	/// squared length is at least 0.1, else keeps its forward, always upright against gravity.
	/// </summary>
	protected virtual void CalculateMovement(float deltaTime)
    {
		if (m_RigidBody.isKinematic && !IsMovingFast()) {
			return;
		}

        // Input is dropped when movement is not allowed, but turning and vertical speed still
        // apply.
        if (!CanMove())
        {
            m_MoveVector = Vector3.zero;
        }

        Vector3 gravity = m_MyGameManager.m_PhysicsManager.GetGravityForPosition(GetLocalPosition());

		Vector3 bodyVelocity = Vector3.zero;
        if (IsCharacterMine () && !IsBanned ())
        {
            Quaternion newRotation = new Quaternion();
			if (m_SpellAnimationTime > 0) {
				m_SpellAnimationTime -= deltaTime;
				newRotation.SetLookRotation (PhysicsManager.GetLookVectorProjection (m_SpellAnimationDirection, -gravity), -gravity);
				if(m_SpellAnimationTime <= 0 && m_OnAnimationStopped != null){
					m_OnAnimationStopped();
					m_OnAnimationStopped = null;
				}
			}
			else
			{
				if(m_MoveVector.sqrMagnitude>=AnimationAttackLengthShort)
				{
					newRotation.SetLookRotation(PhysicsManager.GetLookVectorProjection(m_MoveVector, -gravity), -gravity);
				}
				else
				{
					newRotation.SetLookRotation(PhysicsManager.GetLookVectorProjection(m_Transform.forward, -gravity), -gravity);
				}
			}
			// Without a stored smoothed rotation, the lerp starts at the target, so the first turn
			// is immediate.
			if(!m_InitRotation)
			{
				m_LerpRotation = newRotation;
			}
			m_Transform.localRotation = m_LerpRotation = Quaternion.Lerp(m_LerpRotation, newRotation, lertSpeed);
			// Removes the part of the move vector along gravity, leaving only motion along the
			// surface.
			m_MoveVector -= gravity * Vector3.Dot (gravity, m_MoveVector);
			bodyVelocity = m_MoveVector;
        }

        // vel is the rigidbody speed against gravity. The mob leaves the ground when it exceeds
        // 0.1 and lands once it is below 0.1 and no longer decreasing.
        float vel = -Vector3.Dot(m_RigidBody.velocity, gravity);
		if(!isGrounded)
		{
			if(vel<0.1f && m_LastVerticalVelocity<=vel)
			{
				isGrounded = true;
			}
		}
		else if(vel>0.1f)
		{
			isGrounded = false;
		}
		// Subtracting vel·gravity adds the current vertical speed back along up, so the move
		// vector replaces only the surface velocity.
		bodyVelocity -= vel * gravity;
		m_LastVerticalVelocity = vel;

		m_RigidBody.velocity = bodyVelocity;
		// Right is up × forward, normalized; when forward is almost parallel to up (length under
		// 0.01) the transform's right is used. Forward is then rebuilt as right × up, so the axes
		// stay perpendicular.
		m_VectorRight = Vector3.Cross(m_Transform.up, m_VectorForward);
		float magn = m_VectorRight.magnitude;
		if(magn<0.01f)
		{
			m_VectorRight = m_Transform.right;
		}
		else
		{
			m_VectorRight /= magn;
		}
		m_VectorForward = Vector3.Cross(m_VectorRight, m_Transform.up);
		RecalculateFaceVectors ();
    }

    protected override bool CanUpdateObject()
    {
        // Hidden mobs skip the base update logic.
        return m_Visible && base.CanUpdateObject();
    }
	
	public override void UpdateObject (float deltaTime)
	{	
        // The surface is enforced before the death check, so dead mobs stay on it too.
        KeepMobOnTheEarth();

		base.UpdateObject (deltaTime);
		if (IsDead()) {
			if (m_RigidBody != null && !m_RigidBody.isKinematic) {
				m_RigidBody.velocity = Vector3.zero;
			}
			return;
		}

        // Only the side responsible for decisions, or the owner, computes movement; other sides
        // take positions from the state ring.
        if (m_MyGameManager.IsResponsibleForDecisions() || IsCharacterMine())
        {
			CalculateMovement (deltaTime);
		}

		if (m_MyGameManager.m_GameRecordPlayer == null && m_MobAnimation != null && !IsMovingFast ()) {
			// Animation speeds are the velocity along forward and right divided by the normal
			// speed; 2.5 forward at a normal speed of 5 gives 0.5. They are skipped during record
			// playback and fast movement.
			m_MobAnimation.SetSpeedValue (Vector3.Dot (m_RigidBody.velocity, m_Transform.forward) / m_NormalMovementVelocity, Vector3.Dot (m_RigidBody.velocity, m_Transform.right) / m_NormalMovementVelocity);
		}
	}
	
	public override void ApplyFallingLayer()
	{
		// Puts both the real collider object and this transform on the falling layer chosen from
		// the mob tag and team layer mode.
		int fallingLayer = CollidersLayerHelper.GetFallingLayer(mobTag, m_MyGameManager.IsOneTeamLayerMode());
		if(m_RealGameObject != null)
		{
        	CollidersLayerHelper.SetLayer(m_RealGameObject.transform, fallingLayer, false);
        }
        CollidersLayerHelper.SetLayer(m_Transform, fallingLayer, false);
	}
	
	public override void FixedUpdateObject (float deltaTime)
	{
		base.FixedUpdateObject (deltaTime);
		if (m_MyGameManager.IsSynchRequired ()) {
			SynchPositions ();
		}
	}

	#endregion

	#region Update

	public bool m_IgnoreSyncBecauseOfSpell;

	public float GetSynchTimeWithPrediction()
	{
		return 0;
	}
	
	public bool IsVisibleForTeam(MobTag team)
	{
		// Example: a team whose value is 2 tests bit 1 << 2 = 4.
		return (m_VisibleForEnemy & (1 << ((int)team))) != 0;
	}

	protected virtual void SynchPositions()
    {
        // Dead or hidden mobs neither send nor use states.
        if (IsDead())
        {
            return;
        }

		if (!m_Visible) {
			return;		
		}

		UpdateStateForClient ();
    }

    /// <summary>
    /// Server time of the last send; with MaxTimeDelta it limits sends to one per server time
    /// value.
    /// </summary>
    private ushort m_LastSendState = 0;
    /// <summary>
    /// for server: record last state;
    /// for client: send a message to the server.
    /// </summary>
    private void UpdateStateForClient()
    {
        // On a new network frame the owner either sends its position (client) or, if responsible
        // for decisions, shifts the ring and writes its own state to slot 0.
        if (IsCharacterMine())
        {
			if (BaseNetwork.IsFrameNew ()) {
				if (!m_MyGameManager.IsResponsibleForDecisions ()) {
					SendMobPositionToServer ();
				} else {
					for (int i = m_BufferedState.Length - 1; i >= 1; i--) {
						m_BufferedState [i] = m_BufferedState [i - 1];
					}
					m_BufferedState [0].timeStamp = UnnyNet.m_ServerTime;
					m_BufferedState [0].pos = GetLocalPosition ();
					m_BufferedState [0].rot = m_Transform.localRotation;
				}
			}
        }
		else
		{
			// The drawn moment is the server time minus the back time plus the extra frame time.
			float interpolationTime = UnnyNet.m_ServerTime - NetworkInterpolationBackTime;
			interpolationTime += BaseNetwork.FrameAdditionalTime ();
			// If the newest state is later than the drawn moment, the first older state i is found
			// and blended with i − 1. Example: states at 100 and 104 and a moment of 101 give
			// weights 0.25 for the newer and 0.75 for the older; an interval of 0 is treated as 1.
			if(m_BufferedState[0].timeStamp>interpolationTime) {
                for (int i = 1; i < m_BufferedState.Length; i++)
                {
                    if(interpolationTime >= m_BufferedState[i].timeStamp) {
                        int timeInterval = m_BufferedState[i - 1].timeStamp - m_BufferedState[i].timeStamp;
                        if (timeInterval == 0)
                        {
							timeInterval = 1;
                        }
                        float time = (interpolationTime - m_BufferedState[i].timeStamp) / timeInterval;
                        float time2 = (m_BufferedState[i - 1].timeStamp - interpolationTime) / timeInterval;
						SetLocalPosition(time * m_BufferedState[i - 1].pos + time2 * m_BufferedState[i].pos);
						m_Transform.localRotation = m_BufferedState[i-1].rot;
						if(!m_RigidBody.isKinematic)
						{
							// Velocity is the distance between the two states over their interval
							// converted to seconds.
							Vector3 speed = (m_BufferedState[i-1].pos - m_BufferedState[i].pos)/((float)timeInterval*UnnyNet.OneSyncFrameTime());
							m_RigidBody.velocity = speed;
						}
                        break;
                    }
                }
            }
            else
			{
				// Otherwise the newest state is extrapolated along the speed of the two newest
				// states, at most DefaultInterpolation units ahead; a moment 3 past the newest
				// gives addTime 2.
				float addTime = Mathf.Min(interpolationTime - (float)m_BufferedState[0].timeStamp, DefaultInterpolation);
				Vector3 speed = Vector3.zero;
				if(m_BufferedState[0].timeStamp != m_BufferedState[1].timeStamp)
				{
					speed = (m_BufferedState[0].pos - m_BufferedState[1].pos)/((float)(m_BufferedState[0].timeStamp - m_BufferedState[1].timeStamp)*UnnyNet.OneSyncFrameTime());
				}
				if(!m_RigidBody.isKinematic)
				{
					m_RigidBody.velocity = speed;
				}
				m_Transform.localRotation = m_BufferedState[0].rot;
				SetLocalPosition(m_BufferedState[0].pos + addTime*speed*UnnyNet.OneSyncFrameTime());
			}
		}
    }

	protected float m_VisibilityLastUpdate;

    /// <summary>
    /// In SendMobPositionToServer a send happens when server time has advanced, or when the last
    /// send lies 20 or more ahead, as after the ushort time wraps around.
    /// </summary>
    private const int MaxTimeDelta = 20; /// 20 frames !!

    /// <summary>
    /// Send a position of the object to the server
    /// </summary>
    private void SendMobPositionToServer()
    {
        ushort a = UnnyNet.m_ServerTime;
        Vector3Short pos = new Vector3Short(GetLocalPosition());
        if (m_LastSendState < a || m_LastSendState - a >= MaxTimeDelta)
        {
            sbyte x, y, z;
            // The forward vector is packed into three sbytes (see SaveForward).
            SaveForward(m_Transform.forward, out x, out y, out z);
            SendMessageRPC(UnnyNet.MessageType.Unreliable, UnnyNet.m_ServerPlayer, (byte) UnnyMessages.SyncPositionFromServer, x,y,z,a,pos);
            m_LastSendState = a;
        }
    }
	
    private struct ControlState
    {
        internal ushort timeStamp;
		internal Vector3 moveVector;
		internal ushort control;
    }

    /// <summary>
    /// One sample in the ring: server time stamp, position and rotation, with slot 0 the newest.
    /// </summary>
    public struct State
    {
        internal ushort timeStamp;
        internal Vector3 pos;
        internal Quaternion rot;
    }
	
	/// <summary>
	/// The last 20 lag samples in server time units, newest in slot 0, each capped at 30.
	/// </summary>
	private int[] m_LastPingValues = new int[20];

    private const short c_StatesCount = 20;

    private State[] m_BufferedState = new State[c_StatesCount];

    /// <summary>
    /// Applies an incoming position. For a hidden mob it is ignored unless 10 seconds have passed
    /// since the last visibility change; in that case the mob is shown at the received position and
    /// the sample is kept.
    /// </summary>
    protected void S(sbyte forwardX, sbyte forwardY, sbyte forwardZ, ushort timeStamp, Vector3Short pos)
    {
		if (!m_Visible) {
			if (UnnyNet.m_LastRealtime - m_VisibilityLastUpdate >= VisibilityUpdateErrorDelay) {
				this.SetMobVisible (pos.GetFloatVector ());
			} else {
				return;
			}
		}
		// Drops stamps that are not newer than the newest, treating a gap of short.MaxValue or
		// more as wraparound: newest 65530 and incoming 4 differ by 65526, so 4 is accepted.
		if(timeStamp <= m_BufferedState[0].timeStamp && (m_BufferedState[0].timeStamp - timeStamp) < short.MaxValue)
		{
			return;
		}

		for (int i = m_BufferedState.Length - 1; i >= 1; i--) {
			m_BufferedState [i] = m_BufferedState [i - 1];
		}
        // The shift and the sum run together, so pingTest totals the 19 older samples before the
        // new one is added.
        int pingTest = 0;
        for (int i = m_LastPingValues.Length - 1; i >= 1; i--)
        {
            m_LastPingValues[i] = m_LastPingValues[i - 1];
            pingTest += m_LastPingValues[i];
        }
        m_LastPingValues [0] = Mathf.Min (UnnyNet.m_ServerTime - timeStamp, 30);
        pingTest += m_LastPingValues[0];
        // Example: all 20 samples at 6 give a back time of 2 + 6 = 8.
        NetworkInterpolationBackTime = DefaultInterpolation + (float)((float)pingTest / (float)m_LastPingValues.Length);
		m_BufferedState[0].timeStamp = timeStamp;
		m_UnnyNet.ApplyTimeIfNecessary (timeStamp, MaxTimeDelta);
		m_BufferedState[0].pos = pos.GetFloatVector ();
		Vector3 fwd = GetForward(forwardX, forwardY, forwardZ);
		Quaternion newRotation = new Quaternion();
		// The stored rotation looks along the unpacked forward, with up against gravity at the
		// received position.
		Vector3 gravity = -m_MyGameManager.m_PhysicsManager.GetGravityForPosition(m_BufferedState [0].pos);
		newRotation.SetLookRotation(fwd, gravity);
		m_BufferedState[0].rot = newRotation;
    }

	/// <summary>
	/// Inverse of SaveForward: each component is divided by 127, so 127 becomes 1.0 and −64 about
	/// −0.504.
	/// </summary>
	public static Vector3 GetForward(int x, int y, int z)
	{
		return new Vector3 ((float)x, (float)y, (float)z) / 127f;
	}
	
	/// <summary>
	/// Each component of a unit vector is scaled by 127 and truncated to fit an sbyte; 0.5 becomes
	/// 63, so precision is about 1/127.
	/// </summary>
	public static void SaveForward(Vector3 v, out sbyte x, out sbyte y, out sbyte z)
	{
		x = (sbyte)(v.x * 127f);
		y = (sbyte)(v.y * 127f);
		z = (sbyte)(v.z * 127f);
	}
	
	/// <summary>
	/// Resets the vertical state; a visible mob parented directly to the game manager is put on the
	/// surface, and non-kinematic bodies are set upright against gravity.
	/// </summary>
	public override void ApplyOrientation()
	{
		base.ApplyOrientation ();
		m_LastVerticalVelocity = 0;
		isGrounded = true;
        if (m_Transform.parent == m_MyGameManager.m_Transform)
        {
			if (!m_Visible) {
				return;
			}
            m_MyGameManager.m_PhysicsManager.PutOnTheSurface(this, 0);
			if(!m_RigidBody.isKinematic)
			{
	            Vector3 gravity = m_MyGameManager.m_PhysicsManager.GetGravityForPosition(GetLocalPosition());
	            m_Transform.up = -gravity;
			}
        }
	}

	/// <summary>
	/// Control 0 means no input. Otherwise 32768 is subtracted in ushort arithmetic and the result
	/// scaled by 2π/short.MaxValue to an angle. Example: 40960 gives 8192, about π/2, so the move
	/// points along −face forward. The result is scaled to the current speed.
	/// </summary>
	public Vector3 GetMoveVector(ushort control)
	{
		Vector3 moveVector;
		if (control > 0)
		{
			control -= 32768;
			float angle = control * 2 * Mathf.PI / short.MaxValue;
			float x = -Mathf.Sin (angle);
			float y = -Mathf.Cos (angle);
			moveVector = m_FaceForwardVector * x + m_FaceRightVector * y;
			moveVector = moveVector.normalized * GetCurrentVelocity ();
		} else {
			moveVector = Vector3.zero;
		}
		return moveVector;
	}

	public void SPsh(Vector3Short velocity)
	{
	}

	#endregion

	/// <summary>
	/// Skin name that GetSkinForModel returns; null until SetMobSkin is called.
	/// </summary>
	private string m_MobSkin;

	public void SetMobSkin(string skin)
	{
		m_MobSkin = skin;
	}
	public override string GetSkinForModel ()
	{
		return m_MobSkin;
	}

    protected override void SObjectWasKilledByPlayer(GamePlayer player, List<GamePlayer> supList)
    {
        // The kill event is reported only when IsOnMyPlanet is false.
        if (!m_MyGameManager.IsOnMyPlanet())
        {
            EventManager.OnPlayerKilledMob(player.GetPlayerInfo(null), this, m_MyGameManager.m_GameType);
        }
    }


    public override void Deserialize (JSONNode json)
	{
		base.Deserialize (json);
		
		// The position is read from the JSON through Vector3Short, and the visibility mask from
		// its "visible" field.
		Vector3Short vec = new Vector3Short (json);
		SetLocalPosition (vec.GetFloatVector ());
		m_VisibleForEnemy = json ["visible"].AsInt;
	}

	private void RemoveAdditionalScripts()
	{
		UnityEngine.Object.Destroy(_MobAnimation);		
	}

	protected virtual void UpdateAnimationScript()
	{
		// Each call adds a new MobAnimation to the body object and links it back to this mob;
		// reading m_BodyObject here for the first time also collects the renderers.
		m_MobAnimation = m_BodyObject.gameObject.AddComponent<MobAnimation>();
		m_MobAnimation.m_MobBase = this;
	}

	public void UpdateScripts()
	{
		UpdateAnimationScript ();		
	}

	protected virtual void UpdateMobAnimationScript()
	{
		UpdateAnimationScript ();
	}
	
	private void ChangeRenderState(bool visible)
    {
        // Renderers stay null until m_BodyObject is first read.
        if (m_Renderers != null)
        {
            for (int i = 0; i < m_Renderers.Length; i++)
            {
                m_Renderers[i].enabled = visible;
            }
        }
	}
	
	private Renderer[] m_Renderers;

	private Material[] m_OriginalMaterials;

	private Shader m_CurrentShader;

	/// <summary>
	/// Puts back the materials saved when the body was first resolved, only while an effect shader
	/// is active.
	/// </summary>
	public void RestoreOriginalMaterial()
	{
		if (m_CurrentShader != null && m_Renderers!= null) 
		{
			for (int i = 0; i < m_Renderers.Length; i++) 
			{
				m_Renderers[i].sharedMaterial = m_OriginalMaterials [i];
			}
			m_CurrentShader = null;
		}
	}

	/// <summary>
	/// Only one effect at a time: returns null if one is active or no renderers exist. Each
	/// renderer gets its material from PrefabManager with its shader replaced, and the renderers
	/// are returned to the caller.
	/// </summary>
	public Renderer[] ActivateEffectShader(Shader shader)
	{
		if (m_CurrentShader == null && m_Renderers!= null) 
		{
			m_CurrentShader = shader;
            
			for (int i = 0; i < m_Renderers.Length; i++) 
			{
				m_Renderers [i].sharedMaterial = PrefabManager.GetMaterialForRenderer(m_Renderers [i]);
				m_Renderers [i].sharedMaterial.shader = shader;
			}
			return m_Renderers;
		}
		return null;
	}

	private Transform _BodyObject;

	/// <summary>
	/// On first read, the transform of the first child Animator becomes the body. If it has a
	/// SkinnedMeshRenderer, only that one is used and enabled; otherwise all skinned renderers
	/// under it are used. Their shared materials are saved for RestoreOriginalMaterial.
	/// </summary>
	public Transform m_BodyObject {
		get {
			if(_BodyObject == null)
			{
				Animator a = GetComponentInChildren<Animator>();
				_BodyObject = a.transform;
				
				Renderer renderer = _BodyObject.GetComponent<SkinnedMeshRenderer>();
		        if (renderer != null)
		        {
		            m_Renderers = new Renderer[1];
		            m_Renderers[0] = renderer;
		            renderer.enabled = true;
		        }
		        else
				{
			        m_Renderers = _BodyObject.GetComponentsInChildren<SkinnedMeshRenderer>();
				}

				if(m_Renderers != null && m_Renderers.Length > 0)
    			{    			
					m_OriginalMaterials = new Material[m_Renderers.Length];
					for (int i = 0; i < m_Renderers.Length; i++) 
					{
						m_OriginalMaterials [i] = m_Renderers [i].sharedMaterial;
					}
				}
			}
			return _BodyObject;
		}
		set 
		{
			_BodyObject = value;
		}
	}

	/// <summary>
	/// Counts overlapping stuns, so position unfreezes only when the last one ends; after two stuns
	/// and one end, the count is 1 and the mob stays frozen.
	/// </summary>
	private int m_StunCounter = 0;
	public override void FreezeObjectBecauseOfStun ()
	{
		base.FreezeObjectBecauseOfStun ();
		m_StunCounter++;
		m_RigidBody.constraints = MobDefaultConstraints | RigidbodyConstraints.FreezePosition;
	}

	public override void UnfreezeObjectBecauseOfStun ()
	{
		base.UnfreezeObjectBecauseOfStun ();
		m_StunCounter--;
		if (m_StunCounter <= 0) {
			m_RigidBody.constraints = MobDefaultConstraints;
		}
	}

	protected override void Awake ()
	{
		base.Awake ();
		m_RigidBody = gameObject.AddComponent<Rigidbody>();
		// Unity gravity is off because the gravity direction comes from PhysicsManager for each
		// position.
		m_RigidBody.useGravity = false;
		
		m_RigidBody.constraints = MobDefaultConstraints;
	}


	public override bool TryToSetLocalPosition (Vector3 pos)
	{
		// A hidden mob on a side not responsible for decisions refuses outside moves, so it stays
		// parked.
		if (m_MyGameManager.IsResponsibleForDecisions () || m_Visible) {
			return base.TryToSetLocalPosition (pos);
		} else {
			return false;
		}
	}

	public void SetMobVisible(Vector3 pos)
	{
		SetLocalPosition (pos);
		SetMobVisible (true);
	}

	public override void HideInfo (bool hide = true)
	{
		// Showing info for a hidden mob is ignored; hiding always passes through.
		if (m_Visible || hide) {
			base.HideInfo (hide);		
		}
	}

	public void SetMobVisible(bool visible)
	{
		// The local player's own mob never changes visibility, and repeated calls with the same
		// value do nothing.
		if (m_MyGameManager.m_MyPlayer == this) {
			return;
		}
		if (m_Visible == visible) {
			return;
		}
		m_Visible = visible;
		m_VisibilityLastUpdate = UnnyNet.m_LastRealtime;
		if (m_Visible) {
            ResetBufferState();
		} else {
			// Uses the base method because the override would return the previously saved
			// position.
			m_LastVisiblePosition = base.GetLocalPosition();
		}
		GUIEventManager.OnObjTagVsbChange(this);
		// Runs after m_Visible is updated, so attached objects follow the new state.
		CheckVisibility();
		
		if (!m_Visible) {
			// Parked at x = 1000 + instance id so hidden mobs do not overlap, with the ring filled
			// with this spot and position frozen.
			SetLocalPosition (new Vector3 (1000 + m_InstanceId, 0, 1000));
            ResetBufferState();
            m_RigidBody.velocity = Vector3.zero;
            m_RigidBody.constraints = MobDefaultConstraints | RigidbodyConstraints.FreezePosition;
			HideEffects();
		} else {
			// Position unfreezes only if no stun is active.
			if(m_StunCounter == 0)
			{
				m_RigidBody.constraints = MobDefaultConstraints;
			}
			ShowEffects ();		
		}
		ChangeRenderState (m_Visible);
		// Info of a dead mob is left untouched.
		if (!IsDead ()) {
			HideInfo (!m_Visible);
		}
		if(m_MobAnimation != null)
		{
			m_MobAnimation.ShowShadow(m_Visible);
		}
	}

    public override string GetName()
    {
        return LocalizationManager.GetMobLocalization(m_MobType);
    }

    protected virtual void PunishCheater(float duration, Vector3 moveToPos, string reason)
    {
        m_MyGameManager.m_ZeroPlayer.ApplyBan(this, duration, reason);
    }

	protected virtual void AddWallBreakToAnalytics ()
	{
	}

	protected virtual void AddSpeedHackToAnalytics (float sumDistance)
	{
			
	}
	private void SpeedHackDetected(ushort time, float sumDistance, Vector3 moveTo)
	{
		PunishCheater(CommonParameters.GetSpeedHackPunishmentDuration(), moveTo, null);
		m_MyGameManager.SendRPCToAllConnection(this, (byte)UnnyMessages.ServerSpeedHackBan, time, sumDistance, CommonParameters.GetSpeedHackPunishmentDuration(), new Vector3Short(moveTo));
	}

	#region Control messages

	/// <summary>
	/// The base handles the message first; each case checks the argument count and types before
	/// casting and reports mismatches through WrongParameterError.
	/// </summary>
	public override void ApplyMessage (byte cmdId, UnnyNet.MessageInfo info, object[] arg)
	{
		base.ApplyMessage (cmdId, info, arg);
		switch ((UnnyMessages)cmdId) {
			case UnnyMessages.SyncPositionFromServer:
			if(info.m_DataSize == 5 && arg[0] is sbyte && arg[1] is sbyte && arg[2] is sbyte && arg[3] is ushort && arg[4] is Vector3Short)
			{
				S((sbyte)arg[0], (sbyte)arg[1], (sbyte)arg[2], (ushort)arg[3], (Vector3Short)arg[4]);
			}
			
			else 
            {
                UnnyNet.WrongParameterError(this, ((UnnyMessages)cmdId).ToString());
            }
			break;
		case UnnyMessages.ServerPushMob:
			if(info.m_DataSize == 1 && arg[0] is Vector3Short)
			{
				SPsh((Vector3Short)arg[0]);
			}
			else 
            {
                UnnyNet.WrongParameterError(this, ((UnnyMessages)cmdId).ToString());
            }
            break;
		case UnnyMessages.ServerSpeedHackMessage:
				break;
		case UnnyMessages.ServerSpeedHackBan:
				if(info.m_DataSize == 4 && arg[0] is ushort && arg[1] is float && arg[2] is float && arg[3] is Vector3Short)
				{
					// arg[2] is the punishment duration and arg[1] the summed distance, in the
					// order SpeedHackDetected sends them.
					PunishCheater((float)arg[2], ((Vector3Short)arg[3]).GetFloatVector(), UnnyMessages.ServerSpeedHackBan.ToString());
					AddSpeedHackToAnalytics((float)arg[1]);
				}
				else 
				{
					UnnyNet.WrongParameterError(this, ((UnnyMessages)cmdId).ToString());
				}
				break;
			case UnnyMessages.ServerSpeedHackWallBreak:
				if(info.m_DataSize == 2 && arg[0] is float && arg[1] is Vector3Short)
				{
					PunishCheater((float)arg[0], ((Vector3Short)arg[1]).GetFloatVector(), UnnyMessages.ServerSpeedHackWallBreak.ToString());
					AddWallBreakToAnalytics();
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
