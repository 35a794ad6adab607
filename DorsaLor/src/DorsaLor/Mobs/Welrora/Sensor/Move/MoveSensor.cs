/*
 * Steers a bot toward a requested destination, one physics step at a time. A caller hands
 * SetPreMoveTarget a PreMoveTarget: a plain point, or a random point in a ring or square around
 * one. FixedUpdateObject then uses the nested Target's mode to choose between heading straight
 * there, following the GraphPointSensor's intermediate point, or walking a Dijkstra path of hex
 * graph points. Spell triggers push unit escape vectors, which FixedUpdate folds once per step
 * into one force, and GetResultMoveVector combines that force with the direction to the current
 * waypoint into a smoothed unit heading. SetBrain must run before Start, because Init reads the
 * brain to build the graph point sensor and the Target.
 */
using System;
using System.Collections.Generic;
using DorsaLor.Mobs.Welrora.Strategy;
using UnityEngine;

namespace DorsaLor.Mobs.Welrora.Sensor.Move
{
	public class MoveSensor : MonoBehaviour, IMoveSensor, ISensor
	{
		/// <summary>
		/// Requested final destination plus a force flag; with the flag set, FixedUpdateObject's
		/// None step aims straight at the point instead of asking the graph point sensor for an
		/// intermediate one.
		/// </summary>
		public class PreMoveTarget
		{
			protected bool m_Force;
			protected Vector3 m_Target = Vector3.zero;

			public PreMoveTarget(Vector3 target, bool force)
			{
				m_Target = target;
				m_Force = force;
			}

			public PreMoveTarget(Vector3 target)
			{
				// Only this constructor nudges a zero target to (0.0001, 0, 0), the same nudge
				// ChoseNextPFPoint applies, because GetResultMoveVector treats a zero move target
				// as no movement.
				m_Target = target != Vector3.zero ? target : new Vector3(0.0001f, 0f, 0f);
				m_Force = false;
			}

			public bool Force
			{
				get { return m_Force; }
			}

		    /// <summary>
		    /// Replaces the target with its PhysicsManager.GetPointOnSurface result;
		    /// SetPreMoveTarget calls this on every target it stores, so the random offsets below,
		    /// which keep the original height, pass through it before use.
		    /// </summary>
		    public void FixGravity(PhysicsManager manager)
		    {
		        this.m_Target = manager.GetPointOnSurface(this.m_Target, 0f);
		    }

			public virtual Vector3 Target
			{
				get { return m_Target; }
				set { m_Target = value; }
			}

			/// <summary>
			/// Uses Unity's Vector3 ==, which counts nearly equal vectors as equal; this is an
			/// overload taking PreMoveTarget, not an override of object.Equals.
			/// </summary>
			public bool Equals(PreMoveTarget other)
			{
				if (other == null)
				    return false;

				return this.Target == other.Target;
			}
		}

		public class PointTarget : PreMoveTarget
		{
			public PointTarget(Vector3 target) : base(target)
			{ }

			public PointTarget(Vector3 target, bool force) : base(target, force)
			{ }
		}

		public class BagelTarget : PreMoveTarget
		{
			private Vector3 m_OriginTarget;
			private float m_DeviationX;
			private float m_DeviationZ;

			public BagelTarget(Vector3 target, float radiusFrom, float radiusTo) : base(target)
			{
				m_OriginTarget = target;
				// X and Z each get a magnitude in [radiusFrom, radiusTo] with a random sign
				// (Random.Range(0, 2) yields 0 or 1), so the point falls in a square ring around
				// the target. Example: target (10, 0, 5) with radii 2..4, drawing +3 and -2.5,
				// gives (13, 0, 2.5).
				m_DeviationX = UnityEngine.Random.Range(radiusFrom, radiusTo) * (UnityEngine.Random.Range(0, 2) == 1 ? 1 : -1);
				m_DeviationZ = UnityEngine.Random.Range(radiusFrom, radiusTo) * (UnityEngine.Random.Range(0, 2) == 1 ? 1 : -1);
				// Overwrites what the base constructor stored, so its zero nudge has no effect
				// here; Y stays at the original height.
				m_Target = new Vector3(m_OriginTarget.x + m_DeviationX, m_OriginTarget.y, m_OriginTarget.z + m_DeviationZ);
			}

