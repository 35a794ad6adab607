/*
 * Records a screen-space stroke, draws it as a 3D LineRenderer and sorts it into a straight line
 * or a tick pointing up, down, right or left. AddPoint filters each input point and turns it into
 * a point local to this object through a helper child. It then calls UpdateGesture, which
 * reclassifies the whole stroke and colors the line. RemoveGesture either collapses the stroke
 * onto the tick's cast point and returns the object to PrefabsBuffer, or hands it to
 * ObjDestructionWithStart. OnDisable clears everything so a pooled recognizer starts empty.
 */
using UnityEngine;
using System.Collections.Generic;

public class GestureRecognizer : MonoBehaviour
{
	private const float AnimationTime = 0.1f;

	private const float DefaultScaleValue = 5.0f;
	private const float MinScaleValue = 3.0f;
	private const float MaxScaleValue = 5.0f;

	private LineRenderer m_Line;
	private List<Vector2> m_Points = new List<Vector2>();
	private List<Vector3> m_Points3D = new List<Vector3>();

	/// <summary>
	/// Static: the first instance to start keeps its line's material and every later one is given
	/// it as sharedMaterial, so SetFloat on it changes all recognizers at once.
	/// </summary>
	private static Material m_Material;
	private ObjDestructionWithStart m_Destructor;
	private Transform m_Helper;	// this object is used to calculate 3D point from screen 2D point

	private bool m_Animating;
	private float m_CurrentAnimationTime;
	private float m_WaitingTime;

	public float GestureAnimationTime = 0.2f;

	private void Start ()
	{
		m_Line = GetComponentInChildren<LineRenderer>();

		// Get3DFrom2D moves this child to a world point and reads back its localPosition, which is
		// how screen points become coordinates local to this recognizer.
		GameObject helper = new GameObject();
		m_Helper = helper.transform;
		m_Helper.parent = transform;
		m_Helper.localPosition = -Vector3.forward * 10;
		m_Helper.localRotation = Quaternion.identity;

		m_Destructor = GetComponent<ObjDestructionWithStart>();

		if (m_Material == null)
		{
			m_Material = m_Line.material;
		}
		else
		{
			m_Line.sharedMaterial = m_Material;
		}
	}

	public enum GestureType
	{
		None,
		Line,
		TickUp,
		TickDown,
		TickRight,
		TickLeft
	}

	/// <summary>
	/// All four are ratios: the first three are measured against the chord length, MINGESTURESIZE
	/// against screen height.
	/// </summary>
	private const float MINANGLEGESTURE = 0.2f;
	private const float MAXINVERSEGESTURE = 0.3f;
	private const float MAXERRORGAPGESTURE = 0.15f;
	private const float MINGESTURESIZE = 0.15f;

	private static Color RedColor = new Color(1.0f, 0.2f, 0.2f, 0.8f);
	private static Color GreenColor = new Color(0.2f, 1.0f, 0.2f, 0.8f);
	private static Color BlueColor = new Color(0.2f, 0.2f, 1.0f, 0.8f);
	private static Color PurpleColor = new Color(1.0f, 0.2f, 1.0f, 0.8f);
	private static Color YellowColor = new Color(1.0f, 1.0f, 0.2f, 0.8f);

