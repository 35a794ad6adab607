/*
 * Keeps one spell's stats and runtime state for the character in m_Parent: base and powered
 * damage, base and hasted cooldown, last-use time, and any delayed cast in progress. Assigning
 * m_Parent gets a spell id, runs the ApplyParentChange hook and recomputes powered damage and
 * hasted cooldown, so most other members need a parent set first. Local input goes CheckGesture,
 * then CreateSpell, then a rate-limited SendSpellRequest to the parent. Server confirmations come
 * back through CreateSpellFromServer, which either starts the cooldown at once or stores the
 * points for UpdateSpell to replay after the delay. Hits go through ApplyEffectOnTarget, and the
 * prefab helpers prefer an enemy variant when the parent is not a friend.
 */
using System;
using System.Diagnostics;
using SimpleJSONExt;
using DorsaLor.Mobs.Welrora.Sensor;
using UnityEngine;

[Serializable]
public class ElementBase
{
	/// <summary>
	/// A cast held back for c_SpellExecutionDelay seconds: UpdateSpell counts m_CastingTime down to
	/// zero, then replays the stored points and server creation time.
	/// </summary>
	public struct ExecutionDelayInfo
	{
		public bool m_Casting;
		public Vector3 m_FirstPoint;
		public Vector3 m_SecondPoint;
		public Vector3 m_ThirdPoint;
		public float m_CastingTime;
		public ushort m_CreationTime;
		/// <summary>
		/// Set only by the three-point CreateSpellFromServer overload; UpdateSpell reads it to
		/// choose which overload replays the cast.
		/// </summary>
		public bool m_3Points;
	}

	/// <summary>
	/// Hit flags named by buffs; the same bits as the DamageFlag constants below.
	/// </summary>
	public enum Flag : byte
	{
		NONE = 0,
		AREA_CAST = DamageFlagEnemy,
		FULL_BLOCK = DamageFlagBlock,
		REFLECTED = DamageFlagReflect
	}

	/// <summary>
	/// Hit flags of a debuff's own ticks, above the DamageFlag bits.
	/// </summary>
	[System.Flags]
	public enum Flags : byte
	{
		/// <summary>
		/// The six DamageFlag constants use bits 1 to 32, so these two values take the remaining
		/// high bits and can share one byte with them.
		/// </summary>
		JustStartAttachAnimation = 64,
		JustDamage = 128
	}

	/// <summary>
	/// Seconds on the UnnyNet.m_LastRealtime clock. The -1000 start makes GetTimeLeftSimple
	/// negative, so the spell begins ready; for example, cooldown 5 at realtime 10 gives 5 - (10 +
	/// 1000) = -1005.
	/// </summary>
	public double m_LastUsedTime = InitialUsedTime;

	public GameGestures.GestureType m_GestureType = GameGestures.GestureType.Locked;

	/// <summary>
	/// Unhasted cooldown. c_CooldownSpell and CalculateHastedCooldown derive _CooldownHasted from
	/// it, and the localization text shows this value.
	/// </summary>
	private float _Cooldown = 1f;

	private float _CooldownHasted = 1f;

	private PrefabUnsorted _IcoType;

	private bool _ShowIcon = true;

	/// <summary>
	/// Scale used by RoundFloatPercentage to turn a fraction into an integer percentage.
	/// </summary>
	public static int Precision = 100;

	/// <summary>
	/// Each DamageFlag constant is a distinct power of two, so they combine in one byte;
	/// ApplyEffectOnTarget ORs in the enemy bit 2 for hostile targets.
	/// </summary>
	public const byte DamageFlagNone = 0;

	public const byte DamageFlagCrit = 1;

	public const byte DamageFlagEnemy = 2;

	public const byte DamageFlagImmune = 4;

	public const byte DamageFlagBlock = 8;

	public const byte DamageFlagReflect = 16;

	public const byte DamageFlagAdditional = 32;

	protected ExecutionDelayInfo m_ExecutionDelayInfo;

	private const float InitialUsedTime = -1000f;

	/// <summary>
	/// The GUI is notified only when the value really changes and the parent is the local player's
	/// own character.
	/// </summary>
	public bool m_ShowIcon
	{
		get
		{
			return _ShowIcon;
		}
		set
		{
			if (_ShowIcon != value)
			{
				_ShowIcon = value;
				if (m_Parent != null && m_Parent.IsCharacterMine())
				{
					GUIEventManager.OnElemIconShow(this);
				}
			}
		}
	}

	/// <summary>
	/// Like m_ShowIcon, this raises the GUI event only on a real change and only for the local
	/// player's character.
	/// </summary>
	public PrefabUnsorted m_IcoType
	{
		get
		{
			return _IcoType;
		}
		set
		{
			if (_IcoType != value)
			{
				_IcoType = value;
				if (m_Parent != null && m_Parent.IsCharacterMine())
				{
					GUIEventManager.OnElemIconChange(this);
				}
			}
		}
	}

	/// <summary>
	/// True when bit 16 (DamageFlagReflect) is set, whatever the other bits are.
	/// </summary>
	public static bool IsDamageReflected(byte flag)
	{
		return (flag & DamageFlagReflect) != 0;
	}

	protected ElementBase()
	{
	}

	/// <summary>
	/// m_Damage's setter fills _Damage and _DamagePowered, so base, powered and full damage all
	/// start equal; the cooldown setter does the same for base and hasted cooldown.
	/// </summary>
	public ElementBase(int damage, float cooldown, float powerScale)
	{
		_FullDamage = (m_Damage = damage);
		c_CooldownSpell = cooldown;
		m_PowerScale = powerScale;
	}

	/// <summary>
	/// damage, cd, powerscale and delay are taken from json when it has the key, else from
	/// baseJson. "state" and "move" are read only from baseJson, and move counts as true only when
	/// it equals 1.
	/// </summary>
	public ElementBase(JSONClass json, JSONClass baseJson)
	{
		_FullDamage = (m_Damage = GetValueForKey("damage", json, baseJson).AsInt);
		c_CooldownSpell = GetValueForKey("cd", json, baseJson).AsFloat;
		m_PowerScale = GetValueForKey("powerscale", json, baseJson).AsFloat;
		c_SpellExecutionDelay = GetValueForKey("delay", json, baseJson).AsFloat;
		if (baseJson.ContainsKey("state"))
		{
			m_IgnoredStatesToUseAbilities = baseJson["state"].AsInt;
		}
		if (baseJson.ContainsKey("move"))
		{
			m_CanMoveDuringCast = baseJson["move"].AsInt == 1;
		}
	}