			public BagelTarget(Vector3 target, float radiusFrom, float radiusTo, bool force) : base(target, force)
			{
				m_OriginTarget = target;
				m_DeviationX = UnityEngine.Random.Range(radiusFrom, radiusTo) * (UnityEngine.Random.Range(0, 2) == 1 ? 1 : -1);
				m_DeviationZ = UnityEngine.Random.Range(radiusFrom, radiusTo) * (UnityEngine.Random.Range(0, 2) == 1 ? 1 : -1);
				m_Target = new Vector3(m_OriginTarget.x + m_DeviationX, m_OriginTarget.y, m_OriginTarget.z + m_DeviationZ);
			}
		}

		public class SphereTarget : PreMoveTarget
		{
			private const float KOEF = 0.5f;
			private Vector3 m_OriginTarget;
			private readonly float m_DeviationX;
			private readonly float m_DeviationZ;


			public SphereTarget(Vector3 target, float radius) : base(target)
			{
				m_OriginTarget = target;
				// Each offset is Random.Range(-0.5, 0.5) times radius, so the point lies in an
				// axis-aligned square of side radius centred on the target; radius 4 gives X and Z
				// offsets in [-2, 2].
				m_DeviationX = UnityEngine.Random.Range(-KOEF, KOEF) * radius;
				m_DeviationZ = UnityEngine.Random.Range(-KOEF, KOEF) * radius;
				m_Target = new Vector3(m_OriginTarget.x + m_DeviationX, m_OriginTarget.y, m_OriginTarget.z + m_DeviationZ);
			}

			public SphereTarget(Vector3 target, float radius, bool force) : base(target, force)
			{
				m_OriginTarget = target;
				m_DeviationX = UnityEngine.Random.Range(-KOEF, KOEF) * radius;
				m_DeviationZ = UnityEngine.Random.Range(-KOEF, KOEF) * radius;
				m_Target = new Vector3(m_OriginTarget.x + m_DeviationX, m_OriginTarget.y, m_OriginTarget.z + m_DeviationZ);
			}
		}
	    
	    /// <summary>
	    /// Live movement state: the waypoint being approached, its mode, an optional path and stuck
	    /// tracking. The path list is consumed from its end: the last element is the current point,
	    /// RemoveCurrentPFPoint pops it, and CorrectPath pushes detours onto it.
	    /// </summary>
	    public class Target
	    {
	        public enum TargetType {
	            None,
	            PathFinding,
	            GraphPoint,
	            Original
	        }

	        /// <summary>
	        /// Squared distance; the bot counts as not moving while it stays within sqrt(0.1),
	        /// about 0.32 units, of m_LastPos.
	        /// </summary>
	        private const float STUCK_K = 0.1f;

	        private Vector3 m_Target;
	        private List<TargetPoint> m_Path;
	        private TargetType m_Type;

	        private float m_LastPosTime = 0f;
	        /// <summary>
	        /// Accumulated deltaTime the bot may spend inside that radius before IsStuck reports.
	        /// </summary>
	        private const long STUCK_MAX_TIME = 2;

	        protected bool m_Force;
	        protected GraphPointSensor m_Sensor;
	        protected PhysicsManager m_PhysicsManager;
	        protected IBot m_Bot;

	        private Vector3 m_LastPos = Vector3.zero;

	        /// <summary>
	        /// IsHardStuck needs this many stuck reports no older than LAST_STUCKS_TIME, measured
	        /// in ServerTime.GetServerTime units.
	        /// </summary>
	        private const byte LAST_STUCKS_COUNT = 3;
	        private List<long> m_LastStucks = new List<long>(LAST_STUCKS_COUNT * 2);
	        private const long LAST_STUCKS_TIME = 6;

	        public Target(IBot bot, GraphPointSensor sensor, PhysicsManager physicsManager)
	        {
	            m_Sensor = sensor;
	            m_PhysicsManager = physicsManager;
	            m_Bot = bot;
	        }

	        public bool Force
	        {
	            get { return m_Force; }
	        }

	        public Target SetForce(bool force)
	        {
	            m_Force = force;
	            return this;
	        }

