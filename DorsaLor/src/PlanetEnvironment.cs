/*
 * Builds the background around a planet scene. The constructor makes an empty Environment object
 * under the given parent. PrepareVisualEnvironment then prepares the skybox and, outside arenas,
 * adds far and close cloud layers and a planets prefab under a CloudsNPlanets root. Cloud fading
 * goes through ChangeAlphaOfSmallObjects, which PrepareSmallObjects drives with a distance chosen
 * by map kind.
 */
using System;
using SimpleJSONExt;
using UnityEngine;

public class PlanetEnvironment
{
    public const int EnvironmentGroupsCount = 20;

    BuildingManager m_BuildingManager;
    PlanetClouds m_CloseClouds;
    PlanetClouds m_FarClouds;

    public Transform m_Transform;

    /// <summary>
    /// Static, so each InitSky call outside arenas replaces the shared root for every instance.
    /// </summary>
    public static Transform m_CloundsAndPlanets;

    public PlanetEnvironment(BuildingManager manager, JSONClass json, Transform parent)
    {
        m_BuildingManager = manager;
        m_Transform = new GameObject("Environment").transform;
        m_Transform.SetParent(parent, false);
    }

    /// <summary>
    /// Places a prefab instance on a sphere around the origin, with phi as the angle around and psi
    /// as the elevation. The direction vector has unit length, so the distance equals r, which is
    /// initR plus 100 times a random draw. The scale is multiplied by a random factor drawn with
    /// bounds 1 and maxScale.
    /// </summary>
    void CreatePlanet(float initR, Transform parent, UnityEngine.Object prefab, int maxScale = 1)
    {
        float r = SunnyRandom.GetRandom(0, 1) * 100 + initR;
        float phi = SunnyRandom.GetRandom(0, 1) * Mathf.PI * 2;
        float psi = (SunnyRandom.GetRandom(0, 1) - 0.5F) * Mathf.PI;
        float cos = Mathf.Cos(psi);

        GameObject go = UnityEngine.Object.Instantiate(prefab) as GameObject;
        go.transform.position = r * new Vector3(Mathf.Sin(phi) * cos, Mathf.Cos(phi) * cos, Mathf.Sin(psi));
        go.transform.parent = parent;
        go.transform.localScale = go.transform.localScale * SunnyRandom.GetRandom(1, maxScale);
    }

    void InitSky(int seed)
    {
        SunnySkyBox.PrepareSkybox(true);
        
        // Arenas get only the skybox, so the cloud fields stay null and ChangeAlphaOfSmallObjects
        // has nothing to update.
        if (!m_BuildingManager.m_MyGameManager.IsArena())
        {


            GameObject cloundsAndPlanetsGo = new GameObject("CloudsNPlanets");
            m_CloundsAndPlanets = cloundsAndPlanetsGo.transform;
            m_CloundsAndPlanets.parent = m_BuildingManager.m_MyGameManager.m_Transform;

            //FAR
            cloundsAndPlanetsGo = new GameObject();
            cloundsAndPlanetsGo.name = "CloudsFar";
            m_FarClouds = cloundsAndPlanetsGo.AddComponent<PlanetClouds>();
            m_FarClouds.Init(PlanetClouds.CloudsType.Far);
            cloundsAndPlanetsGo.transform.parent = m_CloundsAndPlanets;

            //CLOSE
            cloundsAndPlanetsGo = new GameObject();
            cloundsAndPlanetsGo.name = "CloudsClose";
            m_CloseClouds = cloundsAndPlanetsGo.AddComponent<PlanetClouds>();
            m_CloseClouds.Init(PlanetClouds.CloudsType.Close);
            cloundsAndPlanetsGo.transform.parent = m_CloundsAndPlanets;

            //PLANETS
            GameObject planetsGo = PrefabManager.GetClientOnlyPrefab(PrefabPlayerClient.Planets, true);
            Transform planetsTr = planetsGo.transform;
            planetsTr.localPosition = Vector3.zero;
        }
    }



    public void ChangeAlphaOfSmallObjects(float newDist)
    {
        if (m_FarClouds != null)
        {
            m_FarClouds.DistanceWasChanged(newDist);
        }
        if (m_CloseClouds != null)
        {
            m_CloseClouds.DistanceWasChanged(newDist);
        }
    }

    /// <summary>
    /// Dungeons pass a distance of 0 to the cloud layers and other maps pass 500.
    /// </summary>
    public void PrepareSmallObjects(int seed)
    {
        ChangeAlphaOfSmallObjects(this.m_BuildingManager.m_MyGameManager.IsDungeon() ? 0 : 500);
    }

    public void PrepareVisualEnvironment(int seed)
    {
        InitSky(seed);
        PrepareSmallObjects(seed);
    }
}