	/// <summary>
	/// The getter gives the hasted value. The setter overwrites both fields, so any haste applied
	/// before stays lost until CalculateHastedCooldown runs again.
	/// </summary>
	public float c_CooldownSpell
	{
		get
		{
			return _CooldownHasted;
		}
		set
		{
			_Cooldown = (_CooldownHasted = value);
		}
	}

	/// <summary>
	/// Always computed from the unhasted base, so repeated calls never compound: a 10 s cooldown
	/// with haste 0.2 gives 8 s, and haste 1 gives 0.
	/// </summary>
	public void CalculateHastedCooldown(float haste)
	{
		_CooldownHasted = _Cooldown * (1f - haste);
	}

	public byte GetSpellUniqueId()
	{
		return m_SpellId;
	}

	public virtual bool IsEnoughCharges()
	{
		return true;
	}

	/// <summary>
	/// The getter returns the powered value. The setter replaces both base and powered, so
	/// AddDamage(10) with base 100 and powered 130 leaves both at 140 until CalculatePoweredDamage
	/// runs again.
	/// </summary>
	public int m_Damage
	{
		get
		{
			return _DamagePowered;
		}
		set
		{
			_Damage = (_DamagePowered = value);
		}
	}

	public void SetPowerScale(float value)
	{
		m_PowerScale = value;
	}

	/// <summary>
	/// Adds scale times the parent's Power to the base and truncates toward zero: 100 + 0.5 * 25 =
	/// 112.5 gives 112. It needs m_Parent to be set.
	/// </summary>
	public void CalculatePoweredDamage()
	{
		_DamagePowered = (int)((float)_Damage + m_PowerScale * m_Parent.GetTotalCharacteristic(CharacteristicType.Power));
	}

	/// <summary>
	/// The setter dereferences the new value at once, so null throws. The order matters: the id is
	/// requested before the hook, and damage and cooldown are recomputed from the new parent's
	/// stats.
	/// </summary>
	public BaseObject m_Parent
	{
		get
		{
			return _Parent;
		}
		set
		{
			_Parent = value;
			m_SpellId = _Parent.RequestSpellId(this);
			ApplyParentChange();
			CalculatePoweredDamage();
			CalculateHastedCooldown(m_Parent.GetHasteValue());
		}
	}

	/// <summary>
	/// Compares a random value obtained for the given server time against the parent's crit chance.
	/// On a crit the value is doubled through ref and 1 (DamageFlagCrit) is returned; with no
	/// parent it returns 0 and leaves the value alone.
	/// </summary>
	public virtual byte ApplyCriticalChance(ushort time, BaseObject target, ref int value)
	{
		if (m_Parent == null)
		{
			return 0;
		}
		float critChance = m_Parent.GetCritChance();
		float random = SunnyRandom.GetRandom((long)time);
		if (random <= critChance)
		{
			value *= 2;
			return 1;
		}
		return 0;
	}

	protected virtual void ApplyParentChange()
	{
	}

	public bool CanUseAbility()
	{
		return m_Parent.CanUseAbility(m_IgnoredStatesToUseAbilities);
	}

	/// <summary>
	/// False while the parent blocks abilities (states in the ignore mask excepted) or while a
	/// delayed cast is pending. Otherwise the spell is ready once both silence and cooldown have
	/// run out.
	/// </summary>
	public virtual bool IsSpellReady()
	{
		if (!m_Parent.CanUseAbility(m_IgnoredStatesToUseAbilities) || m_ExecutionDelayInfo.m_Casting)
		{
			return false;
		}
		return GetTimeLeft() <= 0f;
	}

	/// <summary>
	/// The longer of the remaining silence and the remaining cooldown; it can be negative when
	/// neither applies.
	/// </summary>
	public virtual float GetTimeLeft()
	{
		return Mathf.Max(m_Parent.GetSilenceDuration(), GetTimeLeftSimple());
	}

	/// <summary>
	/// Fraction of the cooldown still left; for example, an 8 s cooldown with 2 s to go gives 0.25.
	/// When silence outlasts the cooldown, the parent's silence proportion is used instead.
	/// </summary>
	public virtual float GetTimeLeftProgress()
	{
		float timeLeft = GetTimeLeftSimple();
		if (m_Parent.GetSilenceDuration() > timeLeft)
		{
			return m_Parent.GetSilenceDurationProportion();
		}
		return timeLeft / c_CooldownSpell;
	}

	/// <summary>
	/// Cooldown minus the time elapsed since last use: a 5 s cooldown used at 100 and checked at
	/// 103 gives 2. It goes negative once the spell is ready.
	/// </summary>
	public float GetTimeLeftSimple()
	{
		return (float)((double)c_CooldownSpell - (UnnyNet.m_LastRealtime - m_LastUsedTime));
	}

	/// <summary>
	/// Checks only the cooldown against the given time and ignores silence, ability states and
	/// pending casts.
	/// </summary>
	public virtual bool IsSpellReady(double spellTime)
	{
		return spellTime - m_LastUsedTime >= (double)c_CooldownSpell;
	}

	/// <summary>
	/// 16-bit server time stamp of the last use. SerializeSpell writes it as "cd" and
	/// DeserializeSpell rebuilds the local last-use time from it.
	/// </summary>
	public ushort m_LastUsedServerTime;

	protected UnityEngine.GameObject m_Effect;

	protected const float RequestPeriod = 0.5f;

	/// <summary>
	/// Both SendSpellRequest overloads share this time stamp, so one throttle covers one-point and
	/// two-point requests.
	/// </summary>
	protected float m_LastTimeRequest;

	/// <summary>
	/// Distance in world units at which the gesture helpers place a point when the screen point
	/// does not project onto the surface.
	/// </summary>
	private const float DefaulCastDistance = 15f;

	private float m_LastAdditionalTime;

	private const float AdditionalPeriod = 0.1f;

	/// <summary>
	/// Values above 0.01 s make CreateSpellFromServer hold the cast back (see IsDelayedSpells).
	/// </summary>
	public float c_SpellExecutionDelay;

	private bool m_CanMoveDuringCast;

	public SpellType m_SpellType;

	public DamageType m_DamageType;

	private byte m_SpellId;

	protected int _DamagePowered;

	protected float m_PowerScale;

	protected int _FullDamage;

	protected int _Damage;

	private BaseObject _Parent;

	/// <summary>
	/// Bit mask read from "state" and passed to the parent's CanUseAbility.
	/// </summary>
	protected int m_IgnoredStatesToUseAbilities;

	public virtual void SpellEventToTarget(GameMobBase mob)
	{
	}