	        /// <summary>
	        /// m_LastPos is an anchor that moves only when the bot leaves the STUCK_K radius, so
	        /// slow creeping inside that radius still adds up. After 2 accumulated units it returns
	        /// true once, restarts the timer and logs a server timestamp.
	        /// </summary>
	        public bool IsStuck (Vector3 curPos, float deltaTime)
	        {
	            if ((m_LastPos - curPos).sqrMagnitude < STUCK_K) {
	                m_LastPosTime += deltaTime;
	                if (m_LastPosTime >= STUCK_MAX_TIME) {
	                    m_LastPosTime = 0f;

	                    var t = ServerTime.GetServerTime();
	                    m_LastStucks.Add(t);
	                    // Drops only the single oldest entry when the log exceeds 4 or that entry
	                    // is older than 6, so the log holds at most 4 entries.
	                    if (m_LastStucks.Count > LAST_STUCKS_COUNT + 1 || (m_LastStucks.Count > 0 && t - m_LastStucks[0] > LAST_STUCKS_TIME))
	                        m_LastStucks.RemoveAt(0);

				        return true;
	                }
	            }
	            else {
	                m_LastPosTime = 0f;
	                m_LastPos = curPos;
	            }
	            return false;
	        }

	        /// <summary>
	        /// Drops timestamps older than 6 from now and counts the rest; three or more clear the
	        /// log and return true. Example: stamps 100, 103 and 105 at time 106 give count 3 and
	        /// true; at time 110 the 100 is dropped, leaving count 2 and false.
	        /// </summary>
	        public bool IsHardStuck(Vector3 curPos)
	        {
	            if (m_LastStucks.Count >= LAST_STUCKS_COUNT) {
	                var t = ServerTime.GetServerTime();
	                int count = 0;

	                for (int i = m_LastStucks.Count - 1; i >= 0; i--) {
	                    var srv = m_LastStucks[i];
	                    if (t - srv <= LAST_STUCKS_TIME)
	                        count++;
	                    else
	                        m_LastStucks.RemoveAt(i);
	                }

	                if (count >= LAST_STUCKS_COUNT) {
	                    m_LastStucks.Clear();
	                    return true;
	                }
	            }
	            return false;
	        }

	        /// <summary>
	        /// Clears the path and the mode but keeps the waypoint and the force flag; mode None
	        /// makes the next FixedUpdateObject plan again from the pre-move target.
	        /// </summary>
	        public void Reset()
	        {
	            if (m_Path != null)
					m_Path.Clear();
	            SetMoveTargetType(TargetType.None);
	        }

	        public TargetType GetMoveTargetType()
	        {
	            return m_Type;
	        }

	        public Target SetMoveTargetType(TargetType type)
	        {
	            m_Type = type;
	            return this;
	        }

	        public Vector3 GetMoveTarget()
	        {
	            return m_Target;
	        }

	        /// <summary>
	        /// With full set, the path must also be null or empty; the default radius is
	        /// MoveSensor.COMPLETED_MOVEMENT_RADIUS, 1 unit.
	        /// </summary>
	        public bool MovementCompleted(Vector3 curPos, bool full = false, float radius = MoveSensor.COMPLETED_MOVEMENT_RADIUS)
	        {
	            var flag = Vector3.Distance(curPos, m_Target) <= radius && (!full || m_Path == null || m_Path.Count == 0);
	            return flag;
	        }

			/// <summary>
			/// Both path readers below assume SetMovePath has set m_Path, since neither checks for
			/// null.
			/// </summary>
			public void RemoveCurrentPFPoint()
			{
				m_Path.RemoveAt(m_Path.Count - 1);
			}

	        public bool PFMovementCompleted ()
	        {
	            return m_Path.Count == 0;
	        }

	        /// <summary>
	        /// Replaces the current point with the detour corners that
	        /// GraphPointSensor.GetPathAround returns for the hex. The corners are appended
	        /// last-first, so cornerPoints[0] ends up at the end and becomes the new current point,
	        /// followed by cornerPoints[1] and so on.
	        /// </summary>
	        private TargetPoint CorrectPath (HexGraphPoint hex)
	        {
	            var cornerPoints = m_Sensor.GetPathAround(hex);

				m_Path.RemoveAt(m_Path.Count - 1);
				for (int i = cornerPoints.Count - 1; i >= 0; i--)
					m_Path.Insert(m_Path.Count, new VectorTargetPoint(cornerPoints[i]));

	            return m_Path[m_Path.Count - 1];
	        }

