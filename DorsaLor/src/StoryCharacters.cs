/*
 * Keeps one instantiated object per story character in an array indexed by the character enum. It
 * creates some of them in InitCharacters, depending on which buildings exist, and parents them to
 * the main house at fixed poses. InitCharacters must run first, because it stores the building
 * manager that creation and placement read. The other methods only touch characters that were
 * created and skip null slots.
 */
using UnityEngine;


public class StoryCharacters
{
    public enum GladiatorAnimations
    {
        None,
        PlayedGood, Victory, Failure,
        StoryTelling,
    }

    /// <summary>
    /// Array size and loop bound for hiding and showing. Any enum value of 7 or more passed to
    /// GetCharacter throws IndexOutOfRangeException.
    /// </summary>
    const int c_CharactersCount = 7;

    BuildingManager m_BuildingManager;

    GameObject[] m_StoryHeroes = new GameObject[c_CharactersCount];

    public GameObject GetCharacter(PrefabPlanetCharacters chr)
    {
        return m_StoryHeroes[(int)chr];
    }

    void TryToSetChar(PrefabPlanetCharacters chr, Vector3 pos, Quaternion rot)
    {
        // Characters that were never created stay null and are skipped, as is every character while there is no main house.
        GameObject chrObj = GetCharacter(chr);
        if (chrObj != null && m_BuildingManager.m_MainHouse != null)
        {
            Transform t = chrObj.transform;
            // Parented under the main house, so the pose below is relative to it and moves with
            // it.
            t.parent = m_BuildingManager.m_MainHouse.m_Transform;
            t.localRotation = rot;
            t.localPosition = pos;
        }
    }

    public void PlaceCharacters()
    {
        TryToSetChar(PrefabPlanetCharacters.Baron, new Vector3(-7.65f, -1.01f, -0.19f), Quaternion.Euler(0f, 290f, 0f));
        TryToSetChar(PrefabPlanetCharacters.Captain, new Vector3(-5.04f, -0.89f, -5.10f), Quaternion.Euler(0f, 210f, 0f));
        // Gladiator shares the Captain's pose exactly.
        TryToSetChar(PrefabPlanetCharacters.Gladiator, new Vector3(-5.04f, -0.89f, -5.10f), Quaternion.Euler(0f, 210f, 0f));
        TryToSetChar(PrefabPlanetCharacters.Fairy, new Vector3(0f, 0f, 2f), Quaternion.identity);
    }

    void CreateStoryChat(PrefabPlanetCharacters chr)
    {
        m_StoryHeroes[(int)chr] = PrefabManager.GetInstantiatedPrefab(
            chr, m_BuildingManager.GetSkin(BuildingManager.SkinType.StoryCharacters), false);
    }

    /// <summary>
    /// Baron and Gladiator are created only when a main house exists, and Fairy only when a hero
    /// altar exists; anything not created stays null and placement skips it.
    /// </summary>
    public void InitCharacters(BuildingManager bManager)
    {
        m_BuildingManager = bManager;

        if (bManager.m_MainHouse != null)
        {
            CreateStoryChat(PrefabPlanetCharacters.Baron);
            CreateStoryChat(PrefabPlanetCharacters.Gladiator);
        }
        
        if (bManager.m_HeroAltar != null)
        {
            CreateStoryChat(PrefabPlanetCharacters.Fairy);
        }

        PlaceCharacters();
    }

    public void PutCharAt(PrefabPlanetCharacters chr, Vector3 pos, Quaternion rot)
    {
        GameObject obj = GetCharacter(chr);

        if (obj != null)
        {
            Transform t = obj.transform;
            // Detached from any parent, so the given pose is in world space.
            t.parent = null;
            t.localPosition = pos;
            t.localRotation = rot;
        }
        else
        {
            Debug.LogError("No Story Hero : " + chr);
        }
    }

    public void HideCharacters()
    {
        // Runs over every enum index up to the count, whether or not that character was created.
        for (int i = 0; i < c_CharactersCount; i++)
        {
            GameObject go = GetCharacter((PrefabPlanetCharacters)i);
            if (go != null)
            {
                go.SetActive(false);
            }
        }
    }

    public void ShowCharacters()
    {
        for (int i = 0; i < c_CharactersCount; i++)
        {
            GameObject go = GetCharacter((PrefabPlanetCharacters)i);
            if (go != null)
            {
                go.SetActive(true);
            }
        }
    }
}