	/// <summary>
	/// Cancels a pending delayed cast so UpdateSpell never creates it. The cooldown started when
	/// the cast was queued stays in place.
	/// </summary>
	public virtual void StopSpell()
	{
		if (m_ExecutionDelayInfo.m_Casting)
		{
			m_ExecutionDelayInfo.m_Casting = false;
			if (m_Effect != null)
			{
				m_Effect = null;
			}
		}
	}

	/// <summary>
	/// Runs every frame: it first clamps the last-use time, then, while a delayed cast is pending,
	/// counts it down, keeps the parent stunned or silenced, and replays the cast once the timer
	/// reaches zero.
	/// </summary>
	public virtual void UpdateSpell(float deltaTime)
	{
		// The last-use time can lie ahead of now (for example, PutSmallCD with a cooldown under
		// 0.5 s), so it is pulled back to 0.1 s before now.
		if (m_LastUsedTime > UnnyNet.m_LastRealtime)
		{
			m_LastUsedTime = UnnyNet.m_LastRealtime - AdditionalPeriod;
		}
		if (!m_ExecutionDelayInfo.m_Casting)
		{
			return;
		}
		m_ExecutionDelayInfo.m_CastingTime -= deltaTime;
		// Reapplied each frame for the whole cast: the parent is stunned when movement is not
		// allowed and only silenced when it is.
		if (!m_CanMoveDuringCast)
		{
			m_Parent.StunObject();
		}
		else
		{
			m_Parent.SilenceObject();
		}
		if (!(m_ExecutionDelayInfo.m_CastingTime <= 0f))
		{
			return;
		}
		// m_Casting is still true during the replay, so the base CreateSpellFromServer skips its
		// storing branch, does not restart the cooldown and returns true; the flag is cleared only
		// afterwards.
		if (m_ExecutionDelayInfo.m_3Points)
		{
			CreateSpellFromServer(m_ExecutionDelayInfo.m_CreationTime, m_ExecutionDelayInfo.m_FirstPoint, m_ExecutionDelayInfo.m_SecondPoint, ref m_ExecutionDelayInfo.m_ThirdPoint);
		}
		else
		{
			CreateSpellFromServer(m_ExecutionDelayInfo.m_CreationTime, m_ExecutionDelayInfo.m_FirstPoint, m_ExecutionDelayInfo.m_SecondPoint);
		}
		m_ExecutionDelayInfo.m_Casting = false;
	}

	/// <summary>
	/// json wins whenever it holds the key. When baseJson is null, json's indexer is used whether
	/// or not the key exists.
	/// </summary>
	public static SimpleJSONExt.JSONNode GetValueForKey(string key, JSONClass json, JSONClass baseJson)
	{
		if (baseJson == null || (json != null && json.ContainsKey(key)))
		{
			return json[key];
		}
		return baseJson[key];
	}

	/// <summary>
	/// The 0.01 s threshold makes tiny delays count as instant.
	/// </summary>
	protected bool IsDelayedSpells()
	{
		return c_SpellExecutionDelay > 0.01f;
	}

	/// <summary>
	/// Records the use time and tells the parent about the use, then makes the parent put its
	/// main-spell cooldown in step with this spell.
	/// </summary>
	protected virtual void StartCooldown(ushort creationTime)
	{
		SetSpellUsedTime(creationTime);
		m_Parent.SetCooldownOnMainSpell(this);
	}

	/// <summary>
	/// Returns false when a delayed cast has just been queued, so the spell is not created yet; the
	/// cooldown starts now, not when the cast fires. If a cast is already pending, the call returns
	/// true without touching the stored state or the cooldown.
	/// </summary>
	public virtual bool CreateSpellFromServer(ushort creationTime, Vector3 firstPoint, Vector3 secondPoint)
	{
		if (IsDelayedSpells())
		{
			if (!m_ExecutionDelayInfo.m_Casting)
			{
				m_ExecutionDelayInfo.m_CastingTime = c_SpellExecutionDelay;
				m_ExecutionDelayInfo.m_Casting = true;
				m_ExecutionDelayInfo.m_FirstPoint = firstPoint;
				m_ExecutionDelayInfo.m_SecondPoint = secondPoint;
				m_ExecutionDelayInfo.m_CreationTime = creationTime;
				StartCooldown(creationTime);
				return false;
			}
		}
		else
		{
			StartCooldown(creationTime);
		}
		return true;
	}

	/// <summary>
	/// Target spells cannot be delayed: with a delay set, the call only logs an error and returns
	/// true without starting the cooldown.
	/// </summary>
	public virtual bool CreateSpellFromServer(ushort creationTime, Vector3 firstPoint, BaseObject target)
	{
		if (IsDelayedSpells())
		{
			UnityEngine.Debug.LogError("Target spells don't support Delayed Spells");
		}
		else
		{
			StartCooldown(creationTime);
		}
		return true;
	}

	/// <summary>
	/// "cd" is written only while the cooldown is running, and it holds the server time stamp of
	/// the use, not the seconds left.
	/// </summary>
	public virtual SimpleJSONExt.JSONClass SerializeSpell()
	{
		JSONClass node = new JSONClass();
		if (GetTimeLeftSimple() > 0f)
		{
			node["cd"].AsInt = m_LastUsedServerTime;
		}
		return node;
	}

	/// <summary>
	/// Backdates the last use so that exactly 0.5 s remain: cd - (now - (now + 0.5 - cd)) = 0.5.
	/// </summary>
	public void PutSmallCD()
	{
		m_LastUsedTime = UnnyNet.m_LastRealtime + 0.5f - c_CooldownSpell;
	}

	public virtual void ResetSpell()
	{
		ClearSpellVisualInfo();
		m_LastUsedTime = InitialUsedTime;
	}

	/// <summary>
	/// Rebuilds the local last-use time from the 16-bit server stamp; without "cd", the spell is
	/// made ready.
	/// </summary>
	public virtual void DeserializeSpell(JSONClass node)
	{
		if (node.ContainsKey("cd"))
		{
			m_LastUsedServerTime = (ushort)node["cd"].AsInt;
			int serverTimeDifference = UnnyNet.m_ServerTime - m_LastUsedServerTime;
			// Server time wraps at 16 bits: server time 10 with a stored 65530 gives -65520 +
			// 65536 = 16 sync frames.
			if (serverTimeDifference < 0)
			{
				serverTimeDifference += 65536;
			}
			float spellCatchupTime = (float)serverTimeDifference * UnnyNet.OneSyncFrameTime();
			m_LastUsedTime = UnnyNet.m_LastRealtime - spellCatchupTime;
			// The parent is told about the use only if the cooldown has not yet run out after the
			// catch-up time.
			if (spellCatchupTime < c_CooldownSpell)
			{
				m_Parent.SpellWasUsed(this);
			}
		}
		else
		{
			m_LastUsedTime = InitialUsedTime;
		}
	}