	        /// <summary>
	        /// A hex point that is not fully walkable is swapped for its detour. Otherwise, if the
	        /// bot's own graph point is not fully walkable and the cast toward the point returns
	        /// true, a detour around the bot's own hex is pushed instead. The result is projected
	        /// onto the surface and nudged off Vector3.zero.
	        /// </summary>
	        public Target ChoseNextPFPoint()
			{
				var point = m_Path[m_Path.Count - 1];
	            if (point.GetPointType() == TargetPoint.TargetPointType.Hex)
	            {
	                var hex = ((HexTargetPoint)point).GetHex();
	                if (!hex.IsFullyWalkable())
	                {
	                    point = CorrectPath(hex);
	                }
	                else
	                {
						var me = m_Sensor.FindMyGP();
	                    if (!me.IsFullyWalkable())
	                    {
	                        var myPos = m_Bot.GetMyLocalPosition();
	                        if (VisionSensor.CastAgainstAllObstacles(myPos, point.GetPosition() - myPos, m_Bot.GetMobTag(), m_Bot.GetGameManager()))
	                        {
	                            point.SetType(TargetPoint.TargetPointType.Vector); // correct
	                            point = CorrectPath((HexGraphPoint)m_Sensor.FindMyGP());
	                        }
	                    }
	                }
				}

				m_Target = m_PhysicsManager.GetPointOnSurface(point.GetPosition(), 0f);
				if (m_Target == Vector3.zero)
				    m_Target = new Vector3(0.0001f, 0f, 0f);

				return this;
			}

			public Target SetMoveTarget(Vector3 target)
			{
				m_Target = m_PhysicsManager.GetPointOnSurface(target, 0f);
				return this;
			}

			/// <summary>
			/// Replaces any previous path and keeps the list order, so the last entry of path is
			/// visited first.
			/// </summary>
			public Target SetMovePath(List<HexGraphPoint> path)
			{
				m_Path = new List<TargetPoint>();
				for (var i = 0; i < path.Count; i++)
					m_Path.Add(new HexTargetPoint(path[i]));
				return this;
			}

			#region Path Point Class

			/// <summary>
			/// The kind tag decides whether ChoseNextPFPoint treats the entry as a hex and casts it
			/// to HexTargetPoint.
			/// </summary>
			public abstract class TargetPoint
			{
				public enum TargetPointType
				{
					None,
					Hex,
					Vector
				}

				protected TargetPointType m_PointType;

				public abstract Vector3 GetPosition();

				protected TargetPoint()
				{
				}

				public TargetPointType GetPointType()
				{
					return m_PointType;
				}

				public void SetType(TargetPointType type)
				{
					m_PointType = type;
				}
			}

			public class HexTargetPoint : TargetPoint
			{
				private HexGraphPoint m_Point;
	            
				public HexTargetPoint(HexGraphPoint point)
				{
					m_Point = point;
					m_PointType = TargetPointType.Hex;
				}

				public HexGraphPoint GetHex()
				{
					return m_Point;
				}

				/// <summary>
				/// Reads the graph point's position on each call rather than storing a copy.
				/// </summary>
				public override Vector3 GetPosition()
				{
					return m_Point.GetPosition();
				}
			}

			public class VectorTargetPoint : TargetPoint
			{
				private Vector3 m_Point;
	            
				public VectorTargetPoint(Vector3 point)
				{
					m_Point = point;
					m_PointType = TargetPointType.Vector;
				}

				public override Vector3 GetPosition()
				{
					return m_Point;
				}
			}

			#endregion
	    }


		/// <summary>
		/// Default reach distance for MovementCompleted in both classes.
		/// </summary>
		private const float COMPLETED_MOVEMENT_RADIUS = 1f;

