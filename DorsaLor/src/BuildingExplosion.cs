/*
 * Spawns a building's destruction effects: an explosion prefab in the building's skin, flying
 * stone and wood debris, a ground trace that fades three times slower, and optionally debris laid
 * around the base. stones and wood scale the debris amounts, and every piece is parented under the
 * game's debris container and registered with it.
 */
using UnityEngine;

public class BuildingExplosion 
{
	const int StoneDebrisCount = 2;
	const int WoodDebrisCount = 2;

	const int RandomStonesCount = 2;
	const int RandomWoodCount = 3;

	const int RandomStonesToPutCount = 1;
	const int RandomWoodToPutCount = 2;

	static void LaunchDebrisForTransform (Transform trm, GameObject prefab, AllDebris debrisParent)
	{
		if (prefab == null)
			return;
		// The piece is thrown in a random horizontal direction with an upward part between 1 and
		// 2, all doubled; the same vector starts its fall.
		float angle = Random.value * Mathf.PI * 2;
		Vector3 dir = 2 * (trm.right * Mathf.Cos(angle) + 
		                   trm.forward * Mathf.Sin(angle) +
		                   trm.up * (Random.value + 1.0f));
		Transform debrisTrm = prefab.transform;
		debrisTrm.localPosition = trm.localPosition + dir;
		debrisTrm.localRotation = Random.rotation;
		debrisTrm.parent = debrisParent.m_Transform;
		// Debris size varies between 0.6 and 1.4 of its prefab scale.
		debrisTrm.localScale = Vector3.one * (0.6f + Random.value * 0.8f);
		AutoDissapearForDebris auto = prefab.GetComponent<AutoDissapearForDebris>();
		auto.InitFallingDebris(dir);
		debrisParent.AddDebris(auto);
	}

	static void LaunchDebrisForBuilding(BaseObject building, GameObject prefab)
	{
		LaunchDebrisForTransform(building.m_Transform, prefab, building.m_MyGameManager.m_Debris);
	}

	static void PutDebrisForBuilding(BaseObject building, GameObject prefab)
	{
		if (prefab == null)
			return;
		// Laid debris lands within one unit of the base along right and forward.
		Vector3 dir = 2 * (building.m_Transform.right * (Random.value - 0.5f) + 
		                   building.m_Transform.forward * (Random.value - 0.5f));
		Transform debrisTrm = prefab.transform;
		debrisTrm.localPosition = building.m_Transform.localPosition + dir;
		debrisTrm.localRotation = Random.rotation;
		debrisTrm.parent = building.m_MyGameManager.m_Debris.m_Transform;
		debrisTrm.localScale = Vector3.one * (0.6f + Random.value * 0.8f);
		AutoDissapearForDebris auto = prefab.GetComponent<AutoDissapearForDebris>();
		auto.InitLayingDebris();
		building.m_MyGameManager.m_Debris.AddDebris(auto);

	}

	public static void ExplodeStone (Transform stone)
	{

	}

	public static void ExplodeBuilding(BaseObject building, float stones = 1.0f, float wood = 1.0f, bool putDebris = true)
	{
		string skin = building.m_MyGameManager.m_BuildingManager.GetSkin(BuildingManager.SkinType.Buildings);
		GameObject explosion = PrefabManager.GetInstantiatedPrefab(PrefabSpellsCommon.BuildingExplosion, building.m_Transform, skin);
		if( explosion == null )
			return;
		explosion.transform.parent = building.m_MyGameManager.m_Debris.m_Transform;
		Transform full = explosion.transform.Find("Full");
		if(full != null)
			full.gameObject.SetActive(wood >= 0.01f);
		Transform stoneTrm = explosion.transform.Find("Stones");
		if(stoneTrm != null)
			stoneTrm.gameObject.SetActive(wood < 0.01f);
		// The limit re-rolls Random.value on every check: with stones 1 it is 2 times a value in
		// [0.7, 1.3), so two pieces always launch and a third does about half the time.
		for(int i = 0; i < (int)(StoneDebrisCount * stones) * (Random.value * 0.6 + 0.7f); i++ )
		{
			// Random.Range with ints excludes the maximum, so variant 1 or 2 is picked.
			LaunchDebrisForBuilding( building, PrefabManager.GetStoneDebrisPrefab( Random.Range(1, 3), skin ) );
		}
		// Wood uses RandomWoodCount: with wood 1 this gives three pieces, or four about half the
		// time.
		for(int i = 0; i < (int)(RandomWoodCount * wood) * (Random.value * 0.6 + 0.7f); i++ )
		{
			LaunchDebrisForBuilding( building, PrefabManager.GetWoodDebrisPrefab( Random.Range(1, 3), skin ) );
		}

		GameObject trace = PrefabManager.GetInstantiatedPrefab( PrefabSpellsCommon.ExplosionTrace, building.m_Transform, skin );
		// A missing trace also skips the laid debris below.
		if( trace == null )
			return;
		Transform traceTrm = trace.transform;
		traceTrm.localScale = Vector3.one;
		traceTrm.parent = building.m_MyGameManager.m_Debris.m_Transform;
		traceTrm.Rotate(Vector3.up, Random.value * 360);
		DropAlphaToZero alpha = trace.GetComponent<DropAlphaToZero>();
		if(alpha != null)
			alpha.m_Duration *= 3;

		if(putDebris)
		{
			// With defaults this lays one or two stones and two or three wood pieces.
			for(int i = 0; i < (int)(RandomStonesToPutCount * stones) * (Random.value * 0.6 + 0.7f); i++ )
			{
				PutDebrisForBuilding( building, PrefabManager.GetStoneDebrisPrefab( Random.Range(1, 3), skin ) );
			}
			for(int i = 0; i < (int)(RandomWoodToPutCount * wood) * (Random.value * 0.6 + 0.7f); i++ )
			{
				PutDebrisForBuilding( building, PrefabManager.GetWoodDebrisPrefab( Random.Range(1, 3), skin ) );
			}
		}
	}
}