	/// <summary>
	/// Stores the server stamp and the local time together and notifies the parent; StartCooldown
	/// calls this.
	/// </summary>
	public void SetSpellUsedTime(ushort creationTime)
	{
		m_LastUsedServerTime = creationTime;
		m_LastUsedTime = UnnyNet.m_LastRealtime;
		m_Parent.SpellWasUsed(this);
	}

	/// <summary>
	/// Same flow as the two-point overload, but it also stores the third point and sets m_3Points
	/// so UpdateSpell replays through this overload.
	/// </summary>
	public virtual bool CreateSpellFromServer(ushort creationTime, Vector3 firstPoint, Vector3 secondPoint, ref Vector3 thirdPoint)
	{
		if (IsDelayedSpells())
		{
			if (!m_ExecutionDelayInfo.m_Casting)
			{
				m_ExecutionDelayInfo.m_CastingTime = c_SpellExecutionDelay;
				m_ExecutionDelayInfo.m_Casting = true;
				m_ExecutionDelayInfo.m_FirstPoint = firstPoint;
				m_ExecutionDelayInfo.m_SecondPoint = secondPoint;
				m_ExecutionDelayInfo.m_ThirdPoint = thirdPoint;
				m_ExecutionDelayInfo.m_CreationTime = creationTime;
				m_ExecutionDelayInfo.m_3Points = true;
				StartCooldown(creationTime);
				return false;
			}
		}
		else
		{
			StartCooldown(creationTime);
		}
		return true;
	}

	public virtual bool CreateSpellAdditionalFromServer(ushort creationTime, Vector3 firstPoint, Vector3 secondPoint)
	{
		return true;
	}

	/// <summary>
	/// Rounds half up for non-negative results: 25 * 0.3 = 7.5, plus 0.5 gives 8.
	/// </summary>
	public static int GetDamagePercentage(int value, float perc)
	{
		return (int)((float)value * perc + 0.5f);
	}

	/// <summary>
	/// Throttled to one request per 0.5 s, measured with UnnyNet.m_LastRealtime; for example, the
	/// last send at 10.0 drops a call at 10.3 and allows one at 10.5. The request carries the
	/// parent's current position.
	/// </summary>
	protected void SendSpellRequest(Vector3 point)
	{
		float currTime = UnnyNet.m_LastRealtime;
		if (!(currTime - m_LastTimeRequest < 0.5f))
		{
			m_LastTimeRequest = currTime;
			m_Parent.SendSpellRequest(this, m_Parent.GetLocalPosition(), point);
		}
	}

	/// <summary>
	/// Same 0.5 s throttle and shared time stamp, but measured with Time.realtimeSinceStartup; it
	/// sends two target points.
	/// </summary>
	protected void SendSpellRequest(Vector3 point1, Vector3 point2)
	{
		float currTime = UnityEngine.Time.realtimeSinceStartup;
		if (!(currTime - m_LastTimeRequest < 0.5f))
		{
			m_LastTimeRequest = currTime;
			m_Parent.SendSpellRequest(this, m_Parent.GetLocalPosition(), point1, point2);
		}
	}

	public virtual void CastSpell(BaseObject target, Intellect intellect)
	{
	}

	/// <summary>
	/// Returns true whenever the spell is ready, even if the throttle drops the request. When the
	/// spell is not ready, the error shows only if the parent may show messages to the player.
	/// </summary>
	public virtual bool CreateSpell(Vector3 point, bool sendCustomRequest = true)
	{
		if (!IsSpellReady())
		{
			if (m_Parent.CanShowMessagesToPlayer())
			{
				GUIEventManager.OnElementCastError(this);
			}
			return false;
		}
		if (sendCustomRequest)
		{
			SendSpellRequest(point);
		}
		return true;
	}

	/// <summary>
	/// Projects the gesture's cast point onto the surface. On a miss, the screen offset from the
	/// player is turned into a direction on the player's forward and right axes, and the point goes
	/// 15 units out that way; this fallback needs m_Parent to be a GamePlayer.
	/// </summary>
	protected void GetOnePointOnSurface(GameGestures.GestureTouch gesture, out Vector3 center)
	{
		PhysicsManager physicsManager = GetPhysicsManager();
		bool success;
		Vector2 point = gesture.GetCastPoint();
		center = physicsManager.GetProjectionOfThePointOnSurface(point, out success);
		if (!success)
		{
			GamePlayer player = m_Parent as GamePlayer;
			Vector2 delta = point - player.m_ScreenPointOfPlayer;
			// The offset is divided by the screen size before the vector is normalized, so only
			// its direction counts; a zero offset normalizes to zero and leaves the point at the
			// player.
			delta.x /= Screen.width;
			delta.y /= Screen.height;
			center = player.m_Transform.localPosition + (player.GetFaceForwardVector() * delta.y + player.GetFaceRightVector() * delta.x).normalized * DefaulCastDistance;
		}
	}

	/// <summary>
	/// Center comes from the gesture's center point and side from its last point. If side misses,
	/// the first point is tried. If center misses, the three-quarter point is tried. If both miss,
	/// the first and quarter points are tried, and when every try fails both points are rebuilt
	/// from the player.
	/// </summary>
	protected void GetTwoPointsOnSurface(GameGestures.GestureTouch gesture, out Vector3 center, out Vector3 side)
	{
		PhysicsManager physicsManager = GetPhysicsManager();
		bool success;
		bool success2;
		Vector2 centerScreenPoint = gesture.GetCenterPoint();
		center = physicsManager.GetProjectionOfThePointOnSurface(centerScreenPoint, out success);
		side = physicsManager.GetProjectionOfThePointOnSurface(gesture.GetLastPoint(), out success2);
		if (success)
		{
			if (success2)
			{
				return;
			}
			side = physicsManager.GetProjectionOfThePointOnSurface(gesture.GetFirstPoint(), out success2);
			if (success2)
			{
				return;
			}
		}
		else if (success2)
		{
			center = physicsManager.GetProjectionOfThePointOnSurface(gesture.GetThreeQuaterPoint(), out success);
			if (success)
			{
				return;
			}
		}
		else
		{
			side = physicsManager.GetProjectionOfThePointOnSurface(gesture.GetFirstPoint(), out success2);
			if (success2)
			{
				center = physicsManager.GetProjectionOfThePointOnSurface(gesture.GetQuaterPoint(), out success);
				if (success)
				{
					return;
				}
			}
		}
		GamePlayer player = m_Parent as GamePlayer;
		Vector2 delta = centerScreenPoint - player.m_ScreenPointOfPlayer;
		delta.x /= Screen.width;
		delta.y /= Screen.height;
		center = player.m_Transform.localPosition + (player.GetFaceForwardVector() * delta.y + player.GetFaceRightVector() * delta.x).normalized * DefaulCastDistance;
		// Fallback: up is taken as the opposite of gravity, and the side point is offset from
		// center along up crossed with the player-to-center vector, so it lies sideways to the
		// cast direction.
		Vector3 up = -physicsManager.GetGravityForPosition(center);
		side = center + Vector3.Cross(up, center - player.m_Transform.localPosition);
	}