		/// <summary>
		/// CanCast gates only the periodic recheck in GraphPoint mode, but every
		/// CastAgainstAllObstacles call resets m_FromLastCast, so casts from other modes also
		/// postpone that recheck.
		/// </summary>
		private const float RAYCAST_PERIOD = 2f;
		private float m_FromLastCast = 0f;

		private GraphPointSensor m_GraphPointSensor = null;
		private IBrain m_Brain = null;

		/// <summary>
		/// Escape vectors summed by OnSpellTriggerStay and folded by FixedUpdate into
		/// m_ResultSpellForce; m_IsInside records which sum was used.
		/// </summary>
		private Vector3 m_SpellForceOutside = Vector3.zero;
		private Vector3 m_SpellForceInside = Vector3.zero;
		private Vector3 m_ResultSpellForce = Vector3.zero;
		private bool m_IsInside = false;

		/// <summary>
		/// Starts as a zero point target, which the one-argument constructor nudges to (0.0001, 0,
		/// 0).
		/// </summary>
		private PreMoveTarget m_PreMoveTarget = new PointTarget(Vector3.zero);
		private Target m_Target = null;

		/// <summary>
		/// Smoothed heading kept between GetResultMoveVector calls.
		/// </summary>
		private Quaternion m_Quaternion = Quaternion.identity;

		public GraphPointSensor GetGPSensor()
		{
			return m_GraphPointSensor;
		}

		public void Start()
		{
			Init();
		}

		/// <summary>
		/// Putting the Target's mode back to None makes the next FixedUpdateObject plan again from
		/// the pre-move target.
		/// </summary>
		public void Reset()
		{
			if (m_GraphPointSensor != null)
				m_GraphPointSensor.Reset();
		    if (m_Target != null)
		        m_Target.Reset();
		}

		/// <summary>
		/// Ignores focused triggers and spells whose parent is a friend of the bot. It then adds
		/// the normalized direction from the trigger to the bot, passed through
		/// GetLookVectorProjection with the bot's up axis. Each trigger adds one unit vector
		/// whatever its distance, and inside and outside contacts are summed apart because
		/// FixedUpdate gives inside contacts priority.
		/// </summary>
		public void OnSpellTriggerStay(SpellTrigger trigger, bool inside)
		{
			if (trigger.IsSpellFocused())
				return;

			ElementBase spell = trigger.GetSpell();
		    if (spell != null && spell.GetGameManager().IsMyFriend((BaseObject)m_Brain.GetBot(), spell.m_Parent))
		        return;

			if (inside)
			{
			    this.m_SpellForceInside += PhysicsManager.GetLookVectorProjection(m_Brain.GetBot().GetMyPosition() - trigger.m_Transform.position, m_Brain.GetBot().GetTransform().up).normalized;
			}
			else
			{
			    this.m_SpellForceOutside += PhysicsManager.GetLookVectorProjection(m_Brain.GetBot().GetMyPosition() - trigger.m_Transform.position, m_Brain.GetBot().GetTransform().up).normalized;
			}
		}

		/// <summary>
		/// Same as the trigger overload, but with no focus check.
		/// </summary>
		public void OnSpellTriggerStay(CastingSpell trigger, bool inside)
		{
			ElementBase spell = trigger.m_Spell;
			if (spell != null && spell.GetGameManager().IsMyFriend((BaseObject)m_Brain.GetBot(), spell.m_Parent))
				return;

			if (inside)
			{
			    this.m_SpellForceInside += PhysicsManager.GetLookVectorProjection(m_Brain.GetBot().GetMyPosition() - trigger.m_Transform.position, m_Brain.GetBot().GetTransform().up).normalized;
			}
			else
			{
			    this.m_SpellForceOutside += PhysicsManager.GetLookVectorProjection(m_Brain.GetBot().GetMyPosition() - trigger.m_Transform.position, m_Brain.GetBot().GetTransform().up).normalized;
			}
		}

	    /// <summary>
	    /// With full, completion also needs the bot within radius of the pre-move target, not just
	    /// near the last waypoint with an empty path.
	    /// </summary>
	    public bool MovementCompleted(bool full = false, float radius = COMPLETED_MOVEMENT_RADIUS)
	    {
	        Vector3 pos = m_Brain.GetBot().GetMyLocalPosition();
	        bool flag = m_Target.MovementCompleted(pos, full, radius);

	        if (!full || !flag)
	            return flag;

	        flag = Vector3.Distance(pos, this.m_PreMoveTarget.Target) <= radius;

	        return flag;
	    }

