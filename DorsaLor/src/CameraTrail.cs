/*
 * Draws a ribbon trail behind an object that is parented to the camera. Each frame in which the
 * object moves more than 0.01 in local space, Update adds a pair of vertices perpendicular to the
 * move and shifts all existing vertices back by the same delta, so the ribbon stays anchored to
 * where the object was. Each vertex pair has a lifetime that starts at 1 and drops by
 * m_RemoveSpeed per second. When a pair expires, it and every older pair are cut from the front of
 * the ribbon. Trails are pooled: OnEnable clears the old geometry, and once RemoveTrail has been
 * called and every pair has expired, the object returns itself to PrefabsBuffer.
 */
using System.Collections.Generic;
using UnityEngine;

public class CameraTrail : MonoBehaviour {

	[System.NonSerialized]
	public 	Transform 	m_Transform;


	private List<Vector3>   m_Vertices = new List<Vector3>();
	private List<Vector2>   m_UVs      = new List<Vector2>();
	private List<int> 		m_Ind 	   = new List<int>();
	/// <summary>
	/// There is one lifetime per vertex pair, so the vertex and UV counts are always twice this
	/// count.
	/// </summary>
	private List<float> 	m_Lifetimes= new List<float>();

	Mesh    m_Mesh;
	Vector3 m_LastLocalPos;

    const float m_Size = 0.7f;

	/// <summary>
	/// With a lifetime of 1, the default speed of 0.25 keeps a pair alive for 4 seconds.
	/// </summary>
	float   m_RemoveSpeed = 0.25f;   // Чем меньше - тем длиннее шлейф
	/// <summary>
	/// Holds the speed chosen at creation, so OnEnable can undo the faster speed set by RemoveTrail
	/// when the object is reused from the pool.
	/// </summary>
	float   m_RemoveSpeedPreserved = 0.25f;

	static Transform m_CameraTransform;

	bool 	m_CanBenDestroyed;
	bool 	m_NeedToActivate;

	//=====================================================================
	void Awake() {

		m_Mesh = GetComponent<MeshFilter>().mesh;
		m_Transform = transform;
	}

	//=====================================================================
	void Start () {

		if(m_CameraTransform == null) {
			m_CameraTransform = CameraTracker.m_CameraTrm;
		}
		m_Transform.parent = m_CameraTransform;

		Activate();
	}

	//=====================================================================
	void OnEnable() {

		// Clears everything left over from the previous use of this pooled object, then defers
		// resetting the last position to Update so the first delta is not measured from an old
		// location.
		m_CanBenDestroyed = false;

		m_Vertices.Clear();
		m_Ind.Clear();
		m_UVs.Clear();
		m_Lifetimes.Clear();
		UpdateMesh(false);

		m_NeedToActivate = true;

		m_Transform.parent = m_CameraTransform;
		m_RemoveSpeed 	   = m_RemoveSpeedPreserved;
	}

	//=====================================================================
	void Update () {

		if(m_NeedToActivate) Activate();

		Vector3 delta = m_Transform.localPosition - m_LastLocalPos;

		float mangitude = delta.magnitude;

		if(mangitude <= 0.01f) // Игнор нулевых приращений
			;
		else {
			// перпендикулярный к дельте вектор длиной m_Size
			Vector3 normal = Vector3.Cross(Vector3.forward, delta).normalized * m_Size / 2;

			// The first move also needs a starting pair at the old position; the shift below
			// places it at -delta.
			if(m_Vertices.Count == 0) {// Для самой первой вершины генерим вторую перпендикулярную
				m_Vertices.Add(normal);
				m_Vertices.Add(- normal);

				m_UVs.Add(new Vector2(0,0));
				m_UVs.Add(new Vector2(0,1));

				m_Lifetimes.Add(1f);
			}

			m_LastLocalPos = m_Transform.localPosition;

			// New vertices are added at delta ± normal, and after every vertex is shifted by
			// -delta they end at ±normal around the object's current position.
			m_Vertices.Add(delta + normal);  
			m_Vertices.Add(delta - normal);  

			m_UVs.Add(new Vector2(0,0));
			m_UVs.Add(new Vector2(0,1));

			m_Lifetimes.Add(1f);

			// Сдвинем старые вершины по кацу этой дельте, чтобы всё верно настиало на старых индексов
			for(int i = 0; i < m_Vertices.Count; i++)
				m_Vertices[i] = m_Vertices[i] - delta;

			// Добавим индексы для рисоания нового четырёхугольника
			int baseVal = m_Vertices.Count              // Всего вершин
						- 4;                            // Новых вершин

			// The quad uses the previous pair (baseVal, baseVal+1) and the new pair (baseVal+2,
			// baseVal+3). For example, after the first move there are 4 vertices, so baseVal is 0.
			m_Ind.Add(baseVal);
			m_Ind.Add(baseVal + 1);
			m_Ind.Add(baseVal + 2);

			m_Ind.Add(baseVal + 2);
			m_Ind.Add(baseVal + 1);
			m_Ind.Add(baseVal + 3);

			UpdateMesh(true);
		}

		float deltaLifetime = Time.deltaTime * m_RemoveSpeed;

		// The scan runs from the newest pair to the oldest. Older pairs have less life left, so
		// the first expired pair found marks the end of the dead part, and everything from index 0
		// up to i goes. Only one cut is made per frame.
		for(int i = m_Lifetimes.Count - 1; i >= 0; i--) {
			m_Lifetimes[i] -= deltaLifetime;
			if(m_Lifetimes[i] <= 0) {// Значит именно эта вершина (и предыдущие) отжили и их нужно удалить

				int indOffset = (i + 1) * 2;        // индекс вершин (в триангл-листе они по два повторяются с последней нормалью)

				m_Lifetimes.RemoveRange(0, i + 1);
				m_Vertices.RemoveRange(0, indOffset);
				m_UVs.RemoveRange(0, indOffset);
				// Removing pairs 0..i drops quads 0..i, which is 6·(i+1) indices. When every pair
				// dies there is one quad fewer than pairs, so the count is capped.
				m_Ind.RemoveRange(0, Mathf.Min((i + 1) * 6, m_Ind.Count));  // естественно не следует удалить больше чем содержится (происходит в случае каскадного удаления)

				for(int j = 0; j < m_Ind.Count; j++)    // И нужно сдвинуть еще действующие вершины
					m_Ind[j] = m_Ind[j] - indOffset;

				UpdateMesh(false);
				break;
			}
		}

		// Если хвост исчез и след группы окончен, нужно удаляться
		if(m_Lifetimes.Count == 0 && m_CanBenDestroyed) PrefabsBuffer.LetPrefabGo(gameObject);
	}