	/// <summary>
	/// Same retry scheme as GetTwoPointsOnSurface, but first comes from the gesture's first point
	/// and side from its middle point, with the quarter, three-quarter and last points as the
	/// fallbacks.
	/// </summary>
	protected void GetTwoPointsOnSurface2(GameGestures.GestureTouch gesture, out Vector3 first, out Vector3 side)
	{
		PhysicsManager physicsManager = GetPhysicsManager();
		bool success;
		bool success2;
		Vector2 middleScreenPoint = gesture.GetMiddlePoint();
		first = physicsManager.GetProjectionOfThePointOnSurface(gesture.GetFirstPoint(), out success);
		side = physicsManager.GetProjectionOfThePointOnSurface(middleScreenPoint, out success2);
		if (success)
		{
			if (success2)
			{
				return;
			}
			side = physicsManager.GetProjectionOfThePointOnSurface(gesture.GetQuaterPoint(), out success2);
			if (success2)
			{
				return;
			}
		}
		else if (success2)
		{
			first = physicsManager.GetProjectionOfThePointOnSurface(gesture.GetQuaterPoint(), out success);
			if (success)
			{
				return;
			}
		}
		else
		{
			side = physicsManager.GetProjectionOfThePointOnSurface(gesture.GetLastPoint(), out success2);
			if (success2)
			{
				first = physicsManager.GetProjectionOfThePointOnSurface(gesture.GetThreeQuaterPoint(), out success);
				if (success)
				{
					return;
				}
			}
		}
		GamePlayer player = m_Parent as GamePlayer;
		Vector2 delta = middleScreenPoint - player.m_ScreenPointOfPlayer;
		delta.x /= Screen.width;
		delta.y /= Screen.height;
		first = player.m_Transform.localPosition + (player.GetFaceForwardVector() * delta.y + player.GetFaceRightVector() * delta.x).normalized * DefaulCastDistance;
		Vector3 up = -physicsManager.GetGravityForPosition(first);
		side = first + Vector3.Cross(up, first - player.m_Transform.localPosition);
	}

	/// <summary>
	/// AnySwipe accepts both Swipe and SwipeFromPerson; any other setting needs an exact type
	/// match. A match triggers CreateSpell, but the method returns false in every case.
	/// </summary>
	public virtual bool CheckGesture(GameGestures.GestureTouch gesture)
	{
		switch (m_GestureType)
		{
		case GameGestures.GestureType.AnySwipe:
			if (gesture.type != GameGestures.GestureType.Swipe && gesture.type != GameGestures.GestureType.SwipeFromPerson)
			{
				return false;
			}
			break;
		default:
			if (gesture.type != m_GestureType)
			{
				return false;
			}
			break;
		}
		CreateSpell(gesture);
		return false;
	}

	public virtual bool CheckAdditionalGesture(GameGestures.GestureTouch gesture)
	{
		return false;
	}

	/// <summary>
	/// If the parent cannot act, the gesture is queued for later, while tap spells clear the queue
	/// instead. If the spell is ready, the request is sent, the queue is cleared and true is
	/// returned. On cooldown, the gesture is queued and the error shown only when messages may be
	/// shown to the player.
	/// </summary>
	public virtual bool CreateSpell(GameGestures.GestureTouch gesture, bool sendCustomRequest = true)
	{
		if (!CanUseAbility())
		{
			if (m_GestureType != GameGestures.GestureType.Tap)
			{
				m_Parent.PutSpellInQueue(this, gesture);
			}
			else
			{
				m_Parent.PutSpellInQueue(null, null);
			}
			return false;
		}
		if (IsSpellReady())
		{
			if (sendCustomRequest)
			{
				Vector3 point = GetPhysicsManager().GetProjectionOfThePoint(gesture.GetCastPoint());
				// A projection of Vector3.zero is treated as a miss, so no request is sent,
				// although the call still returns true.
				if (point != Vector3.zero)
				{
					SendSpellRequest(point);
				}
			}
			m_Parent.PutSpellInQueue(null, null);
			return true;
		}
		if (m_Parent.CanShowMessagesToPlayer())
		{
			m_Parent.PutSpellInQueue(this, gesture);
			GUIEventManager.OnElementCastError(this);
		}
		return false;
	}

	/// <summary>
	/// Throttled to one send per 0.1 s; it sends the parent's position snapped to the surface and
	/// the projected cast point, and returns true even when throttled.
	/// </summary>
	public virtual bool CreateSpellAdditional(GameGestures.GestureTouch gesture, bool sendCustomRequest = true)
	{
		if (sendCustomRequest)
		{
			float currTime = UnityEngine.Time.realtimeSinceStartup;
			if (currTime - m_LastAdditionalTime > AdditionalPeriod)
			{
				m_LastAdditionalTime = currTime;
				Vector2 centerScreenPoint = gesture.GetCastPoint();
				Vector3 centerWorldPoint = GetPhysicsManager().GetProjectionOfThePoint(centerScreenPoint);
				PhysicsManager physicsManager = GetPhysicsManager();
				m_Parent.SendSpellAdditionalRequest(this, physicsManager.GetPointOnSurface(m_Parent.GetLocalPosition(), 0f), centerWorldPoint);
			}
		}
		return true;
	}

	public virtual bool AggroSpellFromServer(ushort reflectionTime, ushort objTime, ushort objParent, BaseObject mob, Vector3 reflectionPosition)
	{
		return false;
	}

	public virtual bool ReflectSpellFromServer(ushort reflectionTime, ushort objTime, ushort objParent, BaseObject mob, Vector3 reflectionPosition, Vector3 reflectionVelocity)
	{
		return false;
	}