	    public bool IsStuck (float deltaTime)
	    {
	        var pos = m_Brain.GetBot().GetMyLocalPosition();
	        return m_Target.IsStuck(pos, deltaTime);
	    }

	    public bool IsHardStuck ()
	    {
	        return m_Target.IsHardStuck(m_Brain.GetBot().GetMyLocalPosition());
	    }

		/// <summary>
		/// One planning step driven by the Target's mode; Start must have run so that m_Target
		/// exists. None chooses Original, GraphPoint or PathFinding, and each of those falls back
		/// to None through Reset when its goal is reached.
		/// </summary>
		public void FixedUpdateObject(float deltaTime)
		{
			m_FromLastCast += deltaTime;

		    Vector3 pos = m_Brain.GetBot().GetMyLocalPosition();
		    switch (m_Target.GetMoveTargetType())
            {
                case Target.TargetType.PathFinding:
                    {
                        // Waypoint reached within 1 unit: pop it; when the path is empty, Reset
                        // sends the next step back to None.
                        if (m_Target.MovementCompleted(pos)) {
		                    m_Target.RemoveCurrentPFPoint();
						    if (m_Target.PFMovementCompleted()) {
								this.Reset();
						    }
						    else {
						        m_Target.ChoseNextPFPoint();

						        // Shortcut: if the destination is nearer than the new waypoint and
						        // the cast toward it returns false, aim straight at it with force
						        // while staying in PathFinding. Example: with the bot at the
						        // origin, waypoint (5,0,0) and destination (3,0,0), 9 < 25, so the
						        // shortcut is tried.
						        var myDist = pos - m_PreMoveTarget.Target;
						        var tDist = pos - m_Target.GetMoveTarget();
                                
						        if (myDist.sqrMagnitude < tDist.sqrMagnitude
						            && !CastAgainstAllObstacles(pos, m_PreMoveTarget.Target - pos))
						        {
						            m_Target.SetMoveTarget(m_PreMoveTarget.Target).SetForce(true);
		                        }
							}
						}
					    else
					    {
						    // This cast runs on every step while a path is followed, which also
						    // keeps resetting the cast timer.
						    bool cast = CastAgainstAllObstacles(pos, m_PreMoveTarget.Target - pos);
						    var myFlagDist = pos - m_PreMoveTarget.Target;
						    var tFlagDist = pos - m_Target.GetMoveTarget();

					        // The same nearer-and-false test switches to Original mode aimed at
					        // the destination.
					        if (myFlagDist.sqrMagnitude < tFlagDist.sqrMagnitude) {
						        if (!cast)
						        {
						            this.Reset();
						            m_Target.SetMoveTargetType(Target.TargetType.Original)
						                .SetMoveTarget(m_PreMoveTarget.Target).SetForce(true);
						        }
						    }
						}
		            }
                    break;
                case Target.TargetType.GraphPoint:
                    {
                        if (m_Target.MovementCompleted(pos)) {
                                this.Reset();
						}
					    else {
					        // Drifting two or more graph point radii from the sensor's current
					        // point abandons it, and the next step plans again.
					        var cur = m_GraphPointSensor.GetCurrentGraphPoint();
					        if (cur != null && Vector3.Distance(pos, cur.GetPosition()) >= cur.GetRadius() * 2)
					        {
					            this.Reset();
					            return;
					        }

							// Runs at most once per RAYCAST_PERIOD after the last cast anywhere; a
							// true cast toward the waypoint starts a Dijkstra search from the
							// bot's hex to the current graph point.
							if (CanCast()) {
								bool noCast = !CastAgainstAllObstacles(pos, m_Target.GetMoveTarget() - pos);
								if (!noCast) {
								    var cur2 = (HexGraphPoint)m_GraphPointSensor.GetCurrentGraphPoint();
								    var my = m_GraphPointSensor.FindMyGP() as HexGraphPoint;
								    var tempPath = (cur2 != null && my != null) ? Dijkstras.FindPath(m_Brain.GetBot().GetArenaName(), m_GraphPointSensor.GetGPointsDic(), my.GetKey(), cur2.GetKey()) : null;
									// A path is used only if it has more than one key or its
									// single key is not the bot's own hex; a path holding just the
									// start leads nowhere.
									if (tempPath != null && (tempPath.Count > 1 || (tempPath.Count == 1 && tempPath[0] != my.GetKey()))) {
									    var gpp = m_GraphPointSensor.TransformKeys(tempPath);
										m_Target.SetMovePath(gpp).SetMoveTargetType(Target.TargetType.PathFinding).ChoseNextPFPoint().SetForce(m_PreMoveTarget.Force);
									}
								}
							}
						}
					}
					break;
				case Target.TargetType.Original:
					if (m_Target.MovementCompleted(pos))
					{
						this.Reset();
					}
					break;
				case Target.TargetType.None:
			        Vector3 target = m_PreMoveTarget.Target;

			        // Forced targets go straight to Original mode; unforced ones tick the graph
			        // point sensor with the same deltaTime and take its intermediate point.
			        if (m_PreMoveTarget.Force)
			        {
			            m_Target.SetMoveTargetType(Target.TargetType.Original)
			                .SetMoveTarget(target).SetForce(m_PreMoveTarget.Force);
			        } else
			        {
				        m_GraphPointSensor.SetPreMoveTarget(target).FixedUpdateObject(deltaTime);
				        target = m_GraphPointSensor.GetCurrentMoveTarget();
			        }

					// The cast also runs in the forced case, so a true result there can replace
					// Original with a path.
					var noCast2 = CastAgainstAllObstacles(pos, target - pos);
					if (noCast2)
					{
						var pos2 = m_GraphPointSensor.GetHex(target);
					    var my2 = m_GraphPointSensor.FindMyGP() as HexGraphPoint;
					    var path2 = (pos2 != null && my2 != null) ? Dijkstras.FindPath(m_Brain.GetBot().GetArenaName(), m_GraphPointSensor.GetGPointsDic(), my2.GetKey(), pos2.GetKey()) : null;

						if (path2 != null && (path2.Count > 1 || (path2.Count == 1 && path2[0] != my2.GetKey())))
						{
						    var gps = m_GraphPointSensor.TransformKeys(path2);
							m_Target.SetMovePath(gps).SetMoveTargetType(Target.TargetType.PathFinding).ChoseNextPFPoint().SetForce(m_PreMoveTarget.Force);
						}
						else
						{
						    // No usable path: go straight, in Original mode when the target is the
						    // destination itself, otherwise in GraphPoint mode.
						    m_Target.SetMoveTargetType(target == m_PreMoveTarget.Target ? Target.TargetType.Original : Target.TargetType.GraphPoint)
						        .SetMoveTarget(target).SetForce(m_PreMoveTarget.Force);
						}
					}
                    else if (!m_PreMoveTarget.Force)
                    {
                        // A false cast for an unforced target aims straight at the sensor's point;
                        // a forced target keeps the Original mode set above.
                        m_Target.SetMoveTargetType(Target.TargetType.GraphPoint)
                            .SetMoveTarget(target).SetForce(false);
                    }
					break;
            }
		}

