/*
 * Builds the scene of another player's planet from a JSON description. Init records itself as the
 * static instance and places every building and every obstacle not marked as removed under two new
 * child groups, "Buildings" and "Obstacles". It then parents itself under the game manager and
 * creates the PlanetEnvironment that it returns. Building placement happens before the environment
 * is created.
 */
using System.Collections.Generic;
using UnityEngine;
using SimpleJSONExt;

// Контроллер окружения происходящего на вражеской планете
public class VisitManager : MonoBehaviour {

	private GameManager     m_MyGameManager;
	public  static VisitManager m_Instance;
	public  PlanetEnvironment   m_Environment;


	public VisitManager() {}

	//====================================================
	public PlanetEnvironment Init(GameManager manager, JSONClass json) {

		// The static reference points to whichever VisitManager was initialised last.
		m_Instance       = this;
		m_MyGameManager  = manager;

		PlaceBuildingsFromJson(json);

		transform.parent = m_MyGameManager.m_Transform;

		m_Environment    = new PlanetEnvironment(m_MyGameManager.m_BuildingManager, json, transform);

		return m_Environment;
	}

	//=====================================================================
	void PlaceBuildingsFromJson(JSONClass json) {

		BuildingManager bm          = m_MyGameManager.m_BuildingManager;

		GameObject      obstaclesGo = new GameObject();
		obstaclesGo.name            = "Obstacles";
		Transform       obstacleTrm = obstaclesGo.transform;
		obstacleTrm.parent          = transform;

		GameObject      buildingsGo = new GameObject();
		buildingsGo.name            = "Buildings";
		Transform       buildingsTrm= buildingsGo.transform;
		buildingsTrm.parent         = transform;

		Dictionary<string, JSONNode> bDict = json["buildings"].AsObject.GetDictionary();

		foreach(System.Collections.Generic.KeyValuePair<string, JSONNode> kv in bDict) {
			// Each dictionary key is the object's number, so a key that is not numeric or is above
			// 65535 makes ushort.Parse throw.
			ushort buildNum = ushort.Parse(kv.Key);

			bm.ConstructBuildingFromJson(buildNum, kv.Value.AsObject, obstacleTrm, buildingsTrm, false);
		}

		Dictionary<string, JSONNode> oDict = json["obstacles"].AsObject.GetDictionary();

		foreach(System.Collections.Generic.KeyValuePair<string, JSONNode> kv in oDict) {

			ushort   obstNum = ushort.Parse(kv.Key);
			JSONClass  node = kv.Value.AsObject;

			// Obstacles marked "removed": true are skipped; a missing key means the obstacle is
			// kept.
			if(node.ContainsKey("removed") && node["removed"].AsBool) continue;
			
			bm.ConstructBuildingFromJson(obstNum, node, obstacleTrm, buildingsTrm, false);
		}

		// Masks are rebuilt once, after all buildings and obstacles have been placed.
		bm.UpdateAllMasks();
	}

	//=====================================================================
	public void ReturnToMyPlanet() {
	}
}