	protected void SendSpellEffect(BaseObject target, byte flag, ushort damageFromServer = 0)
	{
	}

	public virtual void ApplySpecialEffectOnTarget(BaseObject target)
	{
	}

	public virtual void CustomMessageReceived(params object[] arg)
	{
	}

	public virtual void ApplySpecialEffectOnTarget(BaseObject target, Vector3 firstVector, Vector3 secondVector)
	{
	}

	/// <summary>
	/// Friends take the friend path; others take the enemy path with bit 2 (DamageFlagEnemy) set.
	/// Only the side responsible for decisions reports the contact, and only if the target is still
	/// alive after the effect.
	/// </summary>
	public int ApplyEffectOnTarget(BaseObject target, byte flag = 0, ushort damageFromServer = 0)
	{
		int result;
		if (GetGameManager().IsMyFriend(m_Parent, target))
		{
			result = ApplyEffectOnTargetFriend(target, flag, damageFromServer);
		}
		else
		{
			result = ApplyEffectOnTargetEnemy(target, (byte)(flag | 2), damageFromServer);
		}
		if (GetGameManager().IsResponsibleForDecisions() && !target.IsDead())
		{
			ElementsSolver.SpellContactedObject(this, target);
		}
		return result;
	}

	public int ApplyEffectOnTargetFriendForced(BaseObject target, byte flag = 0, ushort damageFromServer = 0)
	{
		return ApplyEffectOnTargetFriend(target, flag, damageFromServer);
	}

	public int ApplyEffectOnTargetEnemyForced(BaseObject target, byte flag = 0, ushort damageFromServer = 0)
	{
		return ApplyEffectOnTargetEnemy(target, flag, damageFromServer);
	}

	protected int SyncEffectOnTargetFriend(BaseObject target, byte flag = 0, ushort damageFromServer = 0)
	{
		if (GetGameManager().IsResponsibleForDecisions())
		{
			// A nonzero server value wins over the local powered damage. The value is sent as a
			// ushort, so only the low 16 bits travel: 70000 becomes 4464.
			int healValue = ((damageFromServer > 0) ? damageFromServer : m_Damage);
			SendSpellEffect(target, flag, (ushort)healValue);
			return healValue;
		}
		return damageFromServer;
	}

	protected virtual int ApplyEffectOnTargetFriend(BaseObject target, byte flag = 0, ushort damageFromServer = 0)
	{
		return damageFromServer;
	}

	/// <summary>
	/// Clients not responsible for decisions use the server's value as is. DamageMob runs only if
	/// either that value or m_Damage is nonzero, and it may change both the flag and the damage
	/// through ref, and the returned value reflects those changes.
	/// </summary>
	protected virtual int ApplyEffectOnTargetEnemy(BaseObject target, byte flag = 0, ushort damageFromServer = 0)
	{
		int damageValue = damageFromServer;
		if (GetGameManager().IsResponsibleForDecisions())
		{
			damageValue = ((damageFromServer > 0) ? damageFromServer : m_Damage);
		}
		if (damageValue != 0 || m_Damage != 0)
		{
			target.DamageMob(this, ref flag, ref damageValue);
		}
		// Set after DamageMob, so the enemy bit is present in the sent flag even if DamageMob
		// cleared it.
		flag |= 2;
		if (GetGameManager().IsResponsibleForDecisions())
		{
			SendSpellEffect(target, flag, (ushort)damageValue);
		}
		return damageValue;
	}

	/// <summary>
	/// Checks the distance from the parent to FirstPoint: under 2 the point is kept, over 6 it is
	/// rejected, and between 2 and 6 it is pulled in to exactly 2 units along the same line. For
	/// example, distance 4 scales the offset by 2 / 4.
	/// </summary>
	public virtual BaseObject.ErrorType IsSpellInstantiationAppropriate(ref Vector3 FirstPoint, ref Vector3 SecondPoint, out bool vectorsWereChanged)
	{
		vectorsWereChanged = false;
		float ch2 = (FirstPoint - m_Parent.GetLocalPosition()).magnitude;
		if (ch2 < 2f)
		{
			return BaseObject.ErrorType.None;
		}
		if (ch2 > 6f)
		{
			return BaseObject.ErrorType.FirstPointToFar;
		}
		vectorsWereChanged = true;
		FirstPoint = m_Parent.GetLocalPosition() + (FirstPoint - m_Parent.GetLocalPosition()) * 2f / ch2;
		return BaseObject.ErrorType.None;
	}

	public virtual BaseObject.ErrorType IsSpellInstantiationAppropriate(ref Vector3 FirstPoint, ref Vector3 SecondPoint, ref Vector3 ThirdPoint, out bool vectorsWereChanged)
	{
		return IsSpellInstantiationAppropriate(ref FirstPoint, ref SecondPoint, out vectorsWereChanged);
	}

	/// <summary>
	/// Compares the squared distance with 2, so the limit is about 1.41 world units.
	/// </summary>
	public virtual BaseObject.ErrorType IsSpellAdditionalInstantiationAppropriate(ref Vector3 FirstPoint, ref Vector3 SecondPoint)
	{
		if ((FirstPoint - m_Parent.GetLocalPosition()).sqrMagnitude >= 2f)
		{
			return BaseObject.ErrorType.AdditionalToFar;
		}
		return BaseObject.ErrorType.None;
	}

	public virtual bool AggroSpell(BaseObject mob, UnityEngine.GameObject obj)
	{
		return false;
	}

	public virtual bool ReflectSpell(BaseObject mob, UnityEngine.GameObject obj)
	{
		return false;
	}

	public virtual void PrefabWasInstantiatedForSpell(UnityEngine.GameObject obj, bool areaSpell = false)
	{
		PrefabWasInstantiatedForSpell(obj, m_Parent, areaSpell);
	}

	/// <summary>
	/// The layer is taken from the AmPlayer tag when no player is given or the game uses one-team
	/// layer mode, and from the player's own mob tag otherwise.
	/// </summary>
	public static void PrefabWasInstantiatedForSpell(UnityEngine.GameObject obj, BaseObject player, bool areaSpell = false)
	{
		int layer = CollidersLayerHelper.GetLayerForSpellFromTag((player == null || player.m_MyGameManager.IsOneTeamLayerMode()) ? BaseObject.MobTag.AmPlayer : player.mobTag, areaSpell, false);
		obj.layer = layer;
	}

	public virtual SpellClass CheckSpellClass()
	{
		return SpellClass.Attack;
	}

	public virtual bool IsFriendlyFire()
	{
		return false;
	}