		/// <summary>
		/// Inside contacts win over outside ones; the winning sum is normalized, and both sums are
		/// cleared so each step starts from zero. With no contacts m_IsInside keeps its old value,
		/// which matters only while the force is non-zero.
		/// </summary>
		protected void FixedUpdate()
		{
		    if (m_SpellForceInside != Vector3.zero)
			{
				this.m_IsInside = true;
				this.m_ResultSpellForce = m_SpellForceInside.normalized;
			}
			else if (m_SpellForceOutside != Vector3.zero)
			{
				this.m_IsInside = false;
				this.m_ResultSpellForce = m_SpellForceOutside.normalized;
			}
			else
			{
				this.m_ResultSpellForce = Vector3.zero;
			}

			this.m_SpellForceOutside = Vector3.zero;
			this.m_SpellForceInside = Vector3.zero;
		}

		public List<HexGraphPoint> GetGPoints()
		{
			return m_GraphPointSensor.GetGPoints();
		}

		public bool IsWalkablePoint(Vector3 location)
		{
			return JumpPoints.IsPointFreeToGo(location, m_Brain.GetBot().GetAIMesh());
		}

		private bool CanCast()
		{
			return m_FromLastCast >= RAYCAST_PERIOD;
		}

		/// <summary>
		/// Every call resets the cast timer. Throughout this class a true result leads to path
		/// finding or a detour, and a false one allows heading straight at the point.
		/// </summary>
		public bool CastAgainstAllObstacles(Vector3 origin, Vector3 direction)
		{
			m_FromLastCast = 0f;
			return VisionSensor.CastAgainstAllObstacles(origin, direction, m_Brain.GetBot().GetMobTag(), m_Brain.GetBot().GetGameManager());
		}