	/// <summary>
	/// Fits the chord from the first to the last point and measures how far the inner points stray
	/// from it. A thin band counts as a line, and a bulge to one side counts as a tick whose
	/// direction comes from the bulge.
	/// </summary>
	private GestureType CheckGesture(List<Vector2> points, out float score)
	{
		Vector2 directionLine = points[points.Count - 1] - points[0];
		float lineLength = directionLine.magnitude;
		directionLine.Normalize();
		// (y,-x) is a unit normal of the chord and z puts the first point on it, so x*a + y*b + z
		// below is the signed perpendicular distance in pixels.
		Vector3 orthogonalPlane = new Vector3(directionLine.y, -directionLine.x, 0);
		orthogonalPlane.z = -orthogonalPlane.x * points[0].x - orthogonalPlane.y * points[0].y;

		float maxDist = 0;
		float minDist = 0;
		float positiveSum = 0;
		float negativeSum = 0;
		int maxInd = 0;
		int minInd = 0;

		// Only indices 1 to Count-3 are scanned; maxInd and minInd stay 0 when no point lies
		// beyond 0 on that side.
		for (int i = 1; i < points.Count - 2; i++)
		{
			float distToLine = orthogonalPlane.x * points[i].x + orthogonalPlane.y * points[i].y + orthogonalPlane.z;
			if (distToLine >= 0)
			{
				if (distToLine > maxDist)
				{
					maxDist = distToLine;
					maxInd = i;
				}
				positiveSum += distToLine;
			}
			else
			{
				if (distToLine < minDist)
				{
					minDist = distToLine;
					minInd = i;
				}
				negativeSum += distToLine;
			}
		}

		// Example: chord 400 px with extremes 25 px on one side and 15 on the other gives gap 40
		// and gapSize 0.1. That scores (1-0.1/0.15)*1.5 = 0.5, and on a 1080 px screen size 0.37
		// passes, so Line.
		float gap = Mathf.Abs (maxDist - minDist);
		float gapSize = gap / lineLength;
		if (gapSize <= MAXERRORGAPGESTURE)
		{
			score = (1.0f - gapSize / MAXERRORGAPGESTURE) * 1.5f;

			float size = lineLength / Screen.height;
			if (size >= MINGESTURESIZE)
			{
				return GestureType.Line;
			}
			else
			{
				return GestureType.None;
			}
		}
		else
		{
			float positiveArea = Mathf.Abs (maxDist / lineLength);
			float negativeArea = Mathf.Abs (minDist / lineLength);

			Vector2 centerPoint = (points[0] + points[points.Count - 1]) / 2;
			int index = 0;

			score = 0;
			// A tick needs a bulge of at least 0.2 of the chord on one side and at most 0.3 on the
			// other; sides of 0.5 and 0.1 score 0.45.
			if (positiveArea >= MINANGLEGESTURE && negativeArea <= MAXINVERSEGESTURE)
			{
				score = Mathf.Min (1.5f, positiveArea * (1 - negativeArea));
				index = maxInd;
			}
			else if (negativeArea >= MINANGLEGESTURE && positiveArea <= MAXINVERSEGESTURE)
			{
				score = Mathf.Min (1.5f, negativeArea * (1 - positiveArea));
				index = minInd;
			}

			// index stays 0 when neither side qualified, leaving None; a qualifying index is at
			// least 1 because the scan starts there.
			if (index != 0)
			{
				// Direction from the chord's midpoint to the corner; a cosine of at least 0.8 with
				// an axis (within about 37 degrees) picks that axis, so diagonal corners give
				// None.
				Vector2 dir = (points[index] - centerPoint).normalized;
				float dot = Vector2.Dot (dir, Vector2.up);
				m_CornerPointInd = index;

				// The band width must exceed 0.1 of screen height, the value held by
				// AnimationTime.
				float size = gap / Screen.height;
				if (size > AnimationTime)
				{
					if (dot >= 0.8f)
					{
						score = score * dot;
						return GestureType.TickUp;
					}
					else if (dot <= -0.8f)
					{
						score = score * (-dot);
						return GestureType.TickDown;
					}
					else
					{
						dot = Vector2.Dot (dir, Vector2.right);
						if (dot >= 0.8f)
						{
							score = score * dot;
							return GestureType.TickRight;
						}
						else if (dot <= -0.8f)
						{
							score = score * (-dot);
							return GestureType.TickLeft;
						}
					}
				}
			}
		}


		return GestureType.None;
	}

	private bool _AnimateWaiting;
	/// <summary>
	/// Only a change to false restores the default scale of 5 on the shared material; assigning the
	/// current value does nothing.
	/// </summary>
	private bool m_AnimateWaiting
	{
		get
		{
			return _AnimateWaiting;
		}
		set
		{
			if (_AnimateWaiting != value)
			{
				_AnimateWaiting = value;
				if (!_AnimateWaiting)
				{
					m_Material.SetFloat (PrefabManager._ScaleColor, DefaultScaleValue);
				}
			}
		}
	}

	public void AnimateWaiting ()
	{
		m_AnimateWaiting = true;
		m_WaitingTime = 0;
	}

	GestureType m_LastGesture = GestureType.None;
	public GestureType GetLastGesture()
	{
		return m_LastGesture;
	}

	/// <summary>
	/// Called after every accepted point, so the color tracks the current shape; None leaves the
	/// line white.
	/// </summary>
	public void UpdateGesture (List<Vector2> points)
	{
		float score;
		GestureType newGesture = CheckGesture (points, out score);

		Color col = Color.white;
		switch (newGesture)
		{
		case GestureType.Line:
			col = BlueColor;
			break;
		case GestureType.TickUp:
			col = GreenColor;
			break;
		case GestureType.TickDown:
			col = RedColor;
			break;
		case GestureType.TickRight:
			col = PurpleColor;
			break;
		case GestureType.TickLeft:
			col = YellowColor;
			break;
		}
		m_Line.startColor = m_Line.endColor = col;

		m_LastGesture = newGesture;
	}

	Vector3[] m_AllPointsInfo;
	Vector3 m_MidPointForAnimation;
	/// <summary>
	/// Stores each point as an offset from midPoint so PlayGestureAnimation can scale them all
	/// toward it, and stops the waiting pulse.
	/// </summary>
	private void StartGestureAnimation(List<Vector3> points, Vector3 midPoint)
	{
		m_AnimateWaiting = false;

		m_AllPointsInfo = new Vector3[points.Count];
		for(int i = 0; i < points.Count; i++)
		{
			m_AllPointsInfo[i] = points[i] - midPoint;
		}

		m_Animating = true;
		m_MidPointForAnimation = midPoint;
		m_CurrentAnimationTime = 0;

		m_Points3DArr = m_Points3D.ToArray();
	}

	Vector3[] m_Points3DArr;