	public virtual GameManager GetGameManager()
	{
		return m_Parent.m_MyGameManager;
	}

	public PhysicsManager GetPhysicsManager()
	{
		return GetGameManager().m_PhysicsManager;
	}

	public virtual void ClearSpellVisualInfo()
	{
	}

	/// <summary>
	/// The enemy prefab is tried only when IsMyFriend(m_Parent) is false; if that lookup returns
	/// null, the friend prefab is used.
	/// </summary>
	public UnityEngine.GameObject GetAppropriatePrefab(PrefabSpellsCommon friend, PrefabSpellsCommon enemy, string skin)
	{
		if (!GetGameManager().IsMyFriend(m_Parent))
		{
			UnityEngine.GameObject obj = PrefabManager.GetInstantiatedPrefab(enemy, skin, true);
			if (obj != null)
			{
				return obj;
			}
		}
		return PrefabManager.GetInstantiatedPrefab(friend, skin, true);
	}

	public UnityEngine.GameObject GetAppropriatePrefab(PrefabSpellsCommon type)
	{
		return GetAppropriatePrefab(type, type);
	}

	public UnityEngine.GameObject GetAppropriatePrefab(PrefabSpellsCommon friend, PrefabSpellsCommon enemy)
	{
		return GetAppropriatePrefab(friend, enemy, m_Parent.GetSkinForSpells());
	}

	/// <summary>
	/// The instance is moved under the game manager's m_Spells container, and pos and rot are
	/// applied as local values there.
	/// </summary>
	public UnityEngine.GameObject GetAppropriatePrefab(PrefabSpellsCommon friend, PrefabSpellsCommon enemy, Vector3 pos, Quaternion rot)
	{
		UnityEngine.GameObject obj = GetAppropriatePrefab(friend, enemy);
		if (obj != null)
		{
			Transform trm = obj.transform;
			trm.parent = GetGameManager().m_Spells;
			trm.localPosition = pos;
			trm.localRotation = rot;
		}
		return obj;
	}

	public UnityEngine.GameObject GetAppropriatePrefab(PrefabSpellsCommon friend, PrefabSpellsCommon enemy, Transform pTrm)
	{
		UnityEngine.GameObject obj = GetAppropriatePrefab(friend, enemy);
		if (obj != null)
		{
			Transform trm = obj.transform;
			trm.parent = GetGameManager().m_Spells;
			trm.localPosition = pTrm.localPosition;
			trm.localRotation = pTrm.localRotation;
		}
		return obj;
	}

	public virtual float GetSpellPenetration()
	{
		if (m_Parent != null)
		{
			return m_Parent.GetPenetrationValue(this);
		}
		return 0f;
	}

	public int GetPureDamage()
	{
		return _FullDamage;
	}

	public virtual int GetStunDamage()
	{
		return 0;
	}

	public virtual int GetAdditionalDamage()
	{
		return 0;
	}

	/// <summary>
	/// Placeholders are filled with the unhasted cooldown and _FullDamage, formatted by ToString in
	/// the current culture.
	/// </summary>
	public virtual string InsertParamsInLocalization(string loc, GamePlayer player)
	{
		loc = loc.Replace("[cooldown]", _Cooldown.ToString());
		loc = loc.Replace("[damage]", _FullDamage.ToString());
		return loc;
	}

	public virtual float GetDurationForUI()
	{
		return 0f;
	}

	public virtual float GetHitpointForUI()
	{
		return 0f;
	}

	public virtual float GetResistanceForUI()
	{
		return 0f;
	}

	public virtual float GetDistanceForUI()
	{
		return 0f;
	}

	public virtual float GetCountForUI()
	{
		return 0f;
	}

	public virtual float GetRadiusForUI()
	{
		return 0f;
	}

	public void AddDamage(int damage)
	{
		m_Damage += damage;
	}

	/// <summary>
	/// Defaults the parent to the caster's transform, tries the enemy variant first and falls back
	/// to the friend variant. The local transform is then reset so the effect sits at the parent's
	/// origin with unit scale.
	/// </summary>
	protected UnityEngine.GameObject InstantiatedPrefabAtParent(PrefabSpellsCommon friend, PrefabSpellsCommon enemy, Transform parent = null)
	{
		if (parent == null)
		{
			parent = m_Parent.m_Transform;
		}
		UnityEngine.GameObject prefab = null;
		if (!GetGameManager().IsMyFriend(m_Parent))
		{
			prefab = PrefabManager.GetInstantiatedPrefab(enemy, m_Parent.GetSkinForSpells(), true);
		}
		if (prefab == null)
		{
			prefab = PrefabManager.GetInstantiatedPrefab(friend, m_Parent.GetSkinForSpells(), true);
		}
		Transform prefabTransform = prefab.transform;
		prefabTransform.parent = parent;
		prefabTransform.localPosition = Vector3.zero;
		prefabTransform.localRotation = Quaternion.identity;
		prefabTransform.localScale = Vector3.one;
		return prefab;
	}

	protected UnityEngine.GameObject InstantiatedPrefabAtParent(PrefabSpellsCommon spell, Transform parent = null)
	{
		if (parent == null)
		{
			parent = m_Parent.m_Transform;
		}
		// Nothing is instantiated under an inactive parent; null is returned instead.
		if (parent.gameObject.activeInHierarchy)
		{
			UnityEngine.GameObject prefab = PrefabManager.GetInstantiatedPrefab(spell, m_Parent.GetSkinForSpells(), true);
			if (prefab != null)
			{
				Transform prefabTransform = prefab.transform;
				prefabTransform.parent = parent;
				prefabTransform.localPosition = Vector3.zero;
				prefabTransform.localRotation = Quaternion.identity;
				prefabTransform.localScale = Vector3.one;
			}
			return prefab;
		}
		return null;
	}

	protected UnityEngine.GameObject GetInstantiatedPrefab(PrefabSpellsCommon spell)
	{
		return PrefabManager.GetInstantiatedPrefab(spell, m_Parent.GetSkinForSpells(), true);
	}

	protected UnityEngine.GameObject GetInstantiatedPrefab(PrefabSpellsCommon spell, Transform trm)
	{
		return PrefabManager.GetInstantiatedPrefab(spell, trm, m_Parent.GetSkinForSpells());
	}

	public static int RoundFloatPercentage(float value)
	{
		// Rounds half away from zero in both directions: 0.125 gives 12.5 + 0.5 = 13, and -0.125
		// gives -12.5 - 0.5 = -13.
		return (int)(value * (float)Precision + 0.5f * (float)Math.Sign(value));
	}