	//=====================================================================
	void Activate() {
		m_NeedToActivate = false;
		m_LastLocalPos = m_Transform.localPosition;
		m_Transform.localRotation = Quaternion.identity;
	}

	//=====================================================================
	void UpdateMesh(bool add) {

		// For n pairs the step is 2/(2n−2), so pair i gets u = i/(n−1), running from 0 at the
		// oldest end to 1 at the newest. For example, 5 pairs give 0, 0.25, 0.5, 0.75 and 1; v
		// stays 0 or 1 across the width.
		float uvStep = 2f / (m_Vertices.Count - 2);

		for(int i = 0; i < m_UVs.Count / 2; i++) {
			Vector2 uv    = m_UVs[i * 2];
			uv.x          = i * uvStep;
			m_UVs[i * 2]  = uv;

			uv.y          = m_UVs[i * 2 + 1].y;
			m_UVs[i * 2 + 1] = uv;
		}

		// When vertices are added, they are set before the triangles that reference them. When
		// vertices are removed, the smaller triangle list goes in first, so indices never point
		// past the end of the vertex array.
		if(add) {
			m_Mesh.SetVertices(m_Vertices);
			// The UVs are written to channel 1, the mesh's second UV set, and not to the default
			// channel 0.
			m_Mesh.SetUVs(1, m_UVs);
			m_Mesh.triangles = m_Ind.ToArray();
		}
		else {
			m_Mesh.triangles = m_Ind.ToArray();
			m_Mesh.SetVertices(m_Vertices);
			m_Mesh.SetUVs(1, m_UVs);
		}

		m_Mesh.RecalculateBounds();
	}

    #region Trail creation

    //=====================================================================
    public static GameObject CreateTrail(Vector3 objPos, bool common = false, float removeSpeed = 1f) {

		GameObject trailGo = null;
		GameManager gm 	   = GameManager.GetGameManager();

		if(gm != null && gm.m_MyPlayer != null) {
			
			string		trailName = string.Empty;
			string      skin      = null;
			if(common) {
				trailName     = "CommonTrail";
			}
			else {
				// The prefab name is the player's hero type followed by "Trail", together with the
				// player's spell skin; a common trail uses "CommonTrail" with no skin. Null is
				// returned when there is no game manager or local player.
				trailName     = gm.m_MyPlayer.m_HeroType + "Trail";
			    skin          = gm.m_MyPlayer.GetSkinForSpells();
			}
			trailGo       = PrefabManager.GetInstantiatedSpellPrefab(trailName, skin, false);
			CameraTrail trail = trailGo.GetComponent<CameraTrail>();

			trail.m_RemoveSpeed = trail.m_RemoveSpeedPreserved = removeSpeed;

			trailGo.transform.localPosition = objPos;
			trailGo.SetActive(true);
		}
		return trailGo;
	}

	//=====================================================================
	public static CameraTrail CreateCameraTrail(Vector3 objPos, bool common = false, float removeSpeed = 0.25f) {

		return CreateTrail(objPos, common, removeSpeed).GetComponent<CameraTrail>();
	}

	//=====================================================================
	public void RemoveTrail() {

		// With a speed of 5, a pair at full life expires in 0.2 seconds.
		m_RemoveSpeed = 5;    // Общий хвост значит, при рывке нужно его удалить быстро
		m_CanBenDestroyed = true;
	}
    #endregion
}
