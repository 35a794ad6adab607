/*
 * Builds a "Skybox" object under the game manager, stores it in the static m_SkyBox with the space
 * sphere set as SkyBoxLogic.m_Child, and can also start the atmosphere, fading from white to
 * transparent white.
 */
using UnityEngine;
public class SunnySkyBox {
	private const float HalfSize = 10.0f;
	private const float xPart = 0.25f;
	private const float yPart = 0.3333333f;
 	 
	public static GameObject m_SkyBox;
	public static void PrepareSkybox(bool atmosphere = true){ 
		GameManager manager = GameManager.GetGameManager();

		GameObject skyBox = new GameObject("Skybox");
		skyBox.transform.parent = manager.m_Transform;
		GameObject sphere = PrefabManager.GetClientOnlyPrefab(PrefabPlayerClient.SpaceSphere, true);
		Transform spherTrm = sphere.transform;
		spherTrm.localPosition = Vector3.zero;
		m_SkyBox = skyBox;
		
		SkyBoxLogic skyBoxLogic = skyBox.AddComponent<SkyBoxLogic>();
		skyBoxLogic.m_Child = sphere;
		
		if (atmosphere) {
			Color atmColor = Color.white;
			atmColor.a = 0.0f;

			float planetRadius = manager.m_PhysicsManager.m_PlanetRadius;
			if (manager is GameManagerBattleRoyale)
				planetRadius *= 0.91f;

			Atmosphere.Init(Color.white, atmColor, planetRadius, planetRadius * 1.55f);
		}
	}
}