	public static int RoundFloat(float value)
	{
		// Rounds half up for non-negative values; negative values are truncated toward zero, so
		// -1.7 becomes -1.2 and then -1.
		return (int)(value + 0.5f);
	}

	protected virtual PrefabsBuffer.PrefabInfo GetPrefabInfo(PrefabSpellsCommon type)
	{
		return PrefabBufferAdvanced.GetInstantiatedPrefabDefault(type, m_Parent.GetSkinForSpells(), this);
	}

	protected PrefabsBuffer.PrefabInfo GetAppropriatePrefabInfo(PrefabSpellsCommon friend, PrefabSpellsCommon enemy)
	{
		if (!GetGameManager().IsMyFriend(m_Parent))
		{
			PrefabsBuffer.PrefabInfo info = GetPrefabInfo(enemy);
			if (info != null)
			{
				return info;
			}
		}
		return GetPrefabInfo(friend);
	}

	protected virtual PrefabBufferAdvanced.PrefabInfoAreaSpell GetPrefabInfoArea(PrefabSpellsCommon type)
	{
		return PrefabBufferAdvanced.GetInstantiatedSpellArea(type, m_Parent.GetSkinForSpells(), this);
	}

	/// <summary>
	/// InitWithSpell binds the pooled area object to this spell before a caller uses it.
	/// </summary>
	protected PrefabBufferAdvanced.PrefabInfoAreaSpell GetAndPreparePrefabInfoArea(PrefabSpellsCommon type)
	{
		PrefabBufferAdvanced.PrefabInfoAreaSpell info = GetPrefabInfoArea(type);
		if (info != null)
		{
			info.InitWithSpell(this);
		}
		return info;
	}

	protected PrefabBufferAdvanced.PrefabInfoAreaSpell GetAppropriatePrefabInfoArea(PrefabSpellsCommon friend, PrefabSpellsCommon enemy)
	{
		if (!GetGameManager().IsMyFriend(m_Parent))
		{
			PrefabBufferAdvanced.PrefabInfoAreaSpell info = GetAndPreparePrefabInfoArea(enemy);
			if (info != null)
			{
				return info;
			}
		}
		return GetAndPreparePrefabInfoArea(friend);
	}

	protected PrefabBufferAdvanced.PrefabInfoAreaSpell GetAndPreparePrefabInfoArea(PrefabSpellsCommon type, Vector3 pos, Quaternion rot)
	{
		PrefabBufferAdvanced.PrefabInfoAreaSpell prefab = GetAndPreparePrefabInfoArea(type);
		if (prefab != null)
		{
			Transform prefabTransform = prefab.m_Transform;
			prefabTransform.parent = GetGameManager().m_Spells;
			prefabTransform.localPosition = pos;
			prefabTransform.localRotation = rot;
		}
		return prefab;
	}

	public PrefabBufferAdvanced.PrefabInfoAreaSpell GetAppropriatePrefabInfoArea(PrefabSpellsCommon friend, PrefabSpellsCommon enemy, Vector3 pos, Quaternion rot)
	{
		PrefabBufferAdvanced.PrefabInfoAreaSpell info = GetAppropriatePrefabInfoArea(friend, enemy);
		if (info != null)
		{
			Transform prefabTransform = info.m_Transform;
			prefabTransform.parent = GetGameManager().m_Spells;
			prefabTransform.localPosition = pos;
			prefabTransform.localRotation = rot;
		}
		return info;
	}

	protected virtual PrefabBufferAdvanced.PrefabInfoBallObject GetPrefabInfoBall(PrefabSpellsCommon type)
	{
		return PrefabBufferAdvanced.GetInstantiatedBallObject(type, m_Parent.GetSkinForSpells(), m_Parent);
	}

	protected PrefabBufferAdvanced.PrefabInfoBallObject GetAndPreparePrefabInfoBall(PrefabSpellsCommon type)
	{
		PrefabBufferAdvanced.PrefabInfoBallObject info = GetPrefabInfoBall(type);
		if (info != null)
		{
			info.InitWithSpell(this);
		}
		return info;
	}

	/// <summary>
	/// Total damage over the effect's life: duration 5, damage 12 and period 0.5 give 120. It uses
	/// the powered m_Damage, and the localization text then shows this value.
	/// </summary>
	protected void UpdateFullDamageForPeriodicSpells(float duration, float period)
	{
		_FullDamage = RoundFloat(duration * (float)m_Damage / period);
	}

	protected PrefabBufferAdvanced.PrefabInfoBallObject GetAppropriatePrefabInfoBall(PrefabSpellsCommon friend, PrefabSpellsCommon enemy)
	{
		if (!GetGameManager().IsMyFriend(m_Parent))
		{
			PrefabBufferAdvanced.PrefabInfoBallObject info = GetAndPreparePrefabInfoBall(enemy);
			if (info != null)
			{
				return info;
			}
		}
		return GetAndPreparePrefabInfoBall(friend);
	}

	protected PrefabBufferAdvanced.PrefabInfoBallObject GetAppropriatePrefabInfoBall(PrefabSpellsCommon friend, PrefabSpellsCommon enemy, Vector3 pos, Quaternion rot)
	{
		PrefabBufferAdvanced.PrefabInfoBallObject info = GetAppropriatePrefabInfoBall(friend, enemy);
		if (info != null)
		{
			Transform prefabTransform = info.m_Transform;
			prefabTransform.parent = GetGameManager().m_Spells;
			prefabTransform.localPosition = pos;
			prefabTransform.localRotation = rot;
		}
		return info;
	}

	protected PrefabsBuffer.PrefabInfo GetHeroAsset(HeroType hero, PrefabSpellsCommon friend, PrefabSpellsCommon enemy, PrefabsBuffer.PrefabConstructor constructor)
	{
		// No fallback here: the friend or enemy type is chosen once, its enum name is used as the
		// asset key, and the model skin is used rather than the spell skin.
		PrefabSpellsCommon actualType = (GetGameManager().IsMyFriend(m_Parent) ? friend : enemy);
		string keyName = actualType.ToString();
		return PrefabBufferAdvanced.GetInstantiatedHeroAsset(hero, keyName, m_Parent.GetSkinForModel(), this, constructor);
	}

	public virtual void SaveOnDealDamage(int damage)
	{
	}

	public virtual void SaveOnMadeHeal(int heal)
	{
	}

	public virtual bool CheckForDistanceBeforeSending()
	{
		return true;
	}

	public UnityEngine.MonoBehaviour GetScriptForCoroutines()
	{
		return GetGameManager().m_CoroutinesHelper;
	}
}
