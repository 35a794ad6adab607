/*
 * Steers a bot across a hex navigation graph by choosing the next graph point toward a target and
 * turning it into a concrete goal position. Start launches a coroutine that waits for the arena
 * graph manager, then builds this sensor's own HexGraphPoint copies, relinks their relations to
 * those copies and indexes them by key. Callers set the target with SetPreMoveTarget and tick
 * FixedUpdateObject, which runs through GetBestRoute into FindRouteToTarget. A new point is picked
 * only while m_CurrentGPoint is null, so Reset is what advances the route. Recently chosen points
 * and their neighbours get their weights lowered.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Random = UnityEngine.Random;


namespace DorsaLor.Mobs.Welrora.Sensor.Move
{
	public class GraphPointSensor : MonoBehaviour, IMoveSensor
	{
		/// <summary>
		/// Fraction of the current point's radius within which MovementCompleted treats the goal as
		/// reached; with a radius of 5 that is 1 unit.
		/// </summary>
		private const float MAX_DEVIATION_K = 0.2f;
		/// <summary>
		/// How many recently chosen points keep their lowered weight before UpdateWeights resets
		/// the oldest one.
		/// </summary>
		private const int LAST_POINTS_COUNT = 8;
		
		protected List<HexGraphPoint> m_Points;
		public IGraphPoint m_CurrentGPoint;
		public IGraphPoint m_PrevGPoint;
		protected IBrain m_Brain;
		protected Vector3 m_CurGoal;
		protected Vector3 m_Target;
		private IGraphPoint m_BotGP;
		
		/// <summary>
		/// Created in the coroutine just before m_Points, so any path that gets past
		/// FindRouteToTarget's null check finds it ready.
		/// </summary>
		private List<GraphPointWithWeight> m_LastPoints;
		/// <summary>
		/// Flips on every GetPathAround call so that side points alternate between left and right.
		/// </summary>
		private bool m_LastLeft;

		
		protected Dictionary<int, HexGraphPoint> m_PointsDic = new Dictionary<int, HexGraphPoint>();

		/// <summary>
		/// Half-width of the forward cone in radians (about 80 degrees), used by GetNearestPointR
		/// to keep only neighbours that lie roughly toward the target.
		/// </summary>
		private readonly float CONE_ANGLE = 1.3962634f;

		public IMoveSensor SetPreMoveTarget(MoveSensor.PreMoveTarget target)
		{
			m_Target = target.Target;
			return this;
		}
		
		public IMoveSensor SetPreMoveTarget(Vector3 target)
		{
			m_Target = target;
			return this;
		}
		
		/// <summary>
		/// Clearing the current point is what lets FindRouteToTarget pick a new one on its next
		/// tick.
		/// </summary>
		public void Reset()
		{
			m_CurrentGPoint = null;
		}

		public IGraphPoint GetCurrentGraphPoint()
		{
			return m_CurrentGPoint;
		}

		public Vector3 GetCurrentMoveTarget()
		{
			return m_CurGoal;
		}

		private void GetBestRoute()
		{
			// Every listed intellect level takes the same route search; any other value leaves the
			// goal unchanged.
			switch (m_Brain.GetIntellect())
			{
				case Intellect.Imbecile:
				case Intellect.Lardhead:
				case Intellect.Stupid:
				case Intellect.Smart:
				case Intellect.Genius:
					FindRouteToTarget();
					break;
			}
		}

		/// <summary>
		/// Keys missing from m_PointsDic come back as null entries, so the result stays aligned
		/// with the input list.
		/// </summary>
		public List<HexGraphPoint> TransformKeys(List<int> original)
		{
			var w = new List<HexGraphPoint>();
			for (var i = 0;i < original.Count;i++)
			{
				w.Add(GetHex(original[i]));
			}
			return w;
		}

		/// <summary>
		/// Looks for the point whose radius contains the bot. It checks the cached m_BotGP first,
		/// then that point's neighbours, and only then every point, updating the cache on a hit.
		/// Returns null when no radius contains the bot, or when the cached point has null
		/// relations.
		/// </summary>
		public IGraphPoint FindMyGP()
		{
			if (m_Points == null)
			{
				return null;
			}
			
			if (m_BotGP != null)
			{
				var res = m_BotGP.GetRelations();
				if (res == null)
				{
					return null;
				}

				if (Vector3.Distance(m_Brain.GetBot().GetMyLocalPosition(), m_BotGP.GetPosition()) < m_BotGP.GetRadius())
				{
					return m_BotGP;
				}

				for (var i = 0; i < m_BotGP.GetRelations().Count; i++)
				{
					if (Vector3.Distance(m_Brain.GetBot().GetMyLocalPosition(), m_BotGP.GetRelations()[i].GetPosition()) < m_BotGP.GetRelations()[i].GetRadius())
					{
						m_BotGP = m_BotGP.GetRelations()[i];
						return m_BotGP;
					}
				}
			}
			
			for (var i = 0; i < m_Points.Count; i++)
			{
				if (Vector3.Distance(m_Brain.GetBot().GetMyLocalPosition(), m_Points[i].GetPosition()) < m_Points[i].GetRadius())
				{
					m_BotGP = m_Points[i];
					return m_BotGP;
				}
			}

			return null;
		}
		
		/// <summary>
		/// Linear scan that returns the first point whose radius contains pos; where points
		/// overlap, the one earlier in m_Points wins.
		/// </summary>
		public HexGraphPoint GetHex(Vector3 pos)
		{
			if (m_Points == null)
			{
				return null;
			}
			for (var i = 0; i < m_Points.Count; i++)
			{
				if (Vector3.Distance(pos, m_Points[i].GetPosition()) < m_Points[i].GetRadius())
				{
					return m_Points[i];
				}
			}
			return null;
		}
		
		public HexGraphPoint GetHex(int key)
		{
			return m_PointsDic.ContainsKey(key) ? m_PointsDic[key] : null;
		}
		
		/// <summary>
		/// First refreshes m_CurrentGPoint to the bot's own point, or to the nearest walkable one.
		/// It then keeps neighbours that are walkable, are neither the current nor the previous
		/// point, and lie within CONE_ANGLE of the direction to the target; the own point is also a
		/// candidate while there is no previous point. The candidate nearest the target wins, or
		/// null when none qualifies.
		/// </summary>
		private IGraphPoint GetNearestPointR(Vector3 targetPos)
		{
			if (m_Points.Count <= 0)
			{
				return null;
			}

			m_CurrentGPoint = FindMyGP();
			var myPos = GetMyPos();
			if (m_CurrentGPoint == null)
			{
				m_CurrentGPoint = GetNearestPoint();
			}
			
			var dirToTarget = targetPos - myPos;
			
			var validPoints = new List<IGraphPoint>();
			
			if (m_PrevGPoint == null)
				validPoints.Add(m_CurrentGPoint);
			var curRels = m_CurrentGPoint.GetRelations();
			for (var i = 0; i < curRels.Count; i++)
			{
				var rel = curRels[i];
				var dirToRel = rel.GetPosition() - myPos;
				// The angle is the acos of the normalised dot product: a neighbour straight ahead
				// gives 0 and is kept, while one at right angles gives about 1.57, already past
				// the 1.396 limit.
				if (rel != m_CurrentGPoint && rel != m_PrevGPoint && rel.IsWalkable() && Math.Acos(Vector3.Dot(dirToRel, dirToTarget) / (Vector3.Distance(rel.GetPosition(), myPos) * dirToTarget.magnitude)) < CONE_ANGLE)
				{
					validPoints.Add(rel);
				}
			}
			
			IGraphPoint best = null;
			float nearestDist = 0f;
			if (validPoints.Count > 0)
			{
				for (var i = 0; i < validPoints.Count; i++)
				{
					var currentDist = Vector3.Distance(targetPos, validPoints[i].GetPosition());
					if (best == null || currentDist < nearestDist)
					{
						nearestDist = currentDist;
						best = validPoints[i] as GraphPointWithWeight;
					}
				}
			}
			
			return best;
		}

		/// <summary>
		/// True when no walkable neighbour of the current point is closer to flagPos than
		/// graphPoint; a point with no relations counts as nearest, since All over an empty list is
		/// true.
		/// </summary>
		private bool CheckIfNearestPoint(Vector3 flagPos, IGraphPoint graphPoint)
		{
			return m_CurrentGPoint.GetRelations().All(point =>
				!point.IsWalkable() ||
				Vector3.Distance(point.GetPosition(), flagPos) >= Vector3.Distance(graphPoint.GetPosition(), flagPos));
		}

		private Vector3 GetMyPos()
		{
			return m_Brain.GetBot().GetMyLocalPosition();
		}

		public void FixedUpdateObject(float deltaTime)
		{
			GetBestRoute();
		}
		
		private Vector3 GetTarget()
		{
			return m_Target;
		}
		
		private void FindRouteToTarget()
		{
			if (m_Points == null || m_Points.Count <= 0)
			{
				return;
			}

			// The bot heads straight for the target when its current point is already the closest
			// one to it, or when the target is nearer than that point. Otherwise an existing
			// current point keeps the present goal.
			bool nearest = m_CurrentGPoint != null && CheckIfNearestPoint(GetTarget(), m_CurrentGPoint);
			if (nearest || (m_CurrentGPoint != null &&
			                Vector3.Distance(m_CurrentGPoint.GetPosition(),
				                m_Brain.GetBot().GetMyLocalPosition()) >
			                Vector3.Distance(m_Brain.GetBot().GetMyLocalPosition(), m_Target)))
			{
				m_CurGoal = CorrectTarget(GetTarget());
			}
			else
			{
				if (m_CurrentGPoint != null)
				{
					return;
				}
				var newPoint = GetNearestPointR(GetTarget());
				// GetNearestPointR has just set m_CurrentGPoint to the bot's own point, so that
				// point becomes the previous one and is excluded on the next pick.
				m_PrevGPoint = m_CurrentGPoint;
				m_CurrentGPoint = newPoint;
				//if close to target -> direct line
				if (m_CurrentGPoint == null || Vector3.Distance(m_CurrentGPoint.GetPosition(),
					m_Brain.GetBot().GetMyLocalPosition()) > Vector3.Distance(
					m_Brain.GetBot().GetMyLocalPosition(), m_Target))
				{
					m_CurGoal = CorrectTarget(GetTarget());
				}
				else
				{
					UpdateWeights(m_CurrentGPoint as GraphPointWithWeight);
					AddDeviationToGPoint();
				}
			}
		}

		/// <summary>
		/// Only a point that is not fully walkable changes the target. The goal then becomes that
		/// point's centre, moved 0.4 to 0.8 radii along x and along z with independent random
		/// signs, keeping y; with a radius of 5 each offset is 2 to 4 units. Otherwise the target
		/// comes back unchanged.
		/// </summary>
		private Vector3 CorrectTarget(Vector3 target)
		{
			if (m_CurrentGPoint != null && !m_CurrentGPoint.IsFullyWalkable())
			{
				//corrections for gpoint with target point position
				var gpTargetPos = m_CurrentGPoint.GetPosition();
				var iy = UnityEngine.Random.Range(0.4f, 0.8f) * m_CurrentGPoint.GetRadius() * (UnityEngine.Random.Range(0, 2) == 0 ? 1f : -1);
				var ix = UnityEngine.Random.Range(0.4f, 0.8f) * m_CurrentGPoint.GetRadius() * (UnityEngine.Random.Range(0, 2) == 0 ? 1f : -1);
                            
				return new Vector3(gpTargetPos.x + ix, gpTargetPos.y, gpTargetPos.z + iy);
			}
			return target;
		}

		/// <summary>
		/// Each call decrements every remembered point, so a point keeps losing weight for up to
		/// eight calls. Once the list passes LAST_POINTS_COUNT, the oldest entry is reset and
		/// dropped. The new point's neighbours are decremented once per call, so a point that is
		/// both remembered and a neighbour drops twice.
		/// </summary>
		public void UpdateWeights(GraphPointWithWeight point)
		{
			m_LastPoints.Add(point);

			if (m_LastPoints.Count > LAST_POINTS_COUNT)
			{
				m_LastPoints[0].ResetWeight();
				m_LastPoints.RemoveAt(0);
			}

			for (var i = 0;i < m_LastPoints.Count;i++)
				m_LastPoints[i].DecWeight();

			for (var i = 0; i < point.GetRelations().Count; i++)
				point.GetRelations()[i].DecWeight();
		}

		public void Start()
		{
			StartCoroutine(GetGraphPoints());
		}
		
		public void SetBrain(IBrain brain)
		{
			m_Brain = brain;
		}

		public List<HexGraphPoint> GetGPoints()
		{
			return m_Points;
		}
		public Dictionary<int, HexGraphPoint> GetGPointsDic()
		{
			return m_PointsDic;
		}

		/// <summary>
		/// Waits until the graph manager reports it is initialised; weight changes from
		/// UpdateWeights then land on the copies built here rather than on the manager's points.
		/// </summary>
		private System.Collections.IEnumerator GetGraphPoints()
		{
			while (!m_Brain.GetBot().GetGameManager().m_ArenaManager.GetGraphManager().WasInit())
			{
				yield return PrefabManager.Coroutine_WaitForEndOfFrame;
			}

			m_LastPoints = new List<GraphPointWithWeight>(LAST_POINTS_COUNT);
			m_Points = new List<HexGraphPoint>();
			var points = m_Brain.GetBot().GetGameManager().m_ArenaManager.GetGraphManager().GetPoints();
			
			for (var j = 0; j < points.Count; j++)
			{
				var newP = new HexGraphPoint(points[j] as OriginalHexGraphPoint);
				m_Points.Add(newP);
			}

			// This second pass needs every copy to exist already, because relations are resolved
			// by key among the copies; index j keeps m_Points aligned with points. A repeated key
			// makes Dictionary.Add throw, which ends the coroutine.
			for (var j = 0; j < points.Count; j++)
			{
				var newRelations = new List<IGraphPoint>();
				points[j].GetRelations().ForEach(
					p => newRelations.Add(m_Points.Find(point => point.GetKey() == p.GetKey())));
				m_Points[j].ReInitRelations(newRelations);
				m_PointsDic.Add(m_Points[j].GetKey(), m_Points[j]);
			}
			
			yield return null;
		}

		private bool InsideGPointRadius()
		{
			return m_CurrentGPoint != null && Vector3.Distance(m_CurGoal, GetMyPos()) < m_CurrentGPoint.GetRadius();
		}

		/// <summary>
		/// Also true while m_CurGoal is still the zero vector, meaning no goal has been set yet.
		/// </summary>
		public bool MovementCompleted(bool full = false, float radius = 0F)
		{
			return m_CurGoal.Equals(Vector3.zero) ||
			       (m_CurrentGPoint != null && Vector3.Distance(m_CurGoal, GetMyPos()) <= m_CurrentGPoint.GetRadius() * MAX_DEVIATION_K);
		}

		public bool IsWalkablePoint(Vector3 location)
		{
			return true;
		}

		/// <summary>
		/// Builds up to three surface points around gp's sphere. The first is the near edge on the
		/// line to the centre, added only when the bot is outside the sphere. The second is a side
		/// point one sphere radius left or right of the centre, alternating each call. The third is
		/// the far edge beyond the centre. With the centre 10 units away and a sphere radius of 2,
		/// the edge points lie 8 and 12 units along that line.
		/// </summary>
		public List<Vector3> GetPathAround(HexGraphPoint gp)
		{
			var results = new List<Vector3>();

			var myPos = m_Brain.GetBot().GetMyLocalPosition();
			var dirToGp = gp.GetPosition() - myPos;
			var distToGpCenter = dirToGp.magnitude;
			float gpRadius = gp.GetSphere_r();

			if (distToGpCenter > gpRadius)
			{
				Vector3 closestPointDir = myPos + dirToGp * ((distToGpCenter - gpRadius) / distToGpCenter);
				results.Add(m_Brain.GetBot().GetGameManager().m_PhysicsManager.GetPointOnSurface(closestPointDir));
			}
			
			// Rotating the reversed direction 90 degrees about the bot's up axis and adding it to
			// the centre places the point on the sphere beside the centre.
			var dirLeftRight = Quaternion.AngleAxis((m_LastLeft ? 90 : -90), m_Brain.GetBot().GetTransform().up ) * (-dirToGp.normalized) * gpRadius;
			m_LastLeft = !m_LastLeft;
			var dirLeftRightPoint = myPos + dirLeftRight + dirToGp;
			
			var dirLong = myPos + dirToGp * (1 + gpRadius / distToGpCenter);
			
			results.Add(m_Brain.GetBot().GetGameManager().m_PhysicsManager.GetPointOnSurface(dirLeftRightPoint));
			results.Add(m_Brain.GetBot().GetGameManager().m_PhysicsManager.GetPointOnSurface(dirLong));
			
			return results;
		}

		/// <summary>
		/// For a fully walkable point, the goal is a random spot within 0.4 radii of its centre on
		/// x and z. Otherwise the direction to the centre is turned about the y axis to a random
		/// side, by the angle whose sine is sphere radius over distance, which aims the goal along
		/// a tangent to the sphere at the centre's distance.
		/// </summary>
		private void AddDeviationToGPoint()
		{
			if (m_CurrentGPoint == null)
			{
				return;
			}

			var gp = m_CurrentGPoint as GraphPointWithWeight;
			
			var myPos = m_Brain.GetBot().GetMyLocalPosition();

			//corrections for gpoint with target point position
			var gpTargetPos = m_CurrentGPoint.GetPosition();
			if (gp.IsFullyWalkable())
			{
				var ix = Random.Range(-0.4f, 0.4f) * m_CurrentGPoint.GetRadius();
				var iy = Random.Range(-0.4f, 0.4f) * m_CurrentGPoint.GetRadius();
				
				m_CurGoal = new Vector3(gpTargetPos.x + ix, gpTargetPos.y, gpTargetPos.z + iy);
				
				return;
			}

			var dirToGp = gp.GetPosition() - myPos;
			var distToGpCenter = dirToGp.magnitude;
			// Averaging the radius with itself yields that same radius.
			float sphereRadiusSum = (gp.GetSphere_r() + gp.GetSphere_r()) / 2;
			// With a radius of 3 at a distance of 6 the sine is 0.5, giving a 30-degree turn;
			// inside the sphere the sine is clamped to 1, giving 90 degrees.
			float sin = sphereRadiusSum <= distToGpCenter ? sphereRadiusSum / distToGpCenter : 1;
			float angle = Mathf.Asin(sin) * Mathf.Rad2Deg;
			Vector3 dirWithDeviation =
				Quaternion.Euler(0f, angle * (Random.Range(0,2) == 1 ? 1 : -1), 0f) * dirToGp;

			m_CurGoal = myPos + dirWithDeviation;
		}

		/// <summary>
		/// Picks the nearest walkable point by straight distance to its centre, ignoring radii;
		/// returns null when no point is walkable.
		/// </summary>
		protected IGraphPoint GetNearestPoint()
		{
			if (m_Points == null || m_Points.Count == 0)
			{
				return null;
			}
			GraphPointWithWeight point = null;
			for (var i = 0; i < m_Points.Count; i++)
			{
				
				if (!m_Points[i].IsWalkable())
					continue;
				
				if (point == null || Vector3.Distance(m_Points[i].GetPosition(), GetMyPos()) <
				    Vector3.Distance(point.GetPosition(), GetMyPos()))
				{
					point = m_Points[i];
				}
			}
			return point;
		}
	}
}
