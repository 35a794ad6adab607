/*
 * A component with game manager and player fields, and a PrepareTutorial method whose body is
 * empty.
 */
using UnityEngine;

public class PlanetEnvade_Tutorial : MonoBehaviour
{
    GameManager m_MyGameManager;
    GamePlayer m_Player;

    public void PrepareTutorial(GameManager manager, GamePlayer player)
    {
    }
}