		/// <summary>
		/// Resets the Target to None so the next step re-plans, then projects the caller's object
		/// onto the surface in place before storing it.
		/// </summary>
		public IMoveSensor SetPreMoveTarget(PreMoveTarget target)
		{
			if (m_Target != null)
			    m_Target.Reset();

		    target.FixGravity(m_Brain.GetBot().GetGameManager().m_PhysicsManager);
			m_PreMoveTarget = target;
			return this;
		}

		public IMoveSensor SetPreMoveTarget(Vector3 target)
		{
			return this;
		}
        
		/// <summary>
		/// Vector3.zero doubles as no target: it is returned before Init and while the mode is
		/// None.
		/// </summary>
		public Vector3 GetCurrentMoveTarget()
		{
			if (m_Target != null && m_Target.GetMoveTargetType() != Target.TargetType.None)
				return m_Target.GetMoveTarget();
			return Vector3.zero;
		}

		/// <summary>
		/// Returns a unit heading, or zero when there is no target.
		/// </summary>
		public Vector3 GetResultMoveVector()
		{
			Vector3 mI = GetCurrentMoveTarget();
			if (mI == Vector3.zero)
				return Vector3.zero;
		    
			Vector3 pos = m_Brain.GetBot().GetMyLocalPosition();
			Vector3 m = mI - pos;

			if (m_ResultSpellForce != Vector3.zero)
			{
				// Inside a spell area, the escape direction replaces the path direction.
				if (m_IsInside)
				{
					m = m_ResultSpellForce;
				}
				else
				{
				    // Adds m's own component along the unit escape force, doubling that component
				    // in whichever sign it has. Example: force (1,0,0) and m (2,0,3) give (4,0,3).
				    m += Vector3.Dot(m_ResultSpellForce, m) * m_ResultSpellForce;
				}
			}
            
			// Builds a rotation around the bot's up axis and moves the stored one 20% of the way
			// toward it per call, so the turn rate depends on how often this is called; the
			// returned forward vector has unit length.
			Quaternion q = Quaternion.LookRotation(m.normalized, m_Brain.GetBot().GetTransform().up);

			m_Quaternion = Quaternion.Lerp(m_Quaternion, q, 0.2f);
			m = m_Quaternion * Vector3.forward;

			return m;
		}

		public void SetBrain(IBrain brain)
		{
			m_Brain = brain;
		}

		/// <summary>
		/// Creates a child GameObject holding a GraphPointSensor wired to the same brain, then the
		/// Target that shares that sensor and the game manager's PhysicsManager.
		/// </summary>
		private void Init()
		{
			GameObject moveGPS = new GameObject("g_point_sensor");
			var sensor = moveGPS.AddComponent<GraphPointSensor>();
			moveGPS.transform.parent = transform;
			sensor.SetBrain(m_Brain);

			m_GraphPointSensor = sensor;
			m_Target = new Target(m_Brain.GetBot(), m_GraphPointSensor, m_Brain.GetBot().GetGameManager().m_PhysicsManager);
		}
	}

	/// <summary>
	/// Reads the wrapped position on every call, so it follows the source as it moves.
	/// </summary>
	public class MoveTarget
	{
		private ILocalPosition m_LocalPosition;
		public MoveTarget(ILocalPosition pos)
		{
			m_LocalPosition = pos;
		}

		public Vector3 GetPosition()
		{
			return m_LocalPosition.GetLocalPosition();
		}
	}
}