	/// <summary>
	/// factor falls linearly from 1 to 0 over GestureAnimationTime; 0.05 s into 0.2 s the points
	/// sit at 75% of their offsets. On the last frame factor is 0, every point lands on the
	/// midpoint and the object goes back to PrefabsBuffer.
	/// </summary>
	private void PlayGestureAnimation()
	{
		m_CurrentAnimationTime += Time.deltaTime;
		float factor = 0;
		if (m_CurrentAnimationTime < GestureAnimationTime)
		{
			factor = 1 - m_CurrentAnimationTime / GestureAnimationTime;
		}
		else
		{
			m_Animating = false;
		}

		for(int i = 0; i < m_AllPointsInfo.Length; i++)
		{
			m_Points3DArr[i] = m_MidPointForAnimation + m_AllPointsInfo [i] * factor;
		}

		m_Line.SetPositions (m_Points3DArr);

		if (!m_Animating)
		{
			PrefabsBuffer.LetPrefabGo (gameObject);
		}
	}

	/// <summary>
	/// Clearing m_AnimateWaiting here also restores the shared material's scale if it was pulsing.
	/// </summary>
	private void OnDisable()
	{
		m_AnimateWaiting = false;
		m_Animating = false;
		vertexCount = 0;
		m_Points.Clear ();
		m_Points3D.Clear ();
		m_Line.positionCount = 0;
		m_LastGesture = GestureType.None;
	}

	private int vertexCount;

	int m_CornerPointInd;
	public Vector2 GetCornerPoint()
	{
		return m_Points [m_CornerPointInd];
	}

	/// <summary>
	/// Projects the corner-to-first-point vector onto axis and returns the point halfway along it.
	/// For example, corner (100,100), first point (120,300) and the up axis give (100,200).
	/// </summary>
	private Vector2 GetCenterPoint(Vector2 axis)
	{
		Vector2 first = m_Points [0] - GetCornerPoint ();
		float val = Vector2.Dot (first, axis);
		return GetCornerPoint () + axis * (val / 2);
	}

	public Vector2 CalculateCastPoint()
	{
		switch (m_LastGesture)
		{
		case GestureType.TickUp:
		case GestureType.TickDown:
			return GetCenterPoint (Vector2.up);

		case GestureType.TickRight:
		case GestureType.TickLeft:
			return GetCenterPoint (Vector2.right);
		}

		return Vector2.zero;
	}

	/// <summary>
	/// Ticks return the cast point in local coordinates and start the collapse. Any other gesture
	/// only schedules destruction after GestureAnimationTime, if a destructor exists, and returns
	/// zero.
	/// </summary>
	public Vector3 RemoveGesture()
	{
		switch (m_LastGesture)
		{
		case GestureType.TickUp:
		case GestureType.TickDown:
		case GestureType.TickRight:
		case GestureType.TickLeft:
			Vector3 location = Get3DFrom2D (CalculateCastPoint());
			StartGestureAnimation (m_Points3D, location);
			return location;

		default:
			if (m_Destructor != null)
			{
				m_Destructor.StartCalculation (GestureAnimationTime);
			}
			return Vector3.zero;
		}
	}

	private Vector3 Get3DFrom2D(Vector2 v)
	{
		// Depth 10 places the point 10 units in front of CameraTracker.m_Camera; the helper's
		// localPosition expresses it in this object's space.
		m_Helper.position = CameraTracker.m_Camera.ScreenToWorldPoint (new Vector3 (v.x, v.y, 10));
		return m_Helper.localPosition;
	}

	const float MinDistanceForNewPoint = 0.001f;
	/// <summary>
	/// The first point is always taken (distance 100); later ones need a step of at least 0.001 in
	/// screen-normalized x plus y. On a 1920 px width, 1 px gives about 0.00052 and is dropped, 2
	/// px gives 0.00104 and is kept.
	/// </summary>
	public void AddPoint(Vector2 newPoint)
	{
		float distance = 100;
		if (m_Points.Count > 0)
		{
			Vector2 val = m_Points [m_Points.Count - 1] - newPoint;
			distance = Mathf.Abs (val.x / Screen.width) + Mathf.Abs (val.y / Screen.height);
		}

		if (distance >= MinDistanceForNewPoint)
		{
			m_Points.Add (newPoint);
			Vector3 new3DPoint = Get3DFrom2D (newPoint);
			m_Points3D.Add (new3DPoint);
			// The position count must grow before SetPosition can write the new last index.
			m_Line.positionCount = ++vertexCount;
			m_Line.SetPosition (vertexCount - 1, new3DPoint);

			UpdateGesture (m_Points);
		}
	}

	private void Update () 
	{
		if (m_Animating)
		{
			PlayGestureAnimation ();
		}
		else if (m_AnimateWaiting)
		{
			m_WaitingTime += Time.deltaTime;
			// The scale moves as 4 + cos(t/0.1), between 3 and 5, one cycle about every 0.63 s.
			m_Material.SetFloat (PrefabManager._ScaleColor, (MinScaleValue + MaxScaleValue + 2 * Mathf.Cos (m_WaitingTime / AnimationTime)) / 2);
		}
	}
}
