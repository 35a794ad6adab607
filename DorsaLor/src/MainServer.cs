using System.Collections.Generic;

/// <summary>
/// Runs the game managers of a server that hosts them itself. While a BaseNetwork has one, the
/// network leaves updating its game manager to it.
/// </summary>
public class MainServer
{
    private readonly List<GameManager> m_GameManagers = new List<GameManager>();

    public void AddGameManager(GameManager gameManager)
    {
        if (!m_GameManagers.Contains(gameManager))
        {
            m_GameManagers.Add(gameManager);
        }
    }

    public void RemoveGameManager(GameManager gameManager)
    {
        m_GameManagers.Remove(gameManager);
    }

    public void UpdateGameManagers(float deltaTime)
    {
        for (int i = 0; i < m_GameManagers.Count; i++)
        {
            m_GameManagers[i].UpdateGameManager(deltaTime);
        }
    }

    public void FixedUpdateGameManagers(float deltaTime)
    {
        for (int i = 0; i < m_GameManagers.Count; i++)
        {
            m_GameManagers[i].FixedUpdateGameManager(deltaTime);
        }
    }
}
